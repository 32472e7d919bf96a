/*
 * Keeps the main window in step with whichever output is active: it shows that output's clip and
 * playlist grids, rebinds controls to its models, updates tally indicators and system-control LED
 * states, and fills resolution pickers from display modes. m_main_model.ActiveOutput is the shared
 * index into the per-output arrays: spreadsheets, remembered grid selections and
 * IsSearchTabChecked. Rendering helpers hand clips to a PlaybackController. For live and delayed
 * playback they build temporary clips and cache them on the output model as DelayedModeClip, so
 * later render calls for that output replay the cached clip. The DataGrid helpers realize rows and
 * cells that may be virtualized by scrolling them into view; focus and selection code builds on
 * them, and so does the code that moves selected items inside an ObservableCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using Framework.UI.Graphics;
using Framework.UI.Video;
using Framework.UI.Video.WebServer;
using Modules2.Replay.WPF.Utilities;
using XDFileBrowserController = Components.UI.FileBrowsers.FileBrowserHelper.XDFileBrowserController;

namespace Modules2.Replay.WPF
{
    public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink, IDisposable
    {
        /// <summary>
        /// Opens a single-select file browser filtered to the transition's file kind. When the
        /// browser finishes with exactly one asset, its filename is stored in the given preset,
        /// that preset is selected in m_PlaylistTransition, and the change is saved through
        /// OnPresetChanged.
        /// </summary>
        private void BrowseTransitionPresets(Onyx_TransitionPreset Presets)
        {
            // OnyxScratch transitions browse SDF files; every other transition type browses V2D
            // files.
            DirectoryProperties.ShortcutType shortcutType = m_PlaylistTransition.TransitionType == eTransitionTypes.OnyxScratch
                ? DirectoryProperties.ShortcutType.SDF
                : DirectoryProperties.ShortcutType.V2D;
            // The setting is lower-cased before it is compared with "true", so "True" or "TRUE"
            // also turn on GIF. When it matches, GIF is OR-ed into the filter flags so animated
            // effects are listed too.
            int num = FrameWork.Versions.CLR.Access.Setting("/animated_effects/enabled").ToLower() == "true" ? 1 : 0;
            if (num != 0)
                shortcutType |= DirectoryProperties.ShortcutType.GIF;
            Window mainWindow = Application.Current.MainWindow;
            var fileBrowserController = new XDFileBrowserController();
            // RequestClose is a static event on XDFileBrowserController. This handler is
            // subscribed on every call and returns keyboard focus to the main window when the
            // browser closes.
            XDFileBrowserController.RequestClose += (s, o) => Application.Current.MainWindow.Focus();
            fileBrowserController.FileBrowserFinished += (s, ee) =>
            {
                // An error only raises a notification; processing continues, and the asset-count
                // check below decides whether the preset changes.
                if (!string.IsNullOrEmpty(ee.Error))
                    NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + ee.Error, PriorityLevel.Error, false, false);
                // Zero or several returned assets leave the preset, the selection and the session
                // data untouched.
                if (ee.ListOfAssets.Count() != 1)
                    return;

                var FullPath = ee.ListOfAssets.FirstOrDefault().Filename;

                Presets.Path = FullPath;
                // IndexOf gives -1 when the preset object is not in m_PresetList. That value goes
                // unchanged into SelectedIndex and into OnPresetChanged.
                var idx = m_PresetList.IndexOf(Presets);
                m_PlaylistTransition.SelectedIndex = idx;
                OnPresetChanged(idx, Presets.Path);
            };
            fileBrowserController.OpenFileBrowser(mainWindow, SelectionMode.Single, shortcutType, shortcutType);
        }

        /// <summary>
        /// Saves the transition presets to the session. The preset count goes into attribute
        /// "Count" of "TransOut", and the path goes into attribute "Path" under a name that carries
        /// the index: index 2 writes to "TransOutPath2".
        /// </summary>
        private void OnPresetChanged(int presetIndex, string path)
        {
            // The count is taken from m_PlaylistTransition.Presets, not from m_PresetList.
            int count = m_PlaylistTransition.Presets.Length;
            string name = Path.GetFileName(path);

            SessionHandler.GetSessionHandler().SetAttribute("Count", count.ToString(), "TransOut");
            SessionHandler.GetSessionHandler().SetAttribute("Path", path, "TransOutPath" + presetIndex);
        }


        /// <summary>
        /// Rebuilds the VGA resolution menu and combo box from the secondary display's modes. Each
        /// entry is tagged with its mode and wired to OnSelectVgaResolution. Both lists are cleared
        /// before the attached check, so they stay empty when no secondary display is attached.
        /// </summary>
        private void SetupVgaResolutions()
        {
            // Returns before clearing anything if either control or the display helper is missing,
            // so old entries stay in place.
            if (m_VgaResolutionMenu == null || m_VgaResolutionCombo == null || m_DisplayHelper == null)
                return;

            m_VgaResolutionMenu.Items.Clear();
            m_VgaResolutionCombo.Items.Clear();

            if (!DisplayManager.SecondaryDisplay.IsAttached)
                return;

            var modes = m_DisplayHelper.GetDisplayModes(DisplayManager.SecondaryDisplay);
            ComboBoxItem selected_item = null;

            foreach (var mode in modes)
            {
                string display_name = m_DisplayHelper.GetResolutionDisplayName(mode);
                // Matches on width and height only. Several modes with the current size (for
                // example at different refresh rates) are all checked in the menu, while the combo
                // box keeps the last of them.
                bool is_selected = (mode.Width == DisplayManager.SecondaryDisplay.CurrentDisplayMode.Width &&
                    mode.Height == DisplayManager.SecondaryDisplay.CurrentDisplayMode.Height);

                MenuItem menu_item = new MenuItem();
                menu_item.Header = display_name;
                menu_item.IsCheckable = true;
                menu_item.IsChecked = is_selected;
                menu_item.Tag = mode;
                menu_item.Click += OnSelectVgaResolution;
                m_VgaResolutionMenu.Items.Add(menu_item);

                ComboBoxItem combo_item = new ComboBoxItem();
                combo_item.Content = display_name;
                combo_item.Tag = mode;
                // The handler is attached while items are built. Assigning SelectedItem after the
                // loop sets that item's IsSelected, which raises its Selected event, so
                // OnSelectVgaResolution runs for the current mode.
                combo_item.Selected += OnSelectVgaResolution;

                if (is_selected)
                    selected_item = combo_item;

                m_VgaResolutionCombo.Items.Add(combo_item);
            }

            // Stays null when no mode matches the current size, which leaves the combo box with no
            // selection.
            m_VgaResolutionCombo.SelectedItem = selected_item;
        }

        /// <summary>
        /// Fills a combo box with one display's modes, tagging each item with its mode. Unlike the
        /// VGA setup, a mode counts as current only if width, height and aspect ratio all match.
        /// The selection is set through each item's IsSelected, and no selection handler is
        /// attached here.
        /// </summary>
        private void SetDisplayResolution(Display display, ComboBox combo)
        {
            // Returns before clearing, so the combo box keeps its old items when any argument or
            // the helper is null.
            if (display == null || combo == null || m_DisplayHelper == null)
                return;

            combo.Items.Clear();

            var modes = m_DisplayHelper.GetDisplayModes(display);

            foreach (var mode in modes)
            {
                string display_name = m_DisplayHelper.GetResolutionDisplayName(mode);
                bool is_selected =
                    (mode.Width == display.CurrentDisplayMode.Width &&
                    mode.Height == display.CurrentDisplayMode.Height &&
                    mode.AspectRatio == display.CurrentDisplayMode.AspectRatio);

                ComboBoxItem combo_item = new ComboBoxItem();
                combo_item.Content = display_name;
                combo_item.Tag = mode;
                combo_item.IsSelected = is_selected;

                combo.Items.Add(combo_item);
            }
        }

        private void InitTimecodeConfig()
        {
            // TimeSpan.MinValue marks "no start" and "no end" when the config flags are off.
            MasterTimecode.CurrentMasterTimecode.StartTime = Cereal.TimecodeConfig_HasStart ? Cereal.TimecodeConfig_StartTime : TimeSpan.MinValue;
            MasterTimecode.CurrentMasterTimecode.EndTime = Cereal.TimecodeConfig_HasEnd ? Cereal.TimecodeConfig_EndTime : TimeSpan.MinValue;

            if (m_controller_main.TimecodeController != null)
            {
                // The offset is 12 hours when IsOffset is set, plus the LTC offset in seconds:
                // IsOffset true with an LTC offset of 2 gives 12:00:02, and false with 2 gives
                // 00:00:02. Nothing is applied when there is no timecode controller.
                m_controller_main.TimecodeController.TimeCodeOffset = (Cereal.TimecodeConfig_IsOffset ? TimeSpan.FromHours(12) : TimeSpan.Zero) + TimeSpan.FromSeconds(Cereal.TimecodeConfig_LTCOffset);
            }
        }

        /// <summary>
        /// Brings the whole UI in line with m_main_model.ActiveOutput after the output changes. It
        /// shows only that output's grids, selects the matching clip and playlist tabs, rebinds the
        /// name and search controls, then refreshes mode styling, previews and tallies before
        /// announcing the new CurrentPlaylistModel.
        /// </summary>
        private void RefreshActiveOutputUI()
        {

            int clips_index = -1;

            // Every output's grids are collapsed except the active one's. The spreadsheet arrays
            // must have at least NumOutputs entries.
            for (int i = 0; i < m_main_model.NumOutputs; i++)
            {
                Visibility vis = (i == m_main_model.ActiveOutput) ? Visibility.Visible : Visibility.Collapsed;

                m_clip_spreadsheets[i].Visibility = vis;
                m_playlist_spreadsheets[i].Visibility = vis;
            }

            // While this output's search tab is checked, the clip tabs are deselected (-1) so the
            // search results stand alone. Otherwise the tab of the current clips model is
            // selected.
            if (!IsSearchTabChecked[m_main_model.ActiveOutput])
            {
                clips_index = m_main_model.Clips.IndexOf(GetCurrentClipsModel());
                // IndexOf returns -1 when the current model is not in the list; the tab is then
                // left as it was.
                if (clips_index >= 0)
                    ClipsTab.SelectedIndex = clips_index;
            }
            else
            {
                ClipsTab.SelectedIndex = -1;
            }

            var playlist_index = m_main_model.Playlists.IndexOf(GetCurrentPlaylistModel());
            if (playlist_index >= 0)
            {
                PlaylistTab.SelectedIndex = playlist_index;
            }
            UpdatePlaylistNameDataBinding();

            // Passing the current mode as otherMode makes the modes equal inside
            // UpdateBankPageStates, so for clips and playlist modes the bank and page LEDs are
            // refreshed too.
            UpdateBankPageStates(GetCurrentOutputActiveMode());
            UpdateSearchTabBinding();
            UpdateUI_ActiveMode();
            UpdatePlaybackPreviews();
            UpdateVgaPlaybackPreviews();
            UpdateTallyStates();
            // In dual mode, live and delayed outputs return here. That skips the z-index change
            // and the CurrentPlaylistModel notification that follows.
            if (IsDualModeOn)
            {
                if (GetCurrentOutputActiveMode() == OutputModel.Mode.eLive ||
                    GetCurrentOutputActiveMode() == OutputModel.Mode.eDelayed)
                {
                    return;
                }
                SetDatagridZIndex(GetCurrentOutputActiveMode() == OutputModel.Mode.ePlaylist);
            }

            // Set flag to ingore the music track change.
            m_IgnoreMusicTrackChanges = true;
            // PropertyChanged runs synchronously, so the flag is set for exactly the handlers
            // triggered by this notification and is cleared right after.
            NotifyPropertyChanged("CurrentPlaylistModel");
            m_IgnoreMusicTrackChanges = false;
        }

        /// <summary>
        /// Rebinds the search toggle to this output's slot in IsSearchTabChecked. For ActiveOutput
        /// 1 the path is "[1]", so the toggle reads and writes IsSearchTabChecked[1] two-way.
        /// Calling it again replaces the old binding.
        /// </summary>
        private void UpdateSearchTabBinding()
        {
            var bind = new Binding();
            bind.Source = IsSearchTabChecked;
            bind.Mode = BindingMode.TwoWay;
            bind.Path = new PropertyPath(string.Format("[{0}]", m_main_model.ActiveOutput));
            SearchResultsTab.SetBinding(ToggleButton.IsCheckedProperty, bind);
        }

        /// <summary>
        /// Binds the playlist name box to the current playlist's Name.
        /// UpdateSourceTrigger.PropertyChanged writes every keystroke back to the model at once
        /// instead of waiting for focus loss.
        /// </summary>
        private void UpdatePlaylistNameDataBinding()
        {
            var bind = new Binding("Name");
            bind.Source = GetCurrentPlaylistModel();
            bind.Mode = BindingMode.TwoWay;
            bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            PlaylistNameTextBox.SetBinding(TextBox.TextProperty, bind);
        }

        /// <summary>
        /// Tags the clip and playlist title bars as "active" or "inactive" for the current mode. In
        /// clips or playlist mode it also puts focus back on the cell remembered for this output.
        /// If the remembered item has no realized row, because it is virtualized or no longer in
        /// the grid, it falls back to the first row in the remembered column.
        /// </summary>
        private void UpdateUI_ActiveMode()
        {
            var output_num = m_main_model.ActiveOutput;

            if (OutputModel.Mode.ePlaylist == GetCurrentOutputActiveMode())
            {
                Clips_TitleBar.Tag = "inactive";
                Playlist_TitleBar.Tag = "active";

                var playlist_spreadsheet = m_playlist_spreadsheets[output_num];
                var selection = m_playlist_grid_selections[output_num];
                if (playlist_spreadsheet.ItemContainerGenerator.ContainerFromItem(selection.m_item) is DataGridRow row_container)
                {
                    this.FocusCell(playlist_spreadsheet, row_container, selection.m_col);
                }
                else
                {
                    this.ForceSelectFirstRow(playlist_spreadsheet, selection.m_col);
                }
            }
            else if (GetCurrentOutputActiveMode() == OutputModel.Mode.eClips)
            {
                Clips_TitleBar.Tag = "active";
                Playlist_TitleBar.Tag = "inactive";

                var clip_spreadsheet = m_clip_spreadsheets[output_num];
                var selection = m_clip_grid_selections[output_num];
                if (clip_spreadsheet.ItemContainerGenerator.ContainerFromItem(selection.m_clip) is DataGridRow row_container)
                {
                    this.FocusCell(clip_spreadsheet, row_container, selection.m_col);
                }
                else
                {
                    this.ForceSelectFirstRow(clip_spreadsheet, selection.m_col);
                }
            }
            else if (GetCurrentOutputActiveMode() == OutputModel.Mode.eLive)
            {
                // Live and delayed modes mark both title bars inactive and leave grid focus alone.
                Clips_TitleBar.Tag = "inactive";
                Playlist_TitleBar.Tag = "inactive";
            }
            else if (GetCurrentOutputActiveMode() == OutputModel.Mode.eDelayed)
            {
                Clips_TitleBar.Tag = "inactive";
                Playlist_TitleBar.Tag = "inactive";
            }
        }

        /// <summary>
        /// Publishes the initial tally XML to the shortcut web page. The XML is built only once:
        /// when m_tally_states_xml already exists, nothing is rebuilt or republished.
        /// </summary>
        private void AddTallyStatesToWebPage()
        {
            if (m_shortcut_pgDic == null)
                m_shortcut_pgDic = new PageDictionary();

            if (m_tally_states_xml == null)
            {
                m_tally_states_xml = new XElement("tally");

                // Inputs come first, then outputs. With 4 inputs and 2 outputs the columns are
                // input1..input4 with indexes 0..3, then output1..output2 with indexes 4..5.
                for (int i = 0; i < m_main_model.NumInputs; i++)
                    m_tally_states_xml.Add(this.CreateTallyXMLForWebPage(i, true));

                for (int i = 0; i < m_main_model.NumOutputs; i++)
                    m_tally_states_xml.Add(this.CreateTallyXMLForWebPage(i, false));

                m_shortcut_pgDic.UpdatePage("tally", m_tally_states_xml.ToString());
            }
        }

        /// <summary>
        /// Builds one tally column. Outputs are numbered after all inputs, so real_index is unique
        /// across both kinds and is also used as ndi_id. The program and preview flags start false,
        /// and the name is one-based.
        /// </summary>
        private XElement CreateTallyXMLForWebPage(int index, bool isInput)
        {
            var input_name = string.Format("input{0}", index + 1);
            var output_name = string.Format("output{0}", index + 1);

            var real_index = isInput ? index : m_main_model.NumInputs + index;
            var tally_element = new XElement("column",
                new XAttribute("name", isInput ? input_name : output_name),
                new XAttribute("index", real_index),
                new XAttribute("on_pgm", false),
                new XAttribute("on_prev", false),
                new XAttribute("ndi_id", real_index));

            return tally_element;
        }

        /// <summary>
        /// Sets each input preview's LiveOn from the outputs that are in live mode on that camera;
        /// -1 means the input is live on no output. With TallyOutputs on, the value encodes
        /// switcher state: 0 preview only, 1 program only, 2 both. When several outputs match, the
        /// last one that is on preview or program wins. With TallyOutputs off, LiveOn is the output
        /// index when exactly one output shows the input, or NumOutputs when several do: with 2
        /// outputs both on camera 0, input 0 gets 2. DSK tallies are refreshed afterwards.
        /// </summary>
        private void UpdateTallyStates()
        {
            for (int i = 0; i < m_InputPreviewModels.Count; i++)
            {
                var input_preview_model = m_InputPreviewModels[i];
                // Null entries in m_InputPreviewModels are skipped and keep their previous LiveOn.
                if (input_preview_model != null)
                {
                    int preview_on = -1;

                    for (int j = 0; j < m_main_model.NumOutputs; j++)
                    {
                        var output_model = m_main_model.Output(j);
                        if (output_model.ActiveMode == OutputModel.Mode.eLive && output_model.LiveCamera == i)
                        {
                            // An output that is neither on preview nor on program leaves
                            // preview_on unchanged, so the input can stay at -1 even though it is
                            // live.
                            if (m_Cereal.TallyOutputs)
                            {
                                if (output_model.OnPreview)
                                {
                                    preview_on = output_model.OnProgram ? 2 : 0;
                                }
                                else if (output_model.OnProgram)
                                {
                                    preview_on = 1;
                                }
                            }
                            else
                            {
                                if (preview_on < 0)
                                {
                                    preview_on = j;
                                }
                                else
                                {
                                    preview_on = m_main_model.NumOutputs;
                                }
                            }
                        }
                    }

                    input_preview_model.LiveOn = preview_on;
                }
            }

            UpdateDSKTallyStates();
        }

        /// <summary>
        /// Sets each output's DSK preview LiveOn with the same encoding as the input tallies, but
        /// driven by the DSK fader. Only a fader in the On state reports a tally, and any other
        /// state gives -1. The preview data is reloaded first so m_DSKPreviewModels is current
        /// before it is indexed by output number.
        /// </summary>
        private void UpdateDSKTallyStates()
        {
            LoadDSKsPreviewData();

            for (int i = 0; i < m_main_model.NumOutputs; i++)
            {
                var dsk_preview_model = m_DSKPreviewModels[i];
                var m_dsk_model = m_main_model.GetOverlays().GetDSKOnOutput(i);

                if (m_dsk_model.Fader.State == FaderState.On)
                {
                    if (m_Cereal.TallyOutputs)
                    {
                        var output_model = m_main_model.Output(i);
                        if (output_model.OnPreview)
                        {
                            dsk_preview_model.LiveOn = output_model.OnProgram ? 2 : 0;
                        }
                        else if (output_model.OnProgram)
                        {
                            dsk_preview_model.LiveOn = 1;
                        }
                        else
                        {
                            dsk_preview_model.LiveOn = -1;
                        }
                    }
                    else
                    {
                        // With output tallies off, the value is simply the output index, e.g.
                        // output 1 gives 1.
                        dsk_preview_model.LiveOn = i;
                    }
                }
                else
                {
                    dsk_preview_model.LiveOn = -1;
                }
            }
        }

        /// <summary>
        /// Selects the matching clip or playlist tab, colours the monitor outline by mode and
        /// updates the control-surface bank and page LEDs. Clips mode takes precedence when either
        /// mode is clips, then playlist. The LEDs are set only when both modes are equal, or in
        /// live and delayed mode, where the camera number drives them.
        /// </summary>
        private void UpdateBankPageStates(OutputModel.Mode otherMode)
        {
            int page_index = -1;
            var my_mode = this.GetCurrentOutputActiveMode();

            if (my_mode == OutputModel.Mode.eClips || otherMode == OutputModel.Mode.eClips)
            {
                // With the search tab checked, page_index stays -1 and the clip tab is not
                // touched.
                if (!IsSearchTabChecked[m_main_model.ActiveOutput])
                {
                    page_index = m_main_model.Clips.IndexOf(GetCurrentClipsModel());
                    if (this.ClipsTab.SelectedIndex != page_index)
                    {
                        if (page_index >= 0)
                            this.ClipsTab.SelectedIndex = page_index;
                    }
                }
                // Each mode has its own outline colour: this one for clips, a second for playlist
                // and a third for live or delayed.
                MonitorControlsOutlineColor.Stroke = new BrushConverter().ConvertFrom("#FF004077") as Brush;
            }
            else if (my_mode == OutputModel.Mode.ePlaylist || otherMode == OutputModel.Mode.ePlaylist)
            {
                page_index = m_main_model.Playlists.IndexOf(GetCurrentPlaylistModel());
                if (this.PlaylistTab.SelectedIndex != page_index)
                {
                    if (page_index >= 0)
                        this.PlaylistTab.SelectedIndex = page_index;
                }
                MonitorControlsOutlineColor.Stroke = new BrushConverter().ConvertFrom("#FF874C00") as Brush;
            }
            else if (my_mode == OutputModel.Mode.eLive ||
               my_mode == OutputModel.Mode.eDelayed)
            {
                var output_model = m_main_model.Output(m_main_model.ActiveOutput);
                // Forcing otherMode to eUndefined keeps the page-index LED block below from
                // overwriting the camera-based states set here.
                otherMode = OutputModel.Mode.eUndefined;

                // The bank is set from LiveCamera minus 4 and the page from LiveCamera itself;
                // camera 5 gives bank 1 and page 5.
                Shortcuts.GetShortcuts().SetState("bank", output_model.LiveCamera - 4);
                Shortcuts.GetShortcuts().SetState("page", output_model.LiveCamera);
                MonitorControlsOutlineColor.Stroke = new BrushConverter().ConvertFrom("#FF276124") as Brush;
            }

            // When the modes differ (for example clips against playlist), only the tab selection
            // changes and the LEDs keep their state.
            if (my_mode == otherMode)
            {
                // Update system control LED states (bank & page)
                Shortcuts.GetShortcuts().SetState("bank", page_index / 4);
                // Four pages per bank: page_index 6 gives bank 1, page 2. A page_index of -1 gives
                // bank 0 and page -1 under C#'s integer division and remainder.
                Shortcuts.GetShortcuts().SetState("page", page_index % 4);
            }
        }

        /// <summary>
        /// Renders a grid clip with the on-output check enabled.
        /// </summary>
        private void RenderGridClip(
            PlaybackController playa,
            Clip aClip,
            DataGrid dg,
            int grid_column,
            bool bForceRestart)
        {
            this.RenderGridClip(playa, aClip, dg, grid_column, bForceRestart, false);
        }

        /// <summary>
        /// Renders a clip picked from a grid column. For native clips, the column is turned into an
        /// input number by subtracting m_clip_column_offset_media. Null or non-native clips render
        /// with input -1.
        /// </summary>
        private void RenderGridClip(
            PlaybackController playa,
            Clip aClip,
            DataGrid dg,
            int grid_column,
            bool bForceRestart,
            bool ignoreClipOnOutput)
        {
            if (playa == null)
                return;

            if (aClip != null && aClip.IsNative)
            {
                // A column before the media columns is redirected to the first visible media
                // column, unless the clip is already on this output and ignoreClipOnOutput is
                // false. If no media column is visible, grid_column stays below the offset and
                // nothing is rendered.
                if (grid_column < m_clip_column_offset_media)
                {
                    if (ignoreClipOnOutput || !aClip.IsOnOutput(playa.OutputNum))
                    {
                        // Find next visibile media column, if there is one, and use it
                        for (int i = m_clip_column_offset_media; i < dg.Columns.Count; i++)
                        {
                            if (dg.Columns[i].Visibility == Visibility.Visible)
                            {
                                grid_column = i;
                                break;
                            }
                        }
                    }
                }

                if (m_clip_column_offset_media <= grid_column)
                {
                    // With a media offset of 5, column 7 maps to input 2.
                    int input_num = grid_column - m_clip_column_offset_media;

                    if (!bForceRestart)
                    {
                        playa.RenderClip(aClip, input_num);
                    }
                    else
                    {
                        // A forced restart seeks back to the clip's InTC instead of continuing
                        // from the current position.
                        playa.RenderClipAndSeek(aClip, input_num, aClip.InTC);
                    }
                }
            }
            else
            {
                playa.RenderClip(aClip, -1);
            }
        }

        /// <summary>
        /// Plays the live recording on one input of this output. If the output already holds a
        /// DelayedModeClip, that clip is replayed. Otherwise a temporary clip is built from the
        /// current recording track and start time, sought, and cached.
        /// </summary>
        private void RenderLiveClip(PlaybackController playa, int inputNum, double seekTime)
        {
            if (playa == null)
                return;

            int output = playa.OutputNum;
            OutputModel om = m_main_model.Output(output);

            if (om.DelayedModeClip != null)
            {
                playa.RenderClip(om.DelayedModeClip, inputNum);
                return;
            }

            // Need to create temporary clip so we don't overwrite the
            // output's recording with this temporary stream
            int track;
            double OutTC_sec, InTC_sec, offset_sec;
            double frame_rate = m_controller_main.TheApp.Settings.FrameRate;

            // Fills the current recording track, its start time and its latest time, all in
            // seconds.
            m_main_model.GetRecordingStatus(out track, out InTC_sec, out OutTC_sec);

            // InTC is passed for both of the clip's time arguments, so the clip starts at the
            // recording's start.
            Clip clip = new Clip(track,
                frame_rate,
                InTC_sec,
                InTC_sec,
                true);

            // Seek just a little ahead of the start time to ensure that we 
            // will have some frames already rendered to display right away
            if (seekTime == double.MaxValue)
            {
                offset_sec = PlaybackController.SafeReadOffset;
            }
            else
            {
                offset_sec = 0;
            }
            OutTC_sec = seekTime != double.MaxValue ?
                seekTime : OutTC_sec;

            // The seek is clamped so it never lands before the clip start. With InTC 10, latest
            // time 100 and an offset of 0.5, the seek is 99.5; an explicit seekTime of 4 becomes
            // 10.
            OutTC_sec = Math.Max(OutTC_sec - offset_sec, InTC_sec);

            playa.RenderClipAndSeek(
                clip,
                inputNum,
                OutTC_sec);

            // Keep the live clip so it can be rendered in delayed mode
            om.DelayedModeClip = clip;
        }

        /// <summary>
        /// Plays the recorded track that best fits seek_time on one input of this output. Tracks
        /// are scanned from 1 upward until GetTrackInfo returns false. The first track whose range
        /// contains seek_time is used at that exact time; otherwise playback goes to the nearest
        /// track boundary across all tracks. An existing DelayedModeClip short-circuits the search
        /// in the same way as live rendering.
        /// </summary>
        private void RenderClipAtTime(PlaybackController playa, int input_num, double seek_time)
        {
            if (playa == null)
                return;

            int output = playa.OutputNum;
            OutputModel om = m_main_model.Output(output);

            if (om.DelayedModeClip != null)
            {
                playa.RenderClip(om.DelayedModeClip, input_num);
                return;
            }

            // Special search for an enclosing track
            int track_index = 0;
            double seek_target, seek_target_track_in, seek_target_track_out;
            // seek_target_track_out holds the best distance found so far, not a track out time;
            // starting at MaxValue lets any real boundary win the first comparison.
            seek_target = seek_target_track_in = seek_target_track_out = double.MaxValue;

            int grid_track_index = 1;
            double track_in = 0, track_out = 0;
            while (m_main_model.GetTrackInfo(grid_track_index, out track_in, out track_out))
            {
                // Tracks whose in time is not before their out time are skipped.
                if (track_in < track_out)
                {
                    if (seek_time >= track_in && seek_time <= track_out)
                    {
                        track_index = grid_track_index;
                        seek_target = seek_time;
                        seek_target_track_in = track_in;
                        break;
                    }
                    else
                    {
                        double diff_in = Math.Abs(seek_time - track_in);
                        double diff_out = Math.Abs(seek_time - track_out);

                        // Strict comparisons keep the earlier candidate on ties. With tracks
                        // [0,10] and [20,30] and seek_time 14, the out point 10 (distance 4) beats
                        // the in point 20 (distance 6), so track 1 plays from 10.
                        if (diff_in < seek_target_track_out)
                        {
                            seek_target_track_out = diff_in;
                            seek_target = track_in;
                            seek_target_track_in = track_in;
                            track_index = grid_track_index;
                        }

                        if (diff_out < seek_target_track_out)
                        {
                            seek_target_track_out = diff_out;
                            seek_target = track_out;
                            seek_target_track_in = track_in;
                            track_index = grid_track_index;
                        }
                    }
                }

                grid_track_index++;
            }

            // Without any usable track, track_index stays 0 and nothing is rendered or cached.
            if (track_index < 1)
                return;

            // Need to create temporary clip so we don't overwrite the
            // output's recording with this temporary stream
            double frame_rate = m_controller_main.TheApp.Settings.FrameRate;
            Clip clip = new Clip(track_index,
                frame_rate,
                seek_target_track_in,
                seek_target_track_in,
                true);

            // The clip starts at the chosen track's in time and is sought to the target within it.
            playa.RenderClipAndSeek(clip, input_num, seek_target);

            // Keep the live clip so it can be rendered in delayed mode
            om.DelayedModeClip = clip;
        }

        /// <summary>
        /// Returns the row container for an item index. When the row is virtualized, the grid is
        /// laid out and scrolled to the item, and the lookup is retried once; the result can still
        /// be null. The index must be valid for dg.Items, which is indexed on the retry.
        /// </summary>
        private DataGridRow GetRow(DataGrid dg, int index)
        {
            var row = dg.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;

            if (row == null)
            {
                // May be virtualized, bring into view and try again.
                dg.UpdateLayout();
                dg.ScrollIntoView(dg.Items[index]);
                row = dg.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
            }

            return row;
        }

        private DataGridCell GetCell(DataGrid dg, int row, int column)
        {
            DataGridRow row_container = this.GetRow(dg, row);
            return this.GetCell(dg, row_container, column);
        }

        /// <summary>
        /// Returns the cell at a column index by finding the row's cells presenter in the visual
        /// tree. If the cell is not realized, it scrolls that column into view and tries once more.
        /// Null is returned when the row, the presenter or the cell cannot be found.
        /// </summary>
        private DataGridCell GetCell(DataGrid dg, DataGridRow rowContainer, int column)
        {
            if (rowContainer == null)
                return null;

            DataGridCellsPresenter presenter = UiUtils.GetVisualChild<DataGridCellsPresenter>(rowContainer);
            if (presenter == null)
                return null;

            // try to get the cell but it may possibly be virtualized
            var cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
            if (cell == null)
            {
                // now try to bring into view and retreive the cell
                dg.ScrollIntoView(rowContainer, dg.Columns[column]);
                cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
            }
            return cell;
        }

        /// <summary>
        /// Returns false when the cell cannot be found; otherwise it returns whether the focus call
        /// succeeded.
        /// </summary>
        private bool FocusCell(DataGrid dg, DataGridRow rowContainer, int column)
        {
            var cell = this.GetCell(dg, rowContainer, column);
            if (cell == null)
                return false;

            return cell.Focus();
        }

        /// <summary>
        /// Same as the row-container overload, but the row is looked up by index first, which may
        /// scroll the grid.
        /// </summary>
        private bool FocusCell(DataGrid dg, int row, int column)
        {
            var cell = this.GetCell(dg, row, column);
            if (cell == null)
                return false;

            return cell.Focus();
        }

        /// <summary>
        /// Makes one cell the current and selected cell, then focuses it. Out-of-range rows or
        /// columns, including an empty grid, only focus the grid itself.
        /// </summary>
        private void ForceSelectRow(DataGrid dg, int row, int column)
        {
            if (row < 0 || column < 0 || row >= dg.Items.Count || column >= dg.Columns.Count)
            {
                dg.Focus();
                return;
            }

            dg.UnselectAllCells();
            DataGridCellInfo info = new DataGridCellInfo(dg.Items[row], dg.Columns[column]);

            dg.CurrentCell = info;

            // After clearing, the cell is added only if no selected cell already belongs to this
            // row's item, so the row is not selected twice.
            bool found = false;
            foreach (var cell_info in dg.SelectedCells)
            {
                if (cell_info.Item == dg.CurrentCell.Item)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
                dg.SelectedCells.Add(info);

            this.FocusCell(dg, row, column);
        }

        private void ForceSelectFirstRow(DataGrid dg, int column)
        {
            this.ForceSelectRow(dg, 0, column);
        }

        /// <summary>
        /// Moves the selected items of a grid one step up (direction &lt; 0) or down (direction
        /// &gt; 0) in the model and gathers them into a contiguous block. Afterwards it refocuses
        /// the cell the user started from. With direction 0 nothing moves, but the refocus still
        /// runs.
        /// </summary>
        private void MoveSelectedClips<M, T>(ReplayDataGrid dg, M model, int direction)
            where M : ObservableCollection<T>
            where T : class
        {
            DataGridCellInfo selected_cell = dg.CurrentCell;
            int grid_column = -1;
            T selected_item = null;
            // When there is no current cell, the last selected cell is used, or else the first
            // row's first column.
            if (!selected_cell.IsValid)
            {
                if (dg.SelectedCells.Count != 0)
                    selected_cell = dg.SelectedCells[dg.SelectedCells.Count - 1];
                else if (dg.Items.Count != 0)
                    selected_cell = new DataGridCellInfo(dg.Items[0], dg.Columns[0]);
            }

            if (selected_cell.IsValid)
            {
                selected_item = selected_cell.Item as T;
                grid_column = selected_cell.Column.DisplayIndex;
            }

            // The item selected when we start moving is the one we'll
            // find in this list as we continue to move indices around
            List<int> selected_indices = new List<int>();
            var selected_dgcells = dg.SelectedCells;
            for (int i = 0; i < selected_dgcells.Count; i++)
            {
                var aClip = selected_dgcells[i].Item as T;
                if (aClip != null)
                {
                    // Several selected cells of one row give the same index, which is kept only
                    // once; the sorted list gives the order in which items move.
                    var dg_row = model.IndexOf(aClip);
                    if (!selected_indices.Contains(dg_row))
                        selected_indices.Add(dg_row);
                }
            }

            if (selected_indices.Count == 0)
                return;

            selected_indices.Sort();

            // Move first item
            if (direction < 0)
            {
                // Upward move: the first selected item moves up one, and the rest are packed
                // directly after it. Selecting 2, 5 and 6 does Move(2,1), Move(5,2) and Move(6,3),
                // leaving a block at 1..3. When the first item is already at 0 it stays, and the
                // rest are packed from index 1.
                int first_index = selected_indices[0];
                if (first_index > 0)
                {
                    model.Move(first_index, first_index - 1);
                }
                else
                {
                    first_index = 1; // Lowest for the rest is next index (0++)
                }

                for (int i = 1; i < selected_indices.Count; i++)
                {
                    model.Move(selected_indices[i], first_index);
                    first_index++;
                }
            }
            else if (direction > 0)
            {
                // Downward move mirrors the upward one from the end. In 10 items, selecting 2, 3
                // and 7 does Move(7,8), Move(3,7) and Move(2,6), leaving a block at 6..8. When the
                // last item is already at the end, the rest are packed above it from Count - 2.
                int last_index = selected_indices[selected_indices.Count - 1];
                if (last_index < model.Count - 1)
                {
                    model.Move(last_index, last_index + 1); // Move last index down one
                }
                else
                {
                    last_index = model.Count - 2; // Last for the rest is next lower index (++--)
                }

                for (int i = selected_indices.Count - 2; i >= 0; i--)
                {
                    model.Move(selected_indices[i], last_index);
                    last_index--;
                }
            }

            // Focus on the same cell we started with, but in the new location
            if (selected_item == null || grid_column < 0)
            {
                return;
            }

            // The row is looked up by item, not index, because the move changed the item's
            // position. A virtualized row is scrolled into view once before giving up.
            var row_container = dg.ItemContainerGenerator.ContainerFromItem(selected_item) as DataGridRow;
            if (row_container == null)
            {
                dg.ScrollIntoView(selected_item, dg.Columns[grid_column]);
                row_container = dg.ItemContainerGenerator.ContainerFromItem(selected_item) as DataGridRow;

                if (row_container == null)
                {
                    return;
                }
            }

            DataGridCellsPresenter this_presenter = UiUtils.GetVisualChild<DataGridCellsPresenter>(row_container);
            if (this_presenter == null)
            {
                return;
            }

            // The column's DisplayIndex from before the move is used as the presenter's cell
            // index.
            var focused_cell = this_presenter.ItemContainerGenerator.ContainerFromIndex(grid_column) as DataGridCell;
            if (focused_cell == null)
            {
                return;
            }

            // Setting CurrentCell as well as focus lets keyboard navigation continue from the
            // moved item.
            dg.CurrentCell = new DataGridCellInfo(focused_cell);
            focused_cell.Focus();
        }
    }
}
