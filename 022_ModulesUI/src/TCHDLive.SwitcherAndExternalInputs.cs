/*
 * Connects the switcher panes to the rest of the main window and builds the controllers for
 * external video and audio inputs. OnSwitcherLoaded runs its body once. It hooks input-change and
 * DDR playlist events, then a background task waits until every switcher view model has finished
 * setup and moves back to the UI thread to start the XML refresh.
 * Switcher_SwitcherViewModelsCreated attaches pane-mode and undo/redo handlers to each view model.
 * InitExternalSourceControllers reads input counts from settings, pads the stored configurations
 * to match, creates one controller per input, attaches the source-change handlers and builds the
 * tally map and XML.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.AudioMixer;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR;
using Components.UI.Ext;
using Components.UI.IsoMonitors;
using Components.UI.LiveStory;
using Components.UI.Macros;
using Components.UI.RemoteStreaming;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.StreamUpdate;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.WebBrowser;
using Components.UI.WindowedControls;
using Components.UI.Record;
using Modules.UI.Shortcut_Delegates.NxGenCS;
using Framework.Licensing;
using Framework.Publishing;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.CombineVideo;
using Framework.UI.Video.External;
using Framework.UI.Video.Switcher;
using Framework.UI.Video.Switcher.InputPriority;
using FrameWork.Versions.Base.CLR;
using Input = Framework.UI.Video.External.Input;
using FrameWork.Win32Utilities;
using Microsoft.Win32;
using System.Windows.Input;
using Modules.UI.Shortcut_Delegates;
using Components.UI.PTZ;
using Services = Components.UI.Services;
using Components.UI.Shortcuts;
using static Components.UI.Controls.ControlsHelper;
using Components.UI.Controls.Utilities;
using System.Runtime.CompilerServices;
using Shortcuts = Components.UI.Shortcuts.Shortcuts;
using RefreshReqComingFrom = Components.UI.Ext.RefreshReqComingFrom;
namespace Modules.UI
{
    public partial class TCHDLive : Window, Components.UI.VideoControls.I_PreviewHandler,
        Components.UI.CG.ITitleEditOwner, Components.UI.Macros.IMacroVarsDatalink,
        IShortcutProvider,
        ITCHDLiveService, IExtApp, IHasSwitcherHwnd

    {

        #region ExternalControllers


        #endregion External Stuff

        public void OnSwitcherLoaded()
        {
            // The m_SwitcherLoaded guard makes repeat calls do nothing, so the event subscriptions
            // below are added only once.
            if (!m_SwitcherLoaded)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP OnSwitcherLoaded Started", "STARTUP");
                process_Incoming_MainANDPreview_Changes.InputChanged +=
                    new EventHandler<InputChangedArgs>(InputsChanged);

                // The auto-play processor is created before the DDR loop because its
                // DDRNearEndOfPlaylist handler is attached to every DDR's NearEndOfPlaylist event.
                CreateProcessAutoPlayIfNecessary();
                // On HLC100 units the DDRs come from the input config panel; otherwise they come
                // from the lower tab pane's DDR list.
                if (_isHLC100)
                {
                    InputConfigPanel.ListOfDDRHLC.ForEach(ddR =>
                    {
                        ddR.NearEndOfPlaylist += processAutoPlay.DDRNearEndOfPlaylist;
                    });
                }
                else
                {
                    m_LowerTabPane.DdrList.Select(x => x.Ddr).ForEach(ddR => {
                        ddR.NearEndOfPlaylist += processAutoPlay.DDRNearEndOfPlaylist;
                    });
                }
                m_SwitcherLoaded = true;
                Components.UI.Switcher.Switcher.ModuleRefresh += OnSwitcherRefresh;
                // Polling runs off the UI thread so the window keeps loading while the switcher
                // panes finish their own setup.
                System.Threading.Tasks.Task.Run(() =>
                {

                    // Waits in 25 ms steps until MePane exists and every entry in the view-model
                    // list is non-null and reports SwitcherViewModelFinishedSetup; any null entry
                    // keeps the loop going.
                    while (MePane == null || !Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.All(vi_switpane => vi_switpane != null && vi_switpane.SwitcherViewModelFinishedSetup))
                    {
                        Thread.Sleep(25);
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP OnSwitcherLoaded Sleeping", "STARTUP");
                    }


                    // The switcher statics are changed on the window's dispatcher, after all panes
                    // are ready, so the XML refresh sees fully built view models.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        Components.UI.Switcher.Switcher.StartCheckingRefCount = true;
                        Components.UI.Switcher.Switcher.SendXMLRefresh();
                        // If a refresh was already requested but loading has not been marked
                        // finished, FinishedSwitcherLoading is queued at ApplicationIdle so it
                        // runs after the pending higher-priority dispatcher work.
                        if (!Components.UI.Switcher.Switcher.bFinishedLoading && Components.UI.Switcher.Switcher.RefreshAlreadyCalled)
                        {
                            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                Components.UI.Switcher.Switcher.FinishedSwitcherLoading();
                            }), DispatcherPriority.ApplicationIdle);

                        }
                    }));
                });
                // ApplyTemplate forces the button's template to be built, so Template.FindName can
                // find the named progress bar on the next line.
                ME_Pane_Expander_Button.ApplyTemplate();
                // The expander button's memory bar is bound one-way to GPUMemory1's Value; the
                // collapser button below uses GPUMemory2. If a template has no part named
                // SwitcherMem_Progress_B, its binding is skipped.
                var progressBar_Indicator = ME_Pane_Expander_Button.Template.FindName("SwitcherMem_Progress_B", ME_Pane_Expander_Button) as ProgressBar;
                if (progressBar_Indicator != null)
                {
                    var binding_GPUMemory0 = new Binding("Value");
                    binding_GPUMemory0.Mode = BindingMode.OneWay;
                    binding_GPUMemory0.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    binding_GPUMemory0.Source = Components.UI.Switcher.Switcher.GPUMemory1;
                    progressBar_Indicator.SetBinding(ProgressBar.ValueProperty, binding_GPUMemory0);
                }

                ME_Pane_Collapser_Button.ApplyTemplate();
                progressBar_Indicator = ME_Pane_Collapser_Button.Template.FindName("SwitcherMem_Progress_B", ME_Pane_Collapser_Button) as ProgressBar;
                if (progressBar_Indicator != null)
                {
                    var binding_GPUMemory0 = new Binding("Value");
                    binding_GPUMemory0.Mode = BindingMode.OneWay;
                    binding_GPUMemory0.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    binding_GPUMemory0.Source = Components.UI.Switcher.Switcher.GPUMemory2;
                    progressBar_Indicator.SetBinding(ProgressBar.ValueProperty, binding_GPUMemory0);
                }

                // The setting is compared case-insensitively, so "True" and "TRUE" also turn on
                // the NxGenCS surface setup.
                if (string.Equals(FrameWork.Versions.CLR.Access.Setting("/surface/uses_nxgencs"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    // For each surface in the connection's FlexCSList, a config message is sent if
                    // it is not connected, and a keys message is sent if its mapping is not set. A
                    // surface can receive both.
                    Components.UI.Controls.Utilities.LazySingleton<NDItoSurfaceConnection>.Instance.FlexCSList.Keys.ForEach(iflexCS =>
                    {
                        if (!iflexCS.IsConnected)
                        {
                            ProcessOutgoingMsgs.ProcessOutgoingMessage(iflexCS,
                                ProcessOutgoingMsgs.MsgType.config, 0, null);
                        }

                        if (!iflexCS.IsMappingSet)
                        {
                            ProcessOutgoingMsgs.ProcessOutgoingMessage(iflexCS,
                                ProcessOutgoingMsgs.MsgType.keys, 0, null);
                        }
                    });
                }
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP OnSwitcherLoaded Completed", "STARTUP");
            }
        }

        private void OnSwitcherRefresh(object? sender, EventArgs e)
        {
            // Every DDR in the lower tab pane re-sends its output whenever the switcher module
            // refreshes.
            foreach (var item in m_LowerTabPane.DdrList.Select(x => x.Ddr))
            {
                item.RefreshOutput();
            }

        }


        public void OnTCHDDestroyed(Object sender, System.EventArgs e)
        {
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each mouse press anywhere in the window is passed to the LED control, if one exists.
            m_LEDControl?.UserClick();
        }

        private void OnPreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The position is taken relative to the application's main window, so the LED control
            // gets window coordinates rather than coordinates of the element under the mouse.
            var mousePos = e.GetPosition(System.Windows.Application.Current.MainWindow);
            m_LEDControl?.MouseMove(mousePos);
        }


        private void Switcher_SwitcherViewModelsCreated(object sender, EventArgs e)
        {
            // Any change in a switcher pane's mode updates the ISO monitors.
            Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.ForEach(switModel =>
            {
                switModel.SwitcherPaneModeChanged +=
                    (s, e) =>
                    {
                        this.UpdateIsoMonitors(e);
                    };
            });
            Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.ForEach(switMod =>
            {

                // Undo/redo changes only reach the toolbar after the switcher has finished
                // loading, and only from a view model connected to a switcher view. Events from
                // other view models are ignored.
                switMod.UndoRedoChanged +=
                    (s, e) =>
                    {
                        if (Components.UI.Switcher.Switcher.bFinishedLoading && switMod.ConnectedToSwitcherView)
                        {
                            // The button updates are marshalled to the UI thread because the event
                            // may be raised from another thread.
                            NetUtilities.BeginInvokeIfNecessary(new Action(() =>
                            {
                                // Mapping of actions to the two buttons: Disable turns both off,
                                // HideRedo enables only Redo, Undo enables only Undo, and UnDo
                                // enables both. Each button is written only when its state
                                // actually changes.
                                if (e.URA == UndoRedoChangedEventArgs.UndoRedoAction.Disable)
                                {
                                    if (Undo.IsEnabled)
                                        Undo.IsEnabled = false;
                                    if (Redo.IsEnabled)
                                        Redo.IsEnabled = false;
                                }
                                else if (e.URA == UndoRedoChangedEventArgs.UndoRedoAction.HideRedo)
                                {
                                    if (Undo.IsEnabled)
                                        Undo.IsEnabled = false;
                                    if (!Redo.IsEnabled)
                                        Redo.IsEnabled = true;
                                }
                                else if (e.URA == UndoRedoChangedEventArgs.UndoRedoAction.Undo)
                                {
                                    if (!Undo.IsEnabled)
                                        Undo.IsEnabled = true;
                                    if (Redo.IsEnabled)
                                        Redo.IsEnabled = false;
                                }
                                else if (e.URA == UndoRedoChangedEventArgs.UndoRedoAction.UnDo)
                                {
                                    if (!Undo.IsEnabled)
                                        Undo.IsEnabled = true;
                                    if (!Redo.IsEnabled)
                                        Redo.IsEnabled = true;
                                }
                            }));

                        }
                    };
            });
            var firstSwitcher = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.First();
            // Express mode is chosen from the layout. If Main_Switcher_Area has a SwitcherPaneView
            // child, the first view model runs in normal mode; otherwise it runs in express mode.
            if (firstSwitcher == null)
                return;

            var normalSwitcherView = Main_Switcher_Area.Children.OfType<SwitcherPaneView>().FirstOrDefault();

            if (normalSwitcherView != null)
            {
                firstSwitcher.TheSwitcherPaneData.IsExpressMode = false;
            }
            else
            {
                firstSwitcher.TheSwitcherPaneData.IsExpressMode = true;
            }
            
        }

        internal void SetupDelegateManager()
        {
            // The switcher view models are registered with the delegate manager only when the list
            // is non-empty. The PREVIZ view model is added as well when it exists.
            if (Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.Count != 0)
            {
                DelegateManager.AddSwitcher(Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.First());
                foreach (var switcherViewModel in Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels)
                {
                    DelegateManager.AddSwitcher(switcherViewModel);
                }
                if (Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel != null)
                {
                    DelegateManager.AddSwitcher(Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel);
                }
            }

            // The surface menu's audio and video menus get the same controller lists that
            // InitExternalSourceControllers builds, so surface menus and window show the same
            // inputs.
            if (DelegateManager.SurfaceMenu != null)
            {
                foreach (var audioMenu in DelegateManager.SurfaceMenu.Menus.OfType<AudioMenu>())
                {
                    audioMenu.AudioSourceControllers = ExtInputAudioSourceControllerList;
                }
                foreach (var videoMenu in DelegateManager.SurfaceMenu.Menus.OfType<VideoMenu>())
                {
                    videoMenu.VideoSourceControllers = ExtInputVideoSourceControllerList;
                }
            }
        }

        private void InitMacrosWindow()
        {
            if (m_MacrosInitialized == true)
                return;
        }
        public bool CreateMacroConfigurationEditor()
        {
            // The flag is set before the setting is checked. Any later call therefore returns
            // false, even if the first call created no editor.
            if (m_MacrosInitialized == true)
                return false;

            bool retval = false;
            m_MacrosInitialized = true;

            // This is an exact, case-sensitive comparison: only the string "true" selects the
            // legacy keyboard manager and skips the editor.
            if(FrameWork.Versions.CLR.Access.Setting("/features/use_legacykeyboard_manager") != "true")
            {
                retval = true;
                m_Editor = new MacrosExplorer();
                // The editor is owned by the native previews window when that handle is non-zero;
                // with a zero handle it is left without an owner.
                IntPtr hwndPreviews = (IntPtr)_TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;
                if (hwndPreviews != System.IntPtr.Zero)
                {
                    // Reflection writes the private _ownerHandle field of WPF's Window. This lets
                    // a native HWND act as the owner, which the public Owner property cannot do
                    // because it only accepts a WPF Window.
                    typeof(System.Windows.Window).InvokeMember(
                            "_ownerHandle",
                            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.SetField,
                            null,
                            m_Editor,
                            new object[] { hwndPreviews });
                }
            }
            return retval;
        }
        #region External Input Handling 

        private void InitExternalSourceControllers()
        {
            // The video and audio input lists are created only when both are null, so a second
            // call adds controllers to the existing lists.
            if (m_ExtInputVideoSourceControllerList == null && m_ExtInputAudioSourceControllerList == null)
            {
                m_ExtInputVideoSourceControllerList = new List<ExternalInputSourceController>();
                m_ExtInputAudioSourceControllerList = new List<ExternalInputSourceController>();
            }

            if (m_ExtOutputAudioSourceControllerList == null)
            {
                m_ExtOutputAudioSourceControllerList = new List<ExternalOutputSourceController>();
            }

            if (!String.IsNullOrEmpty(FrameWork.Versions.CLR.Access.Setting("/external_inputs/num_video_inputs")))
            {
                // int.TryParse sets the count to 0 when the text is not a number. An unreadable
                // setting therefore yields no video inputs, while a missing or empty setting
                // leaves the field unchanged.
                int.TryParse(FrameWork.Versions.CLR.Access.Setting("/external_inputs/num_video_inputs"), out m_num_video_inputs);    
            }

            if (!String.IsNullOrEmpty(FrameWork.Versions.CLR.Access.Setting("/external_inputs/num_audio_inputs")))
            {
                int.TryParse(FrameWork.Versions.CLR.Access.Setting("/external_inputs/num_audio_inputs"), out m_num_audio_inputs);
            }

            if (!String.IsNullOrEmpty(FrameWork.Versions.CLR.Access.Setting("/external_inputs/timecode_index")))
            {
                int.TryParse(FrameWork.Versions.CLR.Access.Setting("/external_inputs/timecode_index"), out m_timecode_index);
            }
            if (m_combineVideoConfiguration == null)
            {
                m_combineVideoConfiguration = new Configuration(@"CombineVideo.configuration");
            }
            // The combine-video configuration keeps two entries per video input; for example, 4
            // video inputs pad it to 8 entries. Extra entries are never removed.
            int desired_inputs = m_num_video_inputs * 2;

            if (m_combineVideoConfiguration.Inputs.Count < desired_inputs)
            {
                // Default entries are added inside a change block. If ChangedAndSync does not
                // report success, the padding loop runs again before the block closes.
                using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(m_combineVideoConfiguration))
                {
                    do
                    {
                        while (m_combineVideoConfiguration.Inputs.Count < desired_inputs)
                        {
                            m_combineVideoConfiguration.AddDefaultItemToList("Inputs", null);
                        }
                    }
                    while (!m_combineVideoConfiguration.Owner.ChangedAndSync(change));
                }
            }

            if (m_switcherInputPriority == null)
            {
                m_switcherInputPriority = new InputPriority(@"Switcher.input_priority");
            }

            // The input-priority configuration is padded to one entry per video input, in the same
            // way as the combine-video configuration.
            if (m_switcherInputPriority.Inputs.Count < m_num_video_inputs)
            {
                using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(m_switcherInputPriority))
                {
                    do
                    {
                        while (m_switcherInputPriority.Inputs.Count < m_num_video_inputs)
                        {
                            m_switcherInputPriority.AddDefaultItemToList("Inputs", null);
                        }
                    }
                    while (!m_switcherInputPriority.Owner.ChangedAndSync(change));
                }
            }

            for (int vidInd = 0; vidInd < m_num_video_inputs; ++vidInd)
            {
                ExternalInputSourceController extInputSourceCont = new ExternalInputSourceController(this, vidInd, "Video", ExternalInputSourceController.ExtInModelType.Video, true, false);
                // Once one controller reports an AJA or Blackmagic Design source, the flag stays
                // true and later controllers skip this scan.
                if (!_hasBiDirectionalSDICard)
                {
                    var listSource = extInputSourceCont.ExtInputVM?.ExtInSourceList;
                    if (listSource != null)
                    {
                        // A source counts when it is a video source whose current input's
                        // manufacturer matches either name, ignoring case.
                        var countOfAJACards = listSource.Count(e =>
                        {
                            if (e.IsVideoSource && e is ExternalInputModel inputSourceModel && inputSourceModel is not null)
                            {
                                if (inputSourceModel.CurrentVideoInput is Input extInput && extInput is not null)
                                {
                                    return extInput.Manufacturer.Equals("aja", StringComparison.OrdinalIgnoreCase) || extInput.Manufacturer.Equals("blackmagic design", StringComparison.OrdinalIgnoreCase);
                                }

                                return false;

                            }

                            return false;
                        });
                        if (countOfAJACards > 0)
                            _hasBiDirectionalSDICard = true;
                    }
                }
                // HLC100 units have no act-as-alpha option. Other products enable it, and each
                // odd-numbered input restores its saved state from the session.
                if (FrameWork.Versions.CLR.Access.ProductType() == ProductType.HLC100)
                {
                    extInputSourceCont.ActAsAlphaBool = false;
                    extInputSourceCont.HasActAsAlpha = false;
                }
                else
                {
                    extInputSourceCont.ActAsAlphaBool = true;
                    if (vidInd % 2 != 0)
                    {
                        // For example, vidInd 3 reads the session attribute "Input3_ActAsAlpha";
                        // alpha is switched on only when its value is "true", ignoring case.
                        string actAsAlphaStr = string.Format("Input{0}_ActAsAlpha", vidInd);

                        string propValue = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute(actAsAlphaStr);

                        if (!String.IsNullOrEmpty(propValue))
                        {
                            if (String.Compare(propValue, "true", true) == 0)
                            {
                                extInputSourceCont.SetActAsAlpha(true);
                            }
                        }
                    }
                }
                m_ExtInputVideoSourceControllerList?.Add(extInputSourceCont);
            }

            // One format controller answers the video format responses for the whole list of video
            // input controllers.
            m_ExtInputVideoFormatController = new ExternalInputFormatController("UI|input|video|format:response", m_ExtInputVideoSourceControllerList);

            ExternalInputSourceController extInputAudioSourceCont = null;
            for (int audInd = 0; audInd < m_num_audio_inputs; ++audInd)
            {
                // The last two audio inputs are created disabled, or only the last one when
                // timecode_index is negative. For example, with 8 inputs and timecode_index 3, adj
                // is 2, so inputs 0 to 5 are enabled and 6 and 7 are disabled.
                int adj = 2;
                if (m_timecode_index < 0)
                {
                    --adj;
                }
                bool bEnable = (audInd < (m_num_audio_inputs - adj));

                extInputAudioSourceCont = new ExternalInputSourceController(this, audInd, "Audio", ExternalInputSourceController.ExtInModelType.Audio, bEnable, false);
                m_ExtInputAudioSourceControllerList.Add(extInputAudioSourceCont);
            }

            // The last audio controller created becomes the timecode controller; with zero audio
            // inputs this stays null.
            m_ExternalAudioTimeCodeController = extInputAudioSourceCont;
            if (m_TimecodeController == null)
            {
                m_TimecodeController = new TimecodeController(@"");
            }

            //// MAKE SURE THIS HAPPENS BEFORE WE ADD STUFF TO COMMAND MENUS IN CASE WE NEED TO REORDER FOR UI
            HandleExtInputVideoSourceChanges();
            HandleExtInputAudioSourceChanges();

            try
            {
                // A failure while building the tally map is logged and shown as a critical
                // notification, so the rest of the setup still runs.
                SetupHWExtInputs4Tally();
            }
            catch (System.Exception exH)
            {
                NotificationSystem.Instance.AddMessage("Exception Logged Setting up Tally.", PriorityLevel.Critical);
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(exH.ToString());
            }

            Shortcuts.GetShortcuts().AttachToShortcut("refresh_ndi_sources", (object source, ShortcutEventArgs args) =>
            {
                // The shortcut refreshes only the first video controller, marking the request as
                // internal; nothing happens when there are no video controllers.
                if (m_ExtInputVideoSourceControllerList != null)
                    if (m_ExtInputVideoSourceControllerList.Count > 0)
                        m_ExtInputVideoSourceControllerList[0].RefreshSourceList(RefreshReqComingFrom.Internal);
            });
        }
        private void SetupHWExtInputs4Tally() // throws
        {
            // Only the first video controller's source list is used to find hardware inputs for
            // tally.
            if (m_ExtInputVideoSourceControllerList != null)
            {
                ExternalInputSourceController hwNDIExtInputSourceCont = m_ExtInputVideoSourceControllerList.FirstOrDefault();
                if (hwNDIExtInputSourceCont != null && hwNDIExtInputSourceCont.ExtInputVM.ExtInSourceList != null)
                {
                    // Only hardware video sources that do not follow another source are kept.
                    var seq = hwNDIExtInputSourceCont.ExtInputVM.ExtInSourceList.Where(x => x != null && x.InputSourceType == InputSourceType.Hardware &&
                                                                                   x.IsFollow == false && x.IsVideoSource == true);
                    if (seq != null)
                    {
                        // The map is rebuilt on each call, keyed by switcher column index.
                        m_HW_ExternalInputModel = new Dictionary<int, ExternalSourceModel>();
                        foreach (var item in seq)
                        {
                            // A source is matched to an INPUT column whose Id equals the source
                            // name with spaces removed and upper-cased; for example, "Sdi 1"
                            // matches the column "SDI1".
                            Column col = m_ColumnList.FirstOrDefault(Col => Col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.INPUT &&
                            Col.Id.FastEquals(item.Name.Replace(" ", String.Empty).ToUpper()));
                            if (col != null)
                            {
                                // If two sources match the same column, the first one found is
                                // kept.
                                if (!m_HW_ExternalInputModel.ContainsKey(col.ColumnIndex))
                                {
                                    m_HW_ExternalInputModel.Add(col.ColumnIndex, item);
                                }
                            }
                        }
                    }
                }
                else
                {
                    NotificationSystem.Instance.AddMessage("SetupHWExtInputs4Tally() initialization failed.", PriorityLevel.Critical);
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SetupHWExtInputs4Tally() initialization failed.");
                }
            }

            // The tally XML has one row element per INPUT column, named row0, row1 and so on, each
            // with color 0. With 3 input columns this gives row0 to row2.
            int inputCount = m_ColumnList.CountOfType(Components.UI.Switcher.Interfaces.Constants.ColumnType.INPUT);
            string tallyRowString = "row";
            xeTally = new XElement("tally",
                Enumerable.Range(0, inputCount).Select(i => new XElement(tallyRowString + i.ToString(),
                    new XAttribute("color", 0))));
        }

        // Video
        private void HandleExtInputVideoSourceChanges()
        {
            // Each controller's current source is applied right away, before the change handler is
            // attached, so existing selections take effect without waiting for a change.
            for (int vidInd = 0; vidInd < m_ExtInputVideoSourceControllerList.Count; ++vidInd)
            {
                ExternalInputSourceController extInputSourceCont = m_ExtInputVideoSourceControllerList[vidInd];
                ProcessVideoSourceChanged(extInputSourceCont);

                // multiple P&Ps in popout windows get more handlers
                extInputSourceCont.SelectedSourceChanged -= OnVideoSourceChanged;
                // Removing the handler before adding it keeps exactly one subscription per
                // controller when this method runs again.
                extInputSourceCont.SelectedSourceChanged += OnVideoSourceChanged;
                // Filtering with a null second argument runs once at setup; it also runs again
                // after each later video source change.
                FilterBiDirectionalSources(extInputSourceCont, null);
            }
        }

        // Audio
        private void HandleExtInputAudioSourceChanges()
        {
            for (int audInd = 0; audInd < m_ExtInputAudioSourceControllerList.Count; ++audInd)
            {
                ExternalInputSourceController extInputSourceCont = m_ExtInputAudioSourceControllerList[audInd];

                // As with video, the current audio selection is applied before the change handler
                // is attached.
                ProcessAudioSourceChanged(extInputSourceCont);

                // multiple P&Ps in popout windows get more handlers
                extInputSourceCont.SelectedSourceChanged -= OnAudioSourceChanged;
                extInputSourceCont.SelectedSourceChanged += OnAudioSourceChanged;
            }
        }

        // Audio Output
        protected void HandleExtOutputAudioSourceChanges()
        {
            for (int audoutInd = 0; audoutInd < m_ExtOutputAudioSourceControllerList.Count; ++audoutInd)
            {
                ExternalOutputSourceController extOutputSourceCont = m_ExtOutputAudioSourceControllerList[audoutInd];
                // Each output controller's current source is applied before its handler is
                // re-attached. This covers only controllers already in
                // m_ExtOutputAudioSourceControllerList when the method runs.
                ProcessOutputAudioSourceChanged(extOutputSourceCont);

                // multiple P&Ps in popout windows get more handlers
                extOutputSourceCont.SelectedSourceChanged -= OnOutputAudioSourceChanged;
                extOutputSourceCont.SelectedSourceChanged += OnOutputAudioSourceChanged;
            }
        }

        private void OnVideoSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A sender of another type becomes null through the "as" cast before it reaches the
            // processing and filtering calls.
            ProcessVideoSourceChanged(sender as ExternalInputSourceController);

            FilterBiDirectionalSources(sender as ExternalInputSourceController, null);
        }

        private void OnAudioSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ProcessAudioSourceChanged(sender as ExternalInputSourceController);
        }

        private void OnOutputAudioSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ProcessOutputAudioSourceChanged(sender as ExternalOutputSourceController);
        }

        #endregion External Input Handling
    }
}
