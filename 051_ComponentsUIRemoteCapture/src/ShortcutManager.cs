using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.RemoteCapture
{
    using Components.UI.Ext;
    using Components.UI.Shortcuts;

    using Framework.UI.Video;
    using Framework.UI.Video.Network.Output;



    /// <summary>
    /// Binds named shortcuts to channel playback, recording, grab, media and gain actions. Channel
    /// shortcuts are named "inputN_action" with N starting at 1.
    /// </summary>
    public class ShortcutManager
    {        
        private RemoteCaptureApp _App;
        private RemoteCaptureWindow _Window;

        private List<string> _InputChannelPrefixes = new List<string>();

        private object _RecordLock = new object();

        private static string _InputPrefixFormat = "input{0}";

        /// <summary>
        /// Must run after the constructor has set _App, since it reads the input count and audio
        /// configuration. Each call appends prefixes again, so repeated calls add duplicate
        /// entries.
        /// </summary>
        private void initialized()
        {
            Shortcuts shortcuts = Shortcuts.GetShortcuts();
            shortcuts.AttachToShortcut("record_all", OnRecordTriggered);
            shortcuts.AttachToShortcut("select_workspace", OnSelectWorkspaceTriggered);

            for (int i = 0; (i < _App.NumInputs); ++i)
            {
                // Channel index 0 becomes "input1", so shortcut numbers are one higher than list
                // indices.
                string prefix = string.Format(InputPrefixFormat, i + 1);
                _InputChannelPrefixes.Add(prefix);

                shortcuts.AttachToShortcut(prefix + "_play", OnPlayTriggered);
                // Play starts off and stop starts on, matching an idle player.
                shortcuts.SetState(prefix + "_play", false);

                shortcuts.AttachToShortcut(prefix + "_stop", OnStopTriggered);
                shortcuts.SetState(prefix + "_stop", true);

                shortcuts.AttachToShortcut(prefix + "_loop_mode_toggle", OnToggleLoopTriggered);
                shortcuts.AttachToShortcut(prefix + "_autoplay_mode_toggle", OnAutoPlayTriggered);

                shortcuts.AttachToShortcut(prefix + "_record", OnRecordChannelTriggered);

                shortcuts.AttachToShortcut(prefix + "_grab_still", OnGrabChannelTriggered);

                shortcuts.AttachToShortcut(prefix + "_add_media", OnAddMediaChannelTriggered);
                
                // Gain
                for (int j = 0; j < _App.AudioControlConfiguration.Input[i].AudioLevel.Count; j++)
                {
                        // Gain shortcuts end in "_gain_j" where j indexes the channel's AudioLevel
                        // list; OnGainShortcutTriggered parses that trailing number back.
                        shortcuts.AttachToShortcut(prefix + string.Format("_gain_{0}", j), OnGainShortcutTriggered);
                        // Seeds the shortcut with the current stored level, which is a ratio,
                        // while triggers deliver decibels that are converted with ToRatio.
                        shortcuts.SetState(prefix + string.Format("_gain_{0}", j), _App.AudioControlConfiguration.Input[i].AudioLevel[j]);
                }
            } // end for
        } // end method initialized()

        public ShortcutManager(RemoteCaptureWindow window)
        {
            _App = window.theApp;
            _Window = window;
        }

        /// <summary>
        /// Removing before adding keeps a single Closed handler if Initialize is called more than
        /// once.
        /// </summary>
        public void Initialize()
        {
            _Window.Closed -= OnWindowClosed;
            _Window.Closed += OnWindowClosed;

            initialized();
        } // end method Initialize()

        public RemoteCaptureApp theApp { get { return _App; }}
        public RemoteCaptureWindow theWindow { get { return _Window; } }

        public static string InputPrefixFormat
        {
            get { return _InputPrefixFormat; }
        }
        // Closed (event)
        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Handlers check these for null, so shortcuts arriving after close are ignored.
            _Window = null;
            _App = null;
        } // end method OnWindowClosed(object, EventArgs)

        public void StartStopRecording(bool record, int channel = -1)
        {
            // Not using Shortcuts.SetState here as the record shortcut need to be
            // toggled only when the recording has been successfully started/stopped
            // and doing so at the Button.Click level will toggle the shortcut indicator
            // state even when the recording has not been started/stopped.
            // Refer Shortcut.OnValueChanged(string, bool).

            if (_App.UsingNDIRecorder)
                StartStopNDIRecord(record, channel);
            else
                StartStopNetworkOutputRecord(record, channel);
        }


        /// <summary>
        /// Sets the record flag inside a change block and repeats until the owner accepts the
        /// change, so the edit is reapplied if ChangedAndSync reports failure.
        /// </summary>
        private void StartStopNetworkOutputRecord(bool record, int channel = -1)
            {
                using (RootViewModel.ChangeBlock change =
                    new RootViewModel.ChangeBlock(_App.RecordConfiguration))
                {
                        do
                        {
                            // Only recorders that can record and have a non-empty path are
                            // touched; others are skipped without notice.
                            if (channel >= 0)
                            {
                                // Channel specific shortcut triggered. Toggle the record state for this
                                // recorder alone.
                                if ((_App.RecordConfiguration.Recorders[channel].CanRecord) &&
                                    (_App.RecordConfiguration.Recorders[channel].Path != string.Empty))
                                {
                                    _App.RecordConfiguration.Recorders[channel].IsRecording = record;
                                }                                
                            }
                            else
                            {
                                // All channels shortcut triggered. Toggle the record state for all recorders
                                for (int i = 0; i < _App.RecordConfiguration.Recorders.Count; i++)
                                {
                                    if ((_App.RecordConfiguration.Recorders[i].CanRecord) &&
                                        (_App.RecordConfiguration.Recorders[i].Path != string.Empty))
                                    {
                                        _App.RecordConfiguration.Recorders[i].IsRecording = record;
                                    }
                                }
                            }
                    } while (!_App.RecordConfiguration.Owner.ChangedAndSync(change));
                } // end using
            }


        /// <summary>
        /// The lock serialises start and stop across shortcut triggers so the active-recorder count
        /// stays consistent with the stop that follows.
        /// </summary>
        private void StartStopNDIRecord(bool record, int channel = -1)
            {
                lock (_RecordLock)
                {
                    if (channel >= 0)
                    {
                        // Channel specific shortcut triggered. Toggle the record state for this
                        // recorder alone.
                        if ((_App.NDIRecorderList[channel].NDIRecordModel.CanRecord) &&
                            (_App.NDIRecorderList[channel].NDIRecordModel.RecordPath != string.Empty))
                        {
                            if (record)
                            {
                                _App.NDIRecorderList[channel].StartRecording();
                            }
                            else
                            {
                                // Get the list of recorders actually recording before stopping the recording.
                                List<NDIRecorder> activeRecorders = _App.NDIRecorderList.FindAll(x => x.NDIRecordModel.IsRecording);
                                // Counted before stopping; after StopRecording the channel would
                                // no longer appear as recording.
                                bool isLastRecorderActive = false;

                                // If the recorder we are about to stop is the only active recorder we
                                // have to manually toggle the shortcut 'Record All' channels to match the original
                                // state of this channel. This is because, if the channel shortcut had been used
                                // to start recording 'Record All' might not have been ON to begin with.
                                if (activeRecorders != null)
                                {
                                    isLastRecorderActive = (activeRecorders.Count == 1);
                                }

                                _App.NDIRecorderList[channel].StopRecording();

                                if (isLastRecorderActive)
                                {
                                    Shortcuts e = Shortcuts.GetShortcuts();
                                    e.SetState("record_all", false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // All channels shortcut triggered. Toggle the record state for all recorders
                        for (int i = 0; (i < _App.NDIRecorderList.Count); ++i)
                        {
                            if ((_App.NDIRecorderList[i].NDIRecordModel.CanRecord) && (_App.NDIRecorderList[i].NDIRecordModel.RecordPath != string.Empty))
                            {
                                // Built with the same "inputN" naming as InputPrefixFormat, so
                                // index 0 maps to "input1_record".
                                string channelShortcutName = "input" + (i + 1).ToString() + "_record";

                                if (record)
                                {
                                    _App.NDIRecorderList[i].StartRecording();
                                    // Since we know at this point that recorder is started, 
                                    // toggle the channel shortcut alone.
                                    Shortcuts.GetShortcuts().SetState(channelShortcutName, true);
                                }
                                else
                                {
                                    _App.NDIRecorderList[i].StopRecording();
                                    Shortcuts.GetShortcuts().SetState(channelShortcutName, false);
                                }
                            }
                        }
                    }
                }
            }
        /// <summary>
        /// Grabs a still image of the given channel's output to the configured grab path.
        /// </summary>
        public void GrabStill(int channel)
        {

            // channel indexes the outputs, the input view models and the source controllers alike,
            // so all three lists must share ordering.
            Output output = _App.NetworkOutputConfiguration.Outputs  [channel];
            string fileName = _Window.ExternalInputViewModels[channel].GrabFileName;
            
            //We reach here when the user has not expanded the controls to set filename. Use output id in that case
            if (string.IsNullOrEmpty(fileName))
            {
               fileName = output.Id;
            } // end if

            // An empty path means no grab folder is set; the user is warned and nothing is
            // grabbed.
            string saveTo = _Window.GetGrabPath(channel, fileName, false);

            if (string.IsNullOrEmpty(saveTo))
            {
                _Window.ShowGrabPathNotSetWarningDialog(output.Id);
                return;
            }

            string sourceAddress = string.Empty;
            string sourceName = string.Empty;
            object currentSource = _App.ExtInputVideoSourceControllerList[channel].CurrentExternalSource;
            
            if (currentSource != null)
            {
                // Exact type match, so subclasses of these models grab nothing.
                if (currentSource.GetType() == typeof(NDISourceModel))
                {
                    var source = currentSource as NDISourceModel;

                    sourceAddress = (source.Type == Services.Interfaces.Entities.TypeEnum.NDI) ? source.URL : "127.0.0.1:" + output.PortNum.ToString();
                    sourceName = (source.Type != Services.Interfaces.Entities.TypeEnum.NDI) ? output.Name : source.Name;
                }
                else if (currentSource.GetType() == typeof(ExternalInputModel) || currentSource.GetType() == typeof(MediaFileModel))
                {
                    sourceAddress = "127.0.0.1:" + output.PortNum.ToString();
                    sourceName = output.Name;
                }
                                
                _Window.SetNetworkSnapShotFC4Settings(sourceAddress, sourceName, saveTo);
            }
        }
        public void OnSelectWorkspace(string tag)
        {
            // Selection and the refresh both wait until input workspaces exist.
            if (_Window.InputWorkspaces == null)
            {
                return;
            } // end if

            List<RemoteCapture.Workspaces.WorkspaceBase>.Enumerator enumerator = _Window.InputWorkspaces.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    RemoteCapture.Workspaces.WorkspaceBase current = enumerator.Current;
                    // Matches the first workspace whose tag text equals tag; with no match nothing
                    // is switched but the refresh below still runs.
                    if (!(tag != current.Tag.ToString()))
                    {
                        current.IsPrimaryWorkspace = (true);
                        _Window.PrimaryInputContainer.Content = (current);
                        break;
                    }
                } // end while
            }
            finally
            {
                ((IDisposable)enumerator).Dispose();
            } // end finally

            // Since we are calling Grid.Reset() (via DeferRefresh()) on 
            // both the primary and secondary input grids which restores 
            // layouts from settings file, we need to make sure that we 
            // do not preserve any fullscreen previews.
            _Window.ShowFullFramePreview = false;

            // NOTE: Always defer the refresh to avoid retaining
            //       the current layout.
            _Window.DeferRefresh(100);
        } // end method OnSelectWorkspace(string)

        /// <summary>
        /// Returns -1 for null, empty, or unknown names.
        /// </summary>
        public int GetInputChannelIndex(string name)
        {
            int channel = -1;
            if (string.IsNullOrEmpty(name))
            {
                return channel;
            } // end if

            // The prefix is the name up to its first "_", e.g. "input10" from "input10_play".
            string prefix = name.Split('_')[0];
            for (int i = 0; i < _InputChannelPrefixes.Count; ++i)
            {
                if (prefix == _InputChannelPrefixes[i])
                {
                    channel = i;
                    break;
                } // end if
            } // end for

            return channel;
        } // end method GetInputChannelIndex(string)

        /// <summary>
        /// Reads the last character of the second "_" part, or of the whole name, as a 1-based
        /// channel; only a single digit is considered.
        /// </summary>
        public bool FindInputChannelIndex(string name, out int channel)
        {
            channel = -1;
            if (string.IsNullOrEmpty(name))
            {
                return false;
            } // end if

            string numPart = null;
            var parts = name.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            if ((parts != null) && (parts.Length > 1))
            {
                numPart = parts[1];
            } // end if

            if (numPart != null)
            {
                name = numPart;
            } // end if

            int val;
            if (!int.TryParse(name.Substring(name.Length - 1, 1), out val))
                return false;

            // Digits outside 1..NumInputs are rejected, so "input0_x" fails.
            if ((val <= 0) || (val > _App.NumInputs)) return false;
            channel = (val - 1);
            return (channel >= 0);
        } // end method FindInputChannelIndex(string, out int)

        /// <summary>
        /// Decibels to amplitude ratio: 0 dB gives 1.0, -20 dB gives 0.1, +6 dB about 2.0.
        /// </summary>
        public double ToRatio(double dB)
        {
            return (Math.Pow(10.0, dB * 0.05));
        }

        public double ToDecibels(double ratio)
        {
            // Zero would give negative infinity from Log10, so it is clamped to -60 dB.
            if (ratio == 0.0)
            {
                return -60;
            }

            // Ratio 0.5 gives about -6 dB. Negative ratios produce NaN.
            return (20 * Math.Log10(ratio));
        }

        private void OnGainShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            if ((e.Value == null) || (_Window == null) || (_App == null)) return;
            // Extract the channel index from the shortcut name
            var channelIndex = GetInputChannelIndex(e.ShortcutName);
            if (channelIndex < 0 || channelIndex >= _App.AudioControlConfiguration.Input.Count)
                return;

            var inputStream = _App.AudioControlConfiguration.Input[channelIndex];
            if (inputStream == null) return;

            // The trailing part after the last "_" is the gain slot, e.g. "input2_gain_1" gives
            // slot 1 on channel index 1.
            string value = e.ShortcutName.Split('_').Last();
            int val = -1;
            if (!int.TryParse(value, out val)) return;

            if ((val < 0 || val >= inputStream.AudioLevel.Count)) return;

            // e.Value must be a boxed double; another numeric type throws on this unbox.
            var gain = ToRatio((double)e.Value);
            inputStream.AudioLevel[val] = (float)gain;
            Shortcuts e1 = Shortcuts.GetShortcuts();
            // The shortcut keeps the decibel value, while the stored level is the ratio.
            e1.SetState(e.ShortcutName, (e.Value));
            
        }

        private void OnAddMediaChannelTriggered(object sender, ShortcutEventArgs e)
            {
                if (!(e.Value is string)) return;
                if ((_Window == null) || (_App == null)) return;
                // Extract the channel index from the shortcut name
                var channelIndex = GetInputChannelIndex(e.ShortcutName);
                if (channelIndex < 0 || channelIndex >= _App.ExtInputVideoSourceControllerList.Count)
                    return;

            var controller = _App.ExtInputVideoSourceControllerList[channelIndex];
            if (controller == null) return;

            // e.Value holds one or more paths joined by "|".
            var mediaPath = (e.Value as string).Split('|', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < mediaPath.Length; i++)
                {
                    var path = mediaPath[i];
                    // A duplicate or empty path ends the whole loop, so later paths in the same
                    // value are not added.
                    if (string.IsNullOrEmpty(path)) return;

                    if (controller.ExtInputVM.ExtInSourceList == null) return;
                    bool IsPresent = controller.ExtInputVM.ExtInSourceList.Any<ExternalSourceModel>(
                                   elem => elem is MediaFileModel &&
                                   (elem as MediaFileModel).Path.Equals(path, StringComparison.OrdinalIgnoreCase) == true);
                    // Check the media hasn't been added to the external source list already
                    if (IsPresent)
                        return;

                    var player = _App.PlaybackSettings.Players[controller.SwitcherIn];

                    controller.ExtInputVM.ExtInSourceList.Add(new MediaFileModel(path));
            }

                // The last entry is selected only if it is a media file, so the newest added file
                // becomes current.
                if (controller.ExtInputVM.ExtInSourceList.Last() is MediaFileModel)
                {
                    controller.CurrentExternalSource = controller.ExtInputVM.ExtInSourceList.Last();
                    _Window.RemoveMediaFileIfNecessary(controller.ExtInputVM.ExtInSourceList);
                }
        }

        private void OnSelectWorkspaceTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is string))
            {
                return;
            } // end if

            if (_Window == null)
            {
                return;
            }
            // The workspace tag is in the format "workspace_n" where n is
            // an integer. This strips the prefix part and just passes the
            // tag suffix to the workspace handler.
            string tag = (e.Value as string).Remove(0, (e.Value as string).IndexOf('_') + 1);
            if (!string.IsNullOrEmpty(tag))
            {
                OnSelectWorkspace(tag);
            } // end if
        } // end method OnSelectWorkspaceTriggered(object, ShortcutEventArgs)

        // Stop (event)
        private void OnStopTriggered(object sender, ShortcutEventArgs e)
        {
if ( _App != null && _Window != null )
            {
                int channel = GetInputChannelIndex(e.ShortcutName);
                if (channel < 0)
                {
                    return;
                }

                if (channel >= _App.PlaybackControllerList.Count )
                {
                    return;
                }

                PlaybackController pc = _App.PlaybackControllerList[channel];
                if (pc == null)
                {
                    return;
                } // end if

                using (RootViewModel.ChangeBlock change =
                    new RootViewModel.ChangeBlock(pc.Player.Owner))
                {
                    do
                    {
                        // Stop on a playing player stops it; on a stopped player it recues
                        // instead.
                        if (pc.Player.State.IsPlaying)
                        {
                            pc.Player.Stop = true;
                        }
                        else
                        {
                            pc.Player.Recue = true;
                        }
                    } while (!pc.Player.Owner.ChangedAndSync(change));
                } // end using
            }
        } // end method OnStopTriggered(object, ShortcutEventArgs)

        // Play (event)
        private void OnPlayTriggered(object sender, ShortcutEventArgs e)
        {
            if ( _App != null && _Window != null )
             {
                int channel = GetInputChannelIndex(e.ShortcutName);
                if (channel < 0)
                {
                    return;
                }

                if (channel >= _App.PlaybackControllerList.Count )
                {
                    return;
                }

                PlaybackController pc = _App.PlaybackControllerList[channel];
                if (pc == null)
                {
                    return;
                } // end if

                using (RootViewModel.ChangeBlock change =
                    new RootViewModel.ChangeBlock(pc.Player.Owner))
                {
                    do
                    {
                        pc.Player.Play = true;
                    } while (!pc.Player.Owner.ChangedAndSync(change));
                } // end using
            }
        } // end method OnPlayTriggered(object, ShortcutEventArgs)

        // Autoplay (event)
        private void OnAutoPlayTriggered(object sender, ShortcutEventArgs e)
        {
            if ( _App != null && _Window != null )
             {
                int channel = GetInputChannelIndex(e.ShortcutName);
                if (channel < 0)
                {
                    return;
                }

                if (channel >= _App.PlaybackControllerList.Count )
                {
                    return;
                }

                PlaybackController pc = _App.PlaybackControllerList[channel];
                if (pc == null)
                {
                    return;
                } // end if

                using (RootViewModel.ChangeBlock change =
                    new RootViewModel.ChangeBlock(pc.Player.Owner))
                {
                    do
                    {

                        // A null value toggles the current state; any other value is converted to
                        // bool and applied directly.
                        bool autoPlay = pc.IsAutoPlayEnabled;
                        if (e.Value == null)
                        {
                            autoPlay = !autoPlay;
                        }
                        else
                        {
                            autoPlay = (Convert.ToBoolean(e.Value));
                        } // end if

                        pc.IsAutoPlayEnabled = (autoPlay);
                        Shortcuts e1 = Shortcuts.GetShortcuts();
                        e1.SetState(e.ShortcutName, autoPlay);

                    } while (!pc.Player.Owner.ChangedAndSync(change));
                } // end using
            }
        } // end method OnAutoPlayTriggered(object, ShortcutEventArgs)
        
        // Loop (event)
        private void OnToggleLoopTriggered(object sender, ShortcutEventArgs e)
        {
            if ( _App != null && _Window != null )
             {
                int channel = GetInputChannelIndex(e.ShortcutName);
                if (channel < 0)
                {
                    return;
                }

                if (channel >= _App.PlaybackControllerList.Count )
                {
                    return;
                }

                PlaybackController pc = _App.PlaybackControllerList[channel];
                if (pc == null)
                {
                    return;
                } // end if

                using (RootViewModel.ChangeBlock change =
                    new RootViewModel.ChangeBlock(pc.Player.Owner))
                {
                    do
                    {

                        // A null value toggles; otherwise the value sets loop explicitly.
                        bool loopOn = pc.Player.Loop;
                        if (e.Value == null)
                        {
                            loopOn = !loopOn;
                        }
                        else
                        {
                            loopOn = (Convert.ToBoolean(e.Value));
                        } // end if

                        // Sync the player and playback loop states
                        pc.Player.Loop = (loopOn);
                        // Player and controller loop flags are kept equal so they do not diverge.
                        pc.IsLoopEnabled = (loopOn);

                        Shortcuts e1 = Shortcuts.GetShortcuts();
                        e1.SetState(e.ShortcutName, loopOn);

                    } while (!pc.Player.Owner.ChangedAndSync(change));
                } // end using
            }
        } // end method OnToggleLoopTriggered(object, ShortcutEventArgs)

        private void OnGrabChannelTriggered(object sender, ShortcutEventArgs e)
        {
            int channel = -1;
            if (e.Value != null)
            {
                // A non-null value must be a boxed int channel index, or this cast throws.
                channel = (int) e.Value;
            }
            else
            {
                channel = GetInputChannelIndex(e.ShortcutName);
            } // end if

            // _App is not null-checked here, so a grab after window close throws.
            if ((channel >= 0) && (channel < _App.NetworkOutputConfiguration.Outputs.Count))
            {
                GrabStill(channel);
            } // end if
        } // end method OnGrabChannelTriggered(object, ShortcutEventArgs)

        private void OnRecordChannelTriggered(object sender, ShortcutEventArgs e)
        {
            bool? record = (e.Value as bool?);
            if ( record.HasValue )
            {
                if ( _App != null && _Window != null )
                {
                    int channel = GetInputChannelIndex(e.ShortcutName);
                    // Bounds are checked against the NDI recorder list even when network output
                    // recording is in use.
                    if ((channel >= 0) && (channel < _App.NDIRecorderList.Count))
                    {
                        StartStopRecording(record.Value, channel);

                        // NOTE:
                        // The enclosing shortcut checks for the airlock state,
                        // performs the command only if the airlock is within
                        // the triggered state and then inverts the state. To
                        // visually represent this in the UI (and maintain the
                        // event flow) we need to make sure that the 'Value' is
                        // always the complement of the state used to initiate
                        // the shortcut.
                        // Note that we toggle the state AFTER starting/stopping
                        // the recording and do NOT do so in the input frame 
                        // UI Button Event handler to avoid toggling when the
                        // command cannot be successfully completed
						// because no file destination was selected.
						Shortcuts e1 = Shortcuts.GetShortcuts();
                        e1.SetState(e.ShortcutName, (record));
                    } // end if
                } // end if
            } // end if
        } // end method OnRecordChannelTriggered(object, ShortcutEventArgs)

        // Record (event)
        private void OnRecordTriggered(object sender, ShortcutEventArgs e)
        {
            bool? record = (e.Value as bool?);
            if ( record.HasValue )
            {
                if ( _App != null && _Window != null )
                {
                    // Only when starting: if any recorder lacks a model or path, the warning is
                    // shown and recording proceeds when the dialog result is true or null.
                    if (!_App.NDIRecorderList.All(o => o.NDIRecordModel != null && o.NDIRecordModel.RecordPath != string.Empty ) && record.Value)
                    {
                        if (_Window.ShowRecordPathNotSetWarningDialog(-1).GetValueOrDefault(true))
                        {
                            StartStopRecording(record.Value);
                        }
                    }
                    else
                    {
                        StartStopRecording(record.Value);
                    }

                    // NOTE:
                    // The enclosing shortcut checks for the airlock state,
                    // performs the command only if the airlock is within
                    // the triggered state and then inverts the state. To
                    // visually represent this in the UI (and maintain the
                    // event flow) we need to make sure that the 'Value' is
                    // always the complement of the state used to initiate
                    // the shortcut.
                    // Note that we toggle the state AFTER starting/stopping
                    // the recording and do NOT do so in the input frame 
                    // UI Button Event handler to avoid toggling when the
                    // command cannot be successfully completed
					// because no file destination was selected.
					Shortcuts e1 = Shortcuts.GetShortcuts();
                    e1.SetState(e.ShortcutName, (record.Value));
                } // end if
            } // end if
        } // end method OnRecordTriggered(object, ShortcutEventArgs)
    } // end class
} // end namespace
