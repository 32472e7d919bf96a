/*
 * Manages the main window's preview and shortcut wiring: one-time builders fill preview model sets
 * for the VGA playback, playback and DSK windows, and the Update methods later hand those models
 * to the windows for the active output and attach procamp and auto-color settings. Grid cell
 * shortcuts are turned into item property changes, and can optionally also update export tagging.
 * Shortcut state feedback is queued by OnUpdateStateWebPage and drained on a separate loop that
 * updates a web page and a persisted configuration. The rest reads registry flags, restores
 * splitter sizes from the session, drives headphone gain and audio routing macros, and attaches
 * the shortcut handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using Framework.UI.Video;
using Framework.UI.Video.Switcher;
using Framework.UI.Video.External;
using Framework.UI.Video.WebServer;
using Framework.UI.Graphics;
using Components.UI.Controls;
using Components.UI.DDR;
using Components.UI.FileBrowsers;
using Components.UI.WindowedControls;
using Components.UI.VideoControls;
using Components.UI.Ext;
using Components.UI.Macros;
using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.RemoteCapture;
using Framework.UI.Converters;

namespace Modules2.Replay.WPF
{
    public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink, IDisposable
    {
        /// <summary>
        /// CLR wrapper over HasTagsExportProperty; the value lives in the dependency property
        /// store, so bindings and styles on the property see the same value.
        /// </summary>
        public bool HasTagsExport
        {
            get { return (bool)GetValue(HasTagsExportProperty); }
            set { SetValue(HasTagsExportProperty, value); }
        }

        /// <summary>
        /// CLR wrapper whose value is normally driven by the one-way MultiBinding built in
        /// SetupRenderClipAnglePreviewsBinding; assigning it directly sets a local value, which in
        /// WPF replaces that one-way binding.
        /// </summary>
        public bool RenderClipAnglePreviews
        {
            get { return (bool)GetValue(RenderClipAnglePreviewsProperty); }
            set { SetValue(RenderClipAnglePreviewsProperty, value); }
        }

        /// <summary>
        /// Forwards the current RenderClipAnglePreviews value to the main controller. A change that
        /// arrives before m_controller_main exists is dropped rather than queued, so the controller
        /// only learns the state from later changes.
        /// </summary>
        private static void OnRenderClipAnglePreviewsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MainWindow window = d as MainWindow;
            if (window == null || window.m_controller_main == null)
            {
                return;
            }

            // Reads the property back instead of using e.NewValue; both hold the same value once
            // the change has been applied.
            window.m_controller_main.EnableClipAnglePreviewRendering(window.RenderClipAnglePreviews);
        }

        /// <summary>
        /// Makes RenderClipAnglePreviews the OR of two inputs: the ShowAnglePreview menu item being
        /// checked, and the first VGA screen reporting ContainsClipAnglePreviews. Because the
        /// screen source is captured once here, m_VgaScreenList must already be filled when this
        /// runs.
        /// </summary>
        private void SetupRenderClipAnglePreviewsBinding()
        {
            MultiBinding multiBinding = new MultiBinding();
            multiBinding.Converter = new MultibindingOrConverter();
            multiBinding.Mode = BindingMode.OneWay;

            Binding binding = new Binding("IsChecked");
            binding.Mode = BindingMode.OneWay;
            binding.Source = ShowAnglePreview;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            multiBinding.Bindings.Add(binding);

            binding = new Binding("ContainsClipAnglePreviews");
            binding.Mode = BindingMode.OneWay;
            // Only screen 0 is observed; with an empty list the second input has no screen to
            // follow, so the result depends on the menu item alone.
            binding.Source = m_VgaScreenList.Count > 0 ? m_VgaScreenList[0] : null;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            multiBinding.Bindings.Add(binding);

            BindingOperations.SetBinding(this, RenderClipAnglePreviewsProperty, multiBinding);
        }

        /// <summary>
        /// Turns a data grid cell into a replayed property change: the column picks a property
        /// name, Ops.GetProperty reads its current value, and SpoofItemPropertyChange re-sends it
        /// on "clipslist" or "playlist". With justExport set, only the export tagging step runs and
        /// no property change is sent.
        /// </summary>
        private void SpoofDataGridItemShortcut(object gridItem, int columnIndex, string propertyName, bool justExport = false)
        {
            // Read from the live keyboard state at the moment of the call, so holding Shift
            // switches both tagging and propagation to their all-columns form.
            bool suppressSoundBank = ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);


            if (gridItem is Clip)
            {
                Clip clip = gridItem as Clip;
                string clipsNameFormat = "Aliases[{0}]";

                string[] clip_props = { "ID", "InTC", "OutTC", "Duration", clipsNameFormat };

                bool isADirectClipProp = false;

                // Valid columns run from 0 to clip_props.Length + ms_max_inputs - 2. Columns at or
                // above m_clip_column_offset_media become alias slots, and lower ones index
                // clip_props. For example, with an offset of 4, column 6 maps to "Aliases[2]" and
                // column 2 maps to "OutTC". A column outside the range keeps the propertyName
                // passed in by the caller.
                if (columnIndex >= 0 && columnIndex < clip_props.Length + Modules2.Replay.WPF.Clip.ms_max_inputs - 1)
                {
                    isADirectClipProp = (columnIndex >= m_clip_column_offset_media);

                    propertyName = string.Empty;
                    if (isADirectClipProp)
                    {
                        propertyName = string.Format(clipsNameFormat, columnIndex - m_clip_column_offset_media);
                    }
                    else
                    {
                        propertyName = clip_props[columnIndex];
                    }
                }

                object clip_value = null;

                // For the ID column the display text is built from ParentID and ID, but the method
                // returns right after, so ID cells never reach tagging or propagation.
                if (propertyName == "ID")
                {
                    clip_value = EventIDConverter.Inst.Convert(new object[] { clip.ParentID, clip.ID }, typeof(string), null, null);
                    return;
                }
                


                // Continues only when Ops.GetProperty resolves the name on this clip; clip_value
                // then holds the cell's current value.
                if (clip_value != null || m_controller_main.Ops.GetProperty(clip, propertyName, out clip_value))
                {
                    // Export tagging needs the 2023 tagging feature, an alias column and an active
                    // grid with at least one selected cell; plain clip fields skip this block
                    // entirely.
                    if (EnableTagging2023 && isADirectClipProp)
                    {
                        ReplayDataGrid selectedDataGrid = GetActiveDataGrid();
                        if (selectedDataGrid != null && selectedDataGrid.SelectedCells.Count > 0)
                        {
                            string currentVal = clip_value as string;
                            if (!string.IsNullOrEmpty(currentVal))
                            {
                                // The marker "[*EXPORT*]" plus any whitespace after it is matched
                                // case-insensitively and stripped. For example, "[*export*]  Goal"
                                // becomes "Goal" and textVal is "Goal", while a bare "[*EXPORT*]"
                                // leaves an empty string and textVal is null. Because this whole
                                // step sits under the non-empty check, justExport on an empty cell
                                // does nothing here.
                                Regex pattern = new Regex(@"\[\*EXPORT\*\]\s*", RegexOptions.IgnoreCase);
                                if (pattern.IsMatch(currentVal) || justExport)
                                {
                                    currentVal = pattern.Replace(currentVal, "");
                                    // The stripped text replaces clip_value, so the property
                                    // change sent further down carries the value without the
                                    // marker.
                                    clip_value = currentVal;

                                    string textVal = string.IsNullOrEmpty(currentVal) || justExport ? null : currentVal;

                                    //need to do a little shuffle here to support the non-gui propogation option
                                    if (suppressSoundBank && clip.IsNative)
                                    {
                                        // Shift on a native clip tags every alias column of every
                                        // selected clip, not just the selected cells. For example,
                                        // 12 grid columns with an offset of 4 produce column
                                        // indexes 0 to 7.
                                        List<int> all_columns_to_tag = new List<int>();
                                        var selected_clips = DataGridUtils.GetSelectedClips(selectedDataGrid, m_clip_column_offset_media);
                                        int cols_to_be_tagged_count = selectedDataGrid.Columns.Count - m_clip_column_offset_media;

                                        for (int i = 0; i < cols_to_be_tagged_count; i++)
                                        {
                                            all_columns_to_tag.Add(i);
                                        }

                                        foreach (var sel_clip in selected_clips)
                                        {
                                            AddItemToSocialMedia(sel_clip.Clip, all_columns_to_tag, textVal);                                        
                                        }

                                    }
                                    else
                                    {
                                        // Without that combination, only the cells actually
                                        // selected in the grid are tagged.
                                        AddSelectedItemsToSocialMedia(selectedDataGrid, textVal);
                                    }                                
                                }
                            }
                        }
                    }

                    // Shift on an alias column writes the same value into every Aliases[i] for i
                    // from 0 to ms_max_inputs - 1, so one edit fills every angle; otherwise only
                    // the mapped property changes.
                    if (!justExport)
                    {
                        if (suppressSoundBank && isADirectClipProp )
                        {
                            for (int i = 0; i < Modules2.Replay.WPF.Clip.ms_max_inputs; ++i)
                            {
                                SpoofItemPropertyChange("clipslist", String.Format(clipsNameFormat, i), clip_value);
                            }
                        }
                        else
                        {
                            SpoofItemPropertyChange("clipslist", propertyName, clip_value);
                        }
                    }
                }
            }
            else if (gridItem is PlayListItem)
            {
                PlayListItem item = gridItem as PlayListItem;
                // Column index maps by position into this list, so columns 6 and 8 both resolve to
                // TransitionDuration. A column outside the list keeps the caller's propertyName.
                string[] playlist_props = { "ID", "Name", "AudioVolume", "InTimecode", "Duration", "Speed",
                                        "TransitionDuration",  "TransitionName", "TransitionDuration", "TransitionAudioLevel",
                                        "EndTime"
                                        };

                if (columnIndex >= 0 && columnIndex < playlist_props.Length)
                {
                    propertyName = playlist_props[columnIndex];
                }

                object playlist_value = null;
                // Playlist cells have no Shift or export handling; a property that resolves is
                // simply re-sent on "playlist".
                if (m_controller_main.Ops.GetProperty(item, propertyName, out playlist_value))
                {
                    SpoofItemPropertyChange("playlist", propertyName, playlist_value);
                }
            }
        }

        /// <summary>
        /// Restores layout from session attributes "GridSplitterPos&lt;row&gt;" (starting at row 1,
        /// so row 0 keeps its XAML height) and "MonitorSplitterPos&lt;column&gt;" (starting at
        /// column 0). Rows tagged "TagRowDefinition" get a fixed pixel height and all others a star
        /// weight; for example, "2.5" on an ordinary row gives 2.5*.
        /// </summary>
        private void RestoreSplitterPositions()
        {
            for (int rowIndex = 1; rowIndex < ReplayMainGrid.RowDefinitions.Count; ++rowIndex)
            {
                // Starting at -1 means that unless the conversion writes a non-negative number,
                // the row keeps its current height.
                double currentPos = -1.0;
                string ss = SessionHandler.GetSessionHandler().GetAttribute("GridSplitterPos" + rowIndex.ToString());
                if (!String.IsNullOrEmpty(ss))
                {
                    Framework.UI.FixedConvert.ToDoubleTry(ss, ref currentPos);
                    if (currentPos >= 0)
                    {
                        if (ReplayMainGrid.RowDefinitions[rowIndex].Tag != null && ReplayMainGrid.RowDefinitions[rowIndex].Tag.ToString().Equals("TagRowDefinition") == true)
                        {
                            ReplayMainGrid.RowDefinitions[rowIndex].Height = new GridLength(currentPos);
                        }
                        else
                        {
                            ReplayMainGrid.RowDefinitions[rowIndex].Height = new GridLength(currentPos, GridUnitType.Star);
                        }
                    }
                }
            }

            // Monitor columns always receive star widths, so the stored numbers act as proportions
            // between the columns, not pixels.
            for (int colIndex = 0; colIndex < Monitoring.ColumnDefinitions.Count; ++colIndex)
            {
                double currentPos = -1.0;
                string ss = SessionHandler.GetSessionHandler().GetAttribute("MonitorSplitterPos" + colIndex.ToString());
                if (!String.IsNullOrEmpty(ss))
                {
                    Framework.UI.FixedConvert.ToDoubleTry(ss, ref currentPos);
                    if (currentPos >= 0)
                    {
                        Monitoring.ColumnDefinitions[colIndex].Width = new GridLength(currentPos, GridUnitType.Star);
                    }
                }
            }
        }

        #region VGA Preview Control Code
        #region Private Methods
        /// <summary>
        /// Builds, only once, an outputs by inputs matrix in which every output row points at the
        /// same per-input PreviewWindowModel. That model is shared through
        /// m_main_model.PreviewWindowModels under the input index as a string, so an overlay flag
        /// changed on one model shows on every output. A model is created and filled from Cereal
        /// only the first time its input key is missing.
        /// </summary>
        private void LoadVgaPlaybackPreviewData()
        {
            //if we are ready, stop
            if (m_VgaPlaybackPreviewModels != null) return;

            //create a model for each input preview window
            var inputCount = m_main_model.NumInputs;
            var outputCount = m_main_model.NumOutputs;       

            //create a full set of these things for VGA outputs
            PreviewWindowModel pvm = null;
            m_VgaPlaybackPreviewModels = new PreviewWindowModel[outputCount, inputCount];
            for (int playback_output = 0; playback_output < outputCount; ++playback_output)
            {
                for (int input = 0; input < inputCount; ++input)
                {
                    if (!m_main_model.PreviewWindowModels.ContainsKey(input.ToString()))
                    {
                        //create and retrieve the model
                        m_main_model.PreviewWindowModels[input.ToString()] = pvm = new PreviewWindowModel(input.ToString());
                        // A missing name is filled from the resource format with a 1-based number
                        // (input 0 fills the placeholder with 1) and written back to Cereal, so
                        // later reads see the generated name.
                        if (String.IsNullOrEmpty(Cereal.InPreviewName[input]))
                        {
                            string rpv_title = Resources["txt_DefaultInputPreviewName"] as string;
                            Cereal.InPreviewName[input] = String.Format(rpv_title, input + 1);
                        }
                        pvm.Name = Cereal.InPreviewName[input];

                        // 16:9 is about 1.7778 and so counts as wide, while 4:3 at about 1.3333
                        // does not.
                        pvm.Is169 = SwitcherProperties.AspectRatioDouble > 1.7766666666666666;
                        pvm.Is43SafeAreaVisible = Cereal.InPreview43SafeAreaVisible[input];
                        pvm.IsCenterCrossVisible = Cereal.InPreviewCenterCrossVisible[input];
                        pvm.AreVuMetersVisible = Cereal.InPreviewVuMetersVisible[input];
                        pvm.IsTitleSafeAreaVisible = Cereal.InPreviewTitleSafeVisible[input];
                        pvm.IsCheckerBoardVisible = Cereal.InPreviewCheckerBoardVisible[input];

                        //save for later usage
                        m_InputPreviewModels[input] = pvm;
                    }
                    else
                    {
                        pvm = m_main_model.PreviewWindowModels[input.ToString()];
                    }

                    //store a pointer to this model in the model list
                    m_VgaPlaybackPreviewModels[playback_output, input] = pvm;
                }
            }

            
        }

        /// <summary>
        /// Unlike the VGA set, every output and input cell gets its own model, with the HUD and VU
        /// meters hidden and disabled and no name or overlay settings from Cereal. These models are
        /// not registered in PreviewWindowModels. Built only once; later calls return at once.
        /// </summary>
        private void LoadPlaybackPreviewData()
        {
            //if we are ready, stop
            if (m_PlaybackPreviewModels != null) return;

            //create a model for each input preview window
            var inputCount = m_main_model.NumInputs;
            var outputCount = m_main_model.NumOutputs;

            m_PlaybackPreviewModels = new PreviewWindowModel[outputCount, inputCount];
            for (int playback_output = 0; playback_output < outputCount; ++playback_output)
            {
                for (int input = 0; input < inputCount; ++input)
                {
                    //create and retrieve the model
                    PreviewWindowModel pvm = new PreviewWindowModel(input.ToString());
                    pvm.IsHudVisible = false;
                    pvm.AreVuMetersVisible = false;
                    
                    pvm.Is169 = SwitcherProperties.AspectRatioDouble > 1.7766666666666666;
                    pvm.AreVuMetersEnabled = false;
                    m_PlaybackPreviewModels[playback_output, input] = pvm;
                }
            }
        }

        /// <summary>
        /// Creates exactly two DSK models, named "DSK A" and "DSK B", with overlay flags taken from
        /// Cereal's DSK arrays at indexes 0 and 1. Tally states are refreshed only after both
        /// models exist, since UpdateDSKTallyStates runs after the loop.
        /// </summary>
        private void LoadDSKsPreviewData()
        {
            //if we are ready, stop
            if (m_DSKPreviewModels != null) return;

            m_DSKPreviewModels = new PreviewWindowModel[2];
            for (int i = 0; i < m_DSKPreviewModels.Length; ++i)
            {
                PreviewWindowModel pvm = new PreviewWindowModel(i.ToString());
                pvm.Name = i == 0 ? "DSK A" : "DSK B";
                pvm.Is169 = SwitcherProperties.AspectRatioDouble > 1.7766666666666666;
                pvm.Is43SafeAreaVisible = Cereal.DSKPreview43SafeAreaVisible[i];
                pvm.IsCenterCrossVisible = Cereal.DSKPreviewCenterCrossVisible[i];
                pvm.AreVuMetersVisible = Cereal.DSKPreviewVuMetersVisible[i];
                pvm.IsTitleSafeAreaVisible = Cereal.DSKPreviewTitleSafeVisible[i];
                pvm.IsCheckerBoardVisible = Cereal.DSKPreviewCheckerBoardVisible[i];

                //save for later usage
                m_DSKPreviewModels[i] = pvm;
            }
            UpdateDSKTallyStates();
        }

        /// <summary>
        /// Assigns the active output's row of the VGA matrix to the angle windows. Windows beyond
        /// NumInputs get a null model, and that clears their procamp. LoadVgaPlaybackPreviewData
        /// must have run first whenever any window index is below NumInputs.
        /// </summary>
        private void UpdateVgaPlaybackPreviews()
        {
            int playback_output = m_main_model.ActiveOutput;

            //loop over the preview_windows and assign models
            for (int input = 0; input < m_VgaPlaybackPreviewAngleWindows.Count; ++input)
            {
                PreviewWindowModel model = null;
                if (input < m_main_model.NumInputs)
                {
                    model = m_VgaPlaybackPreviewModels[playback_output, input];
                }

                m_VgaPlaybackPreviewAngleWindows[input].PlaybackPreviewNum = playback_output;
                m_VgaPlaybackPreviewAngleWindows[input].Model = model;
                m_VgaPlaybackPreviewAngleWindows[input].NeedsUpdate = true;

                // Runs once per window inside the loop, after that window's model and NeedsUpdate
                // have been set.
                UpdatePreviewMonitors(false);

                // Comes after the model assignment because SetPreviewWindowProcamp reads
                // preview.Model.
                SetPreviewWindowProcamp(m_VgaPlaybackPreviewAngleWindows[input]);
            }


        }

        /// <summary>
        /// Fills both the playback and VGA playback window lists from the same active-output row,
        /// so the windows at index i in the two lists share one model object.
        /// </summary>
        private void UpdatePlaybackPreviews()
        {
            int playback_output = m_main_model.ActiveOutput;
            foreach (List<PlaybackVideoPreview> windows in new List<PlaybackVideoPreview>[] { m_PlaybackPreviewWindows, m_VgaPlaybackPreviewWindows })
            {
                //loop over the preview_windows and assign models
                for (int input = 0; input < windows.Count; ++input)
                {
                    PreviewWindowModel model = null;
                    if (input < m_main_model.NumInputs)
                    {
                        model = m_PlaybackPreviewModels[playback_output, input];
                    }

                    // PlaybackNum has to be set before the procamp lookup, because
                    // GetPlaybackPreviewName uses it to find the switcher preview name.
                    windows[input].PlaybackNum = playback_output;
                    windows[input].Model = model;


                    SetPreviewWindowProcamp(windows[input]);
                }
            }
        }

        /// <summary>
        /// Finds the switcher-side preview name for the window's type and parses it as a physical
        /// input index. The procamp and auto-color settings of that input are then attached to the
        /// window. For example, "3" uses PhysicalInputs[3] and InputConfigs[3], while an empty
        /// string, "abc" or "-1" clears both. Preview types not listed here also end up cleared.
        /// </summary>
        private void SetPreviewWindowProcamp(PreviewWindow preview)
        {
            SwitcherConfig switcherConfig = m_controller_main.GetSwitcherConfig();

            string prvName = null;
            if (switcherConfig != null && preview.Model != null)
            {
                if (preview is InputVideoPreview)
                {
                    prvName = switcherConfig.GetSwitcherPreviewName(preview.Model.SwitcherId);
                }
                else if (preview is PlaybackVideoPreview)
                {
                    prvName = switcherConfig.GetPlaybackPreviewName(preview.Model.SwitcherId, ((PlaybackVideoPreview)preview).PlaybackNum);
                }
                else if (preview is DSKInputVideoPreview)
                {
                    prvName = switcherConfig.GetDSKsPreviewName(preview.Model.SwitcherId);
                }

                int idx;
                if (!string.IsNullOrEmpty(prvName) && int.TryParse(prvName, out idx) && idx >= 0)
                {
                    var input_settings = m_main_model.SwitcherInputSettings;
                    Framework.UI.Video.AutoColor.Configuration ac_settings = m_main_model.AutoColorSettings;

                    preview.Procamp = input_settings.PhysicalInputs[idx].Procamp;
                    preview.AutoColor = ac_settings.InputConfigs[idx];
                }
                else
                { //no connection
                    preview.Procamp = null;
                    preview.AutoColor = null;
                }
            }
            else
            {
                preview.Procamp = null;
                preview.AutoColor = null;
            }
        }

        /// <summary>
        /// Only the window whose index equals output receives a model: output 1 gives window 1 the
        /// model m_DSKPreviewModels[1], and other windows keep theirs. An output at or beyond the
        /// window count changes nothing, and the monitor refresh runs only when a window matches.
        /// </summary>
        private void UpdateDSKPreviews(int output)
        {
            var overlays = m_main_model.GetOverlays();
            var dsk_name = overlays.GetDSKOnOutput(output);

            //loop over the preview_windows and assign models
            for (int dsk = 0; dsk < m_DSKPreviewWindows.Count; ++dsk)
            {
                if (output == dsk)
                {
                    m_DSKPreviewWindows[dsk].Model = m_DSKPreviewModels[dsk];

                    UpdatePreviewMonitors(true, refreshAll: true);
                }
            }
        }

        /// <summary>
        /// Pads WindowProcamps with default entries until there is one per attached display, so
        /// display index and list index line up. Each case display then gets its procamp enabled
        /// with brightness 0.15, contrast 0.50 and saturation 0.8. Returns without changes when
        /// there are no display settings.
        /// </summary>
        private void SetUpCaseDisplayProcamps()
        {
            var core_procamps = m_main_model.SwitcherDisplaySettings;
            if (core_procamps == null) return;

            while (core_procamps.WindowProcamps.Count() < DisplayManager.AttachedDisplays.Count())
            {
                core_procamps.AddDefaultItemToList("WindowProcamps");
            }

            foreach (var display in DisplayManager.AttachedDisplays.Where(disp => disp.IsCaseDisplay()))
            {
                int idx = DisplayManager.AttachedDisplays.IndexOf(display);
                if (idx < core_procamps.WindowProcamps.Count() && idx >= 0)
                {
                    core_procamps.WindowProcamps[idx].IsModuleEnabled = true;
                    core_procamps.WindowProcamps[idx].IsUiEnabled = true;
                    core_procamps.WindowProcamps[idx].Brightness = 0.15f;
                    core_procamps.WindowProcamps[idx].Contrast = 0.50f;
                    core_procamps.WindowProcamps[idx].Saturation = 0.8f;
                }
            }
        }
        #endregion //Private Methods
        #endregion //VGA Preview Control Code


        #region WebPage Shortcut States
        /// <summary>
        /// Process the Web Shortcut State queue
        /// </summary>
        private void ShortcutStatesProcessor()
        {
            // Take blocks until OnUpdateStateWebPage queues an item, so this loop must run off the
            // UI thread. The shutdown check happens only between items, so a thread waiting in
            // Take sees shutdown only after one more item arrives.
            while (!System.Windows.Application.Current.Dispatcher.HasShutdownStarted)
            {
                FeedbackEventArgs fargs = _ShortcutStatesFc4Queue.Take();
                ProcessUpdateStateWebPage(fargs);
            }
        }

        /// <summary>
        /// Publishes a state change to the web page under "state.&lt;shortcut name&gt;" and then
        /// records it in the persisted ShortcutStateConfiguration. Nothing is written to either
        /// until m_shortcut_pgDic exists.
        /// </summary>
        private void ProcessUpdateStateWebPage(FeedbackEventArgs fargs)
        {
            if (m_shortcut_pgDic == null)
            {
                return;
            }

            // output the changed state
            m_shortcut_pgDic.UpdatePage("state." + fargs.ShortcutName, ShortcutsServer.GenerateShortcutStateTag(fargs));

            // The lock serializes both the one-time creation of the configuration and the edits to
            // it.
            lock (_ShortcutStatesFc4Lock)
            {
                if (_shortcutStateConfiguration == null)
                {
                    _shortcutStateConfiguration = new ShortcutStateConfiguration("ShortcutState.configuration");
                }

                using (Framework.UI.Video.RootViewModel.ChangeBlock block = new Framework.UI.Video.RootViewModel.ChangeBlock(_shortcutStateConfiguration))
                {
                    // Each pass looks up the entry by exact, case-sensitive name, appends a
                    // default entry when none exists and treats the last entry as the new one. The
                    // pass repeats until ChangedAndSync accepts the change block.
                    do
                    {
                        var entry = _shortcutStateConfiguration.Entries.ToList().Where(entry => (entry != null) && entry.Name != null && entry.Name.Equals(fargs.ShortcutName)).FirstOrDefault();
                        if (entry == null)
                        {
                            _shortcutStateConfiguration.AddDefaultItemToList("Entries");
                            entry = _shortcutStateConfiguration.Entries.Last();
                        }
                        entry.Name = fargs.ShortcutName;
                        // A null sender is stored as the text "null" and a null value as empty
                        // Type and Value. For example, a boxed 5 gives Type "System.Int32" and
                        // Value "5".
                        entry.Sender = fargs.SenderName == null ? "null" : fargs.SenderName;
                        entry.Type = fargs.Value == null ? "" : fargs.Value.GetType().ToString();
                        entry.Value = fargs.Value == null ? "" : fargs.Value.ToString();
                    }
                    while (!_shortcutStateConfiguration.Owner.ChangedAndSync(block));
                }
            }
        }

        /// <summary>
        /// Load the shortcut xml and register event handlers
        /// </summary>
        private void AddShortcutStatesToWebPage()
        {
            // Converts the shortcut states info to text and parses it into XML, then attaches
            // OnShortcutStateChanged for each child element. Every child must carry a "name"
            // attribute, because a missing one makes the Value read throw.
            Shortcuts shortcuts = Shortcuts.GetShortcuts();
            // parse the shortcuts
            m_shortcut_states_xml = XElement.Parse(shortcuts.GetShortcutStatesInfo().ToString());
            if (m_shortcut_states_xml != null)
            {

                System.Collections.Generic.IEnumerable<XElement> states = m_shortcut_states_xml.Elements();
                foreach (XElement e in states)
                {
                    string name = e.Attribute("name").Value;
                    shortcuts.AttachToStateChange(name, OnShortcutStateChanged);
                }
            }
        }
        #endregion

        /// <summary>
        /// Reads the DWORD "use_legacy_name_on_clip_export" from a fixed HKEY_LOCAL_MACHINE key
        /// opened read-only. The result is true only for an int above 0. A missing key or value, a
        /// non-int type, or any exception gives false.
        /// </summary>
        bool UseLegacyNameOnClipExport()
        {
            bool use_legacy_name = false;
            try
            {
                using (var registry_key_ver = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version", false))
                {
                    if (registry_key_ver != null)
                    {
                        int regval;
                        object regobj = registry_key_ver.GetValue("use_legacy_name_on_clip_export");
                        if (regobj is int)
                        {
                            regval = (int)regobj;
                            use_legacy_name = regval > 0;
                        }
                    }
                }
            }
            catch { }
            return use_legacy_name;
        }

        /// <summary>
        /// Shows the control surface alert unless the registry value "show_webcs_alert" is an int
        /// of 0 or less. A missing key or value, another value type, or an exception all leave the
        /// alert on.
        /// </summary>
        void ShowWebCSAlert()
        {
            bool show_webcs_alert = true;
            try
            {
                using (var registry_key_ver = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version", false))
                {
                    if (registry_key_ver != null)
                    {
                        int regval;
                        object regobj = registry_key_ver.GetValue("show_webcs_alert");
                        if (regobj is int)
                        {
                            regval = (int)regobj;
                            show_webcs_alert = regval > 0;
                        }
                    }
                }
            }
            catch { }
            if (show_webcs_alert)
            {
                // Measuring with unbounded size lets the popup compute its desired size before it
                // is placed.
                ControlSurfaceAlert_popup.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                // PointFromScreen of the screen origin gives the negated window position, and
                // adding half the working area lands on the screen centre. For example, with
                // PrimaryDpi at 100 (factor 1.0), a window at (200,100) on a 1920x1040 area gives
                // (760,420).
                Point switcherui_point = PointFromScreen(new Point(0, 0));
                double dpi = Display.PrimaryDpi / 100.0;

                System.Drawing.Rectangle pri_working_area = DisplayManager.PrimaryDisplay.WorkingArea;

                double place_wh = (switcherui_point.X + (pri_working_area.Width / 2)) / dpi;
                double place_hh = (switcherui_point.Y + (pri_working_area.Height / 2)) / dpi;

                // Center placement with a zero-size rectangle centres the popup on that single
                // point.
                ControlSurfaceAlert_popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
                ControlSurfaceAlert_popup.PlacementRectangle = new Rect(place_wh, place_hh, 0, 0);
                ControlSurfaceAlert_popup.IsOpen = true;
            }
        }

        #region External Audio
        /// <summary>
        /// Sets the master headphone gain level
        /// </summary>
        private void SetExtOutAudioLevels()
        {
            using (var block = new Framework.UI.Video.RootViewModel.ChangeBlock(theModel.ExternalOutputDevices))
            {
                do
                {
                    foreach (AudioOutput output in theModel.ExternalOutputDevices.AudioOutputs)
                    {
                        if (output.Name.Contains("(Default)"))
                        {
                            output.AudioGainDb = (float)HeadPhoneVolume + _DefaultOutputGaindB;
                            break;
                        }
                    }
                }
                while (!theModel.ExternalOutputDevices.Owner.ChangedAndSync(block));
            }

            SessionHandler.GetSessionHandler().SetAttribute("HeadPhonesVolumedB", HeadPhoneVolume.ToString(), true);
        }

        /// <summary>
        /// Handles the Audio Routing source changed by user notification
        /// </summary>
        /// <param name="sender">AudioRoutingSrcCombo instance</param>
        /// <param name="e">event args</param>
        private void OnAudioRoutingSourceChangedByUser(object sender, EventArgs e)
        {
            // Sends "output1_audio_destination" or "output2_audio_destination", depending on
            // whether the combo name starts with "OutputA" or "OutputB". A selection that is not
            // an ExternalInputModel sends "None". Any other combo name leaves vname null, which
            // string.Format writes as empty, giving "_audio_destination".
            ComboBox combo = sender as ComboBox;
            if (combo == null || combo.SelectedItem == null)
            {
                return;
            }

            string source_name = "None";
            ExternalInputModel destModel = combo.SelectedItem as ExternalInputModel;
            if (destModel != null)
            {
                source_name = destModel.Name;
            }

            string vname = null;
            if (combo.Name.StartsWith("OutputA"))
            {
                vname = "output1";
            }
            else if (combo.Name.StartsWith("OutputB"))
            {
                vname = "output2";
            }

            string macroAudInputName = string.Format("{0}{1}", vname, "_audio_destination");
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.SetValue("destination_name", source_name);
            Shortcuts.GetShortcuts().SendShortcutToMacro(macroAudInputName, args);
        }

        /// <summary>
        /// Handles the Audio Routing format changed by user notification
        /// </summary>
        /// <param name="sender">AudioRoutingFormatCombo instance</param>
        /// <param name="e">event args</param>
        private void OnAudioRoutingFormatChangedByUser(object sender, EventArgs e)
        {
            // Same routing as the source handler but for "_audio_format". It returns early when
            // the selection is not a non-empty string, so no macro is sent for such items.
            ComboBox combo = sender as ComboBox;
            if (combo == null || combo.SelectedItem == null)
            {
                return;
            }

            string format_name = combo.SelectedItem as string;
            if (string.IsNullOrEmpty(format_name))
            {
                return;
            }

            string vname = null;
            if (combo.Name.StartsWith("OutputA"))
            {
                vname = "output1";
            }
            else if (combo.Name.StartsWith("OutputB"))
            {
                vname = "output2";
            }

            string macroAudInputformat = string.Format("{0}{1}", vname, "_audio_format");
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.SetValue("format_name", format_name);
            Shortcuts.GetShortcuts().SendShortcutToMacro(macroAudInputformat, args);
        }
        #endregion

        #region Shortcuts
        /// <summary>
        /// Attach to shortcuts
        /// </summary>
        private void AttachToShortcuts()
        {
            // Several workspace shortcut names share OnSelectWorkspaceShortcutTriggered. The
            // per-multiview names come from m_VgaScreenList's count at call time; for example, two
            // screens register "multiview0_select_workspace" and "multiview1_select_workspace",
            // and screens added later get none.
            Shortcuts shortcuts = Shortcuts.GetShortcuts();
            shortcuts.AttachToShortcut("find", OnFindTriggered);
            shortcuts.AttachToShortcut("goto-timecode", OnGotoTimecodeTriggered);
            shortcuts.AttachToShortcut("import-media", OnImportMediaTriggered);
            shortcuts.AttachToShortcut("window-mode", OnWindowModeTriggered);
            shortcuts.AttachToShortcut("show-angle-previews", OnShowAnglePreviewTriggered);

            shortcuts.AttachToShortcut("change_main_workspace", OnSelectWorkspaceShortcutTriggered);
            shortcuts.AttachToShortcut("interface_select_workspace", OnSelectWorkspaceShortcutTriggered);
            shortcuts.AttachToShortcut("change_multiview_workspace", OnSelectWorkspaceShortcutTriggered);
            for (int i = 0; i < m_VgaScreenList.Count; ++i)
            {
                shortcuts.AttachToShortcut("multiview" + i.ToString() + "_select_workspace", OnSelectWorkspaceShortcutTriggered);
            }

            if (m_EnableClipsAndPlaylistWorkspace)
            {
                shortcuts.AttachToShortcut("toggle_main_clip_playlist_pane", OnSelectClipPlaylistToggleShortcutTriggered);
            }

            shortcuts.AttachToShortcut("import-tags", OnImportShortcutTriggered);
            shortcuts.AttachToShortcut("export-tags", OnExportShortcutTriggered);

            shortcuts.AttachToShortcut("refresh_ndi_sources", OnRefreshNDISourcesShortcutTriggered);

            shortcuts.AttachToShortcut("headphone_source", OnHeadphoneSourceShortcutTriggered);
            shortcuts.AttachToShortcut("headphone_gain", OnHeadphoneGainShortcutTriggered);

            // Does nothing unless the feature setting equals the exact text "true". The index is
            // parsed from a string value; a missing or unparsable index becomes -1 and so falls
            // back to the last playlist.
            EventHandler<ShortcutEventArgs> shared_playlist_import = (sender, args) =>
            {
                if(!FrameWork.Versions.CLR.Access.Setting("/features/enable_shared_playlists_3p_import_menu").Equals("true"))
                {
                    return;
                }

                string machine = args.GetValue("machine") as string;
                string playlist = args.GetValue("playlist") as string;
                int index;
                if (!int.TryParse(args.GetValue("index") as string, out index))
                {
                    index = -1;
                }

                var items = SharedPlaylistAccess.GetPlaylistContents(machine, playlist);
                PlaylistModel list_model = null;
                if (index >= 0)
                {
                    list_model = theModel.Playlists[index];
                }

                // If a valid index was not specified, then used the last playlist as a fallback.
                if (list_model == null)
                {
                    list_model = theModel.Playlists.Last();
                }

                theModel.AddSharedPlaylist(list_model, items);
            };

            shortcuts.AttachToShortcut("import_shared_playlist", shared_playlist_import);
        }

        /// <summary>
        /// Called when the "refresh-sources" shortcut is triggered. Occurs after the user (or system) has a pressing need to update
        /// the current list of NDI sources.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnRefreshNDISourcesShortcutTriggered(object sender, ShortcutEventArgs args)
        {
            if (m_controller_main.ExtInputVideoSourceControllerList != null &&
                m_controller_main.ExtInputVideoSourceControllerList.Count > 0)
            { //force the controller to refresh the sources (for now that will be the primary source controller ... later we will probably need to know which one)
                // Only the first external source controller is refreshed; a null entry there is
                // skipped by the null-conditional call.
                m_controller_main.ExtInputVideoSourceControllerList[0]?.RefreshSourceList(RefreshReqComingFrom.Undefined);
            }
        }

        /// <summary>
        /// Called when a shortcut state has changed
        /// </summary>
        /// <param name="sender">The source of the notification</param>
        /// <param name="fargs">Event arguments detailing the suggested state</param>
        void OnUpdateStateWebPage(object sender, FeedbackEventArgs fargs)
        {
            // Only enqueues the change, so the web page and configuration updates happen later on
            // the ShortcutStatesProcessor loop, not on the notifying thread.
            _ShortcutStatesFc4Queue.Add(fargs);
        }

        /// <summary>
        /// Handler called when the "find" shortcut is triggered
        /// </summary>
        /// <param name="sender">The source of the notification</param>
        /// <param name="e">Event arguments</param>
        private void OnFindTriggered(object sender, ShortcutEventArgs e)
        { //prime the logic to show the search results grid
            ShowSearchResults(true);
        }

        /// <summary>
        /// Handler called when the "goto-timecode" shortcut is triggered
        /// </summary>
        /// <param name="sender">The source of the notification</param>
        /// <param name="e">Event arguments</param>
        private void OnGotoTimecodeTriggered(object sender, ShortcutEventArgs e)
        { //grab the timecode (if we can)
            // A null or non-string value becomes an empty timecode, which is still passed to
            // GoToTimeCode along with -1.
            string timecode = (e.Value == null) ? string.Empty : (e.Value is string) ? e.Value.ToString() : string.Empty;

            //request that the timecode (if any) be set
            GoToTimeCode(timecode,-1);
        }

        /// <summary>
        /// Handler called when the "import-media" shortcut is triggered
        /// </summary>
        /// <param name="sender">The source of the notification</param>
        /// <param name="e">Event arguments</param>
        private void OnImportMediaTriggered(object sender, ShortcutEventArgs e)
        {
            // if we are already doing a Browse, block
            if (m_MediaBrowser != null)
            {
                // m_MediaBrowser acts as a re-entrancy guard while a browse is open, and it is
                // cleared after Show returns, whatever the result.
                return;
            }

            // create the window and show modally
            m_MediaBrowser = new MediaBrowser(this);

            m_MediaBrowser.AllowMultiple = true;
            m_MediaBrowser.Clips = true;
            m_MediaBrowser.Stills = true;
            m_MediaBrowser.CenterPoint = GetPointForElementOnScreenToCenterNewWindow(sender);
            m_MediaBrowser.TargetMultiviewIndex = GetMultiviewIndexFromElement(sender);

            if (m_MediaBrowser.Show())
            {
                // send the win32 client to the remote server so it loads into the server as if done from the server GUI
                string paths = m_controller_main.Ops.JoinStringWithDelimeter(m_MediaBrowser.SelectedClips);
                // The selected paths are joined into one delimited string and passed through the
                // "import_file_clipslist" shortcut, not imported directly.
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.Value = paths;
                Shortcuts.GetShortcuts().TriggerShortcut("import_file_clipslist", args);
            }

            m_MediaBrowser = null;
        }

        /// <summary>
        /// Called when the switcher tells us to start or stop preview attribute ui
        /// </summary>
        /// <param name="sender">Who Sent This</param>
        /// <param name="e">System Shortcut Arguments</param>
        void OnWindowModeTriggered(object sender, ShortcutEventArgs e)
        {
        }

        /// <summary>
        /// Called when the "show-angle-previews" shortcut is triggered
        /// </summary>
        /// <param name="sender">The source of the notification</param>
        /// <param name="e">Event arguments</param>
        void OnShowAnglePreviewTriggered(object sender, ShortcutEventArgs e)
        {
            // Does nothing when the menu item is missing or when the switcher config reports
            // ThumbsPreviewFeature off. Otherwise it flips the check state, which also feeds
            // RenderClipAnglePreviews through its binding.
            MenuItem item = ShowAnglePreview;
            if (item == null) return;

            if (!m_controller_main.GetSwitcherConfig().ThumbsPreviewFeature)
            {
                return; //not functional unless enabled
            }

            item.IsChecked = !item.IsChecked;
            ShowAnglePreviews();
        }

        /// <summary>
        /// Called when the "headphone_source" shortcut is triggered, typically from a control surface
        /// </summary>
        /// <param name="sender">The source of the notification (skaarhoj component articulator)</param>
        /// <param name="e">Event arguments</param>
        void OnHeadphoneSourceShortcutTriggered(object sender, ShortcutEventArgs e)
        { //grab the head-phone source
            // A null value gives source -1 and index 0, and a value n gives source n and index
            // n+1. The value must be a boxed int or null, because any other type makes the cast
            // throw.
            theModel.HeadPhoneSource = e.Value == null ? -1 : (int)e.Value;
            PhonesDestIdx = e.Value == null ? 0 : ((int)e.Value) + 1; // Ext Output selected index is offset by 1 due to dummy output at 0
        }

        /// <summary>
        /// Called when the "headphone_gain" shortcut is triggered, typically from a control surface
        /// </summary>
        /// <param name="sender">The source of the notification (skaarhoj component articulator)</param>
        /// <param name="e">Event arguments</param>
        void OnHeadphoneGainShortcutTriggered(object sender, ShortcutEventArgs e)
        { //grab the head-phone gain
            if (e.Value != null)
            {
                // The value must be a boxed double; a null value leaves the volume unchanged.
                HeadPhoneVolume = (double)e.Value;
            }
        }
        #endregion
    }
}
