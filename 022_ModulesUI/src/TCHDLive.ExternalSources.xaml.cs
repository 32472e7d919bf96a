/*
 * Reacts to changes in external input and output sources, and also handles config popups, the
 * media-pane splitter and keyboard focus for the main switcher window. When a video source
 * changes, the column flags are updated, the matching network-output hardware input is enabled or
 * disabled, and the paired audio controller's follow entries are synced. Both the video and audio
 * paths then pass through SetInputSourceComboFormatType. FilterBiDirectionalSources keeps SDI
 * input lists and output rows consistent on a bidirectional card. The splitter handlers share
 * GhostBorderPopup.VerticalOffset as a drag accumulator: start resets it, each drag delta adds to
 * it within limits, and finish applies it to MediaPane.Height and then zeroes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Interop;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using System.Linq;
using System;
using Framework.UI;
using System.Windows.Media.Animation;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video;
using System.Runtime.InteropServices;
using Components.UI.Ext;
using Components.UI.VideoControls.Entities;
using Components.UI.Services.Interfaces.Entities;
using Framework.UI.Video.External;
using Components.UI.Controls;
using System.Windows.Data;
using Components.UI.Services.Interfaces;
using Components.UI.Services.Interfaces.Services;
using Components.UI.IsoMonitors;
using Components.UI.Services;
using Framework.UI.Video.Switcher.InputPriority;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Shortcuts;
using static Framework.UI.Video.Switcher.InputPriority.Input;
using Modules.UI.OutputConfig;
using Components.UI.CG;
using Components.UI.StreamUpdate;

namespace Modules.UI
{
    public partial class TCHDLive : Window, I_PreviewHandler, ITitleEditOwner,
        Components.UI.Macros.IMacroVarsDatalink,
        Components.UI.Services.Interfaces.Entities.IShortcutProvider,
        Components.UI.Services.Interfaces.Services.ITCHDLiveService,
        Components.UI.Ext.IExtApp,
        Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd
    {
        /// <summary>
        /// Runs after a video input controller picks a new source. It returns early, touching
        /// nothing, when there is no source or the type is Off.
        /// </summary>
        private void ProcessVideoSourceChanged(ExternalInputSourceController video_ctrl)
        {
            // The same index selects the column, the NetoutHwInputs entry and the paired audio
            // controller, so all three lists must stay aligned per switcher input.
            int switcher_index = video_ctrl.SwitcherIn;
            object external_source = video_ctrl.CurrentExternalSource;
            InputSourceType input_type = video_ctrl.GetSelectedSourceType();
            if (external_source == null || input_type == InputSourceType.Off) return;

            Column col = m_ColumnList.GetColumnByColumnIndex(switcher_index);
            ExternalSourceModel ext_source_model = external_source as ExternalSourceModel;

            if (col is not null && ext_source_model is not null && ext_source_model.DisplayItemLabel is not null)
            {
                // The comparison is ordinal and case-sensitive, so only a label of exactly "Black"
                // marks the column as black.
                var isExternalSourceBlack = ext_source_model.DisplayItemLabel.Equals("Black");
                col.IsExternalSourceBlack = isExternalSourceBlack;
                col.IsExternalSourceCaptureApp = ext_source_model.IsCaptureApp;
                col.IsIpCameraSource = ext_source_model.IsIpCameraSource;

                // The change is signalled only after all three column flags are set, so listeners
                // read the new values.
                Components.UI.Switcher.Switcher.process_Incoming_Source_Changes?.TriggerSourceChange(eAllSwitcherSources.HasChanged);
            }

            // The flag is true only for a Hardware source that is neither a capture app nor an IP
            // camera. Every other type leaves it false, which disables the network-output hardware
            // input below.
            bool isFollowVideoInput = false;
            if (input_type == InputSourceType.ExternalNDI)
            {
                if (ext_source_model is not null && ext_source_model.Type == TypeEnum.Hardware)
                {
                    int hw_input_num = ext_source_model.LocalHardwareInNumber;
                }
            }
            else if (input_type == InputSourceType.Hardware)
            {
                if (!ext_source_model.IsCaptureApp && !col.IsIpCameraSource)
                {
                    isFollowVideoInput = true;
                }
            }

            // The argument is true on this video path; the audio path in ProcessAudioSourceChanged
            // passes false.
            video_ctrl.ProcessLatencyChanges(true);


            //update enable state
            if (switcher_index >= 0 && switcher_index < NetoutHwInputs.Count())
                NetoutHwInputs[switcher_index].IsEnabled = isFollowVideoInput;

            // The audio list can be shorter than the video inputs. An out-of-range index skips all
            // audio follow syncing and the combo-format update.
            if (switcher_index < 0 || switcher_index >= m_ExtInputAudioSourceControllerList.Count)
                return;
            ExternalInputSourceController audio_ctrl = m_ExtInputAudioSourceControllerList[switcher_index];

            if (audio_ctrl is null)
                return;

            //if input audio is set to follow this input video, also update the input audio's type (logic mimics swicher AudioSourceValueChanged
            if (audio_ctrl.ExtInputVM.ExtInSourceList.Count > 0)
            {
                // GetType equality keeps only entries whose runtime type is exactly
                // FollowInputModel, so subclasses are skipped, and only those marked IsFollow
                // count.
                List<ExternalSourceModel> audioFollowSources = audio_ctrl.ExtInputVM.ExtInSourceList.Where(x =>
                {
                    return x != null && x.GetType() == typeof(FollowInputModel) && x.IsFollow;
                })
                .ToList();
                // Only the first follow entry that points at this switcher index gets the new
                // video type; the break stops the loop there.
                for (int i = 0; i < audioFollowSources.Count; i++)
                {
                    FollowInputModel model = audioFollowSources[i] as FollowInputModel;
                    if (model != null && model.FollowingIndex == switcher_index)
                    {
                        model.InputSourceType = input_type;
                        break;
                    }
                }
            }

            // Slot 0 holds the followed video source. It is reassigned only when the reference
            // differs, or appended when the list is empty, so the list never grows past one entry
            // here.
            if (audio_ctrl.FollowedSourceSelections.Count > 0)
            {
                if (audio_ctrl.FollowedSourceSelections[0] != external_source)
                    audio_ctrl.FollowedSourceSelections[0] = external_source;
            }
            else
                audio_ctrl.FollowedSourceSelections.Add(external_source);

            // This runs after the follow model's InputSourceType update, so an audio source set to
            // Follow picks up the new video type when its combo format is chosen.
            ConfigureInputVideoConnectionType(video_ctrl);
            ConfigureInputAudioConnectionType(audio_ctrl);
        }

        /// <summary>
        /// Called with either an input controller or an output row. If both are given, the input
        /// controller wins. Nothing happens unless a bidirectional SDI card exists and the feature
        /// is enabled.
        /// </summary>
        private void FilterBiDirectionalSources(ExternalInputSourceController extInputSrc = null, OutputConfigRow currOutputRow = null)
        {
            if (!_hasBiDirectionalSDICard || !EnableBiDirectionalSDI)
                return;

            ExternalInputModel currSDIExternalInputModel = null;
            ExternalInputModel prevSDIExternalInputModel = null;

            if (extInputSrc is not null)
            {
                currSDIExternalInputModel = extInputSrc.CurrentExternalSource as ExternalInputModel;
                prevSDIExternalInputModel = extInputSrc.LastSelectedSource as ExternalInputModel;
            }
            else if (currOutputRow is not null)
            {
                currSDIExternalInputModel = currOutputRow.ExtOutVideoTeeController?.CurrentExternalSource as ExternalInputModel;
                prevSDIExternalInputModel = currOutputRow.ExtOutVideoTeeController?.LastSelectedSource as ExternalInputModel;
            }

            // Current and previous selections are compared so that a port freed by a change can be
            // re-enabled while the newly used one is blocked.
            Framework.UI.Video.External.Input currSDIInput = currSDIExternalInputModel?.ExtInput;
            Framework.UI.Video.External.Input prevSDIInput = prevSDIExternalInputModel?.ExtInput;

            // Each flag is true only when the manufacturer matches one of the two listed names,
            // ignoring case. A null input yields null, which fails the == true test and gives
            // false.
            var currInputVendor = currSDIInput?.Manufacturer.Equals("aja", StringComparison.OrdinalIgnoreCase) == true
                               || currSDIInput?.Manufacturer.Equals("blackmagic design", StringComparison.OrdinalIgnoreCase) == true;
            var prevInputVendor = prevSDIInput?.Manufacturer.Equals("aja", StringComparison.OrdinalIgnoreCase) == true
                               || prevSDIInput?.Manufacturer.Equals("blackmagic design", StringComparison.OrdinalIgnoreCase) == true;

            if (currInputVendor || prevInputVendor)
            {
                if (currOutputRow is not null)
                {
                    // Output ports are matched to input entries by name, with every "Out" replaced
                    // by "In". For example, "SDI Out 1" becomes "SDI In 1".
                    string currInputVideoSrcName = currSDIInput?.Name;
                    string prevInputVideoSrcName = prevSDIInput?.Name;

                    currInputVideoSrcName = currInputVideoSrcName?.Replace("Out", "In");
                    prevInputVideoSrcName = prevInputVideoSrcName?.Replace("Out", "In");
                    for (int i = 0; i < m_ExtInputVideoSourceControllerList.Count; i++)
                    {
                        // The previous entry is re-enabled before the current one is disabled, so
                        // if both names match the same entry it ends up disabled.
                        if (prevInputVendor)
                        {
                            var prevSDIModel = m_ExtInputVideoSourceControllerList[i].ExtInputVM.ExtInSourceList.FirstOrDefault(e => e.Name == prevInputVideoSrcName && e.IsVideoSource);
                            if (prevSDIModel is ExternalInputModel prevInputModel)
                            {
                                prevInputModel.IsDisabled = false;
                            }
                        }
                        if (currInputVendor)
                        {
                            var currSDIModel = m_ExtInputVideoSourceControllerList[i].ExtInputVM.ExtInSourceList.FirstOrDefault(e => e.Name == currInputVideoSrcName && e.IsVideoSource);
                            if (currSDIModel is ExternalInputModel currInputModel)
                            {
                                currInputModel.IsDisabled = true;
                            }
                        }
                    }

                    // Every other row that has an OutputIndex is told which port was released and
                    // which was taken. A side whose manufacturer did not match is passed as null.
                    if (this.OutputConfigPanel.Rows is not null)
                    {
                        for (int i = 0; i < this.OutputConfigPanel.Rows.Length; i++)
                        {
                            OutputConfigRow row = this.OutputConfigPanel.Rows[i];
                            if (row is not null)
                            {
                                if (row.OutputIndex is not null && row != currOutputRow)
                                {
                                    row.ExtOutVideoTeeController?.UpdateBiDirectionalSources(prevInputVendor ? prevSDIInput : null, currInputVendor ? currSDIInput : null);
                                }
                            }
                        }
                    }
                }
                else if (extInputSrc is not null && this.OutputConfigPanel is not null && this.OutputConfigPanel.Rows is not null)
                {
                    // Update ouput menu items using SDI inputs selected in the Ext Input Source Controller
                    for (int i = 0; i < this.OutputConfigPanel.Rows.Length; i++)
                    {
                        // On the input-controller path no row is excluded; every row with an
                        // OutputIndex receives the previous and current inputs.
                        OutputConfigRow row = this.OutputConfigPanel.Rows[i];
                        if (row is not null)
                        {
                            if (row.OutputIndex is not null)
                            {
                                row.ExtOutVideoTeeController?.UpdateBiDirectionalSources(prevInputVendor ? prevSDIInput : null, currInputVendor ? currSDIInput : null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets every network output with this exact Id to enabled or disabled according to the
        /// mixer's mix-minus need. Outputs with other Ids are left unchanged.
        /// </summary>
        private void ToggleMixMinusNdiOutput()
        {
            foreach (var output in NetworkOutputConfiguration.Outputs)
            {
                if (output.Id == "TSD RET")
                    output.IsEnabled = m_AudioMixer.NeedsTsdMixMinus;
            }
        }

        /// <summary>
        /// Audio counterpart of ProcessVideoSourceChanged. A null controller, a missing source or
        /// the Off type returns before any latency or format update.
        /// </summary>
        private void ProcessAudioSourceChanged(ExternalInputSourceController audio_ctrl)
        {
            if (audio_ctrl is null)
                return;
            ExternalSourceModel external_source = audio_ctrl.CurrentExternalSource as ExternalSourceModel;
            InputSourceType input_type = audio_ctrl.GetSelectedSourceType();
            if (external_source == null || input_type == InputSourceType.Off) return;

            // False marks this as an audio change; the video path passes true.
            audio_ctrl.ProcessLatencyChanges(false);

            if (input_type == InputSourceType.ExternalNDI || input_type == InputSourceType.Follow)
            {
                if (external_source.Type == TypeEnum.Hardware)
                {
                    int hw_input_num = external_source.LocalHardwareInNumber;
                }
            }

            ConfigureInputAudioConnectionType(audio_ctrl);
        }

        /// <summary>
        /// The SaveName prefix picks the tee source and monitor types. For example, "ddr2" maps to
        /// DdrAudio and DdrAudioMonitor. A name with no matching prefix sends no mapping at all.
        /// </summary>
        protected virtual void ProcessOutputAudioSourceChanged(ExternalOutputSourceController audio_ctrl)
        {
            if (audio_ctrl is null)
                return;
            ExternalSourceModel external_source = audio_ctrl.CurrentExternalSource as ExternalSourceModel;
            InputSourceType input_type = audio_ctrl.GetSelectedSourceType();

            Components.UI.VideoControls.Entities.TeeSourceType teeSourceType = Components.UI.VideoControls.Entities.TeeSourceType.NotUsed,
                monitorType = Components.UI.VideoControls.Entities.TeeSourceType.NotUsed;
            if (audio_ctrl.SaveName.StartsWith("input"))
            {
                teeSourceType = Components.UI.VideoControls.Entities.TeeSourceType.InputAudio;
                monitorType = Components.UI.VideoControls.Entities.TeeSourceType.InputAudioMonitor;
            }
            else if (audio_ctrl.SaveName.StartsWith("ddr"))
            {
                teeSourceType = Components.UI.VideoControls.Entities.TeeSourceType.DdrAudio;
                monitorType = Components.UI.VideoControls.Entities.TeeSourceType.DdrAudioMonitor;
            }
            else if (audio_ctrl.SaveName.StartsWith("effects"))
            {
                teeSourceType = Components.UI.VideoControls.Entities.TeeSourceType.EffectsAudio;
                monitorType = Components.UI.VideoControls.Entities.TeeSourceType.EffectsMonitor;
            }
            else if (audio_ctrl.SaveName.StartsWith("sound"))
            {
                teeSourceType = Components.UI.VideoControls.Entities.TeeSourceType.SoundFileAudio;
                monitorType = Components.UI.VideoControls.Entities.TeeSourceType.SoundFileAudioMonitor;
            }
            if (teeSourceType != Components.UI.VideoControls.Entities.TeeSourceType.NotUsed && monitorType != Components.UI.VideoControls.Entities.TeeSourceType.NotUsed)
            {
                // With no source or the Off type, the monitor at this TeeIndex is mapped to a null
                // source. Otherwise it is fed from the source of the matching type at the same
                // TeeIndex.
                if (external_source == null || input_type == InputSourceType.Off)
                {
                    // none
                    TeeManager.SingletonInstance.SetAndSendMapping("audio", null, new TeeSource(monitorType, audio_ctrl.TeeIndex));
                }
                else
                {
                    TeeManager.SingletonInstance.SetAndSendMapping("audio",
                        new TeeSource(teeSourceType, audio_ctrl.TeeIndex),
                        new TeeSource(monitorType, audio_ctrl.TeeIndex));
                }
            }
        }

        /// <summary>
        /// Continues only when the current source is an ExternalSourceModel;
        /// SetInputSourceComboFormatType repeats this check and also rejects Off.
        /// </summary>
        private void ConfigureInputVideoConnectionType(ExternalInputSourceController videoCtrl)
        {
            if (!(videoCtrl.CurrentExternalSource is ExternalSourceModel extModel))
                return;

            SetInputSourceComboFormatType(videoCtrl);
        }
        /// <summary>
        /// Chooses ComboFormatType from the selected source type. The result is written onto the
        /// current source model itself, so it follows that model if it is selected elsewhere.
        /// </summary>
        private void SetInputSourceComboFormatType(ExternalInputSourceController extInputSrcController)
        {
            var extSourceModel = extInputSrcController.CurrentExternalSource as ExternalSourceModel;
            var inputSourceType = extInputSrcController.GetSelectedSourceType();

            if (extSourceModel == null || inputSourceType == InputSourceType.Off) return;

            switch (inputSourceType)
            {
                case InputSourceType.Hardware:
                    extSourceModel.ComboFormatType = ComboFormatType.HardwareInput;
                    break;
                case InputSourceType.ExternalNDI:
                    // An ExternalNDI selection that is not an NDISourceModel returns and leaves
                    // the format unchanged.
                    NDISourceModel ndiSourceModel = extInputSrcController.CurrentExternalSource as NDISourceModel;
                    if (ndiSourceModel == null) return;

                    // A hardware-typed NDI source is tagged HardwareOrOutput; any other NDI source
                    // is tagged NDIOnly.
                    ndiSourceModel.ComboFormatType = ndiSourceModel.Type == TypeEnum.Hardware ?
                    ComboFormatType.HardwareOrOutput : ComboFormatType.NDIOnly;
                    break;
                case InputSourceType.Ddr:
                    extSourceModel.ComboFormatType = ComboFormatType.DdrInput;
                    break;
                // A follow source copies the format rule of the type it follows. Types other than
                // Hardware, Ddr and ExternalNDI leave its format as it was.
                case InputSourceType.Follow:
                    FollowInputModel followInputModel = extSourceModel as FollowInputModel;
                    if (followInputModel == null) return;

                    if (followInputModel.InputSourceType == InputSourceType.Hardware)
                        followInputModel.ComboFormatType = ComboFormatType.HardwareInput;
                    else if (followInputModel.InputSourceType == InputSourceType.Ddr)
                        followInputModel.ComboFormatType = ComboFormatType.DdrInput;
                    else if (followInputModel.InputSourceType == InputSourceType.ExternalNDI)
                        followInputModel.ComboFormatType = followInputModel.Type == TypeEnum.Hardware ?
                    ComboFormatType.HardwareOrOutput : ComboFormatType.NDIOnly;
                    break;
                // Every type not listed above falls here and gets ComboFormatType.NDI.
                default: //NDI
                    extSourceModel.ComboFormatType = ComboFormatType.NDI;
                    break;
            }
        }

        private void ConfigureInputAudioConnectionType(ExternalInputSourceController audioCtrl)
        {
            if (!(audioCtrl.CurrentExternalSource is ExternalSourceModel extModel))
                return;

            SetInputSourceComboFormatType(audioCtrl);
        }

        /// <summary>
        /// NumInputs and NumSwitcherInputs both report the video input count, and the offset and
        /// overlay counts below are fixed at zero.
        /// </summary>
        public int NumInputs
        {
            get { return m_num_video_inputs; }
        }

        public int NumNetInOffsetIndex
        {
            get { return 0; }
        }

        public int NumNetInputMediaOffsetIndex
        {
            get { return 0; }
        }

        public int NumSwitcherInputs
        {
            get { return m_num_video_inputs; }
        }

        public int NumOverlayInputs
        {
            get { return 0; }
        }

        /// <summary>
        /// This and several properties below return null, so callers get no configuration or
        /// controller list from them.
        /// </summary>
        public TeeConfig TeeConfig
        {
            get { return null; }
        }

        /// <summary>
        /// This is the only settable configuration property in this group.
        /// </summary>
        public TeeSoundConfig TeeSoundConfig { get; set; }

        public Framework.UI.Video.Playback.Configuration PlaybackSettings
        {
            get { return null; }
        }

        public Framework.UI.Video.CombineVideo.Configuration CombineVideoConfiguration
        {
            get { return m_combineVideoConfiguration; }
        }

        public Components.UI.Ext.Controllers Controllers
        {
            get { return null; }
        }

        public List<ExternalInputSourceController> ExtInputVideoSourceControllerList
        {
            get { return m_ExtInputVideoSourceControllerList; }
        }

        public List<ExternalOutputSourceController> ExtOutputVideoSourceControllerList
        {
            get { return null; }
        }

        public List<ExternalInputSourceController> ExtInputAudioSourceControllerList
        {
            get { return m_ExtInputAudioSourceControllerList; }
        }

        public List<ExternalOutputSourceController> ExtOutputAudioSourceControllerList
        {
            get
            {
                return m_ExtOutputAudioSourceControllerList;
            }
        }

        public InputPriority SwitcherInputPriority
        {
            get
            {
                return m_switcherInputPriority;
            }
        }

        public Framework.UI.Video.CombInputSettings SwitcherInputSettings
        {
            get { return null; }
        }

        /// <summary>
        /// The total equals the video input count alone; no other channel counts are added.
        /// </summary>
        public int GetNumTotalIOChannels()
        {
            int i = this.m_num_video_inputs;

            return i;
        }

        #region HandleVirtualInputDelegateShortcut

        /// <summary>
        /// Opens the tab for the newly selected delegate. It only acts when the
        /// tabs-follow-delegates menu option is on and the switcher has finished loading.
        /// </summary>
        private void VirtualInputsDelegateSelectionChanged(object sender, DelegateSelectionChangedArgs e)
        {
            if (!TopBarControl.MenuController.GetOption(MenuOption.TabsFollowAllDelegates))
                return;

            if (!m_SwitcherLoaded)
                return;
            var eq = e.OldSelection.SequenceEqual(e.NewSelection);
            var count = e.NewSelection.Count();
            // NewSelection must be non-empty; First throws on an empty sequence. Only the first
            // selected item's prefix is used.
            string prefix = e.NewSelection.First().Prefix;
            // A negative column number means the prefix is unknown, and the change is ignored.
            int column_index = m_Columns.GetColumnNumber(prefix);
            if (column_index < 0)
                return;
            // The index is relative to the "v1" column. For example, with v1 at column 3 and the
            // prefix at column 5, the result is switcher index 2.
            int switcher_index = column_index - m_Columns.GetColumnNumber("v1");

            if (MePane.SelectedIndex != switcher_index)
            {
                // The tab is opened by its column index, and only when the ME pane is not already
                // showing that switcher index.
                OpenTabForInputNumber(column_index);
            }
        }

        /// <summary>
        /// Only shortcuts sent as "external" are handled. A value equal to the stored delegate
        /// flags toggles the ME pane; any other value only shows it.
        /// </summary>
        public void HandleVirtualInputDelegateShortcut(object sender, ShortcutEventArgs args)
        {
            if (!string.Equals(args.SenderName, "external"))
                return;

            // The cast yields null when the stored state is missing or not a long, which leads to
            // the show branch.
            long? flags = Shortcuts.GetShortcuts().GetState("virtualinputs_delegate_flags") as long?;
            if (flags.HasValue && flags.Value == (long)args.Value)
            {
                ToggleMEPane();
            }
            else
            {
                ShowMEPane();
            }
        }

        #endregion

        /// <summary>
        /// Walks up to the hosting Popup and acts on its placement target. The Sound_Tab target
        /// renames the audio column; any other target hides the context menu and requests input
        /// config using the target's Tag as a string.
        /// </summary>
        private void RemoveMenuItem_Clicked(object sender, RoutedEventArgs e)
        {
            ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<Popup>(sender as MenuItem, pop =>
            {
                FrameworkElement frameworkElement = pop.PlacementTarget as FrameworkElement;

                if (frameworkElement != null)
                {
                    if (frameworkElement.Name == "Sound_Tab")
                    {
                        Components.UI.Switcher.Switcher.RenameAudioColumn(frameworkElement);
                    }
                    else
                    {
                        ((ContextMenu)(((MenuItem)sender).Parent)).Visibility = Visibility.Hidden;
                        Components.UI.Switcher.Switcher.RequestInputConfig(frameworkElement.Tag as string, frameworkElement, true);
                    }
                }
            });
        }

        private void RequestClose(object sender, EventArgs e)
        {
            this.CloseTitleEditWindow();
        }

        private void OnRequestConfigClose(object sender, EventArgs e)
        {
            Application.Current.MainWindow.Focus();
        }

        /// <summary>
        /// Resets every iso monitor in every workspace after the config popup closes. The two
        /// bindings are cleared while IsRadioSilent is true, and the flag is restored to false
        /// afterwards.
        /// </summary>
        private void OnConfigPopupClosed(object sender, EventArgs e)
        {
            foreach (var workspace in Workspaces)
            {
                foreach (var iso in workspace.IsoMonitors)
                {
                    iso.HandleConfigClosed();
                    iso.IsRadioSilent = true;
                    BindingOperations.ClearBinding(iso, IsoMonitorLayout.IsAdjustingTrackingProperty);
                    BindingOperations.ClearBinding(iso, IsoMonitorLayout.IsAdjustingHotspotsProperty);
                    iso.IsRadioSilent = false;
                }
            }

            // Monitor sizes are recomputed on close, as on open, because the popup affects the
            // available layout.
            this.ProcessMonitorsSizeChange();

            if (this.InputConfigPanel.Positioning is not null)
            {
                this.InputConfigPanel.Positioning.IsPositioningStarted = false;
            }

            // The panel's controller is cleared so the next popup opening starts with no
            // controller attached.
            InputConfigPanel.ExternalInputSourceController = null;
            FocusIxteZoWindow(false);
        }

        /// <summary>
        /// Sends an AI message only when the feature flag is on, the panel has a valid switcher IO
        /// index (above -1) and its column is a SwitcherOperation column.
        /// </summary>
        private void ProcessSwitcherAIMessage()
        {
            if (EnableGalvavikAIInput && this.InputConfigPanel.SwitcherIoIndex > -1 && this.InputConfigPanel.Column.Type == ColumnType.SwitcherOperation)
            {
                this.OutputConfigPanel.CreateAndSendAIMessage(this.InputConfigPanel.SwitcherIoIndex);
            }
        }

        private void OnConfigPopupOpened(object sender, EventArgs e)
        {
            this.ProcessMonitorsSizeChange();
        }

        private void IxteZo_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Starts a splitter drag by showing the ghost border, zeroing its offset and hooking
        /// capture-loss handlers, so a lost mouse or touch capture ends the drag.
        /// </summary>
        private void OnGridSplitterStartedDragging(object sender, EventArgs e)
        {
            GhostBorderPopupBorder.Visibility = Visibility.Visible;

            if (GhostBorderPopup.VerticalOffset != 0)
                GhostBorderPopup.VerticalOffset = 0;

            this.LostMouseCapture += OnWindowLostMouseCapture;
            this.LostTouchCapture += OnWindowLostMouseCapture;
        }

        /// <summary>
        /// Stops all four splitter buttons and unhooks itself, so it runs at most once per drag.
        /// </summary>
        private void OnWindowLostMouseCapture(object sender, EventArgs e)
        {
            ME_Pane_Expander_Button.StopDragging();
            ME_Pane_Collapser_Button.StopDragging();
            MEDIA_Pane_Expander_Button.StopDragging();
            MEDIA_Pane_Collapser_Button.StopDragging();
            this.LostMouseCapture -= OnWindowLostMouseCapture;
            this.LostTouchCapture -= OnWindowLostMouseCapture;
        }

        /// <summary>
        /// Applies the accumulated ghost offset to the media pane. The limit of 187 is used as both
        /// the minimum kept height and the default opening height.
        /// </summary>
        private void OnGridSplitterFinishedDragging(object sender, EventArgs e)
        {
            GhostBorderPopupBorder.Visibility = Visibility.Hidden;

            double otherPanesHeight = ME_Pane_Expander_Button.ActualHeight + ME_Pane_Collapser_Button.ActualHeight + SimpleBorders_grid.ActualHeight;
            //media pane is open
            if (MediaPane.Visibility == Visibility.Visible)
            {
                if (GhostBorderPopup.VerticalOffset != 0)
                {
                    // With the pane open, a height below 187 after the offset hides the pane. For
                    // example, height 300 with offset 150 gives 150, so the pane hides; offset 100
                    // gives a height of 200.
                    if (MediaPane.Height - GhostBorderPopup.VerticalOffset < 187)
                        HideMediaPane();
                    else
                        MediaPane.Height -= GhostBorderPopup.VerticalOffset;
                }
            }
            else
            {
                // A hidden pane opens only on an upward drag, meaning a negative offset.
                if (GhostBorderPopup.VerticalOffset < 0)
                {
                    // For example, offset -250 with otherPanesHeight 40 gives 187-250-40 = -103,
                    // so the height becomes 250 plus the collapser height. Offset -50 gives 97, so
                    // the height becomes 187.
                    if (187 + GhostBorderPopup.VerticalOffset - otherPanesHeight < 0)
                    {
                        MediaPane.Height = -GhostBorderPopup.VerticalOffset + MEDIA_Pane_Collapser_Button.Height;
                    }
                    else
                        MediaPane.Height = 187;

                    ShowMediaPane();
                }
            }
            // The offset is zeroed and the handlers are unhooked here as well, since capture may
            // never have been lost during the drag.
            GhostBorderPopup.VerticalOffset = 0;
            this.LostMouseCapture -= OnWindowLostMouseCapture;
            this.LostTouchCapture -= OnWindowLostMouseCapture;
        }

        /// <summary>
        /// Accumulates the vertical drag into the ghost popup's offset instead of resizing panes
        /// live; the resize happens in OnGridSplitterFinishedDragging.
        /// </summary>
        private void OnGridSplitterDragDelta(object sender, DragDeltaEventArgs e)
        {
            // A zero change is marked handled without touching the offset.
            if (e.VerticalChange == 0)
            {
                e.Handled = true;
                return;
            }

            var maximizeAllowed = false;
            if (MediaPane.Visibility == Visibility.Visible)
            {
                // With the pane open, a hidden media grid or a dock panel shorter than the pane
                // returns without setting Handled, leaving the event to other handlers.
                if ((Media_grid.Visibility != Visibility.Visible) || (UI_Dockpanel.ActualHeight < MediaPane.Height))
                    return;
                maximizeAllowed = true;
            }
            else
            {
                maximizeAllowed = true;
            }

            if (maximizeAllowed)
            {
                var otherPanesHeight = MEPane_Tabs_grid.ActualHeight + SimpleBorders_grid.ActualHeight + Main_Switcher_Area.ActualHeight + MEDIA_Pane_Collapser_Button.ActualHeight + MEDIA_Pane_Expander_Button.ActualHeight;
                var topBarAllowance = (TCXDLiveTab.ActualHeight - GridForTopBar.ActualHeight);
                // The offset moves only when the dock height minus the new offset is below
                // topBarAllowance and still at least otherPanesHeight. For example, with dock 800,
                // others 300 and allowance 900, a new offset of -50 gives 850, which passes both
                // checks.
                var isTooFarDown = (UI_Dockpanel.ActualHeight - (GhostBorderPopup.VerticalOffset + e.VerticalChange)) < topBarAllowance;
                var isTooFarUp = (UI_Dockpanel.ActualHeight - (GhostBorderPopup.VerticalOffset + e.VerticalChange) - otherPanesHeight) >= 0;
                if (isTooFarDown && isTooFarUp)
                {
                    GhostBorderPopup.VerticalOffset = GhostBorderPopup.VerticalOffset + e.VerticalChange;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// A double-click restores the default media-pane height and opens the pane if it is
        /// hidden.
        /// </summary>
        private void OnGridSplitterDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MediaPane.Height = MEDIA_PANE_DEFAULT_HEIGHT;

            if (MediaPane.Visibility != Visibility.Visible)
                ShowMediaPane();
            
            e.Handled = true;
        }

        /// <summary>
        /// Detects the force-shutdown chord: Ctrl held or reported as SystemKey, with V and T down
        /// at the same time. Returning true leaves Handled false, so the key is not swallowed.
        /// </summary>
        private bool PreviewForceShutdown(KeyEventArgs args)
        {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ||
                args.SystemKey == Key.LeftCtrl || args.SystemKey == Key.RightCtrl) &&
                Keyboard.IsKeyDown(Key.V) &&
                Keyboard.IsKeyDown(Key.T))
            {
                args.Handled = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hook variant: when the hook flags a forced exit, it exits through ExitFromLauncher
        /// before returning true.
        /// </summary>
        private bool PreviewForceShutdown(KeyboardHookEventArgs args)
        {
            if (args.ForceAppExit)
            {
                ExitFromLauncher();
                args.Handled = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Focus moving into a context menu keeps the Alt state; any other focus loss while Alt is
        /// flagged resets it.
        /// </summary>
        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_IsAltDown && !(e.NewFocus is ContextMenu))
            {
                Components.UI.Switcher.Switcher.TriggerSwitcherBank(0); // dips holdn since alt tabs away from app.
                _IsAltDown = false;
            }
        }

        /// <summary>
        /// When focus returns while the input config panel is visible, the panel is hidden unless
        /// one of its child folder dialogs is open.
        /// </summary>
        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (InputConfigPanel.IsVisible)
            {
                if (!InputConfigPanel.HasChildFolderDialogOpen())
                {
                    InputConfigPanel.Hide();
                    FocusIxteZoWindow(false);
                }
            }
        }
    }
}
