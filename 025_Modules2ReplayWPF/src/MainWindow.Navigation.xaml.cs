/*
 * Navigation, selection and tag-highlighting helpers for the main replay window, driven by the
 * universal text box, the per-output clip and playlist grids and the tag panes. Most methods work
 * on the active output: they read m_main_model.ActiveOutput, then use that index into
 * m_clip_spreadsheets, m_playlist_spreadsheets and the remembered grid selections. Text typed in
 * the universal box is read as a clip ID, a timecode or an angle number, depending on which method
 * a shortcut calls. Tag highlighting has two paths: when EnableTagging2023 is set it only flips
 * bound flags (TagsRowHighlightList, TagsHighlightColumns); otherwise it paints ListViewItem
 * backgrounds directly. Search results are recognised by the clip grid's ItemsSource being a
 * CompositeCollectionEx, which several methods check to tell search view from a plain clips model.
 */
#region using -------------------------------------------------------------------

using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Framework.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Framework.UI.Video;
using System.IO;
using Components.UI.Ext;
using Color = System.Windows.Media.Color;

#endregion using ----------------------------------------------------------------

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink
    {
        #region Add Items to Social Media
        /// <summary>
        /// Add all selected clips or playlist items (items with focus) in the datagrid to the social media queue
        /// </summary>
        public void AddSelectedItemsToSocialMedia(ReplayDataGrid dg, string comment = null)
        {
            // A null grid means "use whichever grid is active"; if none is active, nothing is
            // queued.
            if (dg == null)
            {
                dg = GetActiveDataGrid();
            }
            if (dg == null)
            {
                return;
            }
            
            // Playlist items are queued as they are, and the comment is not passed to them; clips
            // need angle handling below.
            if (dg.IsPlaylist)
            {
                foreach (PlayListItem pli in DataGridUtils.GetSelectedPlaylistItems(dg))
                {
                    AddItemToSocialMedia(pli);
                }
            }
            else
            {
                foreach (SelectedClip sc in DataGridUtils.GetSelectedClips(dg, m_clip_column_offset_media))
                {
                    Clip clip = sc.Clip;
                    // Native clips are queued with exactly the selected angles. Other clips only
                    // queue angles that have a non-empty alias.
                    if (clip.IsNative)
                    {
                        AddItemToSocialMedia(clip, sc.Angles, comment);
                    }
                    else if (sc.Angles.Count > 0)
                    {
                        List<int> angles = new List<int>();
                        // Both loops stop as soon as one angle is found, so at most one angle is
                        // queued. Example: selected angles [1, 2] with Aliases[1] empty and
                        // Aliases[2] set gives [2]; if both are empty and Aliases[0] is set, the
                        // second loop gives [0].
                        for (int i = 0; angles.Count == 0 && i < sc.Angles.Count; i++)
                        {
                            if (!String.IsNullOrEmpty(clip.Aliases[sc.Angles[i]]))
                            {
                                angles.Add(sc.Angles[i]);
                            }
                        }

                        for (int i = 0; angles.Count == 0 && i < clip.Aliases.Count; i++)
                        {
                            if (!String.IsNullOrEmpty(clip.Aliases[i]))
                            {
                                angles.Add(i);
                            }
                        }

                        // A non-native clip with no alias on any angle is skipped without notice.
                        if (angles.Count != 0)
                        {
                            AddItemToSocialMedia(clip, angles, comment);
                        }
                    }
                }
            }
        }

        #endregion Add Items to Social Media

        public void ShowSearchResults(bool IsUniversalTextEntry)
        {
            // With no search collection on the active grid, a new composite over every clips model
            // is built, so the search covers all clip lists.
            CompositeCollectionEx<ClipsModel, Clip> collection = GetCurrentSearchCollection();
            if (collection == null)
            {
                collection = new CompositeCollectionEx<ClipsModel, Clip>(m_main_model.Clips);
            }
            // Deselecting the clip tab and checking the search tab makes the grid show search
            // results rather than one clips model.
            ClipsTab.SelectedIndex = -1;
            IsSearchTabChecked[m_main_model.ActiveOutput] = true;
            if (IsUniversalTextEntry)
            {
                // Text from the universal box is copied into the filter box as well, so both boxes
                // show the same filter.
                FilterTextBox.Text = UniversalTextBox.Text;
                FilterText = UniversalTextBox.Text;
            }
            else
            {
                FilterText = FilterTextBox.Text;
            }
            m_clip_spreadsheets[m_main_model.ActiveOutput].ItemsSource = collection;
            // The filter is refreshed only after ItemsSource is set, so it applies to the new
            // collection.
            RefreshFilter();
            //if tag is on apply it to first clip
            if (AutoAdvanceTags && (m_main_model.TagsCollection.Count > 0))
            {
                CurrentTag = m_main_model.TagsCollection[0];
            }
            // false brings the clips grid, not the playlist grid, to the front.
            SetDatagridZIndex(false);
        }

        public void GoToClipNumber()
        {

            var dg = GetActiveDataGrid();

            if (dg == null)
            {
                return;
            }

            int clip_index = -1;
            int output_index = -1;
            int ang_index = -1;

            // do stuff for search results
            if (dg.UsingCompositeCollection)
            {
                // In search view, the first clip on the active output gives the ID to look up, but
                // only when the box does not already hold an integer. The ID text is the parent ID
                // followed by the child ID, e.g. ParentID 3 and ID 12 give "312".
                var search_results = GetCurrentSearchCollection();
                foreach (Clip clip in search_results)
                {
                    if (clip.IsOnOutput(m_main_model.ActiveOutput) && !int.TryParse(UniversalTextBox.Text, out _))
                    {
                        string child_id = clip.ID.ToString();
                        string parent_id = clip.ParentID.ToString();
                        UniversalTextBox.Text = parent_id + child_id;
                        break;
                    }
                }

            }
            string search_string = UniversalTextBox.Text;

            // grid reacts to intermediary property change event
            if (m_controller_main.Ops.FindClipWithID(search_string, out clip_index, out output_index, out ang_index))
            {
                ClipsTab.SelectedIndex = clip_index;

                ReplayDataGrid grid = m_clip_spreadsheets[m_main_model.ActiveOutput];
                int col = m_clip_column_offset_media + (ang_index - 1);
                ForceSelectRow(grid, output_index, col);

            }
            else
            {
                // An ID that is not found flags the box as invalid instead of moving the
                // selection.
                SetInValidEntryOnUTEB();
            }

            //if tag is on apply it to selected clip
            if (AutoAdvanceTags && (m_main_model.TagsCollection.Count > 0))
            {
                CurrentTag = m_main_model.TagsCollection[0];
            }
        }

        public void GotoTab(int selected_index, bool isPlaylist)
        {
            int tabCount = isPlaylist ? m_main_model.Playlists.Count : m_main_model.Clips.Count;
            // An index outside the playlist or clips-model count is ignored.
            if ((selected_index < 0) || (selected_index >= tabCount))
            {
                return;
            }
            if (isPlaylist)
            {
                ObservableCollection<PlaylistModel> c = m_main_model.Playlists;
                m_main_model.Output(m_main_model.ActiveOutput).Playlist = c[selected_index];
            }
            else
            {
                ObservableCollection<ClipsModel> col = m_main_model.Clips;
                // When the output was in search view, the new clips model is set and the output
                // change handler is called directly with CLIPS_SHARE_NAME. The method then returns
                // before the focus and scroll step below.
                if ((selected_index >= 0) && IsSearchTabChecked[m_main_model.ActiveOutput])
                {
                    IsSearchTabChecked[m_main_model.ActiveOutput] = false;
                    m_main_model.Output(m_main_model.ActiveOutput).Clips = col[selected_index];
                    PropertyChanged_Output(m_main_model.Output(m_main_model.ActiveOutput), new PropertyChangedEventArgs(CLIPS_SHARE_NAME));
                    return;
                }
                IsSearchTabChecked[m_main_model.ActiveOutput] = false;
                m_main_model.Output(m_main_model.ActiveOutput).Clips = col[selected_index];
            }
            ReplayDataGrid dg = isPlaylist ? m_playlist_spreadsheets[m_main_model.ActiveOutput] : m_clip_spreadsheets[m_main_model.ActiveOutput];
            if (dg != null)
            {
                // Focus and scroll are queued on the dispatcher so they run after the grid has
                // taken the new items; UpdateLayout first makes sure row containers exist before
                // scrolling to the top row.
                Dispatcher.BeginInvoke(new Action(
                    delegate
                    {
                        if (!dg.IsKeyboardFocusWithin) { dg.Focus(); }
                        if (dg.Items.Count > 0)
                        {
                            dg.UpdateLayout();
                            dg.ScrollIntoView(dg.Items[0]);
                        }
                    }), new object[0]);
            }
        }

        private void SetInValidEntryOnUTEB()
        {
            // Selecting all text in the box means the next typed entry replaces the rejected one.
            UniversalTextBoxErrorBorder.Visibility = Visibility.Visible;
            //text box select all
            TextBox tb = UiUtils.GetVisualChild<TextBox>(UniversalTextBox);
            if (tb != null)
            {
                tb.SelectAll();
            }
        }

        public void GoToTimeCode(string tc, int outputNum = -1)
        {
            // A negative output number means the active output.
            if (outputNum < 0)
            {
                outputNum = m_main_model.ActiveOutput;
            }

            OutputModel om = m_main_model.Output(outputNum);
            double frame_rate = m_controller_main.TheApp.Settings.FrameRate;

            // The delayed clip is cleared before the time is set.
            om.DelayedModeClip = null;
            string tcStr = string.Empty;
            if (!string.IsNullOrEmpty(tc))
            {
                tcStr = tc;
            }
            else
            {
                tcStr = UniversalTextBox.Text;
            }
            // Nothing happens when both the argument and the text box are empty.
            if (string.IsNullOrEmpty(tcStr))
            {
                return;
            }

            // The seek time is kept on the window, not passed on, so code running after a later
            // mode change can read it.
            m_DelayedClipSeekTime = Framework.UI.TimeCodeUtilities.ConvertStringToSeconds(tcStr, frame_rate);
                         
                  
            if (om.ActiveMode == OutputModel.Mode.eClips)
            {
                ReplayDataGrid dg = m_clip_spreadsheets[m_main_model.ActiveOutput];
                if (dg == null)
                {
                    return;
                }

                // In clips mode the live camera follows the grid column: the current cell wins,
                // else the last selected cell. Columns left of m_clip_column_offset_media are not
                // cameras and leave LiveCamera as it is. Example: offset 4 and column 6 give
                // camera 2. The grid read is always the active output's, even when outputNum names
                // another output.
                if (dg.CurrentCell.IsValid)
                {
                    if (dg.CurrentCell.Column.DisplayIndex >= m_clip_column_offset_media)
                    {
                        om.LiveCamera = dg.CurrentCell.Column.DisplayIndex - m_clip_column_offset_media;
                    }
                }
                else if (dg.SelectedCells.Count > 0)
                {
                    int col = dg.SelectedCells[dg.SelectedCells.Count - 1].Column.DisplayIndex - m_clip_column_offset_media;
                    if (col >= 0)
                    {
                        om.LiveCamera = col;
                    }
                }
            }

            if (om.ActiveMode == OutputModel.Mode.eDelayed)
            {
                // Already in delayed mode, the frame at the seek time is rendered and the player
                // stopped, which leaves a still frame; otherwise the output is switched to delayed
                // mode.
                var cp = m_controller_main.Playa(outputNum);
                this.RenderClipAtTime(cp, om.LiveCamera, m_DelayedClipSeekTime);
                cp.Stop();
            }
            else
            {
                om.ActiveMode = OutputModel.Mode.eDelayed;
            }
        }

        /// <summary>
        /// Works like GoToTimeCode, but the caller supplies the player, camera, time and whether
        /// the output is already delayed, and only the active output is used.
        /// </summary>
        public void RenderBookMarkTime(PlaybackController player, int liveCamera, double delayClipSeekTime, bool delayed)
        {
            m_DelayedClipSeekTime = delayClipSeekTime;
            OutputModel outputModel = m_main_model.Output(m_main_model.ActiveOutput);

            if (outputModel.ActiveMode == OutputModel.Mode.eClips)
            {
                ReplayDataGrid dg = m_clip_spreadsheets[m_main_model.ActiveOutput];

                if (dg == null)
                {
                    return;
                }

                if (dg.CurrentCell.IsValid)
                {
                    // As in GoToTimeCode, only cells in media columns choose a camera.
                    if (dg.CurrentCell.Column.DisplayIndex >= m_clip_column_offset_media)
                    {
                        outputModel.LiveCamera = dg.CurrentCell.Column.DisplayIndex - m_clip_column_offset_media;
                    }
                }
                else if (dg.SelectedCells.Count > 0)
                {
                    int col = dg.SelectedCells[dg.SelectedCells.Count - 1].Column.DisplayIndex - m_clip_column_offset_media;
                    if (col >= 0)
                    {
                        outputModel.LiveCamera = col;
                    }
                }
            }

            if (delayed)
            {
                // This renders with the liveCamera argument, not with the camera just chosen from
                // the grid.
                this.RenderClipAtTime(player, liveCamera, m_DelayedClipSeekTime);
                player.Stop();
            }
            else
            {
                outputModel.ActiveMode = OutputModel.Mode.eDelayed;
            }
        }

        public void SwitchAngle()
        {
            // The box holds a 1-based angle number: "3" switches to angle index 2. Non-numbers,
            // zero and negative numbers are ignored.
            string coreString = UniversalTextBox.Text.Trim();
            if (!string.IsNullOrEmpty(coreString))
            {
                int result = -1;
                if (!int.TryParse(coreString, out result))
                {
                    return;
                }
                if (result > 0)
                {
                    SwitchClipAngle(result - 1, false);
                }
            }
        }

        public void ActivateTag(int tagNum)
        {
            if (CurrentTag == null)
            {
                return;
            }

            // The tag number must index into the current tag set; a read-only box takes no
            // insertion.
            if ((tagNum >= 0) && (CurrentTag.Count > tagNum))
            {
                if (UniversalTextBox.IsReadOnly)
                {
                    return;
                }
                if (!UniversalTextBox.IsKeyboardFocusWithin)
                {
                    UniversalTextBox.Focus();
                }
                // Text is edited through the template's inner TextBox, because caret and selection
                // live there.
                TextBox tb = UiUtils.GetTemplateChild<TextBox>(UniversalTextBox, "PART_EditableTextBox");
                if (tb == null)
                {
                    return;
                }
                // Selected text is removed first, so the tag replaces the selection.
                if (!string.IsNullOrEmpty(tb.SelectedText))
                {
                    tb.SelectedText = string.Empty;
                }
                String tagKeyWord = CurrentTag[tagNum].Name;
                // Non-empty tag names get a trailing space, and a leading space when the character
                // before the caret is not already a space. Example: text "goal", caret 4, tag
                // "Save" gives "goal Save " with the caret at 10. An empty name inserts nothing.
                if (tagKeyWord.Length > 0)
                {
                    if (tb.CaretIndex > 0 && tb.Text[tb.CaretIndex - 1] != ' ')
                        tagKeyWord = " " + tagKeyWord;
                    tagKeyWord += " ";
                }
                int currentCaretIndex = tb.CaretIndex;
                tb.Text = tb.Text.Insert(currentCaretIndex, tagKeyWord);
                tb.CaretIndex = currentCaretIndex + tagKeyWord.Length;

                if (AutoAdvanceTags)
                {
                    // Auto-advance moves to the next tag set and wraps: with 3 sets and the
                    // current at index 2, (2 + 1) % 3 = 0. A set not in the collection (IndexOf
                    // -1) goes to index 0.
                    int tagIndex = (m_main_model.TagsCollection.IndexOf(CurrentTag) + 1) % m_main_model.TagsCollection.Count;
                    CurrentTag = m_main_model.TagsCollection[tagIndex];
                }

                else if(!AutoAdvanceTags && CurrentTag.HasMoreThan10Tags)
                {
                    ResetTagsHighlighting();
                    HighlightTagRows();
                }
            }
        }
        public void RestoreFocus()
        {
            int output = m_main_model.ActiveOutput;
            var mode = GetCurrentOutputActiveMode();
            DataGrid dg = null;
            object item = null;
            int column_num = -1;

            // Focus goes back to the row and column remembered for this output; modes other than
            // playlist and clips leave dg null and do nothing.
            if (mode == OutputModel.Mode.ePlaylist)
            {
                dg = (DataGrid)m_playlist_spreadsheets[output];
                item = m_playlist_grid_selections[output].m_item;
                column_num = m_playlist_grid_selections[output].m_col;
            }
            else if (mode == OutputModel.Mode.eClips)
            {
                dg = (DataGrid)m_clip_spreadsheets[output];
                item = m_clip_grid_selections[output].m_clip;
                column_num = m_clip_grid_selections[output].m_col;
            }

            if (dg != null)
            {
                // ContainerFromItem gives null when the row is not generated or the item is gone;
                // then the first row is selected instead.
                if (dg.ItemContainerGenerator.ContainerFromItem(item) is DataGridRow target_row)
                {
                    FocusCell(dg, target_row, column_num);
                }
                else
                {
                    ForceSelectFirstRow(dg, column_num);
                }
            }
        }

        public void SelectClip(Clip clip, int angle, int forOutput)
        {
            ReplayDataGrid dg = m_clip_spreadsheets[forOutput];
            // Angle is 0-based here, added straight to the first media column.
            int col = m_clip_column_offset_media + angle;

            List<Clip> to_select = new List<Clip>();
            to_select.Add(clip);
            dg.SelectAndFocusCells(to_select, true, col);

            // Only the active output's grid is focused. For other outputs the selection is stored
            // in m_clip_grid_selections, so RestoreFocus can apply it when that output becomes
            // active.
            if (forOutput == m_main_model.ActiveOutput)
            {
                DataGridCell dgc = DataGridUtils.GetCell(dg, clip, col, true);
                if (dgc != null)
                {
                    dgc.Focus();
                }
            }
            else
            {
                m_clip_grid_selections[forOutput].m_clip = clip;
                m_clip_grid_selections[forOutput].m_col = col;
            }
        }

        /// <summary>
        /// Same as the three-argument overload for the active output, without the stored-selection
        /// branch.
        /// </summary>
        public void SelectClip(Clip clip, int angle)
        {
            int active_output = m_main_model.ActiveOutput;

            ReplayDataGrid dg = m_clip_spreadsheets[active_output];
            int col = m_clip_column_offset_media + angle;

            List<Clip> to_select = new List<Clip>();
            to_select.Add(clip);

            dg.SelectAndFocusCells(to_select, true, col);

            DataGridCell dgc = DataGridUtils.GetCell(dg, clip, col, true);
            if (dgc != null)
            {
                dgc.Focus();
            }
        }

        public void RefreshClipsTabStates()
        {
            // Calls the output change handler directly, so the clip tab state is rebuilt as if the
            // output's clips had changed.
            PropertyChanged_Output(m_main_model.Output(m_main_model.ActiveOutput), new PropertyChangedEventArgs(CLIPS_SHARE_NAME));
        }
        public void SetTagsHighlighting()
        {
            // Highlighting only applies while the control surface is tagging and tags are not
            // being edited: sets of up to ten tags light columns, larger sets light rows.
            if (m_controller_main.ControlSurface.IsTagging && !IsEditingTags)
            {
                if (CurrentTag.HasMoreThan10Tags == false)
                {
                    HighlightTagColumns();
                    
                }
                else if (CurrentTag.HasMoreThan10Tags == true)
                {
                    HighlightTagRows();
                }
            }
            // The tag row height comes from a window resource; a missing or non-double resource
            // gives 0 pixels.
            var newHeight = (Resources["double_DefaultPositionTagsPane"] as double?).GetValueOrDefault();
            m_TagRowHeight = new GridLength(newHeight, GridUnitType.Pixel);
        }
        public void ResetTagsHighlighting()
        {
            // In the bound-flag path, ind 0 with sameColor clears every row flag, and column
            // highlighting is turned off.
            if (EnableTagging2023)
            {
                HighlightTagRowHelper(0, true);
                TagsHighlightColumns = false;
                return;
            }
            if (TagsColumnNumbers == null || TagsRowNumbers == null)
            {
                return;
            }
            // Legacy path: column and row number items are repainted with one shared background,
            // which undoes HighlightTagColumns and HighlightTagRows.
            foreach (ListViewItem item in TagsColumnNumbers.Items)
            {
                if (item != null)
                {
                    item.Background = new SolidColorBrush(Color.FromRgb(13, 13, 13));
                }
            }

            foreach (ListViewItem item in TagsRowNumbers.Items)
            {
                if (item != null)
                {
                    item.Background = new SolidColorBrush(Color.FromRgb(13, 13, 13));
                }
            }

            if (CurrentTag == null)
            {
                return;
            }

            for (int i = 0; i < CurrentTag.Count; i++)
            {
                TagItem tagItem = CurrentTag[i];

                // The loop stops at the first tag whose container or text block is not yet
                // generated, so later tags keep their old background.
                if (TagsView.ItemContainerGenerator.ContainerFromItem(tagItem) is not ListViewItem item)
                {
                    return;
                }

                TextBlock? tagTextBlock = UiUtils.GetVisualChild<TextBlock>(item);

                if (tagTextBlock == null)
                {
                    return;
                }

                tagTextBlock.Background = new SolidColorBrush(Color.FromRgb(30, 30, 30));
            }
        }
        private void HighlightTagRowHelper(int ind, bool sameColor = false)
        {
            // With sameColor every flag becomes ind != 0 (0 clears all, any other value sets all).
            // Otherwise only the flag at ind is set: ind 2 over four rows gives false, false,
            // true, false.
            if (sameColor)
            {
                for (int i = 0; i < TagsRowHighlightList.Count; i++)
                {
                    TagsRowHighlightList[i] = (ind != 0);
                }
            }
            else
            {
                for (int i = 0; i < TagsRowHighlightList.Count; i++)
                {
                    TagsRowHighlightList[i] = (i == ind);
                }
            }
            // Change notification is raised by hand because the list's items are changed in place.
            NotifyPropertyChanged("TagsRowHighlightList");
        }
        public void HighlightTagRowAt(int tagNum)
        {
            // The bound-flag path highlights just the given row.
            if (EnableTagging2023)
            {
                HighlightTagRowHelper(tagNum);
                return;
            }
            // Legacy path: the tag texts in the row get the highlight background, and row-number
            // items other than tagNum are reset.
            List<ListViewItem> tagRowNumElements = GetTagElementsAtRow(tagNum);
            List<ListViewItem> tagColumnNumElements = GetActiveTagsRowNumbers();

            if (tagRowNumElements == null || tagColumnNumElements == null)
            {
                return;
            }

            for (int i = 0; i < tagRowNumElements.Count; i++)
            {
                TextBlock? tagTextBlock = UiUtils.GetVisualChild<TextBlock>(tagRowNumElements[i]);

                if (tagTextBlock == null)
                {
                    return;
                }

                tagTextBlock.Background = new SolidColorBrush(Color.FromRgb(27, 36, 26));
            }

            foreach (ListViewItem item in tagColumnNumElements)
            {
                // Items are matched by comparing their content text with the tag number.
                if (item.Content.ToString() != tagNum.ToString())
                {
                    item.Background = new SolidColorBrush(Color.FromRgb(13, 13, 13));
                }
            }

            // The lists are only this call's working copies.
            tagColumnNumElements.Clear();
            tagRowNumElements.Clear();
        }

        public void HighlightTagColumns()
        {
            if (EnableTagging2023)
            {
                TagsHighlightColumns = true;
                return;
            }
            if (TagsColumnNumbers == null)
            {
                return;
            }

            foreach (ListViewItem item in TagsColumnNumbers.Items)
            {
                item.Background = new SolidColorBrush(Color.FromRgb(7, 73, 0));
            }
        }
        public void HighlightTagRows()
        {
            if (EnableTagging2023)
            {
                HighlightTagRowHelper(1, true);
                return;
            }
            if (TagsRowNumbers == null)
            {
                return;
            }

            foreach (ListViewItem item in TagsRowNumbers.Items)
            {
                if (item != null)
                {
                    item.Background = new SolidColorBrush(Color.FromRgb(7, 73, 0));
                }
            }
        }

        /// <summary>
        /// Scrolling re-raises the row-highlight notification, so bindings read the flags again for
        /// the rows now in view.
        /// </summary>
        private void OnTagsDataGridScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            NotifyPropertyChanged("TagsRowHighlightList");
        }

        public CompositeCollectionEx<ClipsModel, Clip> GetCurrentSearchCollection()
        {
            return GetSearchCollection(m_main_model.ActiveOutput);
        }

        public CompositeCollectionEx<ClipsModel, Clip> GetSearchCollection(int forOutput)
        {
            // Gives null when the grid shows a plain clips model and not a search composite.
            return m_clip_spreadsheets[forOutput].ItemsSource as CompositeCollectionEx<ClipsModel, Clip>;
        }

        private void SetDatagridZIndex(bool isPlaylist)
        {
            // This flag is set while SetCurrentActiveMode runs below, so any nested call made
            // during the mode change returns at once instead of reordering the grids again.
            if (m_bringingDatagridToFront)
            {
                return;
            }

            TextBlock txtBlock = UiUtils.GetVisualChild<TextBlock>(ClipsList_GridSplitter);
            Grid PlaylistGrid = Playlist.Tag as Grid;
            Grid ClipListTransportGrid = ClipList_Transport_Grid.Tag as Grid;
            int playlistGridPos = Panel.GetZIndex(PlaylistGrid);
            int clipsListTransportGridPos = Panel.GetZIndex(ClipListTransportGrid);

            if (!isPlaylist)
            {
                // The chosen grid gets the higher Z index and the other gets the lower. With equal
                // indexes the chosen one gets +1: clips 1 and playlist 1 give clips 2, playlist 1;
                // clips 1 and playlist 3 give clips 3, playlist 1.
                Panel.SetZIndex(ClipListTransportGrid, (clipsListTransportGridPos != playlistGridPos) ? Math.Max(clipsListTransportGridPos, playlistGridPos) : clipsListTransportGridPos + 1);
                Panel.SetZIndex(PlaylistGrid, Math.Min(clipsListTransportGridPos, playlistGridPos));
                // In dual mode the angle preview shows only while clips are in front.
                if (ShowAnglePreview.IsChecked && IsDualModeOn)
                {
                    AnglePreview_Content_grid.Visibility = Visibility.Visible;
                }
                m_bringingDatagridToFront = true;
                SetCurrentActiveMode(OutputModel.Mode.eClips);
                m_bringingDatagridToFront = false;
                if (txtBlock != null && IsDualModeOn)
                {
                    txtBlock.Text = Resources["txt_CLDefaultDualModeGridSplitterName"] as string;
                }
            }
            else
            {
                Panel.SetZIndex(PlaylistGrid, (clipsListTransportGridPos != playlistGridPos) ? Math.Max(clipsListTransportGridPos, playlistGridPos) : playlistGridPos + 1);
                Panel.SetZIndex(ClipListTransportGrid, Math.Min(clipsListTransportGridPos, playlistGridPos));
                if (ShowAnglePreview.IsChecked && IsDualModeOn)
                {
                    AnglePreview_Content_grid.Visibility = Visibility.Hidden;
                }
                m_bringingDatagridToFront = true;
                SetCurrentActiveMode(OutputModel.Mode.ePlaylist);
                m_bringingDatagridToFront = false;
                if (txtBlock != null && IsDualModeOn)
                {
                    txtBlock.Text = Resources["txt_PLDefaultDualModeGridSplitterName"] as string;
                }
            }
        }
        public void SaveColumnInfoStates()
        {
            ReplayDataGrid? dg = m_BoundDataGrid as ReplayDataGrid;
            if (dg != null)
            {
                if (dg.IsPlaylist)
                {
                    SavePlaylistColumnInfoStates(dg);
                }
                else
                {
                    // Column layout from a search view is not saved; the grid's undo and redo
                    // stacks are cleared instead.
                    if (dg.UsingCompositeCollection)
                    {
                        // saving columns from search no-good, so clear undo stack
                        dg.ClearUndoRedoStacks();
                    }
                    else
                    {
                        SaveClipslistColumnInfoStates(dg);
                    }
                }
            }
        }

        public bool GetPlaylistTransitionAtIndex(int index, ref bool usingTransition, ref string transitionName, ref string effectPath, ref string audioEffectPath, ref string reverseAudioEffectPath, ref double defaultLength, ref double multiplier)
        {
            // A false result leaves every ref argument unchanged, so callers should keep their own
            // defaults.
            if ((m_PlaylistTransition == null) || (index < 0) || (m_PlaylistTransition.PresetList.Count <= index))
            {
                return false;
            }
            Onyx_TransitionPreset preset = m_PlaylistTransition.PresetList[index];

            //set defaults
            usingTransition = true;
            transitionName = preset.TransitionName;
            effectPath = preset.Path;
            audioEffectPath = preset.AudioPathFwd;
            reverseAudioEffectPath = preset.AudioPathRev;
            multiplier = PlayListItem.ms_default_transition_multiplier;

            // cut
            if ((transitionName == string.Empty && preset.IsCut) || (transitionName == null && effectPath == null))
            {
                transitionName = "CUT";
                usingTransition = false;
                defaultLength = PlayListItem.m_transition_cut_duration;
                return true;
            }
            // fade
            else if (transitionName == string.Empty && preset.IsFade)
            {
                transitionName = "FADE";
            }
            // use defaults if preset manager doesn't specify
            double duration = preset.Duration;
            // A zero or negative preset duration becomes 1.0.
            if (duration <= 0)
                duration = 1.0;
            defaultLength = duration;
            return true;
        }

        // returns the bound datagrid if it holds items of the requested type
        public ReplayDataGrid GetSelectedDataGrid<T>() where T : class
        {
            ReplayDataGrid? active_datagrid = m_BoundDataGrid as ReplayDataGrid;
            if (active_datagrid == null)
            {
                return null;
            }
            // return datagrid if we want clip and its not a playlist, etc
            if ((typeof(T) == typeof(Clip) && active_datagrid.IsPlaylist) || (typeof(T) == typeof(PlayListItem) && !active_datagrid.IsPlaylist))
            {
                return null;
            }
            return active_datagrid;
        }
        public List<T> GetSelectedDataGridItems<T, U>(ref U modelUsed)
            where T : class
            where U : ObservableCollection<T>
        {
            ReplayDataGrid? dg = this.GetSelectedDataGrid<T>();
            if (dg == null)
            {
                return new List<T>();
            }
            // modelUsed is set only when the grid is not a search composite. In a search view it
            // keeps the caller's value; an ItemsSource of another type sets it to null.
            if ((dg.ItemsSource as CompositeCollectionEx<U, T>) == null)
            {
                modelUsed = dg.ItemsSource as U;
            }
            return DataGridUtils.GetSelectedItems<T>(dg);
        }
        public int GetSelectedDataGridSelectionIndex<T>(ref int totalNumItems, ref int columnIndex) where T : class
        {
            ReplayDataGrid? dg = this.GetSelectedDataGrid<T>();
            if (dg == null)
            {
                return -1;
            }
            // The bound column and the total row count come back through ref arguments; the result
            // is the bound object's row, or -1 if it is not in the grid.
            totalNumItems = dg.Items.Count;
            columnIndex = m_BoundColumnIndex;
            return dg.Items.IndexOf(m_BoundObject);
        }

        //reset focus and keep index in view
        public void ResetSelectedDataGridFocus<T>(int indexToSelect, int columnIndex) where T : class
        {
            ReplayDataGrid? dg = this.GetSelectedDataGrid<T>();
            if (dg == null)
            {
                return;
            }
            // foc entering new for now, but expected to enter some invalid indexes, so 0 min
            indexToSelect = Math.Max(indexToSelect, 0);
            columnIndex = Math.Max(columnIndex, 0);
            if (indexToSelect < dg.Items.Count)
            {
                dg.CurrentItem = dg.Items[indexToSelect];
                dg.SelectAndFocusCells(new List<object>() { dg.CurrentItem }, true, columnIndex);
            }
        }

        // lambda to set genlock colors on the timecode display
        public void SetGenlockTimecodeColor()
        {
            // Runs through NetUtilities.BeginInvokeIfNecessary, so the resource lookup and
            // property change are made from inside that action. A clock setting whose name
            // contains "internal" always shows as not frame-locked; otherwise the hardware
            // output's lock state is shown.
            NetUtilities.BeginInvokeIfNecessary(new Action(() =>
            {
                TimeClient clientTimeCodeUpdater = (this.FindResource("TheClockUpdater") as TimeClient);
                if (m_main_model.SwitcherInputSettings.SyncSetting.Clock.ToString().Contains("internal"))
                {
                    clientTimeCodeUpdater.IsGenlockFrameLocked = false;
                }
                else if (clientTimeCodeUpdater != null)
                {
                    clientTimeCodeUpdater.IsGenlockFrameLocked = m_controller_main.TheApp.HWOutputConfig.IsGenlockFrameLocked;
                }
            }));
        }

        // Lambda to set genlock color on the timecode display for NDI inputs
        public void SetNDIGenlockTimecodeColor()
        {
            NetUtilities.BeginInvokeIfNecessary(new Action(() => {
                // A ChangeBlock on the switcher settings is held while the NDI lock flag is read.
                using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(m_main_model.SwitcherInputSettings))
                {
                    TimeClient clientTimeCodeUpdater = (this.FindResource("TheClockUpdater") as TimeClient);
                    if (m_main_model.SwitcherInputSettings.SyncSetting.Clock.ToString().Contains("internal"))
                    {
                        clientTimeCodeUpdater.IsGenlockFrameLocked = false;
                    }
                    else
                    {
                        // The flag is copied again until ChangedAndSync on the settings owner
                        // returns true for this block.
                        do
                        {
                            if (clientTimeCodeUpdater != null)
                            {
                                clientTimeCodeUpdater.IsGenlockFrameLocked = m_main_model.SwitcherInputSettings.SyncSetting.NdiGenlockLocked;
                            }
                        } while (!m_main_model.SwitcherInputSettings.Owner.ChangedAndSync(change));
                    }
                }
            }));
        }
    }
}
