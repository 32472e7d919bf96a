/*
 * Handles events for the replay main window. These cover the transition-speed menu on playlist
 * rows, the tags pane splitter and its expander toggle, restoring default row and column sizes,
 * menu rollover animations, display and monitor settings, playlist advertising and media sharing,
 * ejecting removable drives, and dragging clips onto tabs. The tags pane handlers share state:
 * m_TagsPaneRestorePos holds the height to return to, m_TagRowHeight is the default height they
 * compare against, and m_CancelTag lets a splitter double-click stop the tags list's next mouse-up
 * from activating a tag.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.FileBrowsers;
using Components.UI.Macros;
using Components.UI.PTZ;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.WindowedControls;
using FrameWork.Communication3.CLR;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using static Components.UI.Macros.ConfigurationManager;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, System.ComponentModel.INotifyPropertyChanged, Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd, Components.UI.Macros.IMacroVarsDatalink, System.IDisposable
    {
        /// <summary>
        /// Fills each speed entry of the context menu with a time text before it shows. The text is
        /// the row's default transition length times that entry's multiplier, formatted at the
        /// slider's frame rate. For example, a default length of 2 seconds and a Tag of 0.5 give 1
        /// second.
        /// </summary>
        private void OnTransitionSpeedContextMenuOpened(object sender, EventArgs e)
        {
            ContextMenu men = sender as ContextMenu;
            if (men == null)
                return;
            Button btn = men.PlacementTarget as Button;
            if (btn == null)
                return;
            // The row's PlayListItem is found through the DataGridCell that holds the button the
            // menu was placed on, so the menu must have been opened from a button inside a grid
            // cell.
            DataGridCell parent_datagridcell = UiUtils.GetVisualParent<DataGridCell>(btn);
            if (parent_datagridcell == null)
                return;
            PlayListItem one_playlist_item = parent_datagridcell.DataContext as PlayListItem;
            if (one_playlist_item == null)
                return;

            // The frame rate used for formatting comes from the TimeCodeSlider inside the button,
            // so the times match the slider's timecode display.
            TimeCodeSlider current_timer = UiUtils.GetVisualChild<TimeCodeSlider>(btn);
            if (current_timer == null)
                return;

            // Each MenuItem's Tag must hold its multiplier as text, and only header TextBlocks
            // tagged "transRate" get the computed time.
            foreach (UIElement one_item in men.Items.Cast<UIElement>())
            {
                try
                {
                    if (one_item != null && one_item is MenuItem)
                    {
                        MenuItem one_item_menu = one_item as MenuItem;
                        // A missing or unparsable Tag throws here, and the catch below ends the
                        // whole update, so later entries keep their old text.
                        double mult_value = FixedConvert.ToDouble(one_item_menu.Tag.ToString());
                        Grid grid_container = one_item_menu.Header as Grid;
                        if (grid_container != null)
                        {
                            foreach (UIElement one_text_element in grid_container.Children.Cast<UIElement>())
                            {
                                if (one_text_element != null && one_text_element is TextBlock)
                                {
                                    TextBlock one_text_element_textblock = one_text_element as TextBlock;
                                    if (one_text_element_textblock.Tag != null)
                                    {
                                        if (one_text_element_textblock.Tag.ToString() == "transRate")
                                            one_text_element_textblock.Text = TimeCodeUtilities.ConvertSecondsToString((one_playlist_item.TransitionDefaultLength * mult_value), current_timer.FrameRate);
                                    }
                                }
                            }
                        }
                    }

                }
                catch
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Opens the shared TransitionSpeedContextMenu resource with the clicked button as its
        /// placement target. OnTransitionSpeedContextMenuOpened and
        /// OnTransitionSpeedMenuItemClicked both depend on that target to find the row.
        /// </summary>
        private void OnTransitionRateButtonClick(object sender, RoutedEventArgs e)
        {
            Button current_transRate_btn = sender as Button;
            if (current_transRate_btn == null)
                return;

            ContextMenu TransitionSpeed_ContextMenu = TryFindResource("TransitionSpeedContextMenu") as ContextMenu;
            if (TransitionSpeed_ContextMenu != null)
            {
                TransitionSpeed_ContextMenu.PlacementTarget = current_transRate_btn;
                TransitionSpeed_ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Marks the left press on the transition slider as handled, so routed handlers further
        /// along the bubble route do not react to it unless they listen for handled events.
        /// </summary>
        private void OnTransitionRateSliderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TimeCodeSlider isTimeSlider = sender as TimeCodeSlider;
            if (isTimeSlider == null)
                return;
            e.Handled = true;
        }

        /// <summary>
        /// Applies the chosen speed to the row under the menu's button. The item's Tag is parsed
        /// into TransitionMultiplier, then the change is pushed through the playlist edit path and
        /// the shortcut mirror.
        /// </summary>
        private void OnTransitionSpeedMenuItemClicked(object sender, RoutedEventArgs e)
        {
            MenuItem transRateItem = sender as MenuItem;
            if (transRateItem == null)
                return;
            // The clicked item is walked up to its ContextMenu, whose PlacementTarget was set by
            // OnTransitionRateButtonClick, to reach the row's button and cell.
            ContextMenu transRate_contextMenu = UiUtils.GetVisualParent<ContextMenu>(transRateItem);
            if (transRate_contextMenu == null)
                return;
            Button transRatebtn = transRate_contextMenu.PlacementTarget as Button;
            if (transRatebtn == null)
                return;
            DataGridCell parent_datagridcell = UiUtils.GetVisualParent<DataGridCell>(transRatebtn);
            if (parent_datagridcell != null)
            {
                PlayListItem one_playlist_item = parent_datagridcell.DataContext as PlayListItem;
                if (one_playlist_item == null)
                    return;
                // The Slow, Medium and Fast items all read the multiplier from their own Tag. An
                // item with any other name leaves the multiplier unchanged, but the updates below
                // still run.
                if (transRateItem.Name == "SlowItemMenu")
                {
                    double multValue = FixedConvert.ToDouble(transRateItem.Tag.ToString());
                    one_playlist_item.TransitionMultiplier = multValue;
                }
                else if (transRateItem.Name == "MediumItemMenu")
                {
                    double multValue = FixedConvert.ToDouble(transRateItem.Tag.ToString());
                    one_playlist_item.TransitionMultiplier = multValue;
                }
                else if (transRateItem.Name == "FastItemMenu")
                {
                    double multValue = FixedConvert.ToDouble(transRateItem.Tag.ToString());
                    one_playlist_item.TransitionMultiplier = multValue;
                }
                // The grid for the currently active output is looked up, and its selection decides
                // how the change is committed.
                ReplayDataGrid datagrid = m_playlist_spreadsheets[m_main_model.ActiveOutput];
                if (datagrid == null)
                    return;
                // One entry is collected per selected cell, not per row, so selecting two cells of
                // the same row already counts as more than one.
                List<PlayListItem> selectedItems = new List<PlayListItem>();
                foreach (DataGridCellInfo cellInfo in datagrid.SelectedCells)
                    selectedItems.Add(cellInfo.Item as PlayListItem);
                // With several cells selected, the edit is committed as a grid-wide cell edit.
                // Otherwise it goes through the single-item timing update, keyed on
                // TransitionDuration.
                if (selectedItems.Count > 1)
                    OnPlaylistDataGridCellEditEnded(datagrid, string.Empty);
                else
                    OnTimeSetByUser_Playlist(sender, @"TransitionDuration", string.Empty, string.Empty);
                // Mirrors the multiplier change to the shortcut system for this item, passing -1
                // and false.
                SpoofDataGridItemShortcut(one_playlist_item, -1, @"TransitionMultiplier", false);
            }
        }

        /// <summary>
        /// Activates the tag under the mouse when the tags list is clicked. Tagging is first
        /// switched on at the control surface if it is off.
        /// </summary>
        void OnTagsViewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A pending m_CancelTag, set when the splitter was double-clicked while the pane was
            // collapsed, swallows exactly one mouse-up and is then cleared. Editing in the list
            // also suppresses activation.
            if (TagsView.IsEditing || m_CancelTag)
            {
                m_CancelTag = false;
                return;
            }
            ListView isListView = sender as ListView;
            if (isListView != null)
            {
                // The item is found by hit-testing the window at the mouse position rather than
                // from the sender. So the click has to land over an actual ListViewItem.
                ListViewItem lvi = UiUtils.GetVisualParentFromPoint<ListViewItem>(this, e.GetPosition(this));
                if (lvi != null)
                {
                    TagItem lvi_content = lvi.Content as TagItem;
                    if (lvi_content == null) return;
                    int content_id = lvi_content.ID;
                    // IDs outside 0 through m_current_tag.Count are ignored.
                    if (content_id < 0 || content_id > m_current_tag.Count) return;
                    if (!m_controller_main.ControlSurface.IsTagging)
                        m_controller_main.ControlSurface.IsTagging = true;
                    ActivateTag(content_id);
                }
            }
        }

        //if double clicked on grid spliter restore to its original state
        private void OnRestoreTagsDefaultRows(object sender, MouseButtonEventArgs e)
        {
            GridSplitter senderGridSplitter = sender as GridSplitter;
            if (senderGridSplitter == null)
                return;
            // When the row sits at its minimum height, m_CancelTag is set so the mouse-up that
            // follows this double-click is not taken as a tag activation by
            // OnTagsViewMouseLeftButtonUp.
            if (TagsExpanderRow.Height.Value == TagsExpanderRow.MinHeight)
                m_CancelTag = true;
            // Only a splitter whose first ToggleButton child has a name ending in "btn" is
            // restored. The toggle is checked, which runs OnTagsExpanderButtonChecked, and then
            // the row height is forced to the default m_TagRowHeight.
            if (UiUtils.GetVisualChild<ToggleButton>(senderGridSplitter) is ToggleButton visChildToggleBtn)
            if (visChildToggleBtn != null && visChildToggleBtn.Name.EndsWith(@"btn"))
                {
                    if (visChildToggleBtn.IsChecked != true)
                        visChildToggleBtn.IsChecked = true;

                    // The default height is also stored as the restore position, so a later
                    // collapse and expand returns to it. Marking the event handled keeps the
                    // double-click from going further.
                    TagsExpanderRow.Height = m_TagRowHeight;
                    m_TagsPaneRestorePos = TagsExpanderRow.Height;

                    e.Handled=true;
                    return;
                }
        }

        /// <summary>
        /// Keeps the expander toggle in step with where the user dropped the tags splitter, and
        /// records a new restore height when the pane was left open.
        /// </summary>
        private void OnTagsGridSplitterDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            GridSplitter senderGridSplitter = sender as GridSplitter;
            if (senderGridSplitter == null)
                return;
            if (UiUtils.GetVisualChild<ToggleButton>(senderGridSplitter) is ToggleButton visChildToggleBtn)
            if (visChildToggleBtn != null && visChildToggleBtn.Name.EndsWith("btn"))
            {
                    // The toggle state and the grid visibility are read before any change, because
                    // setting IsChecked below fires the checked or unchecked handler, which can
                    // change both.
                    bool isChecked = visChildToggleBtn.IsChecked.GetValueOrDefault();
                    bool isCollapsed = Tags_grid.Visibility == Visibility.Collapsed;
                    // Dragging down to the minimum height counts as collapsing, so an open,
                    // visible pane gets its toggle unchecked.
                    if (TagsExpanderRow.Height.Value == TagsExpanderRow.MinHeight)
                    {
                        if (isChecked && !isCollapsed)
                            visChildToggleBtn.IsChecked = !isChecked;
                    }
                    else
                    {
                        // An open pane dragged below the default height is collapsed instead of
                        // kept small. For example, with a default of 200 a drop at 150 unchecks
                        // the toggle, while a drop at 250 is kept and stored as the restore
                        // height.
                        if (isChecked && !isCollapsed)
                        {
                            if (TagsExpanderRow.Height.Value < m_TagRowHeight.Value)
                            {
                                visChildToggleBtn.IsChecked = false;
                                return;
                            }
                        }
                        // The new height is saved before IsChecked is set, so the checked handler
                        // restores to this height rather than an older one.
                        m_TagsPaneRestorePos = TagsExpanderRow.Height;
                        visChildToggleBtn.IsChecked = true;
                        // When the tagging flag tested here is false, the splitter is then snapped
                        // to the default pixel position.
                        if (!EnableTagging2023)
                            SnapTagsGridSpitterToDefaultPixels();
                    }
            }
        }

        //if double clicked on the column grid spliter restore the default widths
        private void OnRestorePreviewsGridSplitter(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the column splitter puts both preview columns back to the widths
            // stored in m_DefaultPreviewGridPositions.
            Monitoring.ColumnDefinitions[0].Width = m_DefaultPreviewGridPositions[0];
            Monitoring.ColumnDefinitions[1].Width = m_DefaultPreviewGridPositions[1];
        }

        private void RestoreToDefaultRows(object sender, MouseButtonEventArgs e)
        {
            // Resets rows 1 to 4 of ReplayMainGrid to m_defaultPane_rows. A splitter whose Tag is
            // some other Grid is ignored. A splitter with no Grid in its Tag still resets the main
            // grid.
            GridSplitter senderGridSplitter = sender as GridSplitter;
            if (senderGridSplitter?.Tag is Grid grid && grid != ReplayMainGrid)
                return;
            ReplayMainGrid.RowDefinitions[1].Height = m_defaultPane_rows[0];
            ReplayMainGrid.RowDefinitions[2].Height = m_defaultPane_rows[1];
            ReplayMainGrid.RowDefinitions[3].Height = m_defaultPane_rows[2];
            ReplayMainGrid.RowDefinitions[4].Height = m_defaultPane_rows[3];
            // The tags expander toggle is unchecked after the reset, which collapses the tags pane
            // through OnTagsExpanderButtonUnchecked.
            if (UiUtils.GetVisualChild<ToggleButton>(Tags_GridSplitter) is ToggleButton visChildToggleBtn)
            if (visChildToggleBtn != null && visChildToggleBtn.Name.EndsWith("btn") && visChildToggleBtn.IsChecked == true)
                {
                    visChildToggleBtn.IsChecked = false;
                }
            // UpdateLayout forces a layout pass so the new row heights take effect at once.
            UpdateLayout();
        }

        /// <summary>
        /// Shows the tags grid and sizes its row. In the docked cases it returns to the saved
        /// height. When the pane lives in the tags workspace instead, the row shrinks to zero.
        /// </summary>
        private void OnTagsExpanderButtonChecked(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton Tags_toggleBtn)
            {
                Tags_grid.Visibility = Visibility.Visible;
                // The row is sized here only when the workspace feature is off, the pane is hosted
                // in TagsWrapper, or the input tags menu is checked. Otherwise the pane is shown
                // elsewhere and its row takes no space.
                if (!m_EnableTagsWorkspace || TagsPaneGrid.Parent == TagsWrapper || m_inputTagsMenu.IsChecked)
                {
                    TagsExpanderRow.MinHeight = 26;
                    TagsExpanderRow.Height = m_TagsPaneRestorePos;
                    // A saved height below the default, such as one left over from a collapse, is
                    // replaced by the default rows.
                    if (TagsExpanderRow.Height.Value < m_TagRowHeight.Value)
                        RestoreToTagsDefaultRows();
                }
                else
                {
                    TagsExpanderRow.MinHeight = 0;
                    TagsExpanderRow.Height = new System.Windows.GridLength(0, GridUnitType.Star);
                }
                // Reports the panel as shown to the shortcut system so the toggle-tags-panel state
                // matches the UI.
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("toggle-tags-panel", true);
            }
        }

        private void OnLogoMouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void OnLogoMouseEnter(object sender, MouseEventArgs e)
        {
        }


        /// <summary>
        /// Starts the menu rollover-enter animation after stopping the exit one, so the two
        /// storyboards do not run against each other.
        /// </summary>
        public virtual void OnMenuMouseEnter(object sender, MouseEventArgs e)
        {
            Storyboard storyboard = ((Storyboard)FindResource("Menu_Rollover_Enter"));
            Storyboard storyboard2 = ((Storyboard)FindResource("Menu_Rollover_Exit"));
            if (storyboard2 != null)
                storyboard2.Stop();
            if (storyboard == null)
                return;
            storyboard.Begin();
        }

        public virtual void OnMenuMouseLeave(object sender, MouseEventArgs e)
        {
            // The exit animation runs only while IsPlaying is false. During playback the menu
            // keeps its rollover state when the mouse leaves.
            if (!IsPlaying)
            {
                Storyboard storyboard = ((Storyboard)FindResource("Menu_Rollover_Enter"));
                Storyboard storyboard2 = ((Storyboard)FindResource("Menu_Rollover_Exit"));
                if (storyboard != null)
                    storyboard.Stop();
                if (storyboard2 == null)
                    return;
                storyboard2.Begin();
            }
        }

        /// <summary>
        /// Collapses the tags pane, or refuses to when the pane is hosted in the tags workspace.
        /// </summary>
        private void OnTagsExpanderButtonUnchecked(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton Tags_toggleBtn)
            {
                if (m_EnableTagsWorkspace && TagsPaneGrid.Parent != TagsWrapper && !m_inputTagsMenu.IsChecked)
                {
                    // put the toggle back to checked if not in tags wrapper
                    e.Handled = true;
                    // The Checked handler is detached while the toggle is re-checked, so forcing
                    // it back does not rerun the sizing and shortcut logic in
                    // OnTagsExpanderButtonChecked.
                    Tags_toggleBtn.Checked -= OnTagsExpanderButtonChecked;
                    Tags_toggleBtn.IsChecked = true;
                    Tags_toggleBtn.Checked += OnTagsExpanderButtonChecked;
                }
                else
                {
                    // Hides the grid, shrinks the row to its MinHeight and reports the panel as
                    // hidden to the shortcut system.
                    Tags_grid.Visibility = Visibility.Collapsed;
                    // The current height becomes the restore position only when the stored one is
                    // below the default height. A good stored height such as 250 is kept across
                    // the collapse.
                    if (m_TagsPaneRestorePos.Value < m_TagRowHeight.Value)
                        m_TagsPaneRestorePos = TagsExpanderRow.Height;
                    TagsExpanderRow.Height = new System.Windows.GridLength(TagsExpanderRow.MinHeight);
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("toggle-tags-panel", false);
                }
            }
        }

        /// <summary>
        /// Clears m_CancelTag at the start of every drag, and saves the current height as the
        /// restore position unless the row is already at its minimum.
        /// </summary>
        private void OnTagsGridSplitterDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            m_CancelTag = false;//inactive at each start of the dragging action
            if (TagsExpanderRow.Height.Value != TagsExpanderRow.MinHeight)
            {
                m_TagsPaneRestorePos = TagsExpanderRow.Height;
            }
        }

        /// <summary>
        /// The checkbox Tag holds the index into m_displayController. A null Tag converts to 0, and
        /// an unset IsChecked counts as disabling the display.
        /// </summary>
        private void OnConnectionDisplayCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            CheckBox current_display_checkbox = sender as CheckBox;
            if (current_display_checkbox == null)
                return;
            int display_index = System.Convert.ToInt32(current_display_checkbox.Tag);
            m_displayController[display_index].EnableDisplay(current_display_checkbox.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// Applies the resolution and frequency of the selected DisplayMode to the Display object
        /// held in the combo box Tag. Selection changes are ignored while
        /// m_lockMonitorResolutionChanged is set.
        /// </summary>
        private void OnMonitorResolutionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_lockMonitorResolutionChanged)
                return;
            ComboBox current_resolution_ComboBox = sender as ComboBox;
            if (current_resolution_ComboBox == null)
                return;
            // The selected ComboBoxItem must carry a DisplayMode in its Tag. A placeholder item
            // without one leaves the monitor unchanged.
            object subitem_tag = (current_resolution_ComboBox.SelectedItem as ComboBoxItem)?.Tag;
            if (!(subitem_tag is Framework.UI.Graphics.DisplayMode))
                return;
            Framework.UI.Graphics.Display display = current_resolution_ComboBox.Tag as Framework.UI.Graphics.Display;
            if (display != null && current_resolution_ComboBox.SelectedItem != null)
                if (subitem_tag is Framework.UI.Graphics.DisplayMode)
                {
                    Framework.UI.Graphics.DisplayMode displayMode = (Framework.UI.Graphics.DisplayMode)subitem_tag;
                    Components.UI.VideoControls.ScreenUtilities.SetMonitorFrequencyAndResolution(display, displayMode.Width, displayMode.Height, displayMode.Frequency);
                }
        }

        private void OnAdvertisePlaylistsChecked(object sender, RoutedEventArgs e)
        {
            // Sends an XML message made of a single empty start element to UI:mdns_advertiser. The
            // unchecked handler below sends a stop element to the same target.
            Xml settings = new Xml(new System.Xml.Linq.XElement(@"start").ToString());
            settings.Send(@"UI:mdns_advertiser");
        }

        private void OnAdvertisePlaylistsUnChecked(object sender, RoutedEventArgs e)
        {
            Xml settings = new Xml(new System.Xml.Linq.XElement(@"stop").ToString());
            settings.Send(@"UI:mdns_advertiser");
        }

        /// <summary>
        /// Shares the media folders once the user accepts a warning. If the warning is declined,
        /// every share is removed and the menu item is unchecked again.
        /// </summary>
        private void OnShareMediaFolderChecked(object sender, RoutedEventArgs e)
        {
            MenuItem shareMenuItem = sender as MenuItem;
            if (shareMenuItem != null)
            {
                if (shareMenuItem.IsChecked)
                {
                    Window mainW = Application.Current.MainWindow;
                    WarningDialogModel dialog = null;
                    try
                    {
                        // The dialog is shown only when the main window has a width. Before that,
                        // or if opening the dialog throws InvalidOperationException, a model that
                        // already has DialogResult true is used, so sharing goes ahead without a
                        // prompt.
                        if (Application.Current.MainWindow.ActualWidth > 0)
                            dialog = (WarningDialogModel)DialogModel.OpenDialog(new WarningDialogModel(@"Warning",
                            @"Large file transfers consume significant system resources, and may result in dropped frames or other issues if performed during live production.  See the User Guide for more detail.", @"OK"), Application.Current.MainWindow);
                        else
                            dialog = new WarningDialogModel(@"", @"", @"OK") { DialogResult = true };
                    }
                    catch (InvalidOperationException)
                    {
                        dialog = new WarningDialogModel(@"", @"", @"OK") { DialogResult = true };
                    }
                    if (dialog != null)
                    {
                        if (dialog.DialogResult == false)
                        {
                            App.UnshareAll();
                            shareMenuItem.IsChecked = false;
                        }
                        else
                        {
                            // Sessions, clips, stills and audio are shared from their share
                            // directories. The frame buffer uses its first directory. Each one
                            // goes under its own share-name constant.
                            App.SharePath(Components.UI.Config.DirectoryProperties.GetShareDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.SESSIONS), SESSIONS_SHARE_NAME, false);
                            App.SharePath(Components.UI.Config.DirectoryProperties.GetShareDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.CLIPS), CLIPS_SHARE_NAME, false);
                            App.SharePath(Components.UI.Config.DirectoryProperties.GetShareDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.STILLS), STILLS_SHARE_NAME, false);
                            App.SharePath(Components.UI.Config.DirectoryProperties.GetShareDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.AUDIO), AUDIO_SHARE_NAME, false);
                            App.SharePath(Components.UI.Config.DirectoryProperties.GetFirstDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.FRAME_BUFFER), FRAME_BUFFER_SHARE_NAME, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every share whenever the menu item is unchecked and keeps the item unchecked.
        /// </summary>
        private void OnShareMediaFolderUnchecked(object sender, RoutedEventArgs e)
        {
            MenuItem shareMenuItem = sender as MenuItem;
            if (sender is MenuItem)
            {
                App.UnshareAll();
            }
            shareMenuItem.IsChecked = false;
        }

        /// <summary>
        /// Rebuilds the Eject submenu each time the mouse enters it. The submenu lists removable
        /// drives, leaving out the application's drive and the system drive.
        /// </summary>
        private void OnEjectMenuMouseEnter(object sender, MouseEventArgs e)
        {
            MenuItem eject_menu = sender as MenuItem;
            if (eject_menu == null || eject_menu.Name != @"Eject")
                return;
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            eject_menu.Items.Clear();
            // The drive names are matched by substring. For example, with the application on D:\
            // and a system drive of C:, a removable E:\ is listed as its volume label followed by
            // "(E:\)", while D:\ and C:\ are skipped.
            string boot_drive = System.Environment.GetEnvironmentVariable("SystemDrive");
            string current_drive = new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Root.ToString();
            foreach (DriveInfo d in allDrives)
            {
                if (d.DriveType == DriveType.Removable && !d.Name.Contains(current_drive) && !d.Name.Contains(boot_drive))
                {
                    // Reading VolumeLabel on a drive that is not ready throws, so such a drive is
                    // left out of the list.
                    try
                    {
                        MenuItem removable_item = new MenuItem
                        {
                            Header = d.VolumeLabel + @" (" + d.Name + @")",
                            Tag = d.Name
                        };
                        eject_menu.Items.Add(removable_item);
                    }
                    catch { }
                }
            }
            // When no drive qualifies, one localized placeholder item is added. Its null Tag makes
            // OnEjectDriveClicked do nothing when it is clicked.
            if (eject_menu.Items.Count < 1)
            {
                MenuItem removable_item = new MenuItem
                {
                    Header = LocalizedString.GetStringResource(@"NoDrivesToEject"),
                    Tag = null
                };
                eject_menu.Items.Add(removable_item);
            }
        }

        /// <summary>
        /// Ejects the drive named in the clicked item's Tag by running RemoveDrive.exe hidden and
        /// waiting for it on the calling thread, then reports the result as a notification.
        /// </summary>
        private void OnEjectDriveClicked(object sender, RoutedEventArgs e)
        {
            MenuItem selected_drive = e.Source as MenuItem;
            if (selected_drive == null)
                return;
            string drive_name = selected_drive.Tag as string;
            if (!string.IsNullOrEmpty(drive_name))
            {
                // The tool is looked for first in the current working directory. Then it is looked
                // for under Utilities and cmd beside the executable, and last in a path relative
                // to the executable's directory. The last path is used even if that file does not
                // exist.
                string strBase = "C:\\";
                System.IO.DirectoryInfo exeDirInfo = new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                if (exeDirInfo != null)
                    strBase = exeDirInfo.FullName + "\\";
                string command_line_tool = @"RemoveDrive.exe";
                if (!File.Exists(command_line_tool))
                    command_line_tool = strBase + @"Utilities\RemoveDrive.exe";
                if (!File.Exists(command_line_tool))
                    command_line_tool = strBase + @"cmd\RemoveDrive.exe";
                if (!File.Exists(command_line_tool))
                    command_line_tool = strBase + @"..\..\Common\Bin\Debug\Utilities\RemoveDrive.exe";
                // The wait cursor covers the synchronous wait below. It is cleared once either
                // notification has been posted.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                // The backslashes are stripped from the drive name, so E:\ is passed to the tool
                // as E:.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    Arguments = drive_name.Replace("\\", ""),
                    FileName = command_line_tool
                };
                Process outputProcess = null;
                try
                {
                    outputProcess = Process.Start(startInfo);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                }
                // Only a process that started is waited on. A failure to launch throws
                // Win32Exception, which leaves the process null.
                if (outputProcess != null)
                    if (!outputProcess.HasExited)
                        outputProcess.WaitForExit();
                // Only an exit code of 0 counts as success. A process that never started counts as
                // -1, so it is reported as an error.
                if ((outputProcess?.ExitCode ?? -1) == 0)
                    NotificationSystem.Instance.AddMessage(@"Your external device can now be safely removed from the system.", Components.UI.Config.PriorityLevel.INFO);
                else
                    NotificationSystem.Instance.AddMessage(@"Your external device could not be ejected.  Please check that it is not in use.", Components.UI.Config.PriorityLevel.ERROR);
                    // This statement sits after the whole if/else, so the cursor is reset after a
                    // success or a failure.
                    System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Hides the universal text error border when its combo box loses focus.
        /// </summary>
        private void OnUniversalTextLostFocus(object sender, RoutedEventArgs e)
        {
            ComboBox universalTextComboBox = sender as ComboBox;
            if (universalTextComboBox == null)
                return;
            UniversalTextBoxErrorBorder.Visibility = System.Windows.Visibility.Collapsed;
        }



        /// <summary>
        /// Escape on a preset button closes the transition popup and consumes the key.
        /// </summary>
        private void OnPresetButtonKeyDown(object sender, KeyEventArgs e)
        {
            Button presetBtn = sender as Button;
            if (presetBtn == null)
                return;
            if (e.Key == Key.Escape)
            {
                Transition_popup.IsOpen = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens the input configuration popup for the last input, index m_no_inputs minus 1. The
        /// offsets and placement rectangle are reset so the popup centres on the main grid
        /// regardless of where it was last shown.
        /// </summary>
        private void OnFailSafeCamConfigClicked(object sender, RoutedEventArgs e)
        {
            MenuItem senderItem = sender as MenuItem;
            if (senderItem == null || m_InputConfigPopup == null)
                return;
            SetupInputConfigPopupDataContext(m_InputConfigPopup, m_no_inputs - 1);
            m_InputConfigPopup.VerticalOffset = 0;
            m_InputConfigPopup.HorizontalOffset = 0;
            m_InputConfigPopup.PlacementRectangle = Rect.Empty;
            m_InputConfigPopup.PlacementTarget = this.ReplayMainGrid;
            m_InputConfigPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
            m_InputConfigPopup.IsOpen = true;
        }

        private void OnDualModeViewClick(object sender, RoutedEventArgs e)
        {
            MenuItem senderItem = sender as MenuItem;
            if (senderItem == null)
                return;
            SetDualDisplayMode();
        }

        /// <summary>
        /// Remembers the selected clips tab index and raises the data grid's z-order only for tabs
        /// whose content is a PlaylistModel.
        /// </summary>
        private void OnSpreadSheetTabMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TabItem taskPane = sender as TabItem;
            if (taskPane == null)
                return;
            m_LastActiveClipsTab = ClipsTab.SelectedIndex;
            bool should_activate = (taskPane.Content is PlaylistModel) ? true : false;
            SetDatagridZIndex(should_activate);
        }

        /// <summary>
        /// While something is dragged over a tab, drop checking is passed to the clips or playlist
        /// grid of the active output. The choice depends on whether the tab holds a ClipsModel.
        /// </summary>
        void OnTabItemDragOver(object sender, DragEventArgs e)
        {
            TabItem tabItem = sender as TabItem;
            if (tabItem == null)
                return;

            ReplayDataGrid one_ListView = null;
            if (tabItem.Content is ClipsModel)
                one_ListView = m_clip_spreadsheets[m_main_model.ActiveOutput];
            else
                one_ListView = m_playlist_spreadsheets[m_main_model.ActiveOutput];
            if (one_ListView == null)
                return;
            one_ListView.CheckDropTarget(this, e);
        }

        /// <summary>
        /// Accepts ReplayDataGrid drag data dropped on a tab and transfers it into that tab's clips
        /// or playlist model.
        /// </summary>
        void OnTabItemDrop(object sender, DragEventArgs e)
        {
            TabItem tabItem = sender as TabItem;
            if (tabItem == null)
                return;
            // The effect is set to None and the event marked handled before any checks, so every
            // early return rejects the drop.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            if (!e.Data.GetDataPresent(ReplayDataGrid.DragDropData.Name))
                return;
            ReplayDataGrid.DragDropData icache = e.Data.GetData(ReplayDataGrid.DragDropData.Name) as ReplayDataGrid.DragDropData;
            if (icache == null)
                return;
            ReplayDataGrid one_ListView = null;
            dynamic target_model = null;
            int tab_index = -1;
            TabControl isTabControl= UiUtils.GetVisualParent<TabControl>(tabItem);
            if (isTabControl != null )
            {
                // The tab index is the position of the tab's content model in the TabControl
                // items. The same index is used into m_main_model.Clips or Playlists, so both
                // lists must stay in the same order.
                tab_index = isTabControl.Items.IndexOf(tabItem.Content);
                if (tab_index < 0 || tab_index >= isTabControl.Items.Count)
                    return;
                if (tabItem.Content is ClipsModel)
                {
                    one_ListView = m_clip_spreadsheets[m_main_model.ActiveOutput];
                    target_model = m_main_model.Clips[tab_index];
                    // The drop is mirrored to the shortcut system before the data is transferred.
                    AddClipsToTabShortcut(tab_index, one_ListView.IsPlaylist, icache);
                }
                else if (tabItem.Content is PlaylistModel)
                {
                    one_ListView = m_playlist_spreadsheets[m_main_model.ActiveOutput];
                    target_model = m_main_model.Playlists[tab_index];
                    AddClipsToTabShortcut(tab_index, one_ListView.IsPlaylist, icache);
                }
            }
            // A TabControl is required before any target model is chosen. A tab outside one
            // accepts nothing.
            if (one_ListView != null && target_model != null)
            {
                one_ListView.TransferData(icache, null, target_model, false);
            }    
            // After the transfer, the undo and redo stacks of the target model are cleared, so a
            // drop cannot be partly undone.
            if (target_model is ClipsModel)
            {
                if (target_model is ClipsModel model)
                {
                    model.UndoStack.Clear();
                    model.RedoStack.Clear();
                }
            }
            else
            {
                if (target_model is PlaylistModel model)
                {
                    model.UndoStack.Clear();
                    model.RedoStack.Clear();
                }
            }
        }

        /// <summary>
        /// Dragging over a repeat button runs its click handler with null arguments, so
        /// OnRepeatButtonClick must accept a null event.
        /// </summary>
        void OnRepeatButtonDragEnter(object sender, DragEventArgs e)
        {
            RepeatButton tabDown = sender as RepeatButton;
            if (tabDown != null)
            {
                OnRepeatButtonClick(tabDown, null);
            }
        }

        private void OnShowAnglePreviewClicked(object sender, RoutedEventArgs e)
        {
            ShowAnglePreviews();
        }

        /// <summary>
        /// Imports tags from the file path carried in the shortcut's Value. When the tagging flag
        /// tested here is set, tag highlighting is then refreshed.
        /// </summary>
        private void OnImportShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            if (e == null)
                return;
            m_controller_main.Ops.ReadTagsFromFile(e.Value as string);
            if (EnableTagging2023)
                SetTagsHighlighting();
        }

    }
}
