/*
 * Event handlers for the main window's tab context menus, its data grids, the universal text box,
 * the tag lists and the input and output configuration popups. Most tab commands find their tab
 * the same way: from the clicked MenuItem up to its logical ContextMenu, then to the menu's
 * PlacementTarget, and then to that TabItem's Content model. Changes are passed on to
 * m_controller_main.Ops or to m_main_model. Grid cells are never edited in place. Typing is sent
 * to UniversalTextBox instead, and on Enter or Escape its text is written back to or reloaded from
 * the cell named by the m_Bound* fields. Handlers that depend on EnableTagging2023 take a
 * different path when it is set.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Markup;
using Components.UI.Controls;
using Components.UI.Ext;
using System.Reflection;

using Microsoft.Win32;

using Components.UI.Shortcuts;
using Components.UI.Macros;
using Modules2.Replay.WPF;
using Components.UI.Config;

using Framework.UI.Video;
using FrameWork.Versions.CLR;
using FrameWork.Data.CLR;
using Framework.UI.Admin;
using System.Text.RegularExpressions;
using Framework.UI.Localization;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// MainWindow Handlers
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink, IDisposable
    {

        /// <summary>
        /// Removes the menu item kept in menu.Tag when the menu closes, so that each opening starts
        /// without it and the item is never added twice.
        /// </summary>
        private void OnTabContextMenuClosed(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            if (menu != null && menu.Items.Count > 0)
            {
                // menu.Tag holds the MenuItem returned by BuildPlaylistMenu the last time the menu
                // opened for a playlist tab.
                MenuItem modeMenu = menu.Tag as MenuItem;
                if (modeMenu != null)
                {
                    menu.Items.Remove(modeMenu);
                }
            }
        }

        /// <summary>
        /// Decides before the tab context menu is shown whether its delete entries are enabled, and
        /// rebuilds the playlist submenu for playlist tabs.
        /// </summary>
        private void OnTabContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // default to delete not available
            bool isDeleteAvailable = false;

            ContextMenu menu = sender as ContextMenu;
            if (menu != null)
            {
                TabItem tabItem = menu.PlacementTarget as TabItem;
                // Any playlist item still left from an earlier opening is removed before a new one
                // is built below.
                if (tabItem?.Content is PlaylistModel)
                {
                    MenuItem modeMenu = menu.Tag as MenuItem;
                    if (modeMenu != null)
                    {
                        menu.Items.Remove(modeMenu);
                    }
                }

                // The setting is compared as the exact string "true", so any other value,
                // including "True", leaves the playlist submenu out.
                if (Access.Setting("/features/enable_shared_playlists_3p_import_menu").Equals("true"))
                {
                    if (tabItem?.Content is PlaylistModel)
                    {
                        menu.Tag = BuildPlaylistMenu(menu, tabItem?.Content as PlaylistModel, null);
                    }
                }

                if (tabItem != null && tabItem.Content != null)
                {
                    TabControl parentTabCtrl = UiUtils.GetVisualParent<TabControl>(tabItem);
                    if (parentTabCtrl != null)
                    {
                        // The position of the tab's model among the TabControl's items is used by
                        // the older rule for tag tabs below.
                        int tabIndex = parentTabCtrl.Items.IndexOf(tabItem.Content);
                        // A clips tab can never be deleted: its first delete entry is collapsed
                        // and the handler returns early, so the enabling loop at the end is
                        // skipped.
                        if (tabItem.Content is ClipsModel)
                        {
                            foreach (object item in menu.Items)
                            {
                                MenuItem menuItem = item as MenuItem;
                                if (menuItem != null && menuItem.Name.StartsWith("DeleteTabMenuItem"))
                                {
                                    menuItem.Visibility = System.Windows.Visibility.Collapsed;
                                    e.Handled = true;
                                    return;

                                }
                            }
                        }

                        // A playlist tab can be deleted only while there are more than three
                        // playlists, for example not when there are exactly three.
                        if (tabItem.Content is PlaylistModel && m_main_model.Playlists.Count > 3)
                        {
                            isDeleteAvailable = true;
                        }

                        if (tabItem.Content is Tags)
                        {
                            if (EnableTagging2023)
                            {
                                // Under EnableTagging2023, any tag tab can be deleted as long as
                                // at least one other tag list would remain.
                                isDeleteAvailable = m_main_model.TagsCollection.Count > 1;
                            }
                            else
                            {
                                // Otherwise the tag tabs at positions 0, 1 and 2 are fixed, and
                                // only tabs from position 3 on can be deleted.
                                isDeleteAvailable = tabIndex != 0 && tabIndex != 1 && tabIndex != 2;
                            }
                        }
                    }
                }
            }

            // According to UX there can only be two Delete Tab menus at any given time.
            // The first menu is "Delete Tab" and its possible ones is "Delete All Other Tags"
            bool isFirstDeleteTabMenuHandled = false;
            bool isFirstRemoveAllOtherTagTabsHandled = false;
            // Only the first item whose name starts with "DeleteTabMenuItem" and the first
            // "DeleteAllOtherTagTabsMenuItem" are changed. When EnableTagging2023 is off the
            // second flag is never set, so the loop runs through every item.
            foreach (object item in menu.Items)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    if (!isFirstDeleteTabMenuHandled && menuItem.Name.StartsWith("DeleteTabMenuItem"))
                    {
                        // Made visible again because an earlier opening on a clips tab may have
                        // collapsed it.
                        menuItem.Visibility = System.Windows.Visibility.Visible;
                        menuItem.IsEnabled = isDeleteAvailable;
                        isFirstDeleteTabMenuHandled = true;
                    }
                    else if (!isFirstRemoveAllOtherTagTabsHandled && EnableTagging2023 && menuItem.Name.Equals("DeleteAllOtherTagTabsMenuItem"))
                    {
                        menuItem.IsEnabled = isDeleteAvailable;
                        isFirstRemoveAllOtherTagTabsHandled = true;
                    }

                    if (isFirstDeleteTabMenuHandled && isFirstRemoveAllOtherTagTabsHandled)
                    {
                        break;
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Lets the user rename a tab in place by putting a TextBox in the tab header in place of
        /// the normal header.
        /// </summary>
        private void OnRenameTabClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            ContextMenu contextMenu = UiUtils.GetLogicalParent<ContextMenu>(menuItem);
            if (contextMenu == null || contextMenu.PlacementTarget == null)
            {
                return;
            }

            TabItem tabItem = contextMenu.PlacementTarget as TabItem;
            if (tabItem == null)
            {
                return;
            }

            // A null value means the tab's model cannot be renamed, and then nothing changes.
            string prevHeaderValue = GetValueForRenamingTab(tabItem.Content);
            if (prevHeaderValue == null)
            {
                return;
            }

            // The header and its template are saved so that each way out of editing can put the
            // normal header back.
            object prevHeader = tabItem.Header;
            DataTemplate prevHeaderTemplate = tabItem.HeaderTemplate;

            TextBox renameTabEditor = new TextBox();
            renameTabEditor.Text = prevHeaderValue;
            renameTabEditor.Focusable = true;
            renameTabEditor.Style = TryFindResource("TabRenamingTextBoxStyle") as Style;

            // Losing focus cancels the rename: the header is restored and nothing is saved.
            renameTabEditor.LostFocus += (object s2, RoutedEventArgs e2) =>
            {
                tabItem.Header = prevHeader;
                tabItem.HeaderTemplate = prevHeaderTemplate;
            };

            // Enter saves and then restores the header, and Escape only restores it. Moving focus
            // to the owning ItemsControl then causes LostFocus, which restores the header again
            // with no further effect.
            renameTabEditor.PreviewKeyDown += (object s2, KeyEventArgs e2) =>
            {
                if ((e2.Key == Key.Escape) || (e2.Key == Key.Enter))
                {
                    if (e2.Key == Key.Enter)
                    {
                        // save value
                        SetValueForRenamingTab(tabItem.Content, renameTabEditor.Text);
                    }

                    tabItem.Header = prevHeader;
                    tabItem.HeaderTemplate = prevHeaderTemplate;
                    var tabItemContent = ItemsControl.ItemsControlFromItemContainer(tabItem);
                    if (tabItemContent != null && tabItemContent.Focusable)
                    {
                        tabItemContent.Focus();
                    }
                }
            };

            tabItem.Header = renameTabEditor;
            // The template is cleared so that the TextBox object is shown as it is instead of
            // being passed through the header template.
            tabItem.HeaderTemplate = null;
            // The layout is updated so that the new TextBox is part of the visual tree before
            // Focus is called, because an element that is not yet loaded cannot take focus.
            tabItem.UpdateLayout();
            renameTabEditor.Focus();
            renameTabEditor.SelectAll();
        }

        /// <summary>
        /// Deletes the clicked tab through the controller and, if the deletion succeeds, reports it
        /// to the macro system as a "delete_tab" shortcut.
        /// </summary>
        private void OnRemoveTabClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            ContextMenu contextMenu = UiUtils.GetLogicalParent<ContextMenu>(menuItem);
            if (contextMenu == null || contextMenu.PlacementTarget == null)
            {
                return;
            }

            TabItem tabItem = contextMenu.PlacementTarget as TabItem;
            if (tabItem == null || tabItem.Content == null)
            {
                return;
            }

            // Maps the content model to the type string that RemoveTab and the macro expect. Any
            // other model leaves it as an empty string.
            string type = string.Empty;
            if (tabItem.Content is ClipsModel)
            {
                type = "clipslist";
            }
            else if (tabItem.Content is PlaylistModel)
            {
                type = "playlist";
            }
            else if (tabItem.Content is Tags)
            {
                type = "tagslist";
            }

            // The ID is read through reflection because the three model types share no common type
            // here. If a model has no ID property, -1 is passed.
            object indexObj = -1;
            PropertyInfo indexProp = tabItem.Content.GetType().GetProperty("ID");
            if (null != indexProp)
            {
                indexObj = indexProp.GetValue(tabItem.Content, null);
            }

            // The shortcut is sent only when RemoveTab returns true, so a removal that is refused
            // is not recorded.
            if (m_controller_main.Ops.RemoveTab(indexObj, type, false))
            {
                var shortcut = new ShortcutEventArgs();
                shortcut.ShortcutName = "delete_tab";
                shortcut.SetValue("type", type);
                shortcut.SetValue("tab_index", indexObj);
                Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut.ShortcutName, shortcut);
            }
        }

        /// <summary>
        /// Adds a new tag list that copies the clicked one, with a unique " Copy" name, the same
        /// tag names and IDs, and a copy of its cell data.
        /// </summary>
        private void OnDuplicateTagTabClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            ContextMenu contextMenu = UiUtils.GetLogicalParent<ContextMenu>(menuItem);
            if (contextMenu == null || contextMenu.PlacementTarget == null)
            {
                return;
            }

            TabItem tabItem = contextMenu.PlacementTarget as TabItem;
            if (tabItem == null)
            {
                return;
            }

            Tags sourceTags = tabItem.Content as Tags;
            if (sourceTags == null)
            {
                return;
            }

            string newTagsName = sourceTags.Name;

            // A source already named "X Copy" becomes "X Copy(1)" without any scan.
            if (sourceTags.Name.EndsWith(" Copy"))
            {
                newTagsName += "(1)";
            }
            else
            {
                int tagsNameSuffixNumber = -1;
                string generatedName = null;

                // The pattern matches the digits directly before a closing parenthesis at the end
                // of the suffix, for example 3 in "Copy(3)".
                string pattern = @"(?!Copy\()\d+(?=\)$)";
                // Scans every tag list whose name is the source name, or the name the source is a
                // numbered copy of, followed by a " Copy" or " Copy(n)" suffix, keeping the highest
                // n so the new name is one past it.
                for (int i = 0; i < m_main_model.TagsCollection.Count; i++)
                {
                    // The last space divides a name into a prefix and a suffix. Names with no
                    // space, with a space first or with a space last are skipped.
                    int versionIndex = m_main_model.TagsCollection[i].Name.LastIndexOf(' ');
                    if ((versionIndex > 0) && (versionIndex != (m_main_model.TagsCollection[i].Name.Length - 1)))
                    {
                        string tagsPrefixName = m_main_model.TagsCollection[i].Name.Substring(0, versionIndex);
                        // Only copies of the source name itself, or of the list the source is a
                        // numbered copy of, are considered.
                        if (sourceTags.Name.Equals(tagsPrefixName) || sourceTags.Name.StartsWith(tagsPrefixName + " Copy("))
                        {
                            string tagsNameSuffix = m_main_model.TagsCollection[i].Name.Substring(versionIndex + 1);
                            if (tagsNameSuffix.Equals("Copy"))
                            {
                                // A plain "Copy" sibling counts as number 0, so the next name is
                                // "... Copy(1)".
                                tagsNameSuffixNumber = 0;
                                generatedName = m_main_model.TagsCollection[i].Name + "(1)";
                            }
                            else if (tagsNameSuffix.StartsWith("Copy("))
                            {
                                try
                                {
                                    Match match = Regex.Match(tagsNameSuffix, pattern, RegexOptions.IgnoreCase);
                                    if (match.Success)
                                    {
                                        int number = Int32.Parse(match.Value);
                                        if (number > tagsNameSuffixNumber)
                                        {
                                            tagsNameSuffixNumber = number;
                                            // The base is the source name cut at the sibling's
                                            // space position. For source "Plays" and sibling
                                            // "Plays Copy(1)": versionIndex 5 gives "Plays" + "
                                            // Copy(2)".
                                            generatedName = newTagsName.Substring(0, versionIndex) + " Copy(" + (tagsNameSuffixNumber + 1).ToString() + ")";
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }

                // When no copy was found, for example when copying "Plays" with no "Plays Copy"
                // present, the name becomes "Plays Copy".
                if (String.IsNullOrEmpty(generatedName))
                {
                    newTagsName += " Copy";
                }
                else
                {
                    newTagsName = generatedName;
                }
            }

            // The new list is created with the current count as both its index and the number in
            // its formatted ID, so it fits the position Add gives it, and it has as many entries
            // as the source.
            Tags insertTab = new Tags(newTagsName,
                                            m_main_model.TagsCollection.Count,
                                            m_the_show,
                                            string.Format(MainModel.TaglistIDFormat, m_main_model.TagsCollection.Count),
                                            sourceTags.Count);

            insertTab.Modified = true;
            // Only Name and ID are copied into each entry. The other data for the entries comes
            // from the source's data table below.
            for (int __i = 0; __i < sourceTags.Count; __i++)
            {
                insertTab[__i].Name = sourceTags[__i].Name;
                insertTab[__i].ID = sourceTags[__i].ID;
            }

            // The collection-changed handler is detached during the Add, and EditTagsDataTables
            // sets up the new list's table in its place. It is attached again at the end.
            m_main_model.TagsCollection.CollectionChanged -= OnTagsCollectionChanged;
            m_main_model.TagsCollection.Add(insertTab);

            Dictionary<int, TagData> newTagsDataTable = new Dictionary<int, TagData>();
            int targetTagsIdx = m_main_model.TagsCollection.Count - 1;
            // sourceTags.ID is used as both a position in TagsCollection and a key in
            // TagsDataTables, so the copy counts on the two being the same.
            if ((m_main_model.TagsCollection.Count > sourceTags.ID) && TagsDataTables.Keys.Contains(sourceTags.ID))
            {
                // Tags are stored in a table with Tags.NO_TAGS_COL columns. Flat index i is at row
                // i / NO_TAGS_COL and column i % NO_TAGS_COL: with 4 columns, i = 6 is row 1,
                // column 2. The loop stops at the shorter of the list's count and the table's cell
                // count.
                for (int i = 0; i < m_main_model.TagsCollection[sourceTags.ID].Count && i < (TagsDataTables[sourceTags.ID].Rows.Count * Tags.NO_TAGS_COL); ++i)
                {
                    TagData srcData = new TagData(TagsDataTables[sourceTags.ID].Rows[i / Tags.NO_TAGS_COL][i % Tags.NO_TAGS_COL] as TagData);
                    // Each copied TagData is linked to the matching entry of the new list and not
                    // to the source's entry.
                    srcData.TagItemFromCollection = insertTab[i];
                    newTagsDataTable[i] = srcData;
                }
            }

            EditTagsDataTables(targetTagsIdx, newTagsDataTable, insertTab);
            m_main_model.TagsCollection.CollectionChanged += OnTagsCollectionChanged;
        }

        /// <summary>
        /// Asks the controller to remove all tag tabs except the clicked one, which is found by the
        /// ID it reads through reflection.
        /// </summary>
        private void OnRemoveAllOtherTagTabsClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            ContextMenu contextMenu = UiUtils.GetLogicalParent<ContextMenu>(menuItem);
            if (contextMenu == null || contextMenu.PlacementTarget == null)
            {
                return;
            }

            TabItem tabItem = contextMenu.PlacementTarget as TabItem;
            if (tabItem == null)
            {
                return;
            }

            object indexObj = -1;
            PropertyInfo indexProp = tabItem.Content.GetType().GetProperty("ID");
            if (null != indexProp)
            {
                indexObj = indexProp.GetValue(tabItem.Content, null);
            }

            m_controller_main.Ops.RemoveOtherTabs((int)indexObj);
        }

        /// <summary>
        /// Asks the controller to reset the clicked tag tab, found by its Tags ID. Tabs of any
        /// other type are ignored.
        /// </summary>
        private void OnResetTagTabClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            ContextMenu contextMenu = UiUtils.GetLogicalParent<ContextMenu>(menuItem);
            if (contextMenu == null || contextMenu.PlacementTarget == null)
            {
                return;
            }

            TabItem tabItem = contextMenu.PlacementTarget as TabItem;
            if (tabItem == null)
            {
                return;
            }

            Tags tags = tabItem.Content as Tags;
            if (tags == null)
            {
                return;
            }

            m_controller_main.Ops.ResetTab(tags.ID);
        }

        /// <summary>
        /// The command is enabled only when a grid has selected cells. If it comes from a VGAScreen
        /// preview, the active grid is checked. Any other source leaves CanExecute at its default
        /// of false.
        /// </summary>
        private void OnCanExecuteAddToSocialMedia(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            ReplayDataGrid dataGrid = e.Source as ReplayDataGrid;

            if (dataGrid == null)
            {
                VGAScreen preview = e.Source as VGAScreen;
                if (preview != null)
                {
                    dataGrid = GetActiveDataGrid();
                    if (dataGrid == null)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            e.CanExecute = dataGrid.SelectedCells.Count > 0;
        }

        /// <summary>
        /// Finds the grid in the same way as the CanExecute handler, then adds the selected items
        /// of that grid.
        /// </summary>
        private void OnExecutedAddToSocialMedia(object sender, ExecutedRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            ReplayDataGrid dataGrid = e.Source as ReplayDataGrid;

            if (dataGrid == null)
            {
                VGAScreen preview = e.Source as VGAScreen;
                if (preview != null)
                {
                    dataGrid = GetActiveDataGrid();
                    if (dataGrid == null)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            AddSelectedItemsToSocialMedia(dataGrid, null);
        }

        /// <summary>
        /// Removes every character that is not allowed in a file name as the user types, and keeps
        /// the caret in the same place relative to the text that remains.
        /// </summary>
        private void OnFileNameTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tbxSender = sender as TextBox;
            if (tbxSender == null)
            {
                return;
            }

            int currentCaretIndex = tbxSender.CaretIndex;
            string curentText = tbxSender.Text;
            char[] invalidChars = Path.GetInvalidFileNameChars();
            StringBuilder sb = new StringBuilder();
            // Each removed character before the caret moves the caret back one place. For "ab?c"
            // with the caret at 3, the '?' at 2 gives caret 2 and the text "abc".
            for (int i = 0; i < curentText.Length; i++)
            {
                if (invalidChars.Contains(curentText[i]))
                {
                    // if just typed a invalid char before caret
                    if (i < currentCaretIndex)
                    {
                        currentCaretIndex--;
                    }
                }
                else
                {
                    sb.Append(curentText[i]);
                }
            }
            // The text is written back only if something was removed. Setting Text raises this
            // handler again, but the clean text then matches sb and the loop stops.
            if (curentText.Length != sb.Length)
            {
                tbxSender.Text = sb.ToString();
                tbxSender.CaretIndex = currentCaretIndex;
            }
        }

        /// <summary>
        /// Each time the current cell changes, the universal text box is tied to the new cell.
        /// </summary>
        private void OnDataGridCurrentCellChanged(object sender, EventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            BindUniversalTextToCurrentCell(dataGrid);
        }

        /// <summary>
        /// Grid cells are never edited in place. A valid keystroke is sent to the universal text
        /// box and replaces its contents with the typed text.
        /// </summary>
        private void OnDataGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // disable editing on bound cell
            e.Cancel = true;

            if (!ReplayDataGrid.IsValidTextCompositionEvent(e.EditingEventArgs as TextCompositionEventArgs))
            {
                return;
            }

            // Focus has to move before the inner TextBox is looked for and its caret is set.
            UniversalTextBox.Focus();

            TextBox UniversalTextBoxTextBox = UiUtils.GetVisualChild<TextBox>(UniversalTextBox);
            if (UniversalTextBoxTextBox == null)
            {
                return;
            }

            TextCompositionEventArgs txtArgs = e.EditingEventArgs as TextCompositionEventArgs;
            if (txtArgs != null)
            {
                UniversalTextBox.Text = txtArgs.Text;
            }
            else if (UniversalTextBox.Text.Length > 0 &&
                        !UniversalTextBox.Text.EndsWith(" "))
            {
                // user started typing when universal text box is not in focus
                // so add a blank space at the end of the existing text if needed
                UniversalTextBox.Text += " ";
            }
            // caret to the end
            UniversalTextBoxTextBox.CaretIndex = UniversalTextBoxTextBox.Text.Length;
        }

        /// <summary>
        /// The entered text is recorded before the search results are shown.
        /// </summary>
        private void OnSearchButtonClicked(object sender, RoutedEventArgs e)
        {
            AddToTextEntries(UniversalTextBox.Text);
            ShowSearchResults(true);
        }

        /// <summary>
        /// With only Shift held, the text is used as a time code. Otherwise it is used as a clip
        /// number. In both cases the text is recorded afterwards.
        /// </summary>
        private void OnGoToButtonClicked(object sender, RoutedEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                GoToTimeCode(string.Empty, -1);
            }
            else
            {
                GoToClipNumber();
            }
            AddToTextEntries(UniversalTextBox.Text);
        }

        private void OnAngleButtonClicked(object sender, RoutedEventArgs e)
        {
            SwitchAngle();
        }

        /// <summary>
        /// Commits the universal text box to its bound cell on Enter, or reverts it on Escape, and
        /// then gives focus back to the cell.
        /// </summary>
        private void OnUniversalTextKeyDown(object sender, KeyEventArgs e)
        {
            // Any key hides the error border, so an earlier validation error goes away as soon as
            // the user types.
            UniversalTextBoxErrorBorder.Visibility = System.Windows.Visibility.Collapsed;

            if (e.Key != Key.Enter &&
                e.Key != Key.Escape)
            {
                return;
            }

            e.Handled = true;

            ComboBox senderCombo = sender as ComboBox;
            if (senderCombo == null)
            {
                return;
            }

            string srcTemplateDataGridCellText = string.Empty;

            BindingExpressionBase bindingExpr = senderCombo.GetBindingExpression(ComboBox.TextProperty);
            // If there is no single binding and the bound column can be edited, a MultiBinding is
            // tried instead, and without one the key is dropped. For a read-only cell or no bound
            // cell, bindingExpr stays null and the handler goes on without a binding.
            if (bindingExpr == null &&
                m_BoundDataGridCell != null && !m_BoundDataGridCell.Column.IsReadOnly)
            {
                bindingExpr = BindingOperations.GetMultiBindingExpression(senderCombo, ComboBox.TextProperty);
                if (bindingExpr == null)
                {
                    return;
                }
            }

            bool addExportSearchTag = false;

            if (e.Key == Key.Escape)
            {
                // With a binding, Escape reloads the cell's value into the box. Without one, a
                // first Escape clears the text and a second Escape, on empty text, resets
                // TagsSelectedIndex to 0.
                if (bindingExpr != null)
                {
                    bindingExpr.UpdateTarget();
                }
                else
                {
                    if (UniversalTextBox.Text == string.Empty)
                    {
                        TagsSelectedIndex = 0;
                        NotifyPropertyChanged("TagsSelectedIndex");
                    }
                    else
                    {
                        UniversalTextBox.Text = string.Empty;
                    }
                }
            }
            else if (e.Key == Key.Enter)
            {
                senderCombo.Text = senderCombo.Text.Trim();
                AddToTextEntries(senderCombo.Text);
                SaveColumnInfoStates();

                // Text that starts with + or - is kept and passed to the edit-ended handlers below
                // as srcTemplateDataGridCellText.
                if (senderCombo.Text.StartsWith("+") ||
                     senderCombo.Text.StartsWith("-"))
                {
                    srcTemplateDataGridCellText = senderCombo.Text;
                }

                if (bindingExpr != null && bindingExpr.Status == BindingStatus.Active)
                {
                    // This flag is raised only while the box's value is written to its source, and
                    // it is lowered before SpoofDataGridItemShortcut runs.
                    m_IgnoreSpoofedItemPropertyChanged = true;

                    if (EnableTagging2023)
                    {
                        string srcText = senderCombo.Text;
                        if (!string.IsNullOrEmpty(srcText) &&
                            m_BoundColumnIndex >= m_clip_column_offset_media)
                        {
                            // From the media column offset on, the text is checked for
                            // "[*EXPORT*]" markers and any spaces after them, ignoring case.
                            // "[*EXPORT*]" alone leaves nothing after stripping, which sets
                            // addExportSearchTag.
                            Regex regex = new Regex("\\[\\*EXPORT\\*\\]\\s*", RegexOptions.IgnoreCase);
                            if (regex.IsMatch(srcText))
                            {
                                string strippedText = regex.Replace(srcText, "");
                                if (!string.IsNullOrEmpty(srcText.Trim()) &&
                                    string.IsNullOrEmpty(strippedText))
                                {
                                    // only [*EXPORT*] key  present, nothing else
                                    addExportSearchTag = true;
                                }
                            }
                        }
                    }

                    // Text made up only of the marker is never written to the cell. It is passed
                    // to SpoofDataGridItemShortcut as an export search instead.
                    if (!EnableTagging2023 || !addExportSearchTag)
                    {
                        bindingExpr.UpdateSource();
                    }

                    m_IgnoreSpoofedItemPropertyChanged = false;
                    ClearUniversalTextCellValidation();

                    SpoofDataGridItemShortcut(m_BoundObject, m_BoundColumnIndex, string.Empty, addExportSearchTag);

                    // remove text key when search
                    if (EnableTagging2023 && !addExportSearchTag)
                    {
                        // For mixed text such as "[*EXPORT*] goal", the full text is written first
                        // and then sent to the shortcut, and after that the cell is written again
                        // with the marker removed, giving "goal".
                        Regex regex = new Regex("\\[\\*EXPORT\\*\\]\\s*", RegexOptions.IgnoreCase);
                        if (regex.IsMatch(senderCombo.Text))
                        {
                            senderCombo.Text = regex.Replace(senderCombo.Text, "");
                            bindingExpr.UpdateSource();
                        }
                    }
                }
            }

            // Nothing below runs unless a grid is bound. When no cell is cached, the cell is found
            // again from the bound object and column.
            if (m_BoundDataGrid == null)
            {
                return;
            }

            DataGridCell cell = m_BoundDataGridCell;
            if (cell == null)
            {
                cell = DataGridUtils.GetCell(m_BoundDataGrid, m_BoundObject, m_BoundColumnIndex, true);
            }

            if (cell != null)
            {
                cell.Focus();
            }

            if (e.Key == Key.Enter)
            {
                // Enter finishes the edit on the grid for the active output: playlist items go to
                // the playlist handler, and clip items go to the cliplist handler with Shift
                // deciding exportTOC. Export-only text skips the clip handler.
                if (m_BoundObject is PlayListItem)
                {
                    ReplayDataGrid playListDataGrid = m_playlist_spreadsheets[m_main_model.ActiveOutput];
                    OnPlaylistDataGridCellEditEnded(playListDataGrid, srcTemplateDataGridCellText);
                }
                else if (m_BoundObject is Clip && !addExportSearchTag)
                {
                    ReplayDataGrid clipListDataGrid = m_clip_spreadsheets[m_main_model.ActiveOutput];
                    bool exportTOC = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
                    OnCliplistDataGridCellEditEnded(clipListDataGrid, false, exportTOC, srcTemplateDataGridCellText);
                }
            }
            // This also runs after Escape. With AutoAdvanceTags on, the current tag list goes back
            // to the first one.
            if (AutoAdvanceTags && m_main_model.TagsCollection.Count > 0)
            {
                CurrentTag = m_main_model.TagsCollection[0];
            }
        }

        /// <summary>
        /// Handles keys in a tag's display-name TextBox: first it selects the row that holds the
        /// box, then it passes on Tab, Enter and Escape.
        /// </summary>
        private void OnTagsTextPreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox displayName = sender as TextBox;
            if (displayName == null)
            {
                return;
            }

            ListViewItem container = UiUtils.GetVisualParent<ListViewItem>(displayName);
            if (container == null)
            {
                return;
            }

            container.IsSelected = true;

            EditableListView tagListView = UiUtils.GetVisualParent<EditableListView>(container);
            if (tagListView != null)
            {
                // The layout is updated so that SelectedIndex reflects the row just selected. If
                // it is still negative, the key is left to normal handling.
                tagListView.UpdateLayout();
                TagsSelectedIndex = tagListView.SelectedIndex;
                if (TagsSelectedIndex < 0)
                {
                    return;
                }
            }

            if (e.Key == Key.Tab)
            {
                // Tab moves forward unless exactly Shift is held. Shift combined with another
                // modifier also moves forward.
                TagsTabKeyPressed(displayName, (Keyboard.Modifiers != ModifierKeys.Shift));
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                TagsTabKeyPressed(displayName, true);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                TagsExitDisplayNameEditMode(displayName, false);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Puts a tag row into name editing from its context menu. This does nothing when
        /// EnableTagging2023 is set.
        /// </summary>
        private void OnTagsEditMenuClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null || EnableTagging2023)
            {
                return;
            }

            ContextMenu contextMenu = UiUtils.GetLogicalParent<ContextMenu>(menuItem);
            if (contextMenu == null || contextMenu.PlacementTarget == null)
            {
                return;
            }

            ListViewItem listViewItem = contextMenu.PlacementTarget as ListViewItem;
            if (listViewItem == null)
            {
                return;
            }

            listViewItem.IsSelected = true;

            EditableListView tagListView = UiUtils.GetVisualParent<EditableListView>(listViewItem);
            if (tagListView == null)
            {
                return;
            }

            tagListView.UpdateLayout();
            tagListView.Focus();

            ContentPresenter cPresenter = UiUtils.GetVisualChild<ContentPresenter>(listViewItem);
            if (cPresenter == null)
            {
                return;
            }

            DataTemplate dataTemplate = cPresenter.ContentTemplate;
            if (dataTemplate == null)
            {
                return;
            }

            // The editor is found by name inside the row's data template, so FindName is given
            // that row's ContentPresenter as the template parent.
            TextBox displayName = dataTemplate.FindName("TagsDisplayNameText", cPresenter) as TextBox;
            if (displayName != null)
            {
                IsEditingTags = true;
                displayName.Focus();
                displayName.SelectAll();
            }
        }

        /// <summary>
        /// Finds the input preview that the popup belongs to, either as its target or as an
        /// ancestor of it. The preview's Tag must parse as an integer, which is used as the input
        /// index for the popup's view model.
        /// </summary>
        private void OnInputConfigPopupOpened(object sender, EventArgs e)
        {
            Popup popup = sender as Popup;
            if (popup == null)
            {
                return;
            }

            InputVideoPreview ctrl = popup.PlacementTarget as InputVideoPreview;
            if (ctrl == null)
            {
                ctrl = UiUtils.GetVisualParent<InputVideoPreview>(popup.PlacementTarget);
            }

            if (ctrl == null)
            {
                return;
            }

            string ctrlTag = ctrl.Tag as string;
            if (string.IsNullOrEmpty(ctrlTag))
            {
                return;
            }

            int inputIndex;
            if (!int.TryParse(ctrlTag, out inputIndex))
            {
                return;
            }

            SetupInputConfigPopupDataContext(popup, inputIndex);
        }

        private void OnInputConfigPopupClosed(object sender, EventArgs e)
        {
            Popup popup = sender as Popup;
            if (popup == null)
            {
                return;
            }

            // DataContext is cleared before Reset, so the popup's bindings are detached and do not
            // show the values being reset.
            InputConfigViewModel vmSource = popup.DataContext as InputConfigViewModel;
            popup.DataContext = null;
            if (vmSource != null)
            {
                vmSource.Reset();
            }
        }

        /// <summary>
        /// Chooses which output configuration tab is selected when the popup opens, based on the
        /// preview it belongs to.
        /// </summary>
        private void OnOutputConfigPopupOpened(object sender, EventArgs e)
        {
            Popup popup = sender as Popup;
            if (popup == null || popup.PlacementTarget == null)
            {
                return;
            }

            OutputVideoPreview ctrl = popup.PlacementTarget as OutputVideoPreview;
            if (ctrl == null)
            {
                ctrl = UiUtils.GetVisualParent<OutputVideoPreview>(popup.PlacementTarget);
            }

            if (ctrl == null)
            {
                return;
            }

            string ctrlTag = ctrl.Tag as string;
            if (string.IsNullOrEmpty(ctrlTag))
            {
                return;
            }

            TabControl tabCtrl = popup.FindName("OutputConfig_TabCntrl") as TabControl;
            if (tabCtrl == null)
            {
                return;
            }

            // In the HDMI-only case the loop does not stop early, so the last visible TabItem is
            // selected. The Tag is not used then, but it must still be non-empty to get this far.
            if (HasHdmiOnly)
            {
                for (int index = 0; index < tabCtrl.Items.Count; index++)
                {
                    TabItem item = tabCtrl.Items[index] as TabItem;
                    if (item != null &&
                        item.Visibility == System.Windows.Visibility.Visible)
                    {
                        tabCtrl.SelectedIndex = index;
                    }
                }
                return;
            }

            // Tag "A" selects tab 0 and "B" selects tab 1. Any other tag leaves the selection as
            // it was.
            if (ctrlTag == "A")
            {
                // A output
                tabCtrl.SelectedIndex = 0;
            }
            else if (ctrlTag == "B")
            {
                // B output
                tabCtrl.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Changes the case screen's workspace when one of the first two entries is chosen.
        /// </summary>
        private void OnCaseDisplayComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (combo == null)
            {
                return;
            }

            var selectedIndex = combo.SelectedIndex;
            // An index of -1, meaning no selection, gets past this check but matches no case, so
            // the workspace does not change.
            if (selectedIndex >= m_CaseDisplayWorkspaces.Count || m_CaseScreen == null)
            {
                return;
            }

            switch (combo.SelectedIndex)
            {
                case 0:
                case 1:
                    m_CaseScreen.Workspace = m_CaseDisplayWorkspaces[selectedIndex];
                    break;
            }
        }
    }
}
