/*
 * Private helpers of the main replay window that cover several areas: tag grid editing and
 * navigation, the media file browser, loading bookmarks from the session, undo capture for clips
 * list and playlist grid edits, the dual clips/playlist layout, the input configuration popup, and
 * macro shortcuts. Tag editing moves through CurrentTag by TagsSelectedIndex and focuses the
 * display-name text box of the selected row. Undo capture runs before a cell edit is applied. The
 * Save...ColumnInfoStates methods read each selected item's old value by reflection through
 * GetPropertyValue, hand it to m_UndoRedo (batched when several cells change), and then store the
 * grid's selection state in _selectionInfoList. Event ID edits in the clips list go through
 * AddToUndoList_EventID, whose two branches record row indexes before and after a move between
 * tabs. Drag-and-drop onto tabs and spoofed item property changes become shortcut events sent to
 * the macro system.
 */
using Framework.UI;
using Framework.UI.Admin;
using Components.UI.Ext;
using Components.UI.FileBrowsers;
using Components.UI.FileBrowsers.FileBrowserHelper;
using static Components.UI.Config.DirectoryProperties;
using Components.UI.Controls;
using Components.UI.Styles;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Components.UI.Config;
using Components.UI.PTZ;
using Framework.UI.Video.AudioMixer;
using Framework.UI.Video.AutoColor;
using Modules2.ListMedia;
using Modules2.Replay.WPF.UndoRedo;
using Processing.Ndi;
using FrameWork.Display;
using FrameWork.Data;
using FrameWork.Versions;
using Components.UI.Macros;
using Components.UI.Publishing;
using Framework.Publishing;
using FrameWork.Win32Utilities;
using Framework.UI.Localization;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Shortcuts = Components.UI.Shortcuts.Shortcuts;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Image = System.Windows.Controls.Image;
using System.Linq.Expressions;
using System.ComponentModel.Design;
using Components.UI.RemoteCapture;


namespace Modules2.Replay.WPF
{
    public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink
    {
        #region private functions

        /// <summary>
        /// Moves tag display-name editing to the next tag (Tab) or the previous one (IsTabPressed
        /// false). It acts only while TagsView is in edit mode and the text box sits inside an
        /// EditableListView.
        /// </summary>
        private void TagsTabKeyPressed(TextBox textBox, bool IsTabPressed)
        {
            // Without an edited text box, or when the tag list is not editing, the key is ignored
            // and the selected index stays the same.
            if (textBox == null || TagsView.IsEditing == false)
            {
                return;
            }
            EditableListView listView = textBox.GetVisualParent<EditableListView>();
            if (listView == null)
            {
                return;
            }
            if (IsTabPressed == true)
            {
                TagsSelectedIndex += 1;
            }
            else
            {
                TagsSelectedIndex -= 1;
            }
            // Leaving the range in either direction sets the index to the last tag and returns
            // without entering edit mode. For example, with 5 tags, moving back from 0 gives -1,
            // which becomes 4, and nothing is focused.
            if (TagsSelectedIndex < 0 || TagsSelectedIndex > (m_current_tag.Count - 1))
            {
                TagsSelectedIndex = (m_current_tag.Count - 1);
                return;
            }
            TagsEnterDisplayNameEditMode(listView);
        }

        /// <summary>
        /// Selects the tag at TagsSelectedIndex and puts keyboard focus into its
        /// "TagsDisplayNameText" box with the text selected. It runs only when the 2023 tagging
        /// mode is off, and it sets IsEditingTags only when that text box is found.
        /// </summary>
        private void TagsEnterDisplayNameEditMode(EditableListView listView)
        {
            if (listView != null && CurrentTag != null && EnableTagging2023 == false)
            {
                var tagItem = CurrentTag[TagsSelectedIndex];
                if (tagItem == null)
                {
                    return;
                }
                // A tag with no generated container (for example, one not realized by the list)
                // cannot be edited here, so the method stops.
                ListViewItem count = listView.ItemContainerGenerator.ContainerFromItem(tagItem) as ListViewItem;
                if (count == null)
                {
                    return;
                }
                count.IsSelected = true;
                // Forces layout after selection so the item's template is applied before the
                // ContentPresenter and its named TextBox are looked up.
                listView.UpdateLayout();
                ContentPresenter child = count.GetVisualChild<ContentPresenter>();
                if (child == null)
                {
                    return;
                }
                if (count.IsSelected)
                {
                    DataTemplate contentTemplate = child.ContentTemplate;
                    if (contentTemplate == null)
                    {
                        return;
                    }
                    TextBox visualChild = (TextBox)contentTemplate.FindName("TagsDisplayNameText", child);
                    if (visualChild != null)
                    {
                        visualChild.Focus();
                        visualChild.SelectAll();
                        IsEditingTags = true;
                    }
                }
            }
        }
        /// <summary>
        /// Starts tag entry from the first tag. RefreshActiveTagsUI calls it to restore editing
        /// after the tags are refreshed.
        /// </summary>
        private void SetEntryForTags()
        {
            TagsSelectedIndex = 0;
            TagsEnterDisplayNameEditMode(TagsView);
        }

        /// <summary>
        /// Returns the column-number header items, one per UniformGrid column, capped at the number
        /// of children. The result is null when the header's UniformGrid is not found. A child that
        /// is not a ListViewItem is added as null by the "as" cast.
        /// </summary>
        private List<ListViewItem> GetActiveTagsColumnNumbers()
        {
            UniformGrid columNumbers = TagsColumnNumbers.GetVisualChild<UniformGrid>();
            if (columNumbers == null)
            {
                return null;
            }
            List<ListViewItem> items = new List<ListViewItem>();
            for (int i = 0; i < columNumbers.Columns; i++)
            {
                if (i < columNumbers.Children.Count)
                {
                    items.Add(columNumbers.Children[i] as ListViewItem);
                }
            }
            return items;
        }

        /// <summary>
        /// Same as GetActiveTagsColumnNumbers, but for the row-number header, taking one child per
        /// UniformGrid row.
        /// </summary>
        private List<ListViewItem> GetActiveTagsRowNumbers()
        {
            UniformGrid rowNumbers = TagsRowNumbers.GetVisualChild<UniformGrid>();
            if (rowNumbers == null)
            {
                return null;
            }
            List<ListViewItem> items = new List<ListViewItem>();
            for (int i = 0; i < rowNumbers.Rows; i++)
            {
                if (i < rowNumbers.Children.Count)
                {
                    items.Add(rowNumbers.Children[i] as ListViewItem);
                }
            }
            return items;
        }

        /// <summary>
        /// Returns the tag cells in one row of the TagsView grid, or null when its UniformGrid is
        /// not found.
        /// </summary>
        private List<ListViewItem> GetTagElementsAtRow(int rowNumber)
        {
            UniformGrid uniformGrid = TagsView.GetVisualChild<UniformGrid>();
            if (uniformGrid == null)
            {
                return null;
            }
            List<ListViewItem> listview_items = new List<ListViewItem>();
            // The row stride here is uniformGrid.Columns. For example, with Columns = 4 and rowNumber =
            // 2, the indices run from 8 to 11.
            var offset = rowNumber * uniformGrid.Columns;
            var endIndex = offset + uniformGrid.Columns;
            for (int i = offset; i < endIndex; i++)
            {
                // Indices beyond the child count are skipped, so a partly filled last row returns
                // fewer items than Columns. With 10 children and Columns = 4, row 2 yields only
                // indices 8 and 9.
                if (i < uniformGrid.Children.Count)
                {
                    listview_items.Add(uniformGrid.Children[i] as ListViewItem);
                }
            }
            return listview_items;
        }

        /// <summary>
        /// While the control surface is tagging, highlighting is cleared, pending tag digits are
        /// dropped, and highlighting is then rebuilt in that order. Clearing the queue keeps
        /// half-typed digits from applying to the refreshed tags.
        /// </summary>
        private void RefreshActiveTagsUI()
        {
            if (m_controller_main.ControlSurface.IsTagging && CurrentTag != null)
            {
                ResetTagsHighlighting();
                m_controller_main.ControlSurface.ClearTagsDigitQueue();
                SetTagsHighlighting();
            }
            if (IsEditingTags && !EnableTagging2023)
            {
                SetEntryForTags();
            }
        }

        /// <summary>
        /// Resets the tags expander row to the stored default height m_TagRowHeight.
        /// </summary>
        private void RestoreToTagsDefaultRows()
        {
            TagsExpanderRow.Height = m_TagRowHeight;
        }

        /// <summary>
        /// Opens the file browser for clips, stills and audio with multiple selection. Chosen
        /// assets are imported into the current playlist when isPlaylist is set, otherwise into the
        /// current clips list. centerPoint and targetMultiviewIndex are passed through to the
        /// browser unchanged.
        /// </summary>
        private void ShowWindowsFileBrowser(bool isPlaylist, System.Drawing.Point centerPoint = default(System.Drawing.Point), int targetMultiviewIndex = -1)
        {
            MediaBrowser browser = new MediaBrowser(this)
            {
                AllowMultiple = true,
                Clips = true,
                Stills = true,
                Audio = true
            };
            // Builds the shortcut filter from the browser's media flags. With all three set, the
            // value is Clips | Stills | Audio, and the QuickLaunch bit is then cleared whenever
            // any flag is present.
            ShortcutType type = ShortcutType.none;
            if (browser.Clips)
            {
                type |= ShortcutType.Clips;
            }
            if (browser.Stills)
            {
                type |= ShortcutType.Stills;
            }
            if (browser.Audio)
            {
                type |= ShortcutType.Audio;
            }
            if (type != ShortcutType.none)
            {
                type = type & ~ShortcutType.QuickLaunch;
            }
            var selection_mode = browser.AllowMultiple ? SelectionMode.Multiple : SelectionMode.Single;
            Components.UI.FileBrowsers.FileBrowserHelper.XDFileBrowserController controller = new XDFileBrowserController();
            // RequestClose is reached through the type name, so this handler goes on a static
            // event; it returns focus to the application's main window.
            XDFileBrowserController.RequestClose += (s, o) =>
            {
                Application.Current.MainWindow.Focus();
            };
            // An error text is reported as a notification, and any assets delivered with it are
            // still imported. Importing passes false as the second argument for both targets.
            controller.FileBrowserFinished += (s, ee) =>
            {
                if (!string.IsNullOrEmpty(ee.Error))
                {
                    NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + ee.Error, PriorityLevel.NVS);
                }
                int assetCount = ee.ListOfAssets.Count<Asset>();
                if (assetCount > 0)
                {
                    if (isPlaylist)
                    {
                        GetCurrentPlaylistModel().import_clips(ee.ListOfAssets, false);
                    }
                    else
                    {
                        GetCurrentClipsModel().import_clips(ee.ListOfAssets, false);
                    }
                }
            };
            controller.OpenFileBrowser(this, selection_mode, type, type, centerPoint, targetMultiviewIndex);
            if (this != null)
            {
                this.Activate();
            }
        }

        /// <summary>
        /// Loads saved bookmark times from the session into the control surface queue. Nothing
        /// happens without a control surface or when the "BookMarkCount" attribute is missing,
        /// unparsable or not positive, because TryParse leaves count at 0.
        /// </summary>
        private void SetUpBookMarks()
        {
            if (m_controller_main.ControlSurface != null)
            {
                int count = 0;
                string str;
                string attribute = SessionHandler.GetSessionHandler().GetAttribute("BookMarkCount", "BookMark");
                if (!string.IsNullOrEmpty(attribute))
                {
                    int.TryParse(attribute, out count);
                }
                if (count > 0)
                {
                    m_controller_main.ControlSurface.m_BookMarkQueue = new List<double>(count);
                    for (int i = 0; i < count; i++)
                    {
                        str = SessionHandler.GetSessionHandler().GetAttribute("BookMarkTime", string.Format("BookMarkIndex{0}", i));
                        m_controller_main.ControlSurface.m_BookMarkQueue.Add(System.Convert.ToDouble(str));
                    }
                    // A negative current index points at the newest bookmark. With 3 loaded times
                    // it becomes 2.
                    if (m_controller_main.ControlSurface.m_BookMarkIndex < 0)
                    {
                        m_controller_main.ControlSurface.m_BookMarkIndex = m_controller_main.ControlSurface.m_BookMarkQueue.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for navigation and editing keys (arrows, Tab, Shift, Enter, Escape,
        /// Delete) and true for every other key.
        /// </summary>
        private bool IsKeyPressValid(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Right ||
                e.Key == Key.Left || e.Key == Key.Tab || e.Key == Key.LeftShift ||
                e.Key == Key.RightShift || e.Key == Key.Enter || e.Key == Key.Escape ||
                e.Key == Key.Delete)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Snaps the tags splitter row down to a whole multiple of the default tag row height taken
        /// from resources. The resulting height is stored in m_TagsPaneRestorePos.
        /// </summary>
        private void SnapTagsGridSpitterToDefaultPixels()
        {
            double spliterRow = (Resources["double_DefaultHeightofTagRow"] as double?).GetValueOrDefault();
            // The height is truncated to an int before the modulo. For a row height of 30 and a
            // height of 95.6, remainder = 95 % 30 = 5, and the height becomes 90.6.
            double remainder = (int)TagsExpanderRow.Height.Value % spliterRow;
            if (remainder == 0)
            {
                return;
            }
            // Within 10 pixels of MaxHeight, the row snaps up to MaxHeight instead of down by the
            // remainder.
            if ((TagsExpanderRow.Height.Value) > (TagsExpanderRow.MaxHeight - 10))
            {
                TagsExpanderRow.Height = new GridLength(TagsExpanderRow.MaxHeight);
            }
            else
            {
                TagsExpanderRow.Height = new GridLength((TagsExpanderRow.Height.Value) - remainder);
            }
            m_TagsPaneRestorePos = TagsExpanderRow.Height;
        }

        /// <summary>
        /// Captures the old values of the edited clips list column, for every selected clip, as
        /// undo entries before the edit is applied. It then saves the grid's selection state.
        /// </summary>
        void SaveClipslistColumnInfoStates(ReplayDataGrid dg)
        {
            string propertyName = string.Empty;
            int i;
            object oldValue = null;
            UndoRedoBatch<ClipsModel> batch = null;
            // Shift is treated like a multi-cell edit: it forces a batch, and for alias columns it
            // records every input.
            bool isShiftDown = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            object item = m_BoundObject;
            int columnIndex = m_BoundColumnIndex;
            List<SelectedClip> clips = dg.GetSelectedClips(m_clip_column_offset_media);

            // With no selected clips nothing is recorded and _selectionInfoList is left unchanged.
            if (clips.Count == 0)
            {
                return;
            }

            // If multiple cells are selected prepare a batch for undo/redo.
            if (dg.SelectedCells.Count > 1 || isShiftDown)
            {
                batch = new UndoRedoBatch<ClipsModel>();
            }

            ClipsModel model = GetCurrentClipsModel();

            // Iterate selected clips in first to last order on changing to avoid ripple sorting issues.
            foreach (SelectedClip s in clips)
            {
                Clip clip = s.Clip;

                // The column comes from m_BoundColumnIndex: 0 is the event ID, 1 to 3 are timecode
                // fields, and anything higher is an alias column.
                switch (columnIndex)
                {
                    case 0: // ID
                        // Event ID edits are recorded as a move by AddToUndoList_EventID, which
                        // reads the whole selection itself. The method therefore returns on the
                        // first clip without saving selection state.
                        AddToUndoList_EventID(dg, false);
                        return;
                    case 1: //InTC
                        propertyName = "InTC";
                        break;
                    case 2: //OutTC
                        propertyName = "OutTC";
                        break;
                    case 3: //Duration
                        propertyName = "Duration";
                        break;
                    default: //Aliases
                        propertyName = "Aliases";
                        List<int> columns = new List<int>();
                        if (isShiftDown)
                        {
                            // Range(1, n).Select(x => x - 1) yields the zero-based inputs 0..n-1.
                            // With ms_max_inputs = 4 it records aliases 0, 1, 2 and 3.
                            columns.AddRange(Enumerable.Range(1, Modules2.Replay.WPF.Clip.ms_max_inputs).Select(x => x - 1));
                        }
                        else
                        {
                            columns.AddRange(s.Angles);
                        }
                        foreach (int col in columns)
                        {
                            // For aliases, the column passed to the undo entry is the angle index,
                            // not the grid column index.
                            oldValue = GetPropertyValue(clip, propertyName, col);
                            // A missing value stops the whole capture, including the selection
                            // save, and entries already added stay in place.
                            if (oldValue == null)
                            {
                                return;
                            }
                            i = model.IndexOf(clip);
                            m_UndoRedo.AddToUndoProperties<ClipsModel>(dg, i, propertyName, oldValue, col, model, batch);
                        }
                        break;
                }
                // Non-alias columns pass the grid column index through, which GetPropertyValue
                // ignores for plain properties.
                if (propertyName != "Aliases")
                {
                    oldValue = GetPropertyValue(clip, propertyName, columnIndex);
                    if (oldValue == null)
                    {
                        return;
                    }
                    i = model.IndexOf(clip);
                    m_UndoRedo.AddToUndoProperties<ClipsModel>(dg, i, propertyName, oldValue, columnIndex, model, batch);
                }
            }
            _selectionInfoList = dg.SaveSelectionState(true);
        }

        /// <summary>
        /// Playlist counterpart of SaveClipslistColumnInfoStates. It records old values for the
        /// selected playlist items in the bound column and then saves the selection state with
        /// false.
        /// </summary>
        void SavePlaylistColumnInfoStates(ReplayDataGrid dg)
        {
            string propertyName = string.Empty;
            int i;
            object oldValue = null;
            UndoRedoBatch<PlaylistModel> batch = null;
            PlayListItem item = m_BoundObject as PlayListItem;
            int columnIndex = m_BoundColumnIndex;
            DataGridCell dgCell = m_BoundDataGridCell;

            // When no cell was stored at binding time, it is looked up from the bound item and
            // column. Its column's IsReadOnly decides below whether anything is recorded.
            if (dgCell == null)
            {
                dgCell = dg.GetCell(item, columnIndex);
            }

            var items = DataGridUtils.GetSelectedPlaylistItems(dg);
            if (items.Count == 0)
            {
                return;
            }

            // If multiple cells are selected prepare a batch for undo/redo.
            if (dg.SelectedCells.Count > 1)
            {
                batch = new UndoRedoBatch<PlaylistModel>();
            }

            PlaylistModel model = GetCurrentPlaylistModel();

            foreach (PlayListItem playListItem in items)
            {
                PlayListItem pItem = playListItem;
                // Columns without a case (0, 7 and any above 9) leave propertyName as it was on
                // the previous pass, which is empty on the first pass.
                switch (columnIndex)
                {
                    // Column 0 is the row number, it has no properties, skip it and exit the switch
                    case 1: // Title
                        propertyName = "Name";
                        break;
                    case 2: // Audio Vol
                        propertyName = "AudioVolume";
                        break;
                    case 3: // InTC
                        propertyName = "InTimecode";
                        break;
                    case 4: // Duration
                        propertyName = "Duration";
                        break;
                    case 5: // Speed
                        propertyName = "Speed";
                        break;
                    case 6: // Transition
                    case 8: // TransitionSEQ speed.  Not shown, just affected via the Transition Col 
                        propertyName = "TransitionDuration";
                        break;
                    case 9: // Transition Audio
                        propertyName = "TransitionAudioLevel";
                        break;
                }
                // Read-only columns record nothing for any item, but the selection state is still
                // saved.
                if (dgCell.Column.IsReadOnly == false)
                {
                    oldValue = GetPropertyValue(playListItem, propertyName, columnIndex);
                    if (oldValue == null)
                    {
                        return;
                    }
                    i = model.IndexOf(pItem);
                    m_UndoRedo.AddToUndoProperties<PlaylistModel>(dg, i, propertyName, oldValue, columnIndex, model, batch);
                }
            }
            _selectionInfoList = dg.SaveSelectionState(false);
        }

        /// <summary>
        /// Reads a property by name through reflection and returns null when the type has no such
        /// property. For names containing "Aliases", it reads the collection and then its "Item"
        /// indexer at changedColumn, so alias 2 returns Aliases[2].
        /// </summary>
        object GetPropertyValue(object item, string propertyName, int changedColumn)
        {
            object[] indexerParams = null;
            object propertyValue = null;
            var columnIndex = changedColumn;
            if (propertyName.Contains("Aliases"))
            {
                indexerParams = new object[] { columnIndex };
            }

            PropertyInfo pi = item.GetType().GetProperty(propertyName);
            if (null == pi)
            {
                return null;
            }
            Type returnType = pi.PropertyType;

            if (indexerParams == null)
            {
                returnType = pi.PropertyType;
            }
            else
            {
                returnType = pi.PropertyType.BaseType.GetGenericArguments()[0];
            }

            if (pi != null)
            {
                if (indexerParams == null)
                {
                    propertyValue = item.GetType().GetProperty(propertyName).GetValue(item, null);
                }
                else
                {
                    // Requires the alias collection type to declare exactly one indexed property;
                    // Single throws if it has none or several.
                    PropertyInfo indexer = pi.PropertyType.GetProperties().Single(p => p.GetIndexParameters().Length > 0);
                    var indexedValue = pi.GetValue(item, null);
                    propertyValue = indexedValue.GetType().GetProperty("Item").GetValue(indexedValue, indexerParams);
                }
            }
            return propertyValue;
        }

        /// <summary>
        /// Records clip row indexes for an event ID move between clips tabs. With hasChanged false,
        /// it snapshots the source before the move; with hasChanged true, it records the
        /// destination afterwards and registers the move for undo.
        /// </summary>
        void AddToUndoList_EventID(ReplayDataGrid dg, bool hasChanged)
        {
            List<SelectedClip> ClipSelectInfolst = null;
            int clipRowCnt = -1;
            ClipsModel clipsmodel = null;
            List<ClipsModel> cliplists = new List<ClipsModel>();
            // The destination tab is the numeric value of the first character of the first
            // universal text entry. "3..." gives tab 3, and a non-digit gives -1, which returns.
            String dgID = UniversalTextEntries.First();

            if (string.IsNullOrEmpty(dgID)) { return; }
            var dgTabIndex = (int)char.GetNumericValue(dgID, 0);

            if (dgTabIndex < 0)
            {
                return;
            }
            // After a move, the source is the tab remembered in m_LastActiveClipsTab; before a
            // move, it is the current clips tab.
            if (hasChanged)
            {
                clipsmodel = m_main_model.Clips[m_LastActiveClipsTab];
            }
            else
            {
                clipsmodel = GetCurrentClipsModel();
            }

            var moveTabModel = m_main_model.Clips[dgTabIndex];
            if (clipsmodel == null || moveTabModel == null)
            {
                return;
            }
            // previous, lastmodel, current
            if (clipsmodel == moveTabModel)
            {
                cliplists.Add(clipsmodel);
            }
            else
            {
                cliplists.Add(clipsmodel);
                cliplists.Add(moveTabModel);
            }
            ClipSelectInfolst = dg.GetSelectedClips(0);
            if (ClipSelectInfolst.Count == 0)
            {
                return;
            }
            // Before the move, both index lists are cleared and the models are serialized, so the
            // undo state starts from this snapshot. Each selected clip's row in the source goes
            // into UndoRowIndexes, kept sorted ascending.
            if (hasChanged == false)
            {
                m_UndoRedo.UndoRowIndexes.Clear();
                m_UndoRedo.RedoRowIndexes.Clear();
                Modules2.Replay.WPF.UndoRedo.UndoState<ClipsModel>.Serialize(cliplists);
                foreach (SelectedClip s in ClipSelectInfolst)
                {
                    if (clipsmodel.Contains(s.Clip))
                    {
                        clipRowCnt = clipsmodel.IndexOf(s.Clip);
                    }
                    if (clipRowCnt >= 0)
                    {
                        m_UndoRedo.UndoRowIndexes.Add(clipRowCnt);
                        m_UndoRedo.UndoRowIndexes.Sort();
                    }
                }
            }
            else
            {
                // The destination becomes the remembered tab, so the next post-move call reads
                // from it as its source.
                m_LastActiveClipsTab = moveTabModel.ID;
                foreach (SelectedClip s in ClipSelectInfolst)
                {
                    if (moveTabModel.Contains(s.Clip))
                    {
                        clipRowCnt = moveTabModel.IndexOf(s.Clip);
                    }
                    if (clipRowCnt >= 0)
                    {
                        m_UndoRedo.RedoRowIndexes.Add(clipRowCnt);
                        m_UndoRedo.RedoRowIndexes.Sort();
                    }
                }
                if (m_UndoRedo != null)
                {
                    m_UndoRedo.AddToUndoCollectionMove<ClipsModel>(dg, cliplists, moveTabModel, -1, false);
                }
            }
        }

        /// <summary>
        /// Lays out the clips list and playlist either in dual mode (side by side, where z-order
        /// decides which grid is in front) or stacked. It also sets the header columns, the angle
        /// preview visibility, the tab sizes and the splitter caption.
        /// </summary>
        private void SetDualDisplayMode()
        {
            TextBlock dgResizetext = ClipsList_GridSplitter.GetVisualChild<TextBlock>();
            Grid playlistGrid = Playlist.Tag as Grid;
            Grid clipsGrid = ClipList_Transport_Grid.Tag as Grid;

            if (IsDualModeOn)
            {
                //add column definition
                Tabs_Search_CL_config_grid.ColumnDefinitions.Clear();
                for (int i = 0; i < 3; i++)
                {
                    ColumnDefinition colDef = new ColumnDefinition();
                    Tabs_Search_CL_config_grid.ColumnDefinitions.Add(colDef);
                    Tabs_Search_CL_config_grid.ColumnDefinitions[0].Width = new GridLength(1.0, GridUnitType.Auto);
                }
                // The active output mode decides which grid is in front. The angle preview is
                // shown only when the clips grid is in front.
                var activeMode = GetCurrentOutputActiveMode();
                if (activeMode == OutputModel.Mode.eClips)
                {
                    // Set up Z order values to indicate that if the clips grid dont display the anglepreview over it
                    Panel.SetZIndex(clipsGrid, 1);
                    Panel.SetZIndex(playlistGrid, 0);

                    if (ShowAnglePreview.IsChecked)
                    {
                        AnglePreview_Content_grid.Visibility = Visibility.Visible;
                    }
                }
                else if (activeMode == OutputModel.Mode.ePlaylist)
                {
                    // Set up Z order values to indicate that if the playlist grid dont display the anglepreview over it
                    Panel.SetZIndex(clipsGrid, 0);
                    Panel.SetZIndex(playlistGrid, 1);

                    if (ShowAnglePreview.IsChecked)
                    {
                        AnglePreview_Content_grid.Visibility = Visibility.Hidden;
                    }

                    if (dgResizetext != null)
                    {
                        dgResizetext.Text = Resources["txt_PLDefaultDualModeGridSplitterName"] as string;
                    }
                }
                else
                {
                    int zIndexPlaylistGrid = Panel.GetZIndex(playlistGrid);
                    int zIndexClipsGrid = Panel.GetZIndex(clipsGrid);

                    // 0 means that the value has not been set to anything and that means we want the Clips grid to be higher in zIndex than playlist.
                    if (zIndexClipsGrid == zIndexPlaylistGrid)
                    {
                        Panel.SetZIndex(clipsGrid, Int32.MaxValue);
                        zIndexClipsGrid = Panel.GetZIndex(clipsGrid);
                    }
                    if (ShowAnglePreview.IsChecked)
                    {
                        AnglePreview_Content_grid.Visibility = zIndexClipsGrid > zIndexPlaylistGrid ? Visibility.Visible : Visibility.Collapsed;
                    }

                    if (zIndexPlaylistGrid > zIndexClipsGrid)
                    {
                        if (dgResizetext != null)
                        {
                            dgResizetext.Text = Resources["txt_PLDefaultDualModeGridSplitterName"] as string;
                        }
                    }
                }
                // Swap the row positions of the clip and playlist
                if (m_EnableClipsAndPlaylistWorkspace && !m_inputClipPlaylistMenu.IsChecked)
                {
                    Grid.SetRow(playlistGrid, 0);
                }
                else
                {
                    Grid.SetRow(playlistGrid, 2);
                }
                Grid.SetColumn(PlaylistTab, 2);
                Search_CLConfig_stack.HorizontalAlignment = HorizontalAlignment.Right;
                PlaylistTab.HorizontalAlignment = HorizontalAlignment.Right;
                PlaylistTab.Margin = new Thickness(0, 26, 200, -2);
                PlaylistTab.Width = 700;
                PlaylistTab.Height = 34;
                PlaylistTab.MaxHeight = 34;
                ClipsTab.Margin = new Thickness(0, 0, 0, -2);
                Playlist_TitleBar.Margin = new Thickness(0, -1, 0, 0);
                Grid.SetRowSpan(clipsGrid, 2);
                Grid.SetRowSpan(playlistGrid, 2);
                // In dual mode both grids span two rows, so the playlist splitter is hidden.
                PlayList_GridSplitter.Visibility = Visibility.Collapsed;
            }
            else
            {
                Tabs_Search_CL_config_grid.ColumnDefinitions.Clear();
                for (int i = 0; i < 2; i++)
                {
                    ColumnDefinition colDef = new ColumnDefinition();
                    Tabs_Search_CL_config_grid.ColumnDefinitions.Add(colDef);
                }
                // Stacked mode restores two header columns: a star-sized tab area and a fixed
                // 248-pixel search/config area.
                Tabs_Search_CL_config_grid.ColumnDefinitions[0].Width = new GridLength(1.0, GridUnitType.Star);
                Tabs_Search_CL_config_grid.ColumnDefinitions[1].Width = new GridLength(248, GridUnitType.Pixel);
                if (ShowAnglePreview.IsChecked)
                {
                    if (!AnglePreview_Content_grid.IsVisible)
                    {
                        AnglePreview_Content_grid.Visibility = Visibility.Visible;
                    }
                }

                // If Segregated workspace mode is OFF, then the Tabs grid will be at row 3.
                if (m_EnableClipsAndPlaylistWorkspace && !m_inputClipPlaylistMenu.IsChecked)
                {
                    Grid.SetRow(playlistGrid, 1);
                }
                else
                {
                    Grid.SetRow(playlistGrid, 3);
                }
                Grid.SetColumn(PlaylistTab, 0);
                Grid.SetRowSpan(clipsGrid, 1);
                Grid.SetRowSpan(playlistGrid, 1);
                Search_CLConfig_stack.HorizontalAlignment = HorizontalAlignment.Right;
                PlaylistTab.HorizontalAlignment = HorizontalAlignment.Left;
                PlaylistTab.Margin = new Thickness(0, 26, 0, -2);
                PlaylistTab.Width = double.NaN;
                PlaylistTab.Height = 68;
                PlaylistTab.MaxHeight = 68;
                ClipsTab.Margin = new Thickness(0, 0, 0, -1);
                Playlist_TitleBar.Margin = new Thickness(0, 0, 0, 0);
                PlayList_GridSplitter.Visibility = Visibility.Visible;
                if (dgResizetext != null)
                {
                    dgResizetext.Text = Resources["txt_CLDefaultDualModeGridSplitterName"] as string;
                }
            }

        }
        /// <summary>
        /// Applies the "show angle preview" menu state. In dual mode the preview is collapsed while
        /// the playlist grid has a higher z-index than the clips grid, matching SetDualDisplayMode.
        /// </summary>
        private void ShowAnglePreviews()
        {
            MenuItem menuItem_AnglePreview = ShowAnglePreview;
            if (menuItem_AnglePreview == null)
            {
                return;
            }
            AnglePreview_Content_grid.Visibility = menuItem_AnglePreview.IsChecked ? Visibility.Visible : Visibility.Collapsed;
            if (IsDualModeOn && menuItem_AnglePreview.IsChecked)
            {
                Grid playlistGrid = Playlist.Tag as Grid;
                Grid clipsGrid = ClipList_Transport_Grid.Tag as Grid;
                int zIndexPlaylistGrid = Panel.GetZIndex(playlistGrid);
                int zIndexClipsGrid = Panel.GetZIndex(clipsGrid);
                if (zIndexPlaylistGrid > zIndexClipsGrid)
                {
                    AnglePreview_Content_grid.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Binds the input configuration popup to the given input's settings and controllers. It
        /// does nothing without a switcher config or when the popup is already bound to that input.
        /// </summary>
        void SetupInputConfigPopupDataContext(System.Windows.Controls.Primitives.Popup popup, int inputNum)
        {
            // The early return applies only when the popup is already bound to the same input.
            if (m_controller_main.GetSwitcherConfig() == null || (popup.DataContext == InputConfigViewModel && this.InputConfigViewModel.InputNum == inputNum))
            {
                return;
            }

            Framework.UI.Video.CombInputSettings model = m_main_model.SwitcherInputSettings;
            Framework.UI.Video.AutoColor.Configuration autoColorSettings = m_main_model.AutoColorSettings;
            VuMeters vuMeterSettings = m_main_model.VuMeterSettings;
            string headerFormat = Resources["txt_InputConfigurationTitle"] as string;

            this.InputConfigViewModel.InputNum = inputNum;
            // The title shows the input one-based, so input 0 is titled with 1.
            this.InputConfigViewModel.Title = string.Format(headerFormat, inputNum + 1);
            // Every per-input list below is indexed directly by inputNum. Only the timecode list
            // is range-checked, and it is left unchanged when the input is out of its range.
            this.InputConfigViewModel.PreviewWindowModel = this.InputPreviewModels[inputNum];

            this.InputConfigViewModel.Procamp = model.PhysicalInputs[inputNum].Procamp;
            this.InputConfigViewModel.AutoColor = autoColorSettings.InputConfigs[inputNum];
            this.InputConfigViewModel.VULevel = vuMeterSettings.Input[inputNum];

            this.InputConfigViewModel.InputVolumeController = m_controller_main.InputVolumeControllers[inputNum];
            this.InputConfigViewModel.PhysicalInput = model.PhysicalInputs[inputNum];
            this.InputConfigViewModel.ExtInputVideoSourceController = m_controller_main.ExtInputVideoSourceControllerList[inputNum];
            this.InputConfigViewModel.ExtInputAudioSourceController = m_controller_main.ExtInputAudioSourceControllerList[inputNum];
            this.InputConfigViewModel.RoutingMaskController = m_controller_main.RoutingControllers[inputNum];
            if (inputNum >= 0 && inputNum < m_TimecodeInputConfigList.Count)
            {
                this.InputConfigViewModel.TimecodeInput = m_TimecodeInputConfigList[inputNum];
            }
            // The PTZ tab drives the camera on this input (none when the input has no camera).
            this.PTZPresetsGrid.Camera = this.PTZPresetsGrid.Model.Cameras.FirstOrDefault(camera => camera.InputIndex == inputNum);
            // The DataContext is assigned last, so the early-return check on the next call sees
            // the popup bound to this input only after every field has been set.
            popup.DataContext = this.InputConfigViewModel;
        }

        /// <summary>
        /// Turns dropped items into event IDs and sends them to the macro system as a shortcut that
        /// adds them to the tab at pos. IDs are joined by the main controller's delimiter.
        /// </summary>
        void AddClipsToTabShortcut(int pos, bool isPlaylist, ReplayDataGrid.DragDropData data)
        {
            ArrayList eventIds = new ArrayList();
            string str = string.Empty;
            Components.UI.Shortcuts.ShortcutEventArgs evargs = new Components.UI.Shortcuts.ShortcutEventArgs();

            // Playlist items dropped onto a playlist tab are identified by the current playlist's
            // ID and their row in it, and the shortcut carries no "type" value.
            if (isPlaylist && data.IsPlaylistData)
            {
                foreach (ReplayDataGrid.DragDropItem<PlayListItem> item in data.PlaylistData)
                {
                    int row = this.GetCurrentPlaylistModel().IndexOf(item.Item);
                    object[] idParts = new object[] { this.GetCurrentPlaylistModel().ID, row };
                    string eventId = EventIDConverter.Inst.Convert(idParts, typeof(string), null, null).ToString();
                    eventIds.Add(eventId);
                }
                str = m_controller_main.Ops.JoinStringWithDelimeter(eventIds);
                evargs.ShortcutName = "add_to_playlist_tab";
                evargs.SetValue("tab_index", pos);
                evargs.SetValue("item_id", str);
            }
            else
            {
                int angle = 0;
                foreach (ReplayDataGrid.DragDropItem<Clip> item in data.ClipsData)
                {
                    Clip clip = item.Item;
                    // A native clip dropped onto a playlist tab yields one ID per selected angle
                    // column, with a one-based angle suffix. With a media column offset of 4,
                    // column 5 gives angle 1 and the suffix "-2".
                    if (clip.IsNative && isPlaylist)
                    {
                        foreach (int column in item.Columns)
                        {
                            angle = column - this.m_clip_column_offset_media;
                            object[] idParts = new object[] { clip.ParentID, clip.ID };
                            string eventId = EventIDConverter.Inst.Convert(idParts, typeof(string), null, null).ToString();
                            eventId = string.Format("{0}-{1}", eventId, angle + 1);
                            eventIds.Add(eventId);
                        }
                    }
                    else
                    {
                        object[] idParts = new object[] { clip.ParentID, clip.ID };
                        string eventId = EventIDConverter.Inst.Convert(idParts, typeof(string), null, null).ToString();
                        eventIds.Add(eventId);
                    }
                }
                str = m_controller_main.Ops.JoinStringWithDelimeter(eventIds);
                evargs.ShortcutName = "add_to_clips_tab";
                evargs.SetValue("tab_index", pos);
                evargs.SetValue("item_id", str);
                evargs.SetValue("type", (isPlaylist ? "playlist" : "clipslist"));
            }
            Shortcuts.GetShortcuts().SendShortcutToMacro(evargs.ShortcutName, evargs);
        }

        /// <summary>
        /// Sends a "set_item_prop" macro shortcut carrying the item type, property name and new
        /// value. Nothing is sent while m_IgnoreSpoofedItemPropertyChanged is set.
        /// </summary>
        void SpoofItemPropertyChange(string type, string property, object value)
        {
            if (m_IgnoreSpoofedItemPropertyChanged)
            {
                return;
            }

            Components.UI.Shortcuts.ShortcutEventArgs args = new Components.UI.Shortcuts.ShortcutEventArgs();
            args.ShortcutName = "set_item_prop";
            args.SetValue("type", type);
            args.SetValue("prop", property);
            args.SetValue("value", value);

            Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
        }
        #endregion

    }
}
