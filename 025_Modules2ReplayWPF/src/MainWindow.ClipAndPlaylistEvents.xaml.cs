/*
 * Handles the main window's user and model events for the clip and playlist spreadsheets, the
 * timecode settings, the output connection combos, the dashboard lock, playlist rendering and the
 * grids' context menus. The grid handlers look up their state through m_main_model.ActiveOutput.
 * That index picks the per-output spreadsheet, the selection record and the OutputModel, whose
 * ActiveMode chooses between clips and playlist display. Actions that change the picture, such as
 * rendering a grid clip, seeking a playlist item or switching mode, either require the active
 * player from m_controller_main to be stopped or stop it first. Several handlers also report what
 * happened to the macro system through named shortcuts such as "mode" and "play-clip-with-id".
 */
using Framework.UI;
using Framework.UI.Video;
using Components.UI.Shortcuts;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;                    //INotifyPropertyChanged
using System.Runtime.CompilerServices;          //CallerMemberName
using System.Runtime.InteropServices;           //DllImport
using System.Windows.Interop;
using System.Windows.Data;


namespace Modules2.Replay.WPF
{
    #region  Class MainWindow
    public partial class MainWindow : Window, INotifyPropertyChanged, Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd, Components.UI.Macros.IMacroVarsDatalink, IDisposable
    {
        /// <summary>
        /// Reverts a bound toggle after a click: re-reading the binding puts IsChecked back to the
        /// source value, so the click alone never leaves the control changed. It then re-centers
        /// the PTZ crosshair and, outside live mode, asks the current output preview for a fresh
        /// keyframe render.
        /// </summary>
        private void CancelBoundUntoggle(object sender, RoutedEventArgs e)
        {
            FrameworkElement el = sender as FrameworkElement;
            if (el == null)
                return;
            // MenuItem does not derive from ToggleButton, so its own IsChecked property is asked
            // for the binding. A sender with no binding on that property ends the handler before
            // any PTZ or preview work.
            BindingExpression be = (el is MenuItem) ?
                    el.GetBindingExpression(MenuItem.IsCheckedProperty) :
                    el.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
            if (be == null)
                return;
            // UpdateTarget copies the source value back onto the control, overwriting the checked
            // state the click just toggled.
            be.UpdateTarget();

            //move the ptz controller's crosshair cursor back
            //to the center.
            PtzController.PTZComplete();

            if (GetMainModel?.Output(GetMainModel.ActiveOutput).ActiveMode == OutputModel.Mode.eLive)
            {
                //if we are in live mode, we don't need to request
                //a still frame because the live video is already
                //playing from the media engine.
                return;
            }

            OutputVideoPreview preview = GetMainModel?.Output(GetMainModel.ActiveOutput).CurrentOutput;
            if (preview != null)
                preview.RequestKeyframeRendererUpdate();
        }

        /// <summary>
        /// Renders a clip into the grid after waiting PlaybackController.SafeReadOffset seconds;
        /// OnClipAdded uses it when the added clip is not yet Completed. The render happens only if
        /// a player still exists and is stopped once the wait ends, so playback started during the
        /// wait takes priority.
        /// </summary>
        private async void DelayedRenderGridClip(Clip aClip, DataGrid dg, int grid_column)
        {
            // Any exception from the wait or the render is swallowed by the empty catch, so none
            // escapes this async void method.
            try
            {
                //this is a workaround since you need a kick to the media service
                //after a port swap for the grid to render properly (bug in media service).
                await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(PlaybackController.SafeReadOffset));

                if (m_controller_main.GetActivePlaya() == null || !m_controller_main.GetActivePlaya().IsStopped())
                    return;

                RenderGridClip(m_controller_main.GetActivePlaya(), aClip, (DataGrid)dg, grid_column, false);
            }
            catch { }
        }

        /// <summary>
        /// Selects the newly added clips in the active output's clip spreadsheet and, in clips mode
        /// with a stopped player, renders the first one. The target column is chosen in this order:
        /// the media column of the clip's first angle if it is visible, then the current cell, then
        /// the remembered selection, then the first visible media column at or after
        /// m_clip_column_offset_media. The chosen clip and column are stored in
        /// m_clip_grid_selections.
        /// </summary>
        private void OnClipAdded(System.Object sender, ClipsAddedEventArgs e)
        {
            ReplayDataGrid dg = m_clip_spreadsheets[m_main_model.ActiveOutput];
            if (dg == null)
                return;

            bool render = GetCurrentOutputActiveMode() == OutputModel.Mode.eClips;

            // try to find which angle for multi-group imports (this would be overridden by OnImportMediaTriggered)
            int grid_column = -1;
            if (e.ClipAngles[0] >= 0)
            {
                // Angles map to columns by adding m_clip_column_offset_media: with an offset of 3,
                // angle 1 selects column 4, and only if that column is visible. A negative first
                // angle skips this step.
                int clip_colum = e.ClipAngles[0] + m_clip_column_offset_media;
                if (dg.Columns[clip_colum].Visibility == System.Windows.Visibility.Visible)
                    grid_column = clip_colum;
            }

            // find right angle for single file import (currently selected one, or if not visible first one visible)
            if (grid_column < 0)
            {
                if (dg.CurrentCell.IsValid)
                    grid_column = dg.CurrentCell.Column.DisplayIndex;
                else if (!m_clip_grid_selections[m_main_model.ActiveOutput].m_empty)
                    grid_column = m_clip_grid_selections[m_main_model.ActiveOutput].m_col;   // try the last selection again (either before opening a window or it just got closed)

                // A column left of the media columns, or -1 when neither the current cell nor a
                // saved selection gave one, falls back to the first visible media column. If no
                // media column is visible, the value is left as it was.
                if (grid_column < m_clip_column_offset_media)
                {
                    // First visible angle
                    for (int columnIndex = m_clip_column_offset_media; columnIndex < dg.Columns.Count; columnIndex++)
                        if (dg.Columns[columnIndex].Visibility == System.Windows.Visibility.Visible)
                        {
                            grid_column = columnIndex;
                            break;
                        }
                }
            }

            // no column yet? select and focus first meta column instead of doing nothing
            if (grid_column < 0)
            {
                // With no usable column, whole rows are selected instead of cells, and the first
                // media column index is still recorded as the selection column.
                grid_column = m_clip_column_offset_media;
                dg.SelectAndFocusRows(e.ClipsAdded, render, grid_column);
            }
            else
                dg.SelectAndFocusCells(e.ClipsAdded, render, grid_column);

            // Only the first added clip is remembered, even when several were added at once.
            m_clip_grid_selections[m_main_model.ActiveOutput].m_clip = e.ClipsAdded[0];
            m_clip_grid_selections[m_main_model.ActiveOutput].m_col = grid_column;

            // Everything past this point only affects the picture, so it is skipped outside clips
            // mode or while the player is running; the selection above has already happened either
            // way.
            if (!render || !m_controller_main.GetActivePlaya().IsStopped())
                return;

            if (ClipsTab.SelectedIndex != -1)
            {
                // Records the clips tab that was showing, keeping -1 (nothing selected) out of
                // m_LastActiveClipsTab.
                m_LastActiveClipsTab = ClipsTab.SelectedIndex;
            }
            

            // A completed clip renders at once; an unfinished one goes through
            // DelayedRenderGridClip, which checks the player again after its wait.
            if (e.ClipsAdded[0].Completed)
            {
                RenderGridClip(m_controller_main.GetActivePlaya(), e.ClipsAdded[0], dg, grid_column, false);
            }
            else
                this.DelayedRenderGridClip(e.ClipsAdded[0], dg, grid_column);
        }

        /// <summary>
        /// Playlist counterpart of OnClipAdded: it selects the added items' rows on column 0 and
        /// remembers the first item. In playlist mode with a stopped player, it then seeks the
        /// player to that item's index in the output's playlist.
        /// </summary>
        private void OnPlaylistItemAdded(System.Object sender, PlaylistAddedEventArgs e)
        {
            ReplayDataGrid dg = m_playlist_spreadsheets[m_main_model.ActiveOutput];
            if (dg == null)
                return;

            bool render = GetCurrentOutputActiveMode() == OutputModel.Mode.ePlaylist;

            int grid_column = 0;        //for now just the thumbnail
            dg.SelectAndFocusRows(e.PlaylistItemAdded, render, grid_column);

            m_playlist_grid_selections[m_main_model.ActiveOutput].m_item = e.PlaylistItemAdded[0];
            m_playlist_grid_selections[m_main_model.ActiveOutput].m_col = grid_column;

            if (!render || !m_controller_main.GetActivePlaya().IsStopped())
                return;

            // When the output has no playlist model, iIndex stays -1 and the seek below is skipped
            // because plmodel is null. An item missing from an existing model ends the handler.
            int iIndex = -1;
            PlaylistModel plmodel = m_main_model.Output(m_main_model.ActiveOutput).Playlist;
            if (plmodel != null)
            {
                iIndex = plmodel.IndexOf(e.PlaylistItemAdded[0]);
                if (iIndex < 0)
                    return;
            }

            PlaybackController player = m_controller_main.GetActivePlaya();
            if (player != null && plmodel != null)
                player.SeekToPlaylistItem(iIndex);
        }

        /// <summary>
        /// Forwards the jog wheel's notch count unchanged as the value of the "jog" shortcut,
        /// leaving jog behavior to whatever is bound to that shortcut.
        /// </summary>
        private void OnJog(System.Object sender, JogEventArgs e)
        {
            ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs();
            shortcutEventArgs.Value = e.NotchesMoved;
            Shortcuts.GetShortcuts().TriggerShortcut("jog", shortcutEventArgs);
        }

        /// <summary>
        /// Holding Shift or Control opens the Windows file browser, centered on the clicked element
        /// and for its multiview. A plain click goes through OnImportMediaTriggered with null event
        /// arguments. The last clips tab is restored first in both cases.
        /// </summary>
        private void OnImportMediaClicked(System.Object sender, RoutedEventArgs e)
        {
            this.GotoLastActiveClipsTab();

            if (((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ||
                ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                ShowWindowsFileBrowser(false, GetPointForElementOnScreenToCenterNewWindow(sender), GetMultiviewIndexFromElement(sender));
                return;
            }
            this.OnImportMediaTriggered(sender, null);
        }

        /// <summary>
        /// Single-click handler for both spreadsheets. It first switches the output to the grid's
        /// own mode, which SetCurrentActiveMode ignores while playing. Then, if a cell was clicked,
        /// it seeks to that playlist item or renders the clicked clip at the clicked column.
        /// </summary>
        private void OnDataGridClick(ReplayDataGrid dg, DataGridCell cell)
        {
            if (dg == null)
                return;

            if (dg.IsPlaylist && GetCurrentOutputActiveMode() != OutputModel.Mode.ePlaylist)
            {
                SetCurrentActiveMode(OutputModel.Mode.ePlaylist);
            }
            else if (!dg.IsPlaylist && GetCurrentOutputActiveMode() != OutputModel.Mode.eClips)
            {
                SetCurrentActiveMode(OutputModel.Mode.eClips);
            }

            if (cell == null)
                return;

            bool displayunsavedclip = false;

            // An unsaved clip has no FilePath and is on the active output while in clips mode.
            // Such a clip is rendered even while the player runs, where any other click during
            // playback is ignored.
            if (!dg.IsPlaylist)
            {
                var c = cell.DataContext as Clip;
                if (c != null)
                    displayunsavedclip = GetCurrentOutputActiveMode() == OutputModel.Mode.eClips && String.IsNullOrEmpty(c.FilePath) && c.IsOnOutput(m_main_model.ActiveOutput);
            }

            var player = m_controller_main.GetActivePlaya();

            if (!player.IsStopped() && !displayunsavedclip)
                return;

            if (dg.IsPlaylist)
            {
                PlaylistModel plmodel = GetCurrentPlaylistModel();
                if (plmodel == null)
                    return;

                // A cell whose DataContext is not a PlayListItem, or whose item is not in the
                // model, gives a negative index and no seek.
                int index = plmodel.IndexOf(cell.DataContext as PlayListItem);
                if (index < 0)
                    return;

                player.SeekToPlaylistItem(index); 
            }
            else
                RenderGridClip(player, cell.DataContext as Clip, (DataGrid)dg, cell.Column.DisplayIndex, false);
        }

        private void OnClipsTitleBarClick(System.Object sender, RoutedEventArgs e)
        {
            SetCurrentActiveMode(OutputModel.Mode.eClips);
        }

        private void OnPlayListTitleBarClick(System.Object sender, RoutedEventArgs e)
        {
            SetCurrentActiveMode(OutputModel.Mode.ePlaylist);
        }

        /// <summary>
        /// Changes the active output's mode only when the player is stopped and the mode actually
        /// differs. It then reports the change to macros as the "mode" shortcut, with 0 for clips
        /// and 1 for playlist. A call with the current mode, or during playback, changes nothing
        /// and sends no notification.
        /// </summary>
        private void SetCurrentActiveMode(OutputModel.Mode activeMode)
        {
            var player = m_controller_main.GetActivePlaya();
            if (!player.IsStopped())
                return;

            if (GetCurrentOutputActiveMode() != activeMode)
            {
                m_main_model.Output(m_main_model.ActiveOutput).ActiveMode = activeMode;

                int value = ((activeMode == OutputModel.Mode.eClips) ? 0 : 1);
                ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs();
                shortcutEventArgs.ShortcutName = "mode";
                shortcutEventArgs.SetValue(value);

                Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutEventArgs.ShortcutName, shortcutEventArgs);
            }
        }

        // this is the spreadsheet double-click callback, we use it to set up the render callback for the current port
        // port, etc
        private void OnDataGridDoubleClick(System.Object sender, MouseButtonEventArgs e)
        {
            // A double-click while the grid IsEditing is left to the editor.
            ReplayDataGrid dg = sender as ReplayDataGrid;
            if (dg == null || dg.IsEditing)
                return;

            // The cell is found by hit testing from the mouse position in window coordinates, not
            // from the sender, so a double-click on empty grid space finds no cell.
            DataGridCell cell = UiUtils.GetVisualParentFromPoint<DataGridCell>(this, e.GetPosition(this));

            if (cell == null || cell.DataContext == null)
            {
                IInputElement eHit = e.MouseDevice.DirectlyOver;
                if (eHit != null && !(eHit is ScrollViewer))
                    //Only invoke import on double-click if it's on a cell or empty space.
                    //A double-click on a scrollbar results in two event calls, doing
                    //stuff in dispatcher-invoked lambas catches the 2nd event.
                    return;

                // Marking the event handled stops further routing. The import then runs on the UI
                // thread after a 10 ms pause on a worker thread, with the same Shift/Control
                // choice as OnImportMediaClicked; the modifier keys are read at that later moment,
                // not at the click.
                e.Handled = true;
                System.Threading.Tasks.Task.Run(() => {
                    System.Threading.Thread.Sleep(10);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.GotoLastActiveClipsTab();
                        if (((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ||
                            ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
                        {
                            ShowWindowsFileBrowser(false, GetPointForElementOnScreenToCenterNewWindow(sender), GetMultiviewIndexFromElement(sender));
                            return;
                        }
                        this.OnImportMediaTriggered(sender, null);
                    });
                });
                return;
            }
            
            //Double clicking in a text-editable cell results in two DoubleClick events. The 
            //EditTextBox shows first, and the second click is passed to it. We just ignore it.
            //Another case is when double-clicking the track thumbnail.
            if (UiUtils.GetVisualChild<TextSlider>(cell) != null)
                return;

            if (dg.IsPlaylist)
            {
                // this is the playlist spreadsheet
                var player = m_controller_main.GetActivePlaya();
                // Stopping first means the mode change and seek below happen with the player
                // stopped, the same state the single-click path requires. Play(true) then starts
                // from the sought item.
                player.Stop();

                // force grid mode to avoid weirdness
                if (GetCurrentOutputActiveMode() != OutputModel.Mode.ePlaylist)
                    m_main_model.Output(m_main_model.ActiveOutput).ActiveMode = OutputModel.Mode.ePlaylist;

                PlayListItem c = cell.DataContext as PlayListItem;
                PlaylistModel plmodel = GetCurrentPlaylistModel();
                if (plmodel == null)
                    return;

                int index = plmodel.IndexOf(c);
                player.SeekToPlaylistItem(index);
                player.Play(true);     //Play triggers RenderGridClip.
                return;
            }
            else
            {
                // clips it is
                if (GetCurrentOutputActiveMode() != OutputModel.Mode.eClips)
                {
                    // Outside clips mode, a double-click on a column left of the media columns
                    // does nothing, so the mode switch and playback only follow a click on a media
                    // column.
                    if (cell.Column.DisplayIndex < m_clip_column_offset_media)
                        return;

                    m_controller_main.GetActivePlaya().Stop();

                    // if not in grid mode switch to grid mode by starting playback
                    m_main_model.Output(m_main_model.ActiveOutput).ActiveMode = OutputModel.Mode.eClips;
                }
                else
                {
                    m_controller_main.GetActivePlaya().Stop();
                }

                var c = cell.DataContext as Clip;
                if (c == null)
                    return;

                // The last argument is true here, while every other RenderGridClip call in this
                // file passes false; playback then starts from the rendered clip.
                RenderGridClip(m_controller_main.GetActivePlaya(), c, (DataGrid)dg, cell.Column.DisplayIndex, true);

                m_controller_main.GetActivePlaya().Play(true);
            }

            // Only the clips path reaches this point, and c was already checked for null. The
            // macro receives the clip's ParentID and ID joined by EventIDConverter, plus a
            // zero-based camera number for media columns: with an offset of 3, display index 5
            // gives camera 2.
            Clip clip = cell.DataContext as Clip;

            ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs();
            shortcutEventArgs.ShortcutName = "play-clip-with-id";
            shortcutEventArgs.SetValue("id", EventIDConverter.Inst.Convert(new object[] { clip.ParentID, clip.ID }, typeof(System.String), null, null));
            if (cell.Column.DisplayIndex >= m_clip_column_offset_media)     
                shortcutEventArgs.SetValue("camera", (cell.Column.DisplayIndex - m_clip_column_offset_media));
            Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutEventArgs.ShortcutName, shortcutEventArgs);
        }

        /// <summary>
        /// The checkbox's Tag names the TimePicker that holds the start time. When checked, that
        /// picker's time goes into the master timecode; when unchecked, TimeSpan.MinValue is
        /// stored. A missing, non-string or empty Tag, or a name that finds no TimePicker, leaves
        /// the start time unchanged.
        /// </summary>
        void OnStartTimeCodeChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox rcb = sender as System.Windows.Controls.CheckBox;
            if (rcb == null || rcb.Tag == null || rcb.Tag.GetType() != typeof(string) || string.IsNullOrEmpty(rcb.Tag as string))
            return;

            string tpName = rcb.Tag as string;
            Components.UI.Controls.TimePicker tp = FindName(tpName) as Components.UI.Controls.TimePicker;
            if (tp == null)
                return;

            TimeSpan time = rcb.IsChecked == true ? tp.Time : TimeSpan.MinValue;

            MasterTimecode.CurrentMasterTimecode.StartTime = time;
        }

        /// <summary>
        /// Same lookup and rules as OnStartTimeCodeChanged, but writes EndTime.
        /// </summary>
        void OnEndTimeCodeChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox rcb = sender as System.Windows.Controls.CheckBox;
            if (rcb == null || rcb.Tag == null || rcb.Tag.GetType() != typeof(string) || string.IsNullOrEmpty(rcb.Tag as string))
                return;

            string tpName = rcb.Tag as string;
            Components.UI.Controls.TimePicker tp = FindName(tpName) as Components.UI.Controls.TimePicker;
            if (tp == null)
                return;

            TimeSpan time = rcb.IsChecked == true ? tp.Time : TimeSpan.MinValue;

            MasterTimecode.CurrentMasterTimecode.EndTime = time;
        }

        #region Timecode Settings
        /// <summary>
        /// The timecode offset is the sum of two parts: 12 hours when this checkbox is checked,
        /// plus the configured LTC offset in seconds. For example, checked with an offset of 2.5
        /// gives 12:00:02.5, and unchecked gives 00:00:02.5.
        /// </summary>
        void OnTimeCodeSubtractChanged(object sender, RoutedEventArgs e)
        {
            CheckBox cBox = sender as CheckBox;
            if (cBox == null)
                return;

            bool newValue = cBox.IsChecked == true;
            if (m_controller_main.TimecodeController != null)
            {
                m_controller_main.TimecodeController.TimeCodeOffset = (newValue ? TimeSpan.FromHours(12) : TimeSpan.Zero)
                                                                    + TimeSpan.FromSeconds(m_Cereal.TimecodeConfig_LTCOffset);
            }
        }

        /// <summary>
        /// Builds the same sum as OnTimeCodeSubtractChanged from the other side: the slider value
        /// becomes the seconds part, and m_Cereal.TimecodeConfig_IsOffset decides whether 12 hours
        /// are added.
        /// </summary>
        void OnTimecodeLTCOffsetSetByUser(object sender, EventArgs e)
        {
            TimeCodeSlider slider = sender as TimeCodeSlider;
            if (slider == null)
                return;

            double newValue = slider.Value;

            if (m_controller_main.TimecodeController != null)
            {
                m_controller_main.TimecodeController.TimeCodeOffset = TimeSpan.FromSeconds(newValue) 
                                                                    + (m_Cereal.TimecodeConfig_IsOffset ? TimeSpan.FromHours(12) : TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Picker edits reach the master timecode only while the matching enable checkbox is
        /// checked. Pickers with any other name find no checkbox and are ignored.
        /// </summary>
        void OnTimeCodeSettingChanged(object sender, EventArgs e)
        {
            Components.UI.Controls.TimePicker timePicker = sender as Components.UI.Controls.TimePicker;
            if (timePicker == null)
                return;

            CheckBox cBox = null;
            if (timePicker.Name == "StartTimeCodePicker")
                cBox = StartTimeCodeEnabled;
            else if (timePicker.Name == "EndTimeCodePicker")
                cBox = EndTimeCodeEnabled;

            if (cBox == null || cBox.IsChecked != true)
                return;

            // Only the two known names pass the check above, so the else branch always means the
            // end picker.
            if (timePicker.Name == "StartTimeCodePicker")
                MasterTimecode.CurrentMasterTimecode.StartTime = timePicker.Time;
            else
                MasterTimecode.CurrentMasterTimecode.EndTime = timePicker.Time;
        }
        #endregion
        /// <summary>
        /// Locking removes both cached dashboard triggers, and unlocking adds them back together.
        /// Only the hide trigger is tested before adding, so the pair is re-added only when it is
        /// absent, and repeated unlocks do not add duplicates.
        /// </summary>
        void OnToggleClick_LockDashboard(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (btn == null)
                return;

            if (btn.IsChecked.Value == true)
            {
                Triggers.Remove(m_cached_trigger_hide_dashboard);
                Triggers.Remove(m_cached_trigger_show_dashboard);
            }
            else
            {
                if (!Triggers.Contains(m_cached_trigger_hide_dashboard))
                {
                    Triggers.Add(m_cached_trigger_hide_dashboard);
                    Triggers.Add(m_cached_trigger_show_dashboard);
                }
            }
        }

        /// <summary>
        /// Maps the aux combo's index to the aux analog connection: 0 is component and 1 is YC. Any
        /// other index, including -1 when nothing is selected, leaves the setting unchanged, and an
        /// unnamed combo is ignored.
        /// </summary>
        void OnAuxOutputTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (combo == null || String.IsNullOrEmpty(((FrameworkElement)combo).Name))
                return;

            switch (combo.SelectedIndex)
            {
                case 0:
                    m_main_model.AuxAnalogConnection = OutputModel.ConnectionType.eComponent;
                    break;
                case 1:
                    m_main_model.AuxAnalogConnection = OutputModel.ConnectionType.eYC;
                    break;
            }
        }

        /// <summary>
        /// The combo's name suffix picks the multiview output: a name ending in "A" sets output 0,
        /// one ending in "B" sets output 1, and any other name does nothing. The index-to-type
        /// mapping matches OnAuxOutputTypeChanged.
        /// </summary>
        void OnOutputTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (combo == null || String.IsNullOrEmpty(((FrameworkElement)combo).Name))
                return;

            int multiview_idx = -1;
            if (((FrameworkElement)combo).Name.EndsWith("A"))
                multiview_idx = 0;
            else if (((FrameworkElement)combo).Name.EndsWith("B"))
                multiview_idx = 1;
            if (multiview_idx == -1)
                return;

            switch (combo.SelectedIndex)
            {
                case 0:
                    m_main_model.Output(multiview_idx).AnalogType = OutputModel.ConnectionType.eComponent;
                    break;
                case 1:
                    m_main_model.Output(multiview_idx).AnalogType = OutputModel.ConnectionType.eYC;
                    break;
            }
        }

        /// <summary>
        /// Takes each grid slider out of the tab order, so keyboard focus moves past it.
        /// </summary>
        void OnDataGridSliderLoaded(object sender, RoutedEventArgs e)
        {
            Control slider = sender as Control;
            if (slider == null)
                return;
            slider.IsTabStop = false;
        }

        /// <summary>
        /// Renders the current playlist to a movie file through RenderFileProgressDialog. It
        /// refuses, with a message, while recording, while any player runs, while a push to program
        /// is pending, or when the name is blank or holds characters not allowed in file names.
        /// Around the modal dialog it mirrors the active output onto all outputs and hides other
        /// outputs' HUDs, undoing both afterwards.
        /// </summary>
        void OnRenderPlaylist(object sender, RoutedEventArgs e)
        {
            PlaylistModel playlist_model = GetCurrentPlaylistModel();
            if (playlist_model == null)
                return;

            if (1 > playlist_model.Count)
                return;

            if (m_main_model.Recording)
            {
                MessageBox("txt_StopRecordingToRender");
                return;
            }
            if (!m_controller_main.GetActivePlaya().IsStopped())
            {
                MessageBox("txt_StopPlaybackToRender");
                return;
            }

            // Playa(n) is walked from 0 until it returns null, so every player, not just the
            // active one, must be stopped.
            int playa_index = 0;
            var player = m_controller_main.Playa(playa_index++);
            while (player != null)
            {
                if (!player.IsStopped())
                {
                    MessageBox("txt_StopPlaybackToRender");
                    return;
                }
                player = m_controller_main.Playa(playa_index++);
            }

            if (!m_controller_main.HasPushToProgramCompleted())
            {
                MessageBox("txt_WaitOnBusSwapForRender");
                return;
            }

            string name = playlist_model.Name.Trim();
            if (0 == name.Length)
            {
                MessageBox("txt_EnterPlaylistName");
                return;
            }
            else if (-1 < name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()))
            {
                MessageBox("txt_PlaylistNameHasInvalids");
                return;
            }

            //Make the playlists session Directory
            string composition_path = Components.UI.Config.DirectoryProperties.GetFirstDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.Compositions);
            composition_path = Path.Combine(composition_path, SessionName);

            // CreateDirectory returns the existing directory when it is already there, so repeated
            // renders in one session share it.
            DirectoryInfo playlistsdir = Directory.CreateDirectory(composition_path);

            string fileNameExtension = ".mov";

            // Existing names get a counter: for a playlist named Final, the names tried are
            // Final.mov, then Final(1).mov, Final(2).mov and so on, until no such file exists.
            string playlistFileName = Path.Combine(composition_path, name + fileNameExtension);
            int iFileMod = 1;
            while (File.Exists(playlistFileName))
            {
                playlistFileName = Path.Combine(composition_path, name + "(" + iFileMod.ToString() + ")" + fileNameExtension);
                ++iFileMod;
            }

            // force grid mode output to avoid weirdness
            if (OutputModel.Mode.ePlaylist != GetCurrentOutputActiveMode())
                m_main_model.Output(m_main_model.ActiveOutput).ActiveMode = OutputModel.Mode.ePlaylist;

            // The active output is duplicated on all switcher and audio outputs for the render,
            // and reset with -1 afterwards. If either the switcher config or the mixer is missing,
            // neither is touched.
            SwitcherConfig theSwitcherConfig = theController.GetSwitcherConfig();
            AudioMixer theAudioMixer = theController.GetAudioMixer();
            if (theSwitcherConfig != null && theAudioMixer != null)
            {
                theSwitcherConfig.DuplicateOutputOnAll(m_main_model.ActiveOutput);
                theAudioMixer.DuplicateOutputOnAll(m_main_model.ActiveOutput);
            }

            // Disable the hud of all main windows that are not the current active output
            List<OutputVideoPreview> list_of_openened_windows_to_revert_aux_visibility_from_rendering = new List<OutputVideoPreview>();
            // Only main OutputVideoPreview windows of other outputs with a visible HUD are hidden
            // and recorded, so the restore loop turns back on exactly the HUDs turned off here.
            foreach (PreviewWindowHandler.PreviewWindowData item in m_PreviewHandler)
            {
                if (item.preview is OutputVideoPreview && item.main)
                {
                    OutputVideoPreview previewWindow = item.preview as OutputVideoPreview;
                    if (previewWindow != null && 
                        previewWindow.Model != null && 
                        (OutputIndexFromPreviewWindowModel(previewWindow.Model) != m_main_model.ActiveOutput) &&
                        previewWindow.Model.IsHudVisible == true )
                    {
                        list_of_openened_windows_to_revert_aux_visibility_from_rendering.Add(previewWindow);
                        previewWindow.Model.IsHudVisible = false;
                    }
                }
            }

            RenderFileProgressDialog pdlg = new RenderFileProgressDialog(m_main_model, m_controller_main, playlistFileName, false);

            pdlg.Owner = this;
            Framework.UI.UnifiedDisplayManager.DisplayManager.CenterWindowOnPrimaryDisplay(pdlg);
            // ShowDialog blocks until the render dialog closes, so the restore steps below run
            // only after rendering ends.
            pdlg.ShowDialog();

            if (theSwitcherConfig != null && theAudioMixer != null)
            {
                theSwitcherConfig.DuplicateOutputOnAll(-1);
                theAudioMixer.DuplicateOutputOnAll(-1);
            }

            // revert hud changes
            foreach (OutputVideoPreview previewWindow in list_of_openened_windows_to_revert_aux_visibility_from_rendering)
            {
                if (previewWindow.Model != null)
                    previewWindow.Model.IsHudVisible = true;
            }

            //Update the clip panel when a playlist was rendered to create the file (non-trivial rendering).
            if (pdlg.ExitCode != 0)
            {
                // A nonzero exit code means a file was written; it is passed to import_clips as a
                // one-entry list, and a missing clips model skips the import.
                ClipsModel clips_model = GetCurrentClipsModel();
                if (clips_model != null)
                {
                    ArrayList event_file_names = new ArrayList();
                    event_file_names.Add(playlistFileName);
                    clips_model.import_clips(event_file_names, true);
                }
            }
        }

        /// <summary>
        /// Triggers the "grab_still" shortcut with no arguments.
        /// </summary>
        private void OnGrabStill(System.Object sender, RoutedEventArgs e)
        {
            Shortcuts.GetShortcuts().TriggerShortcut("grab_still");
        }

        #region Gesture / Focus / Manipulation Callbacks

        private void OnActivated(Object sender, EventArgs e)
        {

        }


        #endregion Gesture / Focus / Manipulation Callbacks

        #region Playlist Items: Context Menu Callbacks


        /// <summary>
        /// Removes the menu item that OnPlaylistContextMenuOpened stored in Tag, so the added
        /// import/export entry does not stay between openings. Tag itself is not cleared.
        /// </summary>
        private void OnPlaylistContextMenuClosed(object sender, RoutedEventArgs e)
        {
            // remove the menu items we added
            ContextMenu pListCMenu = sender as ContextMenu;
            if (pListCMenu != null)
            {
                if (pListCMenu.Items.Count > 0)
                {
                    MenuItem pListPreviousSibling = pListCMenu.Tag as MenuItem;
                    if (pListPreviousSibling != null)
                        pListCMenu.Items.Remove(pListPreviousSibling);
                }
            }
        }

        private void OnPlaylistContextMenuOpened(object sender, RoutedEventArgs e)
        {
            ContextMenu pListCMenu = sender as ContextMenu;
            if (pListCMenu == null || pListCMenu.PlacementTarget == null)
                return;

            // Removing the item left from an earlier opening before building again keeps at most
            // one built item in the menu. The feature setting must equal the exact string "true",
            // and whatever BuildPlaylistMenu returns is kept in Tag for later removal.
            MenuItem pListOldPreviousSibling = pListCMenu.Tag as MenuItem;
            if (pListOldPreviousSibling != null)
                pListCMenu.Items.Remove(pListOldPreviousSibling);

            // if the shared playlists import feature is enabled, add the import/export menu
            if ((FrameWork.Versions.CLR.Access.Setting("/features/enable_shared_playlists_3p_import_menu")).Equals("true"))
                pListCMenu.Tag = BuildPlaylistMenu(pListCMenu, GetCurrentPlaylistModel(), "PlaylistImportExportSeparator");     

            //Toggle deleting of keyframes in SwitcherXG mode only
            MenuItem pListMenuDeleteItem = null;
            // The delete-all-keyframes item is shown only when EnablePanAndScan is set; if the
            // item is not found, there is nothing left to update.
            foreach (Object pListMenuDeleteItemPtr in pListCMenu.Items)
            {
                MenuItem mnuDeleteItem = pListMenuDeleteItemPtr as MenuItem;
                if (mnuDeleteItem != null && mnuDeleteItem.Name == "PlaylistDeleteAllKF")
                {
                    pListMenuDeleteItem = mnuDeleteItem;
                    pListMenuDeleteItem.Visibility = EnablePanAndScan ? Visibility.Visible : Visibility.Collapsed;
                    break;
                }
            }
            if (pListMenuDeleteItem == null)
                return;

            ReplayDataGrid pListSelectedDataGrid = pListCMenu.PlacementTarget as ReplayDataGrid;
            if (pListSelectedDataGrid == null)
                return;

            // Selected cells are reduced to distinct row items, so three selected columns of one
            // row count as one item.
            HashSet<Object> pListSelectedCellItems = new HashSet<Object>();

            foreach (DataGridCellInfo selectedCell in pListSelectedDataGrid.SelectedCells)
                pListSelectedCellItems.Add(selectedCell.Item); // prevent duplicates when column range is selected

            pListMenuDeleteItem.IsEnabled = pListSelectedCellItems.Count > 0;
            if (!pListMenuDeleteItem.IsEnabled)
                return;

            Object itemPtr = null;

            // either a single item is selected or slider interaction is active
            if (pListSelectedDataGrid.CurrentCell.IsValid)
                itemPtr = pListSelectedDataGrid.CurrentCell.Item;
            else if (pListSelectedCellItems.Count > 0)
                itemPtr = pListSelectedDataGrid.SelectedCells[pListSelectedDataGrid.SelectedCells.Count - 1].Item;

            // A single selected item enables delete only if that playlist item has keyframes;
            // several items enable it if any of them has keyframes.
            if (itemPtr != null && pListSelectedCellItems.Count == 1)
            {
                if (pListSelectedDataGrid.IsPlaylist)
                {
                    PlayListItem item = itemPtr as PlayListItem;
                    if (item != null)
                        pListMenuDeleteItem.IsEnabled = item.HasKeyframes;
                }
            }
            else if (pListSelectedCellItems.Count > 1)
                pListMenuDeleteItem.IsEnabled = pListSelectedCellItems.Where(x => x != null && (x as PlayListItem).HasKeyframes).Any();
        }
        #endregion Playlist Items: Context Menu Callbacks

        #region Clip Items: Context Menu Callbacks
        /// <summary>
        /// Prepares the clip grid's context menu. It shows the delete-all-keyframes item only with
        /// EnablePanAndScan, enables that item and the audio levels submenu only when rows are
        /// selected, and checks the audio level entries that match the selection's audio state. If
        /// either named item is missing, nothing past the search changes.
        /// </summary>
        private void OnClipsContextMenuOpened(object sender, RoutedEventArgs e)
        {
            ContextMenu cListCMenu = sender as ContextMenu;
            if (cListCMenu == null || cListCMenu.PlacementTarget == null)
                return;

            MenuItem cListAudioLevelsMenu = null;
            MenuItem cListMenuDeleteItem = null;

            foreach (Object cListMenu in cListCMenu.Items)
            {
                MenuItem item = cListMenu as MenuItem;
                if (item != null)
                {
                    if (item.Name == "AudioLevelsMenu")
                        cListAudioLevelsMenu = item;
                    else if (item.Name == "ClipDeleteAllKF")
                    {
                        cListMenuDeleteItem = item;
                        cListMenuDeleteItem.Visibility = EnablePanAndScan ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }

            if (cListAudioLevelsMenu == null || cListMenuDeleteItem == null)
                return;

            ReplayDataGrid dg = cListCMenu.PlacementTarget as ReplayDataGrid;
            if (dg == null)
                return;

            // how many different items are selected (ignoring the column since some double-click editors grab the entire range separately)
            HashSet<Object> selectedItems = new HashSet<Object>();

            foreach (DataGridCellInfo selectedCell in dg.SelectedCells)
                selectedItems.Add(selectedCell.Item); // prevent duplicates when column range is selected

            // Both items share one enabled state here; zero selected rows disables both and ends
            // the handler.
            cListAudioLevelsMenu.IsEnabled = cListMenuDeleteItem.IsEnabled = selectedItems.Count > 0;
            if (!cListAudioLevelsMenu.IsEnabled)
                return;

            Object itemPtr = null;

            // either a single item is selected or slider interaction is active
            if (dg.CurrentCell.IsValid)
                itemPtr = dg.CurrentCell.Item;
            else if (selectedItems.Count > 0)
                itemPtr = dg.SelectedCells[dg.SelectedCells.Count - 1].Item;

            // double.MaxValue matches no level tag, so with audio enabled no entry is checked
            // unless a clip's level replaces this value.
            bool audioEnabled = true;
            double audioLevel = double.MaxValue;

            // With one row, the current or last-selected clip supplies the audio state. With
            // several rows, the audio state comes from whichever selected clip other than itemPtr
            // the loop visits last, and delete is enabled if any selected clip has keyframes.
            if (itemPtr != null && selectedItems.Count == 1)
            {
                if (!dg.IsPlaylist)
                {
                    Clip item = itemPtr as Clip;
                    if (item != null)
                    {
                        audioEnabled = (itemPtr as Clip).AudioEnabled;
                        audioLevel = (itemPtr as Clip).AudioLevel;
                        cListMenuDeleteItem.IsEnabled = item.HasKeyframes;
                    }
                }
            }
            else if (selectedItems.Count > 1)
            {
                cListMenuDeleteItem.IsEnabled = selectedItems.Where(x => x != null && (x as Clip).HasKeyframes).Any();

                foreach (Object cListSelectedCell in selectedItems)
                {
                    if (cListSelectedCell != itemPtr)
                    {
                        audioEnabled = (cListSelectedCell as Clip).AudioEnabled;
                        audioLevel = (cListSelectedCell as Clip).AudioLevel;
                    }
                }
            }

            // Each level entry's Tag is parsed as a number. With audio off, every entry below -60
            // is checked; with audio on, only an entry exactly equal to the level is, so a level
            // of -6 checks the entry tagged -6.
            foreach (Object cListIterAudioMenu in cListAudioLevelsMenu.Items)
            {
                MenuItem item = cListIterAudioMenu as MenuItem;
                if (item != null)
                {
                    // init to unchecked
                    item.IsChecked = false;

                    if (!String.IsNullOrEmpty(item.Tag as String))
                    {
                        double dbValue = FixedConvert.ToDouble(item.Tag as String);
                        if (!audioEnabled && dbValue < -60.0)
                            item.IsChecked = true;
                        else if (audioEnabled && dbValue == audioLevel)
                            item.IsChecked = true;
                    }
                }
            }
        }
        #endregion Clip Items: Context Menu Callbacks
    }
    #endregion
}
