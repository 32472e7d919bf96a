/*
 * Builds and maintains the per-folder part of the file browser: each folder shown gets an Expander
 * holding a ListBox of FileIconSource items, stacked in stackPanel1 and tracked in
 * _listOfExpanders. Sidebar entries are built into MediaCategory objects in CategoryCollection,
 * and the entry matching FolderName is selected. Context-menu handlers suppress or trim menus for
 * read-only, recording or paired-icon files. Renaming a folder moves the directory on disk, then
 * rebuilds its record in TheMotherList and repoints the list items at the moved files before
 * SyncMotherListItemAndCategory runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using static System.Extensions;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Localization;
using static Components.UI.Config.DirectoryProperties;

namespace Components.UI.FileBrowsers
{
    public partial class FileBrowser : ModalWindow, IDisposable
    {
        #region AddListBoxAndExpander

        /// <summary>
        /// Creates one ListBox inside one Expander and appends both to _listOfExpanders and
        /// stackPanel1, so the expander's position in that list matches the number in its name.
        /// </summary>
        private void AddListBoxAndExpander()
        {
            ListBox TempLBox = new ListBox();
            // The count is read before the expander is added, so the first pair is named lb0/exp0,
            // the second lb1/exp1, and so on.
            TempLBox.Name = "lb" + _listOfExpanders.Count.ToString();

            TempLBox.SelectedItem = null;
            TempLBox.PreviewMouseRightButtonDown += ListBoxMouseRightButtonDown;

            TempLBox.ItemContainerStyle = (Style)TheFileBrowser.Resources["ContainerStyle"];
            TempLBox.Focusable = true;

            TempLBox.IsSynchronizedWithCurrentItem = true;

            TempLBox.SelectionMode = _selectMode;

            TempLBox.IsSynchronizedWithCurrentItem = true;

            TempLBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ListBoxPreviewMouseLeftButtonDown);
            TempLBox.PreviewMouseDoubleClick += new MouseButtonEventHandler(ListBoxPreviewMouseDoubleClick);

            // Shift state is tracked in the shared bIsUsingShift field for the selection handlers,
            // set on key down and cleared on key up.
            TempLBox.PreviewKeyDown += (zender, i) =>
            {
                if (i.Key == Key.LeftShift || i.Key == Key.RightShift)
                {
                    bIsUsingShift = true;
                }
            };

            TempLBox.PreviewKeyUp += (zender, i) =>
            {
                if (i.Key == Key.LeftShift || i.Key == Key.RightShift)
                {
                    bIsUsingShift = false;
                }
            };

            // The inner ScrollViewer exists only after the template is applied, so touch scrolling
            // is wired on Loaded rather than at construction.
            TempLBox.Loaded += (ss, ee) =>
            {
                ScrollViewer scr = ControlsHelper.GetDescendantByType<ScrollViewer>((ListBox)ss);
                if (scr is not null)
                {
                    scr.CanContentScroll = true;
                    scr.PanningMode = PanningMode.VerticalOnly;
                    // Touch drags inside any list are forwarded to lstbx_TouchMove, which scrolls
                    // the outer scrollViewer1 instead.
                    scr.TouchMove += lstbx_TouchMove;
                    scr.IsManipulationEnabled = false;
                }
            };

            KeyboardNavigation.SetDirectionalNavigation(TempLBox, KeyboardNavigationMode.Continue);

            // The expander starts expanded but collapsed in layout, so it takes no space until
            // code elsewhere makes it visible.
            Expander TempExpander = new Expander();
            TempExpander.Name = "exp" + _listOfExpanders.Count.ToString();
            TempExpander.Content = TempLBox;
            TempExpander.Style = (Style)TheFileBrowser.Resources["ExpanderStyle"];
            TempExpander.FontSize = 13;
            TempExpander.IsExpanded = true;
            TempExpander.Visibility = Visibility.Collapsed;

            // A placeholder item is added first so it can be fetched by index 0 and given the
            // localized Rename header and the RenameFolder handler.
            TempExpander.ContextMenu = new ContextMenu();
            TempExpander.ContextMenu.Items.Add(new MenuItem());
            TempExpander.ContextMenuOpening += RenameFolder_ContextMenuOpening;

            TempExpander.GotKeyboardFocus += ExpanderGotKeyboardFocus;

            KeyboardNavigation.SetDirectionalNavigation(TempExpander, KeyboardNavigationMode.Continue);

            ((MenuItem)TempExpander.ContextMenu.Items.GetItemAt(0)).Header = LocalizedString.GetStringResource("RenameFolder");
            ((MenuItem)TempExpander.ContextMenu.Items.GetItemAt(0)).IsCheckable = false;

            (((MenuItem)TempExpander.ContextMenu.Items.GetItemAt(0)).Click) += RenameFolder;

            // The second item sits at index 1 and deletes the folder; the GetItemAt indexes rely
            // on this add order.
            TempExpander.ContextMenu.Items.Add(new MenuItem());
            ((MenuItem)TempExpander.ContextMenu.Items.GetItemAt(1)).Header = LocalizedString.GetStringResource("DeleteFolder");
            ((MenuItem)TempExpander.ContextMenu.Items.GetItemAt(1)).IsCheckable = false;

            (((MenuItem)TempExpander.ContextMenu.Items.GetItemAt(1)).Click) += RemoveFolder;

            this._listOfExpanders.Add(TempExpander);
            stackPanel1.Children.Add(TempExpander);
        }
        #endregion

        #region lstbx_TouchMove

        /// <summary>
        /// Scrolls the outer scrollViewer1 by the finger's vertical movement since the last
        /// TouchMove, kept in the diff field.
        /// </summary>
        private void lstbx_TouchMove(object sender, TouchEventArgs e)
        {
            var sp = scrollViewer1;

            if (sp is null)
            {
                return;
            }

            //Get the point that's currently being manipulated
            var tp = e.GetTouchPoint(sp);

            // A diff of zero means no earlier position is stored, so the first event only records
            // the point.
            if (diff != 0)
            {
                // Moving the finger up scrolls down: previous Y 200 and current Y 190 give change
                // 10, so the offset grows by 10. Steps of 35.5 or more, such as a new touch far
                // from the last one, are ignored.
                var change = diff - tp.Position.Y;
                if (change != 0 && change > -35.5 && change < 35.5)
                {
                    sp.ScrollToVerticalOffset(sp.VerticalOffset + change);
                }
            }
            diff = tp.Position.Y;
        }

        #endregion

        /// <summary>
        /// Adds one MediaLocation for cf.SideBarItemPath to mediaCategory, or to a new category
        /// titled from _dictCategoryHeaders when none is passed, keeping locations sorted by title
        /// with Recent entries kept ahead of the others.
        /// </summary>
        private void PopulateMediaLocations(MediaCategory mediaCategory, ShortcutType cat, CatTVINameFilesPerExpander cf)
        {
            var IsNewMediaCategoryCreated = false;
            var isNextTitleCreated = false;
            var IsTopRecentTitleCreated = false;

            if (IsNewMediaCategoryCreated = (mediaCategory is null))
            {
                mediaCategory = new MediaCategory { Title = _dictCategoryHeaders[cat], Type = cat };
            }

            // The path is appended to the shared _stringBuilder, and every later title, path and
            // match test reads the builder's whole contents.
            if (!string.IsNullOrEmpty(cf.SideBarItemPath))
            {
                _stringBuilder.Append(cf.SideBarItemPath);
            }
            else
            {
                _stringBuilder.Append(string.Empty);
            }

            MediaLocation ml = new MediaLocation { Type = cat };

            //To see when string is just a disk path
            if (_stringBuilder.ToString().Equals(System.IO.Path.GetPathRoot(_stringBuilder.ToString())))
            {
                ml.Title = _stringBuilder.ToString();
            }
            else if (_stringBuilder.ToString().FastEquals("Recent") && cat == ShortcutType.Captures)
            {
                ml.Title = "Recent";
            }
            else if (_stringBuilder.ToString().FastEquals("Recent") && cat == ShortcutType.Video)
            {
                ml.Title = "Recent";
            }
            else
            {
                // Otherwise the last non-empty segment is the title, so D:\Media\Trip\ becomes
                // Trip.
                ml.Title = _stringBuilder.ToString().Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries).Last();
                if (cat == ShortcutType.Captures || cat == ShortcutType.Video)
                {
                    // A Captures or Video folder directly under a folder named SessionName, such
                    // as ...\SessionName\Captures, is titled with SessionName instead.
                    var x = (cf.TheCat == ShortcutType.Captures) ?
                        (cf.SideBarItemPath.TrimEnd('\\').EndsWith(SessionName + "\\" + ShortcutType.Captures.ToString())) : false;
                    var y = (cf.TheCat == ShortcutType.Video) ?
                        cf.SideBarItemPath.TrimEnd('\\').EndsWith(SessionName + "\\" + ShortcutType.Video.ToString()) : false;
                    if (x || y)
                    {
                        ml.Title = SessionName;
                    }
                }
            }
            while (true)
            {
                ml.Path = _stringBuilder.ToString();

                if (mediaCategory.Locations.Any())
                {
                    // A Recent entry always goes to the front.
                    if (ml.Title.FastEquals("Recent"))
                    {
                        mediaCategory.Locations.Insert(0, ml);
                    }
                    else
                    {
                        // Counts entries until the first non-Recent title that sorts after the new
                        // one. With Recent, C:\ and Movies present, a new D:\ passes Recent and
                        // C:\ and stops at Movies, so it is inserted at index 2.
                        int index = 0;
                        foreach (MediaLocation item in mediaCategory.Locations)
                        {
                            if (item.Title.CompareTo(ml.Title) > 0 && !item.Title.FastEquals("Recent"))
                            {
                                break;
                            }
                            index++;
                        }
                        mediaCategory.Locations.Insert(index, ml);
                    }
                }
                else
                {
                    mediaCategory.Locations.Add(ml);
                }

                // A newly built category is added to CategoryCollection only if no category of the
                // same ShortcutType is already there, so each type appears once.
                var IsCatInCollection = CategoryCollection.Any(x => x.Type == mediaCategory.Type);

                if (IsNewMediaCategoryCreated && !IsCatInCollection && !isNextTitleCreated)
                {
                    CategoryCollection.Add(mediaCategory);
                }

                // FolderName matches with or without a trailing separator, and only a location in
                // CurrentCategory is selected.
                if (FolderName.Equals(_stringBuilder.ToString()) ||
                    _stringBuilder.ToString().Equals(
                    FolderName + Path.DirectorySeparatorChar
                    ))
                {
                    if (!isNextTitleCreated && !IsTopRecentTitleCreated && cat == CurrentCategory)
                    {
                        SelectMediaLocation(mediaCategory, ml, false);
                    }
                }

                // The loop ends here unless a pending top Recent entry still has to be built on a
                // further pass.
                if (isNextTitleCreated || !IsTopRecentTitleCreated)
                {
                    break;
                }

                //This would only happen if mediaCategory.Locations isn't enough to create MediaLocations from
                ml = new MediaLocation { Type = cat };
                ml.Title = cat == DirectoryProperties.ShortcutType.Captures ? "Recent" : "Recent";
                isNextTitleCreated = true;
            }
        }
        /// <summary>
        /// Hides the item's Rename... menu entry when its file is paired with a PNG icon of a file
        /// type marked dontAllowRename; a Filename that is null or empty cancels the menu
        /// altogether.
        /// </summary>
        void ListBoxItemContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender is ListBoxItem lb && lb.Content is FileIconSource fis)
            {
                var filepath = fis.Filename;
                if (string.IsNullOrEmpty(filepath))
                {
                    e.Handled = true;
                    return;
                }

                var ext = Path.GetExtension(filepath.ToLower());
                MenuItem nameMenuItem = null;
                // The menu lives on the "topgrid" StackPanel inside the item's template, reached
                // through the item's Border and ContentPresenter, and the entry is found by its
                // literal header Rename....
                DataTemplate theDataTemplate = lb.ContentTemplate;

                if (VisualTreeHelper.GetChild(lb, 0) is Border theBorder)
                {
                    if (theBorder.Child is ContentPresenter cp)
                    {
                        if (theDataTemplate.FindName("topgrid", cp) is StackPanel itemStackPanel)
                        {
                            var TempContent = itemStackPanel.ContextMenu;
                            if (TempContent != null && TempContent.Items.OfType<MenuItem>().Count() != 0)
                            {
                                if (TempContent.Items.Cast<MenuItem>().Any(mi => (mi.Header is String && mi.Header.Equals("Rename...")))) //Find Rename Menu             
                                {
                                    nameMenuItem = TempContent.Items.OfType<MenuItem>().FirstOrDefault(mi => (mi.Header is String && mi.Header.Equals("Rename...")));
                                }
                            }
                        }
                    }
                }

                if (nameMenuItem is not null && ListFileType is not null && ListFileType.Count > 0)
                {
                    // Only the first ListFileType entry that applies is checked; the loop breaks
                    // on it whether or not it hides the entry.
                    if (ext.Equals(".png") || ListFileType.Any(ft => ft.suffix.Equals(ext)))
                    {
                        foreach (FileType filetype in ListFileType)
                        {
                            if (filetype is not null)
                            {
                                if (filetype.suffix == ext)
                                {
                                    // For a data file such as clip.xyz whose type has pngicon and
                                    // dontAllowRename set, Rename is hidden only if clip.png
                                    // exists beside it.
                                    if (filetype.pngicon && File.Exists(Path.ChangeExtension(filepath, ".png")) && filetype.dontAllowRename)
                                    {
                                        nameMenuItem.Visibility = Visibility.Collapsed;
                                        return;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else if (ext.Equals(".png") && filetype.pngicon)
                                {
                                    // For the PNG itself, the check runs the other way: clip.png
                                    // hides Rename when a file with the type's suffix, such as
                                    // clip.xyz, exists.
                                    if (File.Exists(Path.ChangeExtension(filepath, filetype.suffix)) && filetype.dontAllowRename)
                                    {
                                        nameMenuItem.Visibility = Visibility.Collapsed;
                                        return;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A click on the empty panel clears the selection in every expander's ListBox, but only
        /// while _listOfSelectedItems holds something.
        /// </summary>
        void StackPanelMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_listOfSelectedItems.Count() != 0)
            {
                _listOfExpanders.ForEach(le =>
                {
                    ((ListBox)le.Content).SelectedItem = null;
                });
            }
        }

        /// <summary>
        /// Decides whether a context menu may open: setting e.Handled cancels it, leaving it unset
        /// lets it show.
        /// </summary>
        private void RenameFolder_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // On an expander header the folder menu is refused when the expander has no list or
            // any file in its list is read-only.
            if (e.Source is Expander)
            {
                if (((Expander)sender).Content is null ||
                    ((ListBox)((Expander)sender).Content).Items.Cast<FileIconSource>().ToList().Any(wbus =>
                    (new FileInfo(wbus.Filename).Attributes & FileAttributes.ReadOnly) != 0))
                {
                    e.Handled = true;
                    return;
                }
                e.Handled = false;
                return;
            }

            var FilePath = string.Empty;
            if (e.OriginalSource is TextBlock tb)
            {
                // From a TextBlock the path comes from the Tag of the images under the enclosing
                // topgrid StackPanel; if several are found, the last one visited wins.
                ControlsHelper.FindSpecificParentByNameAndDoAction<StackPanel>(tb, "topgrid", stackpanel =>
                {
                    ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<Image>(stackpanel, img =>
                    {
                        FilePath = (string)img.Tag;
                    });
                });
            }
            else if (e.OriginalSource is Image img)
            {
                FilePath = (string)img.Tag;
            }
            else
            {
                e.Handled = true;
                return;
            }

            // Menus are refused for items with no path, read-only files and items whose recording
            // indicator is visible.
            if (string.IsNullOrEmpty(FilePath))
            {
                e.Handled = true;
                return;
            }

            var finving = new FileInfo(FilePath);
            if (finving.IsReadOnly)
            {
                e.Handled = true;
                return;
            }

            if (e.OriginalSource is FrameworkElement f &&
                f.DataContext is FileIconSource FIS &&
                FIS.IsRecording == Visibility.Visible)
            {
                e.Handled = true;
                return;
            }

        }

        /// <summary>
        /// Shows a text popup above the expander prefilled with its header and, when the popup
        /// closes, renames the folder under the selected sidebar location to the typed name.
        /// </summary>
        private void RenameFolder(object sender, RoutedEventArgs e)
        {
            var exp = ((ContextMenu)((MenuItem)sender).Parent).PlacementTarget as Expander;

            var tbpp = new TextBoxPopup();
            // The allowed characters exclude path-invalid ones other than the null character, plus
            // '/', so a name cannot introduce another directory level.
            var invchrs = Path.GetInvalidPathChars().ToList();
            invchrs.Remove('\0');
            invchrs.Add('/');

            NetUtilities.InvokeIfNecessary(() =>
            {
                tbpp.txtbx.InvalidChars = new string(invchrs.ToArray());
            });

            tbpp.txtbx.Text = exp.Header as string;

            Popup pop = new Popup();
            tbpp.Tag = pop;
            pop.PlacementTarget = exp;
            pop.Child = tbpp;
            pop.Placement = PlacementMode.Top;
            pop.AllowsTransparency = true;
            pop.PopupAnimation = PopupAnimation.Scroll;
            // With StaysOpen false, clicking elsewhere closes the popup, and closing is what
            // commits the rename.
            pop.StaysOpen = false;
            pop.IsOpen = true;

            // The first Closed handler gives activation back to the main window; the second one
            // does the rename.
            pop.Closed += (ss, ee) =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Application.Current.MainWindow.Activate();
                }));
            };

            tbpp.txtbx.Focus();

            pop.Closed += (zender, ee) =>
            {
                // Escape still held at close cancels the rename, as does an empty name or no
                // selected location.
                if (Keyboard.IsKeyDown(Key.Escape))
                {
                    return;
                }

                if (string.IsNullOrEmpty(((TextBoxPopup)((Popup)zender).Child).txtbx.Text))
                {
                    return;
                }

                if (m_LastSelectedCategory?.SelectedLocation is null)
                {
                    return;
                }

                var SideBarItemPath = m_LastSelectedCategory.SelectedLocation.Path;
                // The folder's current path is rebuilt from the selected sidebar path and the
                // expander header, so the header must still hold the old name here.
                var srcDirPath = Path.Combine(SideBarItemPath, exp.Header as string);
                DirectoryInfo di = new DirectoryInfo(srcDirPath);
                // In case already being Renamed or Deleted

                if (Directory.Exists(srcDirPath) && (di.Attributes & FileAttributes.ReadOnly) == 0)
                {
                    var destDirPath = Path.Combine(SideBarItemPath, ((TextBoxPopup)((Popup)zender).Child).txtbx.Text);
                    if ((LookUpMotherListBySideBarItemPath != null) &&
                        LookUpMotherListBySideBarItemPath.Contains(SideBarItemPath))
                    {
                        // The record used is the one for SideBarItemPath whose category is
                        // CurrentCategory; nothing happens when the name is unchanged.
                        var Category = LookUpMotherListBySideBarItemPath[SideBarItemPath].FirstOrDefault(CCC => ((CCC.TheCat == CurrentCategory)));

                        //Only a changed path requires updating the MotherList
                        if ((Category != null) &&
                            (Category.TheFilesPerExpander != null) &&
                            (!srcDirPath.Equals(destDirPath)))
                        {
                            //To see if the file displayed in the filebrowser isn't read only
                            if (Category.TheFilesPerExpander[srcDirPath].ToList().TrueForAll(filePath => (new FileInfo(filePath).Attributes & FileAttributes.ReadOnly) == 0))
                            {
                                //Move the directory, then replace its entry in the MotherList

                                var cs = Category.TheCat;
                                var sidebaritempath = Category.SideBarItemPath;
                                var files = Category.TheFilesPerExpander[srcDirPath];

                                // A failed move for an I/O or access reason ends the rename
                                // quietly, before the header or any list is changed.
                                try
                                {
                                    Directory.Move(srcDirPath, destDirPath);
                                }
                                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                                {
                                    return;
                                }

                                //Rename Header in Expander
                                exp.Header = ((TextBoxPopup)((Popup)zender).Child).txtbx.Text;
                                // The old record is dropped and rebuilt below with a single
                                // expander keyed by the new folder path.
                                TheMotherList.TryRemove(Category);

                                Dictionary<string, string> NewFileLocation = new();

                                System.Text.StringBuilder strB = new();

                                // Maps each old file path to its moved path by file name, compared
                                // case-insensitively. strB is left holding the old path that
                                // matched, which becomes the key, so D:\Media\Trip\a.mp4 maps to
                                // D:\Media\Holiday\a.mp4.
                                Directory.GetFiles(destDirPath).ForEach(newFile =>
                                {
                                    if (files.Any(file =>
                                    {
                                        strB.Length = 0;
                                        return string.Equals(Path.GetFileName(strB.Append(file).ToString()), Path.GetFileName(newFile), StringComparison.OrdinalIgnoreCase);
                                    }))
                                    {
                                        NewFileLocation.Add(strB.ToString(), newFile);
                                    }
                                });

                                ConcurrentDictionary<string, HashSet<string>> FilesPerExpanderForMatch = new();
                                ControlsHelper.AddOrUpdate(FilesPerExpanderForMatch, destDirPath, new HashSet<string>(NewFileLocation.Values));

                                CatTVINameFilesPerExpander NewCatTVINameFilesPerExpanderForMatch = new()
                                {
                                    TheCat = cs,
                                    SideBarItemPath = sidebaritempath,
                                    TheFilesPerExpander = FilesPerExpanderForMatch,
                                };
                                NewCatTVINameFilesPerExpanderForMatch.AddFilePath(destDirPath);

                                TheMotherList.Add(NewCatTVINameFilesPerExpanderForMatch);

                                System.Text.StringBuilder sb = new(250);

                                // Repoints each list item from its old Filename to the moved file,
                                // so the shown items keep working after the move.
                                ControlsHelper.ForEach(NewFileLocation, filePath =>
                                {
                                    sb.Append(filePath.Value);

                                    FileIconSource FIS =
                                    ((CollectionView)((ListBox)exp.Content).Items).SourceCollection.
                                    Cast<FileIconSource>().
                                    FirstOrDefault(wbus => (wbus.Filename.Equals(filePath.Key)));

                                    if (FIS is not null)
                                    {
                                        FIS.Filename = sb.ToString();
                                    }

                                    sb.Length = 0;
                                });

                                //Update currentcategory for selected item, which might be the only selected one
                                SyncMotherListItemAndCategory();
                            }
                        }
                    }
                }
            };

        } // RenameFolder
    }
}
