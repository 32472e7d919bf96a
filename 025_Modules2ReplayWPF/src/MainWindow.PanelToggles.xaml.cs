/*
 * Handles the clip-grid audio preset menu, the shortcuts that switch main or multiview workspaces,
 * and moving the tags pane and the clip list and playlist panes between the main window and
 * multiview workspaces. Each pane is one element that is detached from one parent grid and
 * attached to another. RemoveGrid and InsertGrid do each move and keep state in Tag properties:
 * the previous parent, the grid that holds the splitter and the saved row height. A later move
 * reads these values to find where to detach from. When a multiview loses a pane, it switches back
 * to the workspace index stored in m_PreviousSelectedVgaWorkspaces. The tags grid gets its real
 * data again in DataGridLoaded.
 */
using Components.UI.Controls;
using Components.UI.FileBrowsers;
using Components.UI.Publishing;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Modules2.Replay.WPF.Workspaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Components.UI.Macros;
using Framework.Publishing;
using System.Data;
using Components.UI.PTZ;
using Components.UI.VideoControls;
using System.Xml.Linq;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Components.UI.DDR;
using Newtonsoft.Json.Linq;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : System.Windows.Window, INotifyPropertyChanged, Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd, Components.UI.Macros.IMacroVarsDatalink, System.IDisposable
	{
		#region Input UI Control

		/// <summary>
		/// Event handler for when the user chooses a preset audio level from the
		/// input list right-click menu.  Expects the MenuItem that fired to have a 
		/// value corrsponding to the required audio level.
		/// </summary>
		/// <param name="sender">
		/// The MenuItem that fired the event.
		/// </param>
		/// <param name="e">
		/// The event arguments.
		/// </param>
		private void OnAudioLevelMenuClicked(object sender, RoutedEventArgs e)
		{
			// The handler relies on the menu item's Tag to carry the level as text, and on the
			// enclosing context menu to find the grid that was right-clicked.
			MenuItem menuItem = sender as MenuItem;

			// Only a Tag whose exact type is string is accepted; any other Tag type makes the
			// click do nothing.
			if ((menuItem == null) || (menuItem.Tag == null) || (menuItem.Tag.GetType() != typeof(string)))
			{
				return;
			}

			double audioLevel = Framework.UI.FixedConvert.ToDouble(menuItem.Tag as string);

            // A menu item does not hold a reference to its grid, so the code walks up the logical
            // tree to the ContextMenu, whose PlacementTarget is the element that was
            // right-clicked.
            ContextMenu contextMenu = UiUtils.GetLogicalParent<ContextMenu>(menuItem);

			if ((contextMenu == null) || (contextMenu.PlacementTarget == null))
			{
				return;
			}

            ReplayDataGrid grid = (contextMenu.PlacementTarget as ReplayDataGrid);

			if (grid == null)
			{
				return;
			}

            object gridItem = null;

            // The current cell wins. If there is none, the last entry of SelectedCells is used;
            // with three selected cells that is index 2.
            if (grid.CurrentCell.IsValid)
            {
                gridItem = grid.CurrentCell.Item;
            }
            else if (grid.SelectedCells.Count > 0)
            {
                gridItem = grid.SelectedCells[grid.SelectedCells.Count - 1].Item;
            }

            if (gridItem == null)
            {
                return;
            }

			// Only the clip list grid is handled; a click on a playlist grid changes nothing.
			if (grid.IsPlaylist == false)
			{
                Clip clip = gridItem as Clip;

                // A level below -59.8 turns audio off and leaves the stored AudioLevel as it was.
                // With "-60", AudioEnabled becomes false; with "-20", audio is on and AudioLevel
                // becomes -20.
                clip.AudioEnabled = !(audioLevel < -59.8);
                if (clip.AudioEnabled)
                {
                    clip.AudioLevel = audioLevel;
                }

                // Both changed properties are passed to SpoofDataGridItemShortcut, AudioEnabled
                // first, before OnCliplistDataGridCellEditEnded runs for the grid.
                SpoofDataGridItemShortcut(clip, -1, "AudioEnabled", false);
                SpoofDataGridItemShortcut(clip, -1, "AudioLevel", false);
                OnCliplistDataGridCellEditEnded(grid, true, false, string.Empty);
            }
		}
        #endregion Input UI Control

        #region Keyboard Shortcut Macros
        /// <summary>
        /// Event handler for shortcuts that select a main or multiview workspace by name.
        /// </summary>
        /// <param name="sender">
        /// The object that fired the event.
        /// </param>
        /// <param name="e">
        /// The event argument; its value holds the workspace name.
        /// </param>
        private void OnSelectWorkspaceShortcutTriggered(object sender, ShortcutEventArgs e)
		{
			// A shortcut with no value has no workspace name and is ignored.
			if (e == null || e.Value == null)
			{
				return;
			}

			String name = e.Value.ToString();

            // Both of these shortcut names act on the main input workspace.
            if (e.ShortcutName == "change_main_workspace" || e.ShortcutName == "interface_select_workspace")
            {
                foreach (WorkspaceBase ws in m_InputWorkspaces)
                {
                    if (ws.TextName == name)
                    {
                        // The size handler is called by hand with null arguments so the newly
                        // shown workspace is sized to the container.
                        InputsContainer.Content = ws;
                        OnInputsContainerSizeChanged(InputsContainer, null);
                        // Menu items are matched by reference against the workspace in their Tag,
                        // so only the chosen workspace's item stays checked.
                        m_InputWorkspacesMenus.ForEach(mi => mi.IsChecked = (mi.Tag == ws));
                        // The first workspace with a matching name wins; later entries with the
                        // same name are ignored.
                        break;
                    }
                }
            }
            else if (e.ShortcutName == "change_multiview_workspace")
            {
                // The break only leaves the inner loop, so a name found on several multiviews
                // switches each of them.
                foreach (int i in m_VgaWorkspacesDictionary.Keys)
                {
                    foreach (WorkspaceBase ws in m_VgaWorkspacesDictionary[i])
                    {
                        if (ws.TextName == name)
                        {
                            // A multiview with no screen entry still has its menu checks updated
                            // below.
                            if (m_VgaScreenList[i] != null)
                            {
                                if (m_VgaScreenList[i].Workspace != ws)
                                {
                                    // When a multiview goes from the clips/playlist workspace to
                                    // tags, the main clip/playlist menu is checked, and its
                                    // handler pulls the shared panes back into the main window.
                                    // The reverse case does the same for the tags pane.
                                    if (m_VgaScreenList[i].Workspace is VgaWorkspace_Clips_Playlist && ws is VgaWorkspace_Tags)
                                    {
                                        m_inputClipPlaylistMenu.IsChecked = true;
                                    }
                                    else if (m_VgaScreenList[i].Workspace is VgaWorkspace_Tags && ws is VgaWorkspace_Clips_Playlist)
                                    {
                                        m_inputTagsMenu.IsChecked = true;
                                    }
                                    else
                                    {
                                        // In the other cases, the index of the outgoing workspace
                                        // is recorded. The pane toggles use it to send this
                                        // multiview back when they take a pane away from it.
                                        var index = m_VgaWorkspacesDictionary[i].FindIndex(w => w == m_VgaScreenList[i].Workspace);
                                        if (index >= 0)
                                        {
                                            m_PreviousSelectedVgaWorkspaces[i] = index;
                                        }
                                    }
                                }

                                m_VgaScreenList[i].Workspace = ws;
                            }

                            m_VgaWorkspacesMenuDictionary[i].ForEach(mi => mi.IsChecked = (mi.Tag == ws));
                            break;
                        }
                    }
                }
            }
            else if (e.ShortcutName.StartsWith("multiview", StringComparison.OrdinalIgnoreCase) && e.ShortcutName.EndsWith("_select_workspace", StringComparison.OrdinalIgnoreCase))
            {
                // The number is cut out of the shortcut name, so "multiview2_select_workspace"
                // gives 2. Replace is case-sensitive, so a name written as "Multiview2_..." fails
                // to parse and returns.
                int multiviewIndex;
                if (!int.TryParse(e.ShortcutName.Replace("multiview", "").Replace("_select_workspace", ""), out multiviewIndex))
                {
                    return;
                }

                // An index past the end of the screen list is ignored.
                if (multiviewIndex >= m_VgaScreenList.Count)
                {
                    return;
                }

                // Same switching logic as the branch above, but limited to the one multiview named
                // by the shortcut.
                foreach (var ws in m_VgaWorkspacesDictionary[multiviewIndex])
                {
                    if (ws.TextName != name)
                    {
                        continue;
                    }
                    if (m_VgaScreenList[multiviewIndex] != null)
                    {
                        if (m_VgaScreenList[multiviewIndex].Workspace != ws)
                        {
                            if (m_VgaScreenList[multiviewIndex].Workspace is VgaWorkspace_Clips_Playlist &&
                                ws is VgaWorkspace_Tags)
                            {
                                m_inputClipPlaylistMenu.IsChecked = true;
                            }
                            else if (
                                m_VgaScreenList[multiviewIndex].Workspace is VgaWorkspace_Tags &&
                                ws is VgaWorkspace_Clips_Playlist)
                            {
                                m_inputTagsMenu.IsChecked = true;
                            }
                            else
                            {
                                var index =
                                    m_VgaWorkspacesDictionary[multiviewIndex].FindIndex(w =>
                                        w == m_VgaScreenList[multiviewIndex].Workspace);

                                if (index >= 0)
                                {
                                    m_PreviousSelectedVgaWorkspaces[multiviewIndex] = index;
                                }
                            }
                        }

                        m_VgaScreenList[multiviewIndex].Workspace = ws;
                    }

                    m_VgaWorkspacesMenuDictionary[multiviewIndex].ForEach(mi => mi.IsChecked = (mi.Tag == ws));
                    break;
                }

            }
        }

        /// <summary>
        /// Takes a pane out of its parent grid and the splitter out of the main grid, then
        /// collapses the pane's row.
        /// </summary>
        private void RemoveGrid(Grid target, Grid targetParent, Grid mainGrid, int rowIndex, GridSplitter splitter)
        {
            // The current row height is saved on the parent's Tag, and InsertGrid restores it when
            // a pane is next placed into that parent.
            targetParent.Tag = mainGrid.RowDefinitions[rowIndex].Height;
            // The Contains checks make removal harmless when the pane or splitter has already been
            // taken out.
            if (targetParent.Children.Contains(target))
            {
                targetParent.Children.Remove(target);
            }

            if (mainGrid.Children.Contains(splitter))
            {
                mainGrid.Children.Remove(splitter);
            }

            // A zero-star row with no minimum takes no space once its content is gone.
            mainGrid.RowDefinitions[rowIndex].MinHeight = 0;
            mainGrid.RowDefinitions[rowIndex].Height = new GridLength(0, GridUnitType.Star);
            // Fixing clip playlist refresh issue
            if (mainGrid.RowDefinitions.Count > 4
                && mainGrid.RowDefinitions[4].Height.Value == 0.015)
            {
                // Only a star-sized 0.015 row is changed, to a fixed 26 pixels; a row whose height
                // is in pixels is left alone.
                if (mainGrid.RowDefinitions[4].Height.IsStar)
                {
                    mainGrid.RowDefinitions[4].Height = new GridLength(26, GridUnitType.Pixel);
                }
            }
        }

        /// <summary>
        /// Places a pane into a parent grid and, if asked, adds the splitter to the main grid.
        /// </summary>
        private void InsertGrid(Grid target, Grid targerParent, Grid mainGrid, int rowIndex, GridSplitter splitter, bool insertSplitter = true)
        {
            // These Tag values are what the toggle handlers read back as the old parent and the
            // old splitter grid before the next RemoveGrid.
            target.Tag = targerParent;
            splitter.Tag = mainGrid;
            // A parent with no saved height gets 100*; otherwise the height saved by RemoveGrid is
            // reused.
            GridLength gridLength = new GridLength(100, GridUnitType.Star);
            mainGrid.RowDefinitions[rowIndex].MinHeight = 26;
            if (targerParent.Tag != null)
            {
                gridLength = (GridLength)targerParent.Tag;
            }

            mainGrid.RowDefinitions[rowIndex].Height = gridLength;

            // Multiview placements pass false, so only the main layout gets a splitter.
            if (insertSplitter == true)
            {
                mainGrid.Children.Add(splitter);
            }
            targerParent.Children.Add(target);
        }

        private void OnSelectClipPlaylistToggleShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            if (e == null || e.Value == null)
            {
                return;
            }

            String value = e.Value.ToString();
            if (String.IsNullOrEmpty(value))
            {
                return;
            }

            // "true" in any case checks the main clip/playlist menu, and any other non-empty text
            // unchecks it. The change then runs through the menu item's own event handlers.
            m_inputClipPlaylistMenu.IsChecked = value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        private void OnSelectTagsPanelToggle(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            Grid target = null;
            Grid mainGrid = null;
            bool isMainMenuItem = true;

            // Multiview menu items carry their workspace in Tag, and the pane slots are looked up
            // by name in that workspace.
            if (menuItem.Tag is VgaWorkspace_Tags)
            {
                FrameworkElement vgaWorkspace = (menuItem.Tag as VgaWorkspace_Tags);
                target = vgaWorkspace.FindName("TagsWrapper") as Grid;
                mainGrid = vgaWorkspace.FindName("ReplayMainGrid") as Grid;
                isMainMenuItem = false;
            }
            else if (menuItem == m_inputTagsMenu)
            {
                // The main menu item is recognised by reference, not by its Tag.
                target = TagsWrapper;
                mainGrid = ReplayMainGrid;
            }
            else
            {
                return;
            }

            // Unchecking cannot hide the pane where it currently sits. In that case the item is
            // checked again with the handler detached, so the forced check does not run this move
            // again. If the pane is elsewhere, the uncheck stands.
            if (menuItem.IsChecked == false)
            {
                if (TagsPaneGrid.Parent != target)
                {
                    return;
                }
                if (isMainMenuItem)
                {
                    menuItem.Checked -= OnSelectTagsPanelToggle;
                    menuItem.IsChecked = true;
                    menuItem.Checked += OnSelectTagsPanelToggle;
                }
                else
                {
                    // A multiview item is forced back on only when no other workspace item on that
                    // multiview is checked, so the multiview is never left with nothing selected.
                    bool toCheck = false;
                    foreach (var pair in m_vgaTagsMenus)
                    {
                        if (pair.Value == menuItem)
                        {
                            toCheck = m_VgaWorkspacesMenuDictionary[pair.Key].Any(mi => mi != menuItem && mi.IsChecked);
                            break;
                        }
                    }
                    if (!toCheck)
                    {
                        menuItem.Checked -= OnSelectTagsPanelToggle;
                        menuItem.IsChecked = true;
                        menuItem.Checked += OnSelectTagsPanelToggle;
                    }
                }
                return;
            }

            // If we're currently editing tags and we're removing the tag editor
            //   need to save off what was selected and resave that to the temp data.
            // 
            // The use-case described here is being implemented for showing/hiding the
            // tags pane in the main UI, but this also happens when showing/hiding the
            // tags pane within a multiview

            List<TagData> ActiveTagDataForMultiView = null;

            // The copy has to be taken before ItemsSource is swapped for the empty table below,
            // because that swap discards the selection.
            if (this.IsEditingTags)
            {
                // Save this off so we can restore after menu visibility mess is over
                ActiveTagDataForMultiView = new List<TagData>(SelectedTagData);

                // Close the property editor
                TaggingButtonPropertyPanelPopup.IsOpen = false;

                // Deselect cells.
                TagsDataGrid.UnselectAllCells();
            }

            // Clear existing datagrid contents.
            TagsDataGrid.ItemsSource = new System.Data.DataTable("TempTable").DefaultView;

            if (isMainMenuItem)
            {
                // The pane is detached, so it goes straight into row 4 of the main grid with its
                // splitter, and the expander row gets back its restore height.
                if (TagsPaneGrid.Parent == null)
                {
                    InsertGrid(TagsPaneGrid, target, mainGrid, 4, Tags_GridSplitter);
                    Tag_Pane_Expander.Height = 26;
                    TagsExpanderRow.MinHeight = 26;
                    TagsExpanderRow.Height = m_TagsPaneRestorePos;
                    // A restore height smaller than m_TagRowHeight falls back to the default rows.
                    if (TagsExpanderRow.Height.Value < m_TagRowHeight.Value)
                    {
                        RestoreToTagsDefaultRows();
                    }

                    // The grid was just given an empty table. DataGridLoaded puts the real tag
                    // table back once the grid has loaded in its new parent.
                    TagsDataGrid.Loaded += DataGridLoaded;
                    SetDualDisplayMode();
                    RestoreSelectedTags(ActiveTagDataForMultiView);
                    return;
                }

                // The pane is in a multiview. Its old parent and splitter grid come from the Tags
                // set by InsertGrid, and row 0 is used because multiview placements always use row
                // 0.
                Grid oldGrid = TagsPaneGrid.Tag as Grid;
                Grid oldSplitter = Tags_GridSplitter.Tag as Grid;
                RemoveGrid(TagsPaneGrid, oldGrid, oldSplitter, 0, Tags_GridSplitter);

                InsertGrid(TagsPaneGrid, target, mainGrid, 4, Tags_GridSplitter);
                Tag_Pane_Expander.Height = 26;
                TagsExpanderRow.MinHeight = 26;
                TagsExpanderRow.Height = m_TagsPaneRestorePos;
                if (TagsExpanderRow.Height.Value < m_TagRowHeight.Value)
                {
                    RestoreToTagsDefaultRows();
                }
                TagsDataGrid.Loaded += DataGridLoaded;

                // 120902 - Issue with Tag menus
                foreach (var pair in m_vgaTagsMenus)
                {
                    // Each multiview that was showing the tags pane is unchecked and sent back to
                    // its stored previous workspace. If multiview 1 had stored index 2, its third
                    // workspace menu item is selected.
                    if (pair.Value.IsChecked)
                    {
                        pair.Value.IsChecked = false;
                        OnSelectWorkspace(m_VgaWorkspacesMenuDictionary[pair.Key][
                            m_PreviousSelectedVgaWorkspaces[pair.Key]], null);
                    }
                }

                IsTagsExpanded = true;
                SetDualDisplayMode();
                RestoreSelectedTags(ActiveTagDataForMultiView);
                return;
            }

            // Moving from the main window to a multiview: the main expander row is collapsed
            // before the pane moves to row 0 of the multiview without a splitter.
            if (TagsPaneGrid.Parent == TagsWrapper && !isMainMenuItem)
            {
                Tag_Pane_Expander.Height = 0;
                TagsExpanderRow.MinHeight = 0;
                TagsExpanderRow.Height = new GridLength(0, GridUnitType.Star);
                RemoveGrid(TagsPaneGrid, TagsWrapper, ReplayMainGrid, 4, Tags_GridSplitter);
                InsertGrid(TagsPaneGrid, target, mainGrid, 0, Tags_GridSplitter, false);
                TagsDataGrid.Loaded += DataGridLoaded;

                // The main menu is unchecked to match, and the pane is already gone from the main
                // window by this point.
                m_inputTagsMenu.IsChecked = false;

                IsTagsExpanded = true;
                SetDualDisplayMode();
                RestoreSelectedTags(ActiveTagDataForMultiView);
                return;
            }

            // The pane is detached and no other multiview holds it, so it is inserted without
            // removing anything.
            if (!m_vgaTagsMenus.Any(pair => pair.Value.IsChecked && pair.Value != menuItem) &&
                TagsPaneGrid.Parent == null && !isMainMenuItem)
            {
                InsertGrid(TagsPaneGrid, target, mainGrid, 0, Tags_GridSplitter, false);
                TagsDataGrid.Loaded += DataGridLoaded;
                IsTagsExpanded = true;
                SetDualDisplayMode();
                RestoreSelectedTags(ActiveTagDataForMultiView);
                return;
            }

            // The pane sits in another multiview: it is moved here, and the multiview that lost it
            // is switched back to its previous workspace.
            if (!isMainMenuItem)
            {
                Grid oldGrid = TagsPaneGrid.Tag as Grid;
                Grid oldSplitter = Tags_GridSplitter.Tag as Grid;
                Tag_Pane_Expander.Height = 0;
                TagsExpanderRow.MinHeight = 0;
                TagsExpanderRow.Height = new GridLength(0, GridUnitType.Star);
                RemoveGrid(TagsPaneGrid, oldGrid, oldSplitter, 0, Tags_GridSplitter);
                InsertGrid(TagsPaneGrid, target, mainGrid, 0, Tags_GridSplitter, false);
                TagsDataGrid.Loaded += DataGridLoaded;

                // 120902 - Issue with Tag menus
                foreach (var pair in m_vgaTagsMenus)
                {
                    if (pair.Value.IsChecked && pair.Value != menuItem)
                    {
                        pair.Value.IsChecked = false;
                        OnSelectWorkspace(m_VgaWorkspacesMenuDictionary[pair.Key][
                            m_PreviousSelectedVgaWorkspaces[pair.Key]], null);
                    }
                }

                IsTagsExpanded = true;
                SetDualDisplayMode();
                RestoreSelectedTags(ActiveTagDataForMultiView);
            }

            void RestoreSelectedTags(List<TagData> tagData)
            {
                // A null list means tags were not being edited, so there is no selection to
                // restore.
                if (tagData != null)
                {
                    SetSelectedTags(tagData, true);
                }
            }
        }

        private void OnSelectClipPlaylistToggle(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            Grid target = null;
            Grid targetPlayList = null;
            Grid targetPaneGrid = null;

            bool isMainMenuItem = true;

            // Two panes move together here, the clip list with transport and the playlist, each
            // with its own splitter.
            if (menuItem.Tag is VgaWorkspace_Clips_Playlist)
            {
                FrameworkElement vgaWorkspace = (menuItem.Tag as VgaWorkspace_Clips_Playlist);
                target = vgaWorkspace.FindName("ClipList_Wrapper_Grid") as Grid;
                targetPlayList = vgaWorkspace.FindName("Playlist_Wrapper") as Grid;
                targetPaneGrid = vgaWorkspace.FindName("ReplayMainGrid") as Grid;
                isMainMenuItem = false;
            }
            else if (menuItem == m_inputClipPlaylistMenu)
            {
                target = ClipList_Wrapper_Grid;
                targetPlayList = Playlist_Wrapper;
                targetPaneGrid = ReplayMainGrid;
                // The main item reports its new state to macros as
                // "toggle_main_clip_playlist_pane" with "True" or "False". This happens before the
                // move, and also when an uncheck is reverted below.
                Components.UI.Shortcuts.ShortcutEventArgs e1 = new Components.UI.Shortcuts.ShortcutEventArgs("toggle_main_clip_playlist_pane", m_inputClipPlaylistMenu.IsChecked.ToString());
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(e1.ShortcutName, e1);
            }
            else
            {
                return;
            }

            if (menuItem.IsChecked == false)
            {
                // As with the tags pane, the clip/playlist panes cannot be hidden by unchecking
                // the item that currently holds them.
                if (ClipList_Transport_Grid.Parent != target)
                {
                    return;
                }
                if (isMainMenuItem)
                {
                    menuItem.Checked -= OnSelectClipPlaylistToggle;
                    menuItem.IsChecked = true;
                    menuItem.Checked += OnSelectClipPlaylistToggle;
                }
                else
                {
                    bool toCheck = false;
                    foreach (var pair in m_vgaClipPlaylistMenus)
                    {
                        if (pair.Value == menuItem)
                        {
                            toCheck = m_VgaWorkspacesMenuDictionary[pair.Key].Any(mi => mi != menuItem && mi.IsChecked);
                            break;
                        }
                    }
                    if (!toCheck)
                    {
                        menuItem.Checked -= OnSelectClipPlaylistToggle;
                        menuItem.IsChecked = true;
                        menuItem.Checked += OnSelectClipPlaylistToggle;
                    }
                }
                return;
            }

            if (isMainMenuItem)
            {
                if (ClipList_Transport_Grid.Parent == null)
                {
                    // The main layout puts the splitters in rows 2 and 3; multiview layouts use
                    // rows 0 and 1.
                    ClipsList_GridSplitter.SetValue(Grid.RowProperty, 2);
                    PlayList_GridSplitter.SetValue(Grid.RowProperty, 3);
                    InsertGrid(ClipList_Transport_Grid, target, targetPaneGrid, 2, ClipsList_GridSplitter);
                    InsertGrid(Playlist, targetPlayList, targetPaneGrid, 3, PlayList_GridSplitter);
                    SetDualDisplayMode();
                    return;
                }

                // The panes are in a multiview. Both are removed from the grid stored on
                // ClipsList_GridSplitter's Tag, at rows 0 and 1, before going back into the main
                // rows 2 and 3.
                Grid oldTargetParent = ClipList_Transport_Grid.Tag as Grid;
                Grid oldPlaylistParent = Playlist.Tag as Grid;
                Grid oldSplitter = ClipsList_GridSplitter.Tag as Grid;
                RemoveGrid(ClipList_Transport_Grid, oldTargetParent, oldSplitter, 0, ClipsList_GridSplitter);
                RemoveGrid(Playlist, oldPlaylistParent, oldSplitter, 1, PlayList_GridSplitter);
                ClipsList_GridSplitter.SetValue(Grid.RowProperty, 2);
                PlayList_GridSplitter.SetValue(Grid.RowProperty, 3);
                InsertGrid(ClipList_Transport_Grid, target, targetPaneGrid, 2, ClipsList_GridSplitter);
                InsertGrid(Playlist, targetPlayList, targetPaneGrid, 3, PlayList_GridSplitter);
                
                // 120902 - Issue with Clip and Playlist menus
                foreach (var pair in m_vgaClipPlaylistMenus)
                {
                    // Any multiview that held the panes is unchecked and reverted to its stored
                    // previous workspace.
                    if (pair.Value.IsChecked)
                    {
                        pair.Value.IsChecked = false;
                        OnSelectWorkspace(m_VgaWorkspacesMenuDictionary[pair.Key][
                            m_PreviousSelectedVgaWorkspaces[pair.Key]], null);
                    }
                }
                
                SetDualDisplayMode();
                return;
            }

            // Moving from the main window to a multiview: rows 2 and 3 of the main grid are
            // collapsed, and the splitters are moved to rows 0 and 1.
            if (ClipList_Transport_Grid.Parent == ClipList_Wrapper_Grid && !isMainMenuItem)
            {
                RemoveGrid(ClipList_Transport_Grid, ClipList_Wrapper_Grid, ReplayMainGrid, 2, ClipsList_GridSplitter);
                RemoveGrid(Playlist, Playlist_Wrapper, ReplayMainGrid, 3, PlayList_GridSplitter);
                ClipsList_GridSplitter.SetValue(Grid.RowProperty, 0);
                PlayList_GridSplitter.SetValue(Grid.RowProperty, 1);
                InsertGrid(ClipList_Transport_Grid, target, targetPaneGrid, 0, ClipsList_GridSplitter);
                InsertGrid(Playlist, targetPlayList, targetPaneGrid, 1, PlayList_GridSplitter);

                // The main item is unchecked because the panes have left the main window.
                m_inputClipPlaylistMenu.IsChecked = false;

                SetDualDisplayMode();
                return;
            }

            // The panes are detached and no other multiview holds them, so they are placed
            // directly.
            if (!m_vgaClipPlaylistMenus.Any(pair => pair.Value.IsChecked && pair.Value != menuItem) && 
                ClipList_Transport_Grid.Parent == null && !isMainMenuItem)
            {
                ClipsList_GridSplitter.SetValue(Grid.RowProperty, 0);
                PlayList_GridSplitter.SetValue(Grid.RowProperty, 1);
                InsertGrid(ClipList_Transport_Grid, target, targetPaneGrid, 0, ClipsList_GridSplitter);
                InsertGrid(Playlist, targetPlayList, targetPaneGrid, 1, PlayList_GridSplitter);
                SetDualDisplayMode();
            }
            else if (!isMainMenuItem)
            {
                // The panes are taken from another multiview, which is then switched back to its
                // previous workspace.
                Grid oldTargetParent = ClipList_Transport_Grid.Tag as Grid;
                Grid oldPlaylistParent = Playlist.Tag as Grid;
                Grid oldSplitter = ClipsList_GridSplitter.Tag as Grid;
                RemoveGrid(ClipList_Transport_Grid, oldTargetParent, oldSplitter, 0, ClipsList_GridSplitter);
                RemoveGrid(Playlist, oldPlaylistParent, oldSplitter, 1, PlayList_GridSplitter);
                ClipsList_GridSplitter.SetValue(Grid.RowProperty, 0);
                PlayList_GridSplitter.SetValue(Grid.RowProperty, 1);
                InsertGrid(ClipList_Transport_Grid, target, targetPaneGrid, 0, ClipsList_GridSplitter);
                InsertGrid(Playlist, targetPlayList, targetPaneGrid, 1, PlayList_GridSplitter);
    
                // 120902 - Issue with Clip and Playlists menu
                foreach (var pair in m_vgaClipPlaylistMenus)
                {
                    if (pair.Value.IsChecked && pair.Value != menuItem)
                    {
                        pair.Value.IsChecked = false;
                        OnSelectWorkspace(m_VgaWorkspacesMenuDictionary[pair.Key][
                            m_PreviousSelectedVgaWorkspaces[pair.Key]], null);
                    }
                }
                SetDualDisplayMode();
            }
        }

        /// <summary>
        /// One-shot handler. It removes itself, then binds the grid that raised Loaded to the tag
        /// table of the current tag filter.
        /// </summary>
        private void DataGridLoaded(object sender, RoutedEventArgs e)
        {
            // The local uses the sender, so the grid that loaded is the one that gets the data,
            // even though the name matches the field.
            DataGrid TagsDataGrid = sender as DataGrid;
            if (TagsDataGrid == null)
            {
                return;
            }

            TagsDataGrid.Loaded -= DataGridLoaded;

            // figure out which tag filter table is selected
            int index = m_main_model.TagsCollection.IndexOf(m_current_tag);

            // A current tag missing from TagsCollection gives -1, so the first table is used.
            if (index < 0)
            {
                index = 0;
            }

            // The tables are read from the application's main window, not from this instance.
            MainWindow parentWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            TagsDataGrid.ItemsSource = parentWindow.TagsDataTables[index].DefaultView;
            // show correct columns for each table
            for (int i = 0; i < Tags.NO_TAGS_COL; i++)
            {
                // Widths are applied up to the smallest of NO_TAGS_COL, the stored width count and
                // the column count. With 5 stored widths and 8 columns, only the first 5 are set.
                if (i >= TagsDataGridColumnWidthInfo[index].Length || i >= TagsDataGrid.Columns.Count)
                {
                    break;
                }

                TagsDataGrid.Columns[i].Width = (TagsDataGridColumnWidthInfo[index])[i];
            }
        }
        #endregion Keyboard Shortcut Macros
    }
}
