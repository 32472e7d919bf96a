/*
 * Maps control-surface input (jog deltas, tick counts and 0..1 absolute positions) onto the active
 * output's clip or playlist grid, and sends clips and playlist items to the "share_add" shortcut.
 * GetActiveDataGrid picks the grid from the active output's mode, and the adjust methods edit the
 * current cell's timecodes, volume, speed, transition or camera angle. Clip and playlist edits
 * store the edited item in one shared field and re-arm one lazily created deferred action, so a
 * burst of jog ticks ends in a single refresh of the last edited item. Angle changes step through
 * m_recorded_inputs, then refresh every player showing the same playlist. Export paths come from
 * GetRecordPath, and GetClipStartTimecode reads recorded start timecodes from index headers and
 * caches them by lowercased file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using System.Windows.Controls.Primitives;

using Components.UI.Config;
using Components.UI.Macros;
using Components.UI.Controls;
using Components.UI.Styles;
using Components.UI.FileBrowsers;


using Framework.UI.Localization;
using System.ComponentModel;
using System.Linq;
using Framework.UI;
using Components.UI.WindowedControls;
using Math = System.Math;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink
    {
        #region - Control Surface

        /// <summary>
        /// Reads the playlist of whichever output is currently marked active; callers that edit
        /// "the current playlist" depend on ActiveOutput being set first.
        /// </summary>
        public PlaylistModel GetCurrentPlaylistModel()
        {
            return m_main_model.Output(m_main_model.ActiveOutput).Playlist;
        }

        public OutputModel.Mode GetCurrentOutputActiveMode()
        {
            return m_main_model.Output(m_main_model.ActiveOutput).ActiveMode;
        }

        /// <summary>
        /// Turns each selected clip in the active output's clip grid into playlist items, appends
        /// them to the active playlist, then selects the new rows. A native clip yields one item
        /// per selected angle, and a non-native clip yields one item built from its file path.
        /// </summary>
        public void AddSelectedClipsToPlaylist()
        {
            PlaylistModel playlist_model = GetCurrentPlaylistModel();
            // With no playlist on the active output there is nowhere to add items, so nothing is
            // read from the grid.
            if (playlist_model == null) return;

            List<SelectedClip> selected_clips = DataGridUtils.GetSelectedClips(m_clip_spreadsheets[m_main_model.ActiveOutput], m_clip_column_offset_media);
            List<PlayListItem> new_items = new List<PlayListItem>();
            foreach (SelectedClip selected_clip in selected_clips)
            {
                Clip clip = selected_clip.Clip;
                if (clip.IsNative)
                {
                    foreach (int angle in selected_clip.Angles)
                    {
                        // The converter gets the one-based angle as its parameter, so the tag for
                        // angle 0 is built with 1 and matches the numbering shown in the grid.
                        string tag = (string)Convert_EventIDToString.Instance.Convert(clip.ID, typeof(string), (angle + 1), null);
                        PlayListItem newItem = new PlayListItem(clip.TrackNo, angle, clip.FrameRate, tag, clip.Aliases[angle],
                                                                                      clip.StartTC, clip.EndTC, clip.InTC, clip.OutTC);
                        newItem.AudioEnabled = clip.AudioEnabled;
                        newItem.AudioVolume = clip.AudioLevel;
                        // Only keyframes recorded for this angle are copied. Each one is wrapped
                        // in a new PtzKeyframe tied to the new item, so the playlist item does not
                        // share keyframe objects with the clip.
                        clip.GetKeyframes().Where(x => x.Angle == angle).ToList().ForEach(x => { newItem.AddKeyframe(new PtzKeyframe(x, newItem)); });

                        playlist_model.Add(newItem);
                        new_items.Add(newItem);
                    }
                }
                else
                {
                    // A non-native clip has a single source, so its tag always uses angle 1 and
                    // its name comes from the first alias.
                    string tag = (string)Convert_EventIDToString.Instance.Convert(clip.ID, typeof(string), 1, null);
                    PlayListItem newItem = new PlayListItem(clip.FilePath, clip.FrameRate, tag, clip.Aliases[0],
                                                                                        clip.StartTC, clip.EndTC, clip.InTC, clip.OutTC);
                    newItem.AudioEnabled = clip.AudioEnabled;
                    newItem.AudioVolume = clip.AudioLevel;
                    // Every keyframe of the clip is copied here, with no filter on angle, because
                    // there is only one source.
                    clip.GetKeyframes().ToList().ForEach(x => { newItem.AddKeyframe(new PtzKeyframe(x, newItem)); });

                    playlist_model.Add(newItem);
                    new_items.Add(newItem);
                }
            }

            // Selection changes only when something was added. The first new item is stored as the
            // remembered grid selection at column 0, so later navigation starts from the top of
            // the inserted block.
            if (new_items.Count > 0)
            {
                m_playlist_spreadsheets[m_main_model.ActiveOutput].SelectAndFocusRows<PlayListItem>(new_items, false, 0);
                m_playlist_grid_selections[m_main_model.ActiveOutput].m_item = new_items[0];
                m_playlist_grid_selections[m_main_model.ActiveOutput].m_col = 0;
            }
        }

        #region - Preview Monitors

        /// <summary>
        /// Forwards directly to the preview handler; refreshAll defaults to false so ordinary calls
        /// only pass the force flag.
        /// </summary>
        public void UpdatePreviewMonitors(bool forceUpdate, bool refreshAll = false)
        {
            m_PreviewHandler.UpdatePreviews(forceUpdate, refreshAll);
        }

        #endregion - Preview Monitors

        /// <summary>
        /// Moves a clip's In, Out or Duration by whole frames. Absolute positions (percentage 0..1)
        /// are ignored for clips, so only relative jog input gets past the guard. The step is
        /// deltaTick frame periods: at 50 fps, deltaTick 3 gives 3 × 0.02 = 0.06 s.
        /// </summary>
        public void AdjustClipValue(Clip clip, int column, double delta, double deltaTick, double percentage /* < 0 for infinite, 0..1 */)
        {
            if (clip == null) return;
            if (!(percentage < 0)) return;

            double fieldAmt = (1.0 / clip.FrameRate) * deltaTick;

            // The column is the cell's display index: 1 In, 2 Out, 3 Duration. Any other column
            // changes no value but still schedules the playback refresh below.
            switch (column)
            {
                case 1: // In
                    clip.InTC += fieldAmt;
                    var _indicator = clip["InTC"];
                    clip.SignalScrubEvent("In");
                    break;
                case 2: // Out
                    clip.OutTC += fieldAmt;
                    _indicator = clip["OutTC"];
                    clip.SignalScrubEvent("Out");
                    break;
                case 3: // Dur
                    clip.Duration += fieldAmt;
                    _indicator = clip["Duration"];
                    clip.SignalScrubEvent("Duration");
                    break;
            }

            // update the preview playback  
            m_DeferredPlaybackItemForRefresh = clip;
            // The deferred action is created once and shared with AdjustPlaylistValue. Because the
            // field above holds a single item, only the most recently edited clip or playlist item
            // is refreshed when the action fires.
            if (m_DeferredPlaybackRefresh == null)
            {
                m_DeferredPlaybackRefresh = DeferredAction.Create(() => RefreshDeferredPlaybackItem());
            }
            m_DeferredPlaybackRefresh.Defer(m_DeferredPlaybackRefreshTimeOut);
        }

        /// <summary>
        /// Edits one playlist field from jog or absolute input. In relative mode, one full
        /// revolution (delta equal to maxTicks) moves volume by 20, speed by 50 and transition
        /// duration by 1. With maxTicks 400 and delta 40, the steps are 2, 5 and 0.1.
        /// </summary>
        public void AdjustPlaylistValue(PlayListItem item, int column, double delta, double deltaTick, int maxTicks, double percentage /* < 0 for infinite, 0..1 */, bool speedOnly)
        {
            if (item == null) return;

            double fieldAmt = (1.0 / item.FrameRate) * deltaTick;
            double speedDelta = delta / (maxTicks / 20.0);
            double speedDelta5 = delta / (maxTicks / 50.0);
            double transDelta = delta / (maxTicks / 1.0);

            bool recompute = false;

            switch (column)
            {
                // Relative volume is clamped to -60..40. Absolute input maps 0..1 linearly onto
                // the same range, so 0.6 gives 0.
                case 2: // Audio Volume
                    if (percentage < 0)
                        item.AudioVolume = Math.Max(-60, Math.Min(item.AudioVolume + speedDelta, 40));
                    else
                        item.AudioVolume = -60 + 100 * percentage;
                    var _indicator = item["AudioVolume"];
                    item.SignalScrubEvent("AudioVolume");
                    recompute = false;
                    break;

                // Moving In only triggers the end-time recompute for relative input. Absolute
                // input still adds fieldAmt here, because this case has no percentage branch.
                case 3: // IN
                    item.InTimecode += fieldAmt;
                    _indicator = item["InTimecode"];
                    item.SignalScrubEvent("In");
                    recompute = percentage < 0;
                    break;
                // Duration changes leave recompute false, so later items' end times are not
                // recomputed here.
                case 4: // Dur
                    item.Duration += fieldAmt;
                    _indicator = item["Duration"];
                    item.SignalScrubEvent("Duration");
                    break;
                // speedOnly takes percentage × 100 without clamping. Relative input is clamped to
                // 10..400. Absolute input maps 0..1 onto 10..400 and rounds to a multiple of 5:
                // 0.3 gives 127, 127 / 5 = 25.4, rounded to 25, so the speed is 125.
                case 5: // Speed
                    if (speedOnly)
                        item.Speed = percentage * 100;
                    else if (percentage < 0)
                        item.Speed = Math.Max(10, Math.Min(item.Speed + speedDelta5, 400));
                    else
                        item.Speed = Math.Round((10 + 390 * percentage) / 5) * 5;
                    _indicator = item["Speed"];
                    // Speed sends a parameter-set event instead of a scrub event, and it always
                    // recomputes end times, since playback length depends on speed.
                    item.SignalParamSetEvent("Speed");
                    recompute = true;
                    break;
                case 6: // Trans Dur
                    // Transition duration is kept within 0..10 in both modes; absolute 0.25 gives
                    // 2.5.
                    if (percentage < 0)
                        item.TransitionDuration = Math.Max(0, Math.Min(item.TransitionDuration + transDelta, 10));
                    else
                        item.TransitionDuration = 0 + 10 * percentage;
                    item.SignalScrubEvent("TransitionDuration");
                    recompute = false;
                    break;
            }

            // The recompute runs on the active output's playlist, starting from argument 0, so
            // every end time after an In or Speed change is rebuilt.
            if (recompute)
                GetCurrentPlaylistModel().UpdateEndsAt(0);

            // update the preview playback  
            m_DeferredPlaybackItemForRefresh = item;
            if (m_DeferredPlaybackRefresh == null)
            {
                m_DeferredPlaybackRefresh = DeferredAction.Create(() => RefreshDeferredPlaybackItem());
            }
            m_DeferredPlaybackRefresh.Defer(m_DeferredPlaybackRefreshTimeOut);
        }

        /// <summary>
        /// Runs when the deferred action fires. It sends an empty-named parameter-set event to the
        /// stored item, then clears the field, so a later firing with no new edit does nothing.
        /// </summary>
        private void RefreshDeferredPlaybackItem()
        {
            if (m_DeferredPlaybackItemForRefresh == null)
                return;

            if (m_DeferredPlaybackItemForRefresh is Clip)
                (m_DeferredPlaybackItemForRefresh as Clip).SignalParamSetEvent(string.Empty);
            else if (m_DeferredPlaybackItemForRefresh is PlayListItem)
                (m_DeferredPlaybackItemForRefresh as PlayListItem).SignalParamSetEvent(string.Empty);

            m_DeferredPlaybackItemForRefresh = null;
        }

        /// <summary>
        /// Turns accumulated jog ticks into whole steps through the recorded inputs, with one
        /// revolution spread over all of them. With 360 ticks and 4 inputs the step size is 90. An
        /// accumulated 100 gives 1 step and leaves 10. An accumulated -200 gives -2 steps and keeps
        /// -20, because % keeps the sign. Exactly 90 does not step, since the test is strictly
        /// greater.
        /// </summary>
        private bool AdjustInputAngle(PlayListItem item, double delta)
        {
            m_AngleJogDelta += delta;
            int steps = 0;
            double stepSize = (double)m_controller_main.ControlSurface.TicksPerRevolution / m_recorded_inputs_count;
            if (Math.Abs(m_AngleJogDelta) > stepSize)
            {
                steps = (int)(m_AngleJogDelta / stepSize);
                m_AngleJogDelta %= stepSize;
            }
            if (steps == 0) return false;

            // Finds the item's current input in the recorded list and moves by steps positions
            // with wraparound. The double modulo keeps negative results in range: index 0, step
            // -1, 4 inputs gives ((-1 % 4) + 4) % 4 = 3.
            int crntAngle = item.RecordedDesc.m_input_no;
            int i;
            for (i = 0; i < m_recorded_inputs_count; i++)
            {
                if (m_recorded_inputs[i] == crntAngle)
                {
                    crntAngle = m_recorded_inputs[(((i + steps) % m_recorded_inputs_count) + m_recorded_inputs_count) % m_recorded_inputs_count];
                    break;
                }
            }
            // An input that is not in the recorded list snaps to the first recorded input.
            if (i == m_recorded_inputs_count)
                crntAngle = m_recorded_inputs[0];

            // Returning false when the angle is unchanged lets the caller skip refreshing the
            // players.
            if (crntAngle == item.RecordedDesc.m_input_no)
                return false;

            // The item ID keeps everything up to and including its first '-', then takes the new
            // one-based angle: "12-3" moved to input 4 becomes "12-5". An ID with no '-' after its
            // first character is passed on unchanged.
            string new_desc = item.ID;
            int index = new_desc.IndexOf('-');
            if (index > 0)
            {
                new_desc = new_desc.Substring(0, index + 1);
                new_desc += (crntAngle + 1).ToString();
            }

            item.UpdateMulticlipAngle(crntAngle, new_desc);
            return true;
        }

        /// <summary>
        /// Routes control-surface input to the current cell of the active grid. The column is taken
        /// from DisplayIndex, so if a user reorders columns, the field that gets edited follows the
        /// on-screen position.
        /// </summary>
        public void AdjustCurrentCellValue(double delta, double deltaTick, double percentage /* < 0 for infinite, 0..1 */, bool speedOnly)
        {
            ReplayDataGrid dataGrid = GetActiveDataGrid();
            if (dataGrid == null || dataGrid.Items.Count == 0) return;

            DataGridCellInfo cell = dataGrid.CurrentCell;
            if (!cell.IsValid) return;

            if (cell.Item is Clip)
            {
                AdjustClipValue(cell.Item as Clip, cell.Column.DisplayIndex, delta, deltaTick, percentage);
            }
            else if (cell.Item is PlayListItem)
            {
                PlayListItem playlistItem = cell.Item as PlayListItem;
                int column = cell.Column.DisplayIndex;
                // Column 0 of a recorded playlist item (one with no file path) cycles the camera
                // angle instead of editing a value. After a change, every output in playlist mode
                // showing this same playlist object reloads its project.
                if (playlistItem != null && String.IsNullOrEmpty(playlistItem.FilePath) && column == 0)
                {
                    if (AdjustInputAngle(playlistItem, delta))
                    {
                        PlaylistModel pm = m_main_model.Output(m_main_model.ActiveOutput).Playlist;
                        for (int aaa = 0; aaa < m_main_model.NumOutputs; aaa++)
                        {
                            OutputModel om = m_main_model.Output(aaa);
                            if (OutputModel.Mode.ePlaylist == om.ActiveMode && m_main_model.Output(aaa).Playlist == pm)
                            {
                                m_controller_main.Playa(aaa).RefreshProject();
                            }
                        }
                    }
                    // Such items return here even when the angle did not change, so their column 0
                    // never reaches AdjustPlaylistValue.
                    return;
                }
                else if (speedOnly && column != 5)
                {
                    return;
                }
                // The control surface's ticks per revolution sets the scale of the relative speed,
                // volume and transition steps.
                AdjustPlaylistValue(playlistItem, column, delta, deltaTick, m_controller_main.ControlSurface.TicksPerRevolution, percentage, speedOnly);
            }
        }

        /// <summary>
        /// Moves angle by offset positions within m_recorded_inputs, clamped at both ends with no
        /// wrap. It returns true only when the angle actually changes. With inputs [0, 2, 5], angle
        /// 2 and offset 5 clamps to 5 and returns true. Angle 5 with offset 1 stays 5 and returns
        /// false. An angle not in the list is left as it is and returns false.
        /// </summary>
        public bool TraverseRecordedCameras(ref int angle, int offset)
        {
            for (int i = 0; i < m_recorded_inputs_count; i++)
            {
                if (m_recorded_inputs[i] == angle)
                {
                    int j = i + offset;
                    if (j < 0)
                        j = 0;
                    else if (j >= m_recorded_inputs_count)
                        j = m_recorded_inputs_count - 1;

                    if (i != j)
                    {
                        angle = m_recorded_inputs[j];
                        return true;
                    }
                    else
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear membership test over the first m_recorded_inputs_count entries.
        /// </summary>
        public bool IsRecordingCamera(int angle)
        {
            for (int i = 0; i < m_recorded_inputs_count; i++)
            {
                if (m_recorded_inputs[i] == angle)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shifts the camera angle by offset in a way that depends on the active output's mode. In
        /// clip mode the grid column moves. In live or delayed mode the live camera steps through
        /// the recorded inputs. In playlist mode the angle of the item now playing changes. Any
        /// other mode does nothing.
        /// </summary>
        public void AdjustCurrentAngleByOffset(int offset)
        {
            int ai = m_main_model.ActiveOutput;
            OutputModel.Mode amode = m_main_model.Output(ai).ActiveMode;

            int angle = -1;
            if (amode == OutputModel.Mode.eClips)
            {
                ReplayDataGrid dataGrid = m_clip_spreadsheets[ai];
                if (dataGrid == null || dataGrid.Items.Count == 0) return;

                // The current cell is preferred. Without one, the last selected cell is used.
                // Without either, there is nothing to offset from.
                if (dataGrid.CurrentCell.IsValid)
                    angle = dataGrid.CurrentCell.Column.DisplayIndex + offset;
                else if (dataGrid.SelectedCells.Count > 0)
                    angle = dataGrid.SelectedCells[dataGrid.SelectedCells.Count - 1].Column.DisplayIndex + offset;
                else
                    return;

                // The target column must be a visible media column. Moves onto the leading
                // columns, past the end or onto hidden cameras are dropped.
                if (angle < m_clip_column_offset_media || angle >= dataGrid.Columns.Count)
                    return;

                if (dataGrid.Columns[angle].Visibility != Visibility.Visible)
                    return;

                // The row selected is the first clip on this output, not the grid's current row,
                // and the new column is forced onto it.
                ClipsModel clips = GetCurrentClipsModel();
                for (int ci = 0; ci < clips.Count; ci++)
                {
                    if (clips[ci].IsOnOutput(ai))
                    {
                        ForceSelectRow(dataGrid, ci, angle);
                        break;
                    }
                }
            }
            else if (amode == OutputModel.Mode.eLive || amode == OutputModel.Mode.eDelayed)
            {
                // Live and delayed modes change the output's live camera only when the traversal
                // lands on a different recorded input.
                angle = m_main_model.Output(ai).LiveCamera;
                if (TraverseRecordedCameras(ref angle, offset))
                {
                    m_main_model.Output(ai).LiveCamera = angle;
                }
            }
            else if (amode == OutputModel.Mode.ePlaylist)
            {
                // Playlist mode needs a player with an active project, because the angle is
                // changed on the item the player is currently on.
                PlaybackController pa = m_controller_main.GetActivePlaya();
                if (pa == null || !pa.ProjectActive) return;

                ItemPlayer current_item = pa.CurrentProject.GetCurrentItem();

                if (current_item != null)
                {
                    angle = current_item.GetCameraAngle();
                    // A negative angle from the item is never traversed, so those items keep their
                    // source.
                    if (angle >= 0 && TraverseRecordedCameras(ref angle, offset))
                    {
                        current_item.UpdateCameraAngle(angle);
                        PlaylistModel pm = m_main_model.Output(ai).Playlist;
                        // Every output in playlist mode that shows the same playlist object
                        // reloads, so all of them show the new angle.
                        for (int aaa = 0; aaa < m_main_model.NumOutputs; aaa++)
                        {
                            OutputModel om = m_main_model.Output(aaa);
                            if (OutputModel.Mode.ePlaylist == om.ActiveMode && m_main_model.Output(aaa).Playlist == pm)
                            {
                                m_controller_main.Playa(aaa).RefreshProject();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// move the selected cell by a given distance.... either the next item in the DG, or the next filled clip angle
        /// </summary>
        /// <param name="numUnitsToShift">according to nextClip, this is either in # of DG items or the # of clip angles to move</param>
        /// <param name="nextClip">return the next/previous track, if false, adjust the angle</param>
        /// <param name="wrap">wrap past the end of the list</param>
        /// <param name="keepSelection">should the selection be kept, or just the cell selected?</param>
        public void MoveClipSelection(int numUnitsToShift, bool nextClip, bool wrap, bool keepSelection)
        {
            ReplayDataGrid dataGrid = GetActiveDataGrid();
            if (dataGrid == null || dataGrid.Items.Count == 0) return;

            DataGridCellInfo cell = dataGrid.CurrentCell;
            DataGridRow dataGridRow = null;
            int index = 0;
            bool success = true;
            // Without a current cell, the last selected cell is used. With no selection at all,
            // the target becomes the first row and first column and the shift is skipped, so the
            // first press lands on cell (0,0).
            if (!cell.IsValid)
            {
                if (dataGrid.SelectedCells.Count == 0)
                {
                    cell = new DataGridCellInfo(dataGrid.Items[0], dataGrid.Columns[0]);
                    dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(cell.Item);
                    index = 0;
                    success = false;
                }
                else
                    cell = dataGrid.SelectedCells[dataGrid.SelectedCells.Count - 1];
            }

            if (success)
            {
                if (nextClip)
                {
                    // An item not found in the grid goes to row 0. With wrap, 5 rows, row 4 and
                    // shift 2 land on row 1. Without wrap, the result is clamped to the first and
                    // last rows.
                    int ci = dataGrid.Items.IndexOf(cell.Item);
                    if (ci < 0)
                        ci = 0;
                    else if (wrap)
                        ci = (((ci + numUnitsToShift) % dataGrid.Items.Count) + dataGrid.Items.Count) % dataGrid.Items.Count;
                    else
                        ci = Math.Max(0, Math.Min(ci + numUnitsToShift, dataGrid.Items.Count - 1));
                    // Under row virtualization, an off-screen row has no container. The grid is
                    // scrolled to it and the lookup is retried once.
                    dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(ci);
                    index = cell.Column.DisplayIndex;

                    if (dataGridRow == null)
                    {
                        dataGrid.ScrollIntoView(dataGrid.Items[ci], dataGrid.Columns[index]);
                        dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(ci);
                    }
                }
                else
                {
                    // Moves across columns, skipping hidden ones. After the first jump the step
                    // shrinks to ±1, so each later pass checks only the next column. With 6
                    // columns and wrap, column 2 shifted by 3 lands on 5; if 5 is hidden, the next
                    // pass lands on 0.
                    int cie = cell.Column.DisplayIndex;
                    int cif = cie;
                    bool visible = false;
                    while (!visible)
                    {
                        // wrapping always works, no matter if hidden by media or not...
                        // otherwise the following condition must be satisified
                        if (wrap)
                            cie = (((cie + numUnitsToShift) % dataGrid.Columns.Count) + dataGrid.Columns.Count) % dataGrid.Columns.Count;
                        else
                            cie = Math.Max(0, Math.Min(cie + numUnitsToShift, dataGrid.Columns.Count - 1));

                        numUnitsToShift = Math.Sign(numUnitsToShift);
                        visible = dataGrid.Columns[cie].Visibility == Visibility.Visible;
                        if (!visible && !wrap)
                        {
                            // Without wrap, if the next step would leave the grid while the column
                            // is still hidden, the original column is restored.
                            if (cie + numUnitsToShift < 0 || cie + numUnitsToShift >= dataGrid.Columns.Count)
                            {
                                cie = cif;
                                break;
                            }
                        }
                    }

                    dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(cell.Item);
                    index = cie;

                    if (dataGridRow == null)
                    {
                        dataGrid.ScrollIntoView(cell.Item, dataGrid.Columns[index]);
                        dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(cell.Item);
                    }
                }
            }

            if (dataGridRow == null) return;

            // The cell container is found through the row's cells presenter. Each null along the
            // way ends the move without touching the selection.
            DataGridCellsPresenter presenter = UiUtils.GetVisualChild<DataGridCellsPresenter>(dataGridRow);
            if (presenter == null) return;

            DataGridCell cellpointer = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(index);
            if (cellpointer == null) return;

            // Only when keepSelection is false is the existing selection dropped before the new
            // current cell is set and focused.
            if (!keepSelection)
                dataGrid.UnselectAllCells();
            dataGrid.CurrentCell = new DataGridCellInfo(cellpointer);
            cellpointer.Focus();

            // The match is on row item, not column, so the new cell is not added if any cell in
            // its row is already selected.
            bool already_selected = false;
            foreach (DataGridCellInfo grid_cell in dataGrid.SelectedCells)
            {
                if (grid_cell.Item == dataGrid.CurrentCell.Item)
                {
                    already_selected = true;
                    break;
                }
            }
            if (!already_selected)
                dataGrid.SelectedCells.Add(dataGrid.CurrentCell);
        }

        /// <summary>
        /// A copy of m_OpenedPopups is enumerated, so the loop is unaffected if closing a popup
        /// changes that list. The media browser is closed only when one exists.
        /// </summary>
        public void ClosePopups()
        {
            foreach (Popup popup in new List<Popup>(m_OpenedPopups))
            {
                popup.IsOpen = false;
            }
            
            m_MediaBrowser?.Close();
        }

        /// <summary>
        /// Pending edits are cancelled in every output's clip and playlist grids, not just the
        /// active one.
        /// </summary>
        public void CancelEdits()
        {
            Array.ForEach(m_clip_spreadsheets, dg => dg.CancelEdit());
            Array.ForEach(m_playlist_spreadsheets, dg => dg.CancelEdit());
        }

        /// <summary>
        /// Returns null for live, delayed and any other non-grid mode, so every caller must check
        /// for null.
        /// </summary>
        public ReplayDataGrid GetActiveDataGrid()
        {
            int ai = m_main_model.ActiveOutput;
            OutputModel.Mode amode = m_main_model.Output(ai).ActiveMode;
            if (amode == OutputModel.Mode.eClips)
            {
                return m_clip_spreadsheets[ai];
            }
            if (amode == OutputModel.Mode.ePlaylist)
            {
                return m_playlist_spreadsheets[ai];
            }
            return null;
        }

        public void TriggerDataGridCut()
        {
            TriggerActiveDataGridCommand(ApplicationCommands.Cut);
        }

        public void TriggerDataGridCopy()
        {
            TriggerActiveDataGridCommand(ApplicationCommands.Copy);
        }

        public void TriggerDataGridPaste()
        {
            TriggerActiveDataGridCommand(ApplicationCommands.Paste);
        }

        public void TriggerDataGridDelete()
        {
            TriggerActiveDataGridCommand(DataGrid.DeleteCommand);
        }

        /// <summary>
        /// CanExecute and Execute both use the grid as target, so the command routes as if the grid
        /// had raised it and is silently ignored when the grid cannot handle it.
        /// </summary>
        public void TriggerActiveDataGridCommand(RoutedCommand command)
        {
            ReplayDataGrid dataGrid = GetActiveDataGrid();
            if (dataGrid == null) return;

            if (command.CanExecute(null, dataGrid))
            {
                command.Execute(null, dataGrid);
            }
        }

        #endregion -Control Surface
        /// <summary>
        /// With a show loaded, returns the session folder of the first drive whose session path is
        /// set and which records the one-based input angle + 1; isFullPath is false. Without a
        /// show, returns the first configured path for that angle; isFullPath is true, and callers
        /// use it as a format string for the track number. Returns null when nothing matches.
        /// </summary>
        public string GetRecordPath(int angle, out bool isFullPath)
        {
            isFullPath = false;
            if (m_the_show != null)
            {
                for (int i = 0; i < m_the_show.DriveCount; i++)
                {
                    string sessionpath = m_the_show.GetSessionPathOnDrive(i);
                    if (!String.IsNullOrEmpty(sessionpath) && m_the_show.IsDriveRecordingInputNo(i, angle + 1))
                        return sessionpath;
                }
            }
            else
            {
                isFullPath = true;
                if (0 <= angle && angle < m_main_model.RecordPaths.Count) 
                    return m_main_model.RecordPaths[angle].First();
            }
            return null;
        }

        /// <summary>
        /// Finds the start timecode of the recorded file behind one angle of a native clip;
        /// non-native clips and angles with no record path fall back to clip.StartTC. The file name
        /// is built as in the export code and lowercased to serve as the cache key.
        /// </summary>
        public double GetClipStartTimecode(Clip clip, int angle)
        {
            if (!clip.IsNative)
                return clip.StartTC;

            bool isFullPath;
            string basepath = GetRecordPath(angle, out isFullPath);
            if (string.IsNullOrEmpty(basepath))
                return clip.StartTC;

            string fullname = string.Empty;
            if (isFullPath)
                fullname = string.Format(basepath, clip.TrackNo);
            else
                fullname = Path.Combine(basepath, string.Format(m_the_show.RecordedFilenameFormat, angle + 1, clip.TrackNo));

            fullname = fullname.ToLower();

            // A cached value of zero or less counts as missing and is read again, so a file whose
            // index was not ready earlier can still be resolved later.
            if (!m_RecordedStartTimecodes.ContainsKey(fullname) || m_RecordedStartTimecodes[fullname] <= 0)
            {
                if (fullname.EndsWith(".mov"))
                {
                    ulong startTC = 0;
                    MovHeader2 hdr2 = default(MovHeader2);
                    // For .mov files, the ".ndi" index header is tried first and the
                    // ":VideoIndex2" header second. If both fail, clip.StartTC is returned without
                    // caching anything.
                    if (!IndexLoader.Load<MovHeader2, MovItem2>(fullname + ".ndi", ref hdr2, null, 0, true))
                    {
                        MovHeader hdr1 = default(MovHeader);
                        if (!IndexLoader.Load<MovHeader, MovItem>(fullname + ":VideoIndex2", ref hdr1, null, 0, false))
                            return clip.StartTC; // failure

                        startTC = hdr1.StartTimeOffset;
                    }
                    else
                        startTC = hdr2.start_timecode;

                    // The raw header value is divided by 1.0E7, so 36,000,000,000 is stored as
                    // 3600.0.
                    m_RecordedStartTimecodes[fullname] = startTC / 1.0E7;
                }
                else if (fullname.EndsWith(".mpg"))
                {
                    MpgHeader hdr = default(MpgHeader);
                    List<MpgItem> items = new List<MpgItem>();
                    // For .mpg files, one index item is read, and its timecode, scaled the same
                    // way, becomes the start. A failed load or an empty item list returns
                    // clip.StartTC.
                    if (!IndexLoader.Load<MpgHeader, MpgItem>(fullname + ":Mpeg_LiveIndex24", ref hdr, items, 1, false) || items.Count == 0)
                        return clip.StartTC;

                    m_RecordedStartTimecodes[fullname] = items[0].TimeCode / 1.0E7;
                }
            }
            return m_RecordedStartTimecodes[fullname];
        }

        /// <summary>
        /// Looks only at cells selected in SS_Clips_0, whatever the active output. It returns the
        /// header text of the first selected column whose clip alias at this index matches, or an
        /// empty string.
        /// </summary>
        private string GetCameraName(string clipAlias, int index)
        {
            foreach (DataGridCellInfo cell in SS_Clips_0.SelectedCells)
            {
                if ((cell.Item as Clip).Aliases[index] == clipAlias)
                    return cell.Column.Header.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Sends each angle separately. The comment is picked by angle value, not list position:
        /// for angles [1, 3] with two comments, angle 1 gets comments[1] and angle 3 gets null.
        /// </summary>
        public void AddItemToSocialMedia(Clip clip, List<int> angles, List<string> comments = null)
        {
            foreach (int angle in angles)
            {
                List<int> list = new List<int>();
                var aliases = comments;
                string alias = ((aliases != null) ? (aliases.Count > angle ? aliases[angle] : null) : null);
                list.Add(angle);
                AddItemToSocialMedia(clip, list, alias);
            }
        }

        /// <summary>
        /// Shares each listed angle of a completed clip through the "share_add" shortcut; clips
        /// that are not completed send nothing.
        /// </summary>
        public void AddItemToSocialMedia(Clip clip, List<int> angles, string comment = null)
        {
            if (!clip.Completed) return;

            Components.UI.Shortcuts.Shortcuts shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            ExtensionHandler eh = ExtensionHandler.GetExtensionHandler();

            bool isFile = false;

            double trueIn = 0;
            // trueIn becomes the latest file start among angles whose recording begins after the
            // clip's In point. It stays 0 when every file already covers the In point.
            foreach (int angle in angles)
            {
                double startTC = GetClipStartTimecode(clip, angle);
                if ((clip.InTC - startTC) < 0)
                    trueIn = Math.Max(trueIn, startTC);
            }

            foreach (int angle in angles)
            {
                string filename = string.Empty;
                double startTC = GetClipStartTimecode(clip, angle);
                double inTC = clip.InTC - startTC;
                double outTC = clip.OutTC - startTC;

                bool isFullPath;
                // When some file starts late, every angle's window moves to begin at trueIn and
                // keeps its length. With In 100, Out 110 and starts of 102 and 98, trueIn is 102.
                // The first angle gets 0..10 and the second gets 4..14, so both cover 102..112.
                if (trueIn > 0)
                {
                    inTC = inTC + trueIn - clip.InTC;
                    outTC = outTC + trueIn - clip.InTC;
                }

                string newId = string.Empty;
                if (clip.IsNative)
                {
                    string basepath = GetRecordPath(angle, out isFullPath);
                    // A native angle with no record path is skipped, so no event is sent for it.
                    if (string.IsNullOrEmpty(basepath))
                        continue;
                    
                    if (isFullPath)
                        filename = string.Format(basepath, clip.TrackNo);
                    else
                        filename = Path.Combine(basepath, string.Format(m_the_show.RecordedFilenameFormat, angle + 1, clip.TrackNo));

                    // Unless legacy naming is on, native titles are the converted parent and clip
                    // ID plus "-" and the one-based angle.
                    if (!UseLegacyNameOnClipExport())
                    {
                        newId = EventIDConverter.Inst.Convert(new object[] { clip.ParentID, clip.ID }, typeof(string), null, null).ToString();
                        newId = $"{newId}-{angle + 1}";
                    }
                }
                else
                {
                    string ext = Path.GetExtension(clip.FilePath);
                    // asstill is set when the source extension is an image type.
                    if (!string.IsNullOrEmpty(ext))
                        isFile = eh.GetExtensionType(ext) == ExtensionHandler.FilterType.Images;

                    filename = clip.FilePath;
                    if (!UseLegacyNameOnClipExport())
                    {
                        newId = EventIDConverter.Inst.Convert(new object[] { clip.ParentID, clip.ID }, typeof(string), null, null).ToString();
                    }
                }

                Components.UI.Shortcuts.ShortcutEventArgs shortcutEventArgs = new Components.UI.Shortcuts.ShortcutEventArgs();
                string cameraName = GetCameraName(clip.Aliases[angle], angle);
                // clipid always has the form ParentID-ID-angle, with a one-based angle, for native
                // and non-native clips alike.
                string uuid = $"{clip.ParentID}-{clip.ID}-{angle + 1}";
                bool hasKeyframes = clip.GetKeyframes().Any(x => x != null && x.Angle == angle);
                shortcutEventArgs.SetValue("filename", filename);
                shortcutEventArgs.SetValue("inpoint", inTC);
                shortcutEventArgs.SetValue("outpoint", outTC);
                shortcutEventArgs.SetValue("clipid", uuid);
                
                if (EnableTagging2023 && string.IsNullOrEmpty(newId))
                {
                    // if there is no event id supplied just use the filename as the title
                    newId = Path.GetFileNameWithoutExtension(filename);
                }

                shortcutEventArgs.SetValue("title", newId);
                // An explicit comment wins; otherwise the angle's alias is sent as the comment.
                if (!string.IsNullOrEmpty(comment))
                    shortcutEventArgs.SetValue("comment", comment);
                else
                    shortcutEventArgs.SetValue("comment", clip.Aliases[angle]);
                shortcutEventArgs.SetValue("camera", cameraName);
                shortcutEventArgs.SetValue("asstill", isFile);
                shortcutEventArgs.SetValue("haskeyframes", hasKeyframes);


                // Set values in stored clip
                if (EnableTagging2023)
                {
                    // With tagging on, a non-native clip's title is written to every camera
                    // column, and a native clip's title only to its angle. TriggerTitlesUpdate is
                    // then called so the change is signalled.
                    if (!clip.IsNative)
                    {
                        for (int i = 0; i < m_num_camera_columns; i++)
                        {
                            clip.Titles[i] = newId;
                        }
                    }
                    else
                    {
                        clip.Titles[angle] = newId;
                    }
                    clip.TriggerTitlesUpdate();
                }

                // One share event is raised per angle, after all its values are set.
                shortcuts.TriggerShortcut("share_add", shortcutEventArgs);

                // When this angle has keyframes, a warning notification naming the file is posted
                // after the event is sent.
                if (hasKeyframes)
                {
                    NotificationSystem.Instance.AddMessage($"{filename}\n{LocalizedString.GetStringResource("Keyframe_Export_Warning_CL")}", PriorityLevel.Warning, false, false);
                }
            }
        }

        /// <summary>
        /// Shares one playlist item. In and out points are taken relative to the item's own
        /// StartTimecode rather than a start read from an index file. The item ID serves as both
        /// clip ID and title, and the item name becomes the comment.
        /// </summary>
        public void AddItemToSocialMedia(PlayListItem item)
        {
            Components.UI.Shortcuts.Shortcuts shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            ExtensionHandler eh = ExtensionHandler.GetExtensionHandler();

            double inTC = item.InTimecode - item.StartTimecode;
            double outTC = item.OutTimecode - item.StartTimecode;
            bool isFile = false;
            string filename = string.Empty;
            if (item.IsNative)
            {
                // A native item uses the input and track stored in its recorded descriptor. With
                // no record path it returns without sending anything.
                int input_no = item.RecordedDesc.m_input_no;

                bool isFullPath;
                string basepath = GetRecordPath(input_no, out isFullPath);
                if (string.IsNullOrEmpty(basepath))
                    return;
                if (isFullPath)
                    filename = string.Format(basepath, item.RecordedDesc.m_track_no);
                else
                    filename = Path.Combine(basepath, string.Format(m_the_show.RecordedFilenameFormat, input_no + 1, item.RecordedDesc.m_track_no));
            }
            else
            {
                string ext = Path.GetExtension(item.FilePath);
                if (!string.IsNullOrEmpty(ext))
                    isFile = eh.GetExtensionType(ext) == ExtensionHandler.FilterType.Images;

                filename = item.FilePath;
            }

            Components.UI.Shortcuts.ShortcutEventArgs shortcutEventArgs = new Components.UI.Shortcuts.ShortcutEventArgs();
            shortcutEventArgs.SetValue("filename", filename);
            shortcutEventArgs.SetValue("clipid", item.ID);
            shortcutEventArgs.SetValue("title", item.ID);
            shortcutEventArgs.SetValue("comment", item.Name);
            shortcutEventArgs.SetValue("inpoint", inTC);
            shortcutEventArgs.SetValue("outpoint", outTC);
            shortcutEventArgs.SetValue("asstill", isFile);
            shortcutEventArgs.SetValue("haskeyframes", item.HasKeyframes);
            shortcuts.TriggerShortcut("share_add", shortcutEventArgs);
            if (item.HasKeyframes)
            {
                NotificationSystem.Instance.AddMessage($"{filename}\n{LocalizedString.GetStringResource("Keyframe_Export_Warning_PL")}", PriorityLevel.Warning, false, false);
            }
        }


    }
}
