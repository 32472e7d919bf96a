/*
 * A WPF control that shows a drop-down menu of recently used files under one header, where the
 * user can pick a file, browse for a new one or choose extra text entries. Setting SelectedFile
 * puts the file's name or EmptyText in the header and raises FileChanged. AddItem keeps the list
 * capped by last-use time and reports removals through RecentFileRemoved. SetItem reuses a
 * matching entry or hands the path to AddItem, and the browse handlers pass their result to
 * SetItem, so every route ends in the same selection and RecentFileChanged notifications.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Components.UI.Holoset.Models;
using System.Collections.Generic;
using Components.UI.Config;
using System.IO;
using Components.UI.Controls;
using Components.UI.FileBrowsers;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.Holoset.Helpers;
using Components.UI.WindowedControls;
using MessageBox = System.Windows.MessageBox;

namespace Components.UI.Holoset
{
    public partial class FileBrowseComboControl
    {
        #region Conctructors

        public FileBrowseComboControl()
        {
            // Sets the default cap of ten recent entries for AddItem to keep.
            RecentFilesCount = 10;
            InitializeComponent();
        }

        #endregion

        #region Events

        public event EventHandler FileChanged;

        #endregion

        #region Properties

        public DirectoryProperties.ShortcutType  Category  { get; set; }
        public DirectoryProperties.ShortcutType  CorrespondingCategory  { get; set; }

        /// <summary>
        /// The registered default, "Select", is what the header shows when no file is selected.
        /// </summary>
        public static DependencyProperty EmptyTextProperty =
            DependencyProperty.Register("EmptyText", typeof(string), typeof(FileBrowseComboControl), new PropertyMetadata("Select"));

        public string EmptyText
        {
            get { return (string)GetValue(EmptyTextProperty); }
            set { SetValue(EmptyTextProperty, value); }
        }


        public int RecentFilesCount { get; set; }

        private string _selectedFile;

        public string SelectedFile
        {
            get
            {
                return _selectedFile;
            }
            set
            {
                // Assigning the same path again changes nothing and raises no FileChanged.
                if (_selectedFile == value)
                {
                    return;
                }

                _selectedFile = value;
                // Only the file name part is shown; for example, "C:\data\a.txt" shows as "a.txt".
                menuItem.Header = value == null ? EmptyText : System.IO.Path.GetFileName(value);
                if (FileChanged != null) FileChanged(this, new EventArgs());
            }
        }

        public event EventHandler<RecentFileEventArgs> RecentFileChanged;
        public event EventHandler<RecentFileEventArgs> RecentFileRemoved;

        public class RecentFileEventArgs : EventArgs
        {
            public RecentFileEventArgs(RecentFile file)
            {
                File = file;
            }

            public RecentFile File { get; set; }
        }

        #endregion

        #region Public methods

        public MenuItem AddItem(string path)
        {
            return AddItem(path, DateTime.Now, true);
        }

        public MenuItem AddItem(string path, DateTime lastUse, bool select = false)
        {
            if (String.IsNullOrEmpty(path))
            {
                return null;
            }

            // Only menu items tagged with a RecentFile are counted, so separators and entries from
            // InsertMenuItem never count toward the cap or get removed. Sorting ascending by
            // LastUse makes First the oldest entry.
            var filteredItems = menuItem.Items.Cast<object>().Where(x => x is MenuItem && (x as MenuItem).Tag is RecentFile).
                Cast<MenuItem>().OrderBy(x => (x.Tag as RecentFile).LastUse).ToArray();
            // When the list is full, the least recently used entry is dropped before the new one
            // goes in, so the count never goes above RecentFilesCount; a count of zero or less
            // still drops one entry each time one is listed.
            if (filteredItems.Length > 0 && filteredItems.Length >= RecentFilesCount)
            {
                var item = filteredItems.First();
                menuItem.Items.Remove(item);

                if (RecentFileRemoved != null)
                    RecentFileRemoved(this, new RecentFileEventArgs(item.Tag as RecentFile));
            }

            // With exactly two items already in the menu, a separator goes between them before the
            // new file is placed on top.
            if (menuItem.Items.Count == 2)
            {
                menuItem.Items.Insert(1, new Separator());
            }

            var i = new MenuItem
            {
                Header = System.IO.Path.GetFileName(path),
                Tag = new RecentFile(path) { LastUse = lastUse }
            };

            // Clicking refreshes LastUse so the entry moves away from the front of the eviction
            // order. The event carries a new RecentFile built from the path, not the tagged
            // object.
            i.Click += new RoutedEventHandler((d, e) =>
                {
                    SelectedFile = (i.Tag as RecentFile).Path;
                    (i.Tag as RecentFile).LastUse = DateTime.Now;

                    if (RecentFileChanged != null)
                        RecentFileChanged(this, new RecentFileEventArgs(new RecentFile(path)));
                });

            // Newest entries go at the top of the menu.
            menuItem.Items.Insert(0, i);

            // The one-argument overload selects the new entry. The lastUse overload leaves the
            // selection alone unless asked.
            if (select)
            {
                SelectedFile = path;
            }
            
            // This is raised whether or not the entry was selected.
            if (RecentFileChanged != null)
                RecentFileChanged(this, new RecentFileEventArgs(new RecentFile(path)));

            return i;
        }

        /// <summary>
        /// An empty or null path clears the selection. Otherwise an existing entry is matched by
        /// exact string equality, so the same file written with a different letter case is added as
        /// a new entry.
        /// </summary>
        public void SetItem(string path, bool add = true)
        {
            if (String.IsNullOrEmpty(path))
            {
                SelectedFile = null;
                return;
            }

            MenuItem item = null;
            foreach (Object o in menuItem.Items)
            {
                if (o is MenuItem && (o as MenuItem).Tag is RecentFile)
                {
                    MenuItem i = (MenuItem)o;
                    if (Equals((i.Tag as RecentFile).Path, path))
                    {
                        item = (MenuItem)o;
                        (item.Tag as RecentFile).LastUse = DateTime.Now;

                        if (RecentFileChanged != null)
                            RecentFileChanged(this, new RecentFileEventArgs(new RecentFile(path)));

                        break;
                    }
                }
            }

            if (item != null)
            {
                SelectedFile = (item.Tag as RecentFile).Path;
                return;
            }

            // When add is false and no entry matches, the selection is left as it was.
            if (add)
                item = AddItem(path);
        }

        /// <summary>
        /// The click handler first clears SelectedFile, which can put EmptyText in the header. It
        /// then overwrites the header with this entry's text, so the order of those steps matters.
        /// The optional callback is invoked with null sender and arguments.
        /// </summary>
        public void InsertMenuItem(int index, string text, EventHandler click = null)
        {
            var branch = new MenuItem { Header = text };
            var i = branch;
            i.Click += new RoutedEventHandler((d, e) =>
                {
                    SelectedFile = null;
                    menuItem.Header = text;

                    if (click != null)
                        click(null, null);
                });

            menuItem.Items.Insert(index, i);
        }

        #endregion

        #region Eventhandlers

        /// <summary>
        /// Nothing changes when the browser returns an empty list. Otherwise the first path goes
        /// through SetItem, which reuses or adds the entry and selects it.
        /// </summary>
        private void BrowseClicked(object sender, RoutedEventArgs e)
        {

            // Open an object
            List<string> returnString = FileBrowserHelper.XDFileBrowserController.StartFileBrowser(this, SelectionMode.Single, this.Category, this.CorrespondingCategory, default(System.Drawing.Point), -1);

            if (returnString.Count < 1) return;
            SetItem( returnString[0], true);
        }


        #endregion

        /// <summary>
        /// A Ctrl+left click opens the file browser directly. Marking the event handled keeps the
        /// click from going on to the menu.
        /// </summary>
        private void mainMenu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                BrowseClicked(this, null);
                e.Handled = true;

            }
        }

       


    }
}
