/*
 * Startup window that lets the user choose what to open: a recent project, a template project
 * found under a templates folder, a PSD file, a panorama image, or any project through a browse
 * dialog. The owner constructs it, calls AddRecentProjects to fill both list boxes, and shows it
 * as a dialog. Every successful path stores the chosen file path in SelectedProject, updates
 * IsPanorama and one of the Last*dir fields, and sets DialogResult to true, which closes the
 * window. Picking a list item takes two steps: the selection handler records the path and sets
 * needsSelectedClose, and the window's left-button-up handler closes only if the pointer is still
 * over that item.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Net.Cache;

using Components.UI.Controls;
using Components.UI.Styles;
using Microsoft.Win32;
using System.Windows.Input;
using Components.UI.Config;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Framework.UI.Localization;

namespace VSE
{
    /// <summary>
    /// Interaction logic for StartupDialog.xaml
    /// </summary>
    public partial class StartupDialog : Window
    {
        /// <summary>
        /// Determines if the opening source is Panorama or a PSD file
        /// </summary>
        public bool IsPanorama = false;
        /// <summary>
        /// Set by either list's selection handler once a real project is selected, meaning neither
        /// of the two browse entries. OnMouseLeftButtonUp reads it to decide whether releasing the
        /// button should close the dialog.
        /// </summary>
        private bool needsSelectedClose = false;

        /// <summary>
        /// When false, AddRecentProjects skips .hsproj templates and leaves out the panorama browse
        /// entry.
        /// </summary>
        public bool SupportsHolosets { get; set; }
        /// <summary>
        /// When true, the Browse button always uses the Win32 open dialog instead of the custom
        /// file browser, just as holding Shift does.
        /// </summary>
        public bool StandAlone { get; set; }

        /// <summary>
        /// Hides the column sized by FlexColumn by giving it zero width. It also shows the Quit
        /// button and labels the exit button Cancel, the same two button states the constructors
        /// already set.
        /// </summary>
        public void TemplatesOnly()
        {
            FlexColumn.Width = new GridLength(0);
            ExitButton.Content = LocalizedString.GetStringResource("Cancel");
            QuitButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Item sources for the recent-projects and new-project list boxes. Only AddRecentProjects
        /// fills and binds them, and the selection handlers index them with the list box's
        /// SelectedIndex.
        /// </summary>
        public List<WriteableBitmapUriSource> MRUlist = new List<WriteableBitmapUriSource>();
        public List<WriteableBitmapUriSource> Newlist = new List<WriteableBitmapUriSource>();
        
        /// <summary>
        /// Local path of the chosen file, empty until a selection or browse succeeds. A list
        /// selection sets it even when the mouse-up that follows does not close the dialog.
        /// </summary>
        public string SelectedProject = String.Empty;
        /// <summary>
        /// Starting folders for the PSD, panorama and project open dialogs. Each is updated to the
        /// folder of the last file picked through that route. Being public, the owner can seed them
        /// before showing the dialog and read them back afterwards.
        /// </summary>
        public string LastPSDdir = String.Empty;
        public string LastPanoDir = String.Empty;
        public string LastProjectDir = String.Empty;
        /// <summary>
        /// Root folder searched recursively for template projects; only the parameterised
        /// constructor sets it.
        /// </summary>
        public string TemplatesFolder = String.Empty;

        /// <summary>
        /// Defaults to holosets supported, not standalone, and an empty TemplatesFolder. With an
        /// empty folder, AddRecentProjects fails in Directory.CreateDirectory, catches the error
        /// and returns before filling Newlist or binding either list box.
        /// </summary>
        public StartupDialog()
        {
            SupportsHolosets = true;
            StandAlone = false;
            InitializeComponent();
             
            // Branding is chosen from the registry product value, compared without regard to case.
            // GetProductNameFromRegistry runs once per comparison, so the registry is read twice
            // when the first name does not match.
            if (GetProductNameFromRegistry().Equals("Vectar", StringComparison.OrdinalIgnoreCase) ||
                 GetProductNameFromRegistry().Equals("Verdi", StringComparison.OrdinalIgnoreCase))
            {
                ZennoNiaWindowTitle.Text = LocalizedString.GetStringResource("SelrotoVirtualSetEditor");
                ZennoNia_Logo.Visibility = Visibility.Hidden;
                GalvavikLogo.Visibility = Visibility.Visible;
            }
            else
            {
                ZennoNiaWindowTitle.Text = LocalizedString.GetStringResource("ZennoNiaVirtualSetEditor");
                ZennoNia_Logo.Visibility = Visibility.Visible;
                GalvavikLogo.Visibility = Visibility.Hidden;
            }
            ExitButton.Content = LocalizedString.GetStringResource("Cancel");
            QuitButton.Visibility = Visibility.Visible;

            Focus();
        }

        /// <summary>
        /// Same setup as the parameterless constructor, except that branding comes from the product
        /// argument instead of the registry. A null or empty product selects the default branding.
        /// </summary>
        public StartupDialog(bool standalone, string templatesFolder, bool supportsHolosets, string product = "")
        {
            SupportsHolosets = supportsHolosets;
            StandAlone = standalone;
            TemplatesFolder = templatesFolder;
            InitializeComponent();

            if (!string.IsNullOrEmpty(product) &&
                 (product.Equals("Vectar", StringComparison.OrdinalIgnoreCase) ||
                 product.Equals("Verdi", StringComparison.OrdinalIgnoreCase)))
            {
                ZennoNiaWindowTitle.Text = LocalizedString.GetStringResource("SelrotoVirtualSetEditor");
                ZennoNia_Logo.Visibility = Visibility.Hidden;
                GalvavikLogo.Visibility = Visibility.Visible;
            }
            else
            {
                ZennoNiaWindowTitle.Text = LocalizedString.GetStringResource("ZennoNiaVirtualSetEditor");
                ZennoNia_Logo.Visibility = Visibility.Visible;
                GalvavikLogo.Visibility = Visibility.Hidden;
            }

            ExitButton.Content = LocalizedString.GetStringResource("Cancel"); 
            QuitButton.Visibility = Visibility.Visible;

            Focus();
        }

        /// <summary>
        /// Loads an image file into a BitmapImage, falling back to a packaged placeholder when the
        /// file does not exist. The Uri is built before the existence check, so a relative or
        /// malformed path throws here rather than falling back; AddRecentProjects catches that and
        /// skips the entry.
        /// </summary>
        public BitmapImage MakeUnlockedIcon(string iconname)
        {
            Uri uri = new Uri(iconname);

            if (!File.Exists(iconname))
                uri = new Uri("pack://application:,,,/Virtual Set Editor;component/Images/A over B.png");

            BitmapImage originalBitmapImage = new BitmapImage();
            originalBitmapImage.BeginInit();
            // OnLoad decodes the whole image during EndInit and releases the file, so the
            // thumbnail on disk is not held open. Bypassing the request cache and ignoring the
            // image cache make a rewritten thumbnail show its new content rather than a cached
            // copy.
            originalBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            originalBitmapImage.UriCachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
            originalBitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            originalBitmapImage.UriSource = uri;
            originalBitmapImage.EndInit();
            originalBitmapImage.DecodePixelWidth = 160;
            originalBitmapImage.DecodePixelHeight = 90;
            return originalBitmapImage;
        }

       /// <summary>
       /// Builds both list sources and binds them to the list boxes. Each project's thumbnail is
       /// the file with the same name and a .png extension; for example, C:\Sets\Studio.lsproj uses
       /// C:\Sets\Studio.png. Any entry whose Uri or image cannot be built is skipped silently.
       /// Calling this more than once appends to the existing lists.
       /// </summary>
       public void AddRecentProjects(List< String> projects)
        {
            // protect against outrageous MRU lists...
            while (projects.Count > 6)
                projects.Remove(projects.Last());
           
            // By this point the caller's list has been shortened in place to at most six entries.
            // Each path must be absolute for new Uri to accept it.
            foreach (string URI in projects)
            {
                try
                {
                    string imagefile = Path.ChangeExtension(URI, ".png");
                    WriteableBitmapUriSource myBitmapUriSource = new WriteableBitmapUriSource();
                    myBitmapUriSource.uri = new Uri(URI);
                    myBitmapUriSource.writeablebitmap = MakeUnlockedIcon(imagefile);

                    MRUlist.Add(myBitmapUriSource);
                }
                catch { continue; }
             }

            // A missing templates folder is created first. If creation fails the method returns
            // here, so MRUlist is filled but Newlist stays empty and neither list box is bound.
            if ( !Directory.Exists(TemplatesFolder))
            {
                try
                {
                    Directory.CreateDirectory(TemplatesFolder);
                }
                catch { return; }
            }
       
            DirectoryInfo dinfo = new DirectoryInfo(TemplatesFolder);
            // GetFilesRecursive is lazy, so the folders are only read when VSEFiles is enumerated,
            // either by Count() below or by the final loop.
            IEnumerable<FileInfo> VSEFiles = GetFilesRecursive(dinfo, "*.lsproj");

            if (SupportsHolosets)
            {
                IEnumerable<FileInfo> HSFiles = GetFilesRecursive(dinfo, "*.hsproj");
                // Count() forces a full walk of the tree. Holoset files are merged in and the
                // whole set is sorted by folder, then by name. For example, A\z.lsproj,
                // A\b.hsproj, B\a.lsproj becomes A\b.hsproj, A\z.lsproj, B\a.lsproj. Without
                // holoset files the recursive order is kept.
                if (HSFiles != null && HSFiles.Count() > 0)
                {
                    // 170223 - lets list folders first
                    VSEFiles = VSEFiles.Concat(HSFiles).OrderBy(fi => fi.DirectoryName).ThenBy(fi => fi.Name);
                }
            }

            // The first Newlist entry is a sentinel: the selection handlers recognise its made-up
            // path and open the PSD browser, so the path itself is never opened. The panorama
            // sentinel, when added, comes second, and template projects follow.
            WriteableBitmapUriSource mySingleBitmapUriSource = new WriteableBitmapUriSource();
            mySingleBitmapUriSource.uri = new Uri("c:\\From Photoshop....png");
            mySingleBitmapUriSource.writeablebitmap = new WriteableBitmap(new BitmapImage(new Uri("pack://application:,,,/Virtual Set Editor;component/Images/folder_iconPSD.png")));
            Newlist.Add(mySingleBitmapUriSource);

            if (SupportsHolosets)
            {
                WriteableBitmapUriSource mySingleBitmapUriSource1 = new WriteableBitmapUriSource();
                mySingleBitmapUriSource1.uri = new Uri("c:\\From Panorama....png");
                mySingleBitmapUriSource1.writeablebitmap = new WriteableBitmap(new BitmapImage(new Uri("pack://application:,,,/Virtual Set Editor;component/Images/folder_iconPano.png")));
                Newlist.Add(mySingleBitmapUriSource1);
            }

            foreach (FileInfo f in VSEFiles)
            {
                try
                {
                    string imagefile = Path.ChangeExtension(f.FullName, ".png");
                    WriteableBitmapUriSource myBitmapUriSource = new WriteableBitmapUriSource();
                    myBitmapUriSource.uri = new Uri(f.FullName);
                    myBitmapUriSource.writeablebitmap = MakeUnlockedIcon(imagefile);

                    Newlist.Add(myBitmapUriSource);
                }
                catch { continue; }
            }

            RecectProjectsListbox.ItemsSource = MRUlist;
            // A SelectedIndex of -1 means nothing is preselected, so the first click on any item
            // raises SelectionChanged.
            RecectProjectsListbox.SelectedIndex = -1;
            NewProjectsListbox.ItemsSource = Newlist;
            NewProjectsListbox.SelectedIndex = -1;
        }
     
        /// <summary>
        /// Walks depth first: all matches in every subfolder, recursively, are yielded before the
        /// current folder's own files. Because this is an iterator, exceptions from GetDirectories
        /// or GetFiles, such as access denied, surface in the caller's enumeration rather than
        /// here.
        /// </summary>
        private static IEnumerable<FileInfo> GetFilesRecursive(DirectoryInfo dirInfo, string searchPattern)
        {
            // folders
            foreach (DirectoryInfo dir in dirInfo.GetDirectories())
            {
                foreach (FileInfo file in GetFilesRecursive(dir, searchPattern))
                {
                    yield return file;
                }
            }
            // files
            foreach (FileInfo file in dirInfo.GetFiles(searchPattern))
            {
                yield return file;
            }
        }

        /// <summary>
        /// Opens a single-selection PSD open dialog starting in LastPSDdir. The callback acts only
        /// when the picked file exists: it records the path, clears IsPanorama, remembers the
        /// folder and sets DialogResult, which closes a window shown with ShowDialog.
        /// </summary>
        void BrowsePSD()
        {
            string filters = "Adobe® Photoshop®|*.psd";

            Action<List<string>> openPSDYes = delegate(List<string> openfiles)
            {
                //we opened 1 at a time!!
                if (openfiles.Count > 0)
                {
                    string selected = openfiles.First();
                    if (File.Exists(selected))
                    {
                        SelectedProject = selected;
                        IsPanorama = false;
                        LastPSDdir = Path.GetDirectoryName(selected);

                        this.DialogResult = true;

                    }
                }
            };

            Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", LastPSDdir, filters, false, openPSDYes, null);
        }

        /// <summary>
        /// Panorama counterpart of BrowsePSD. It accepts BMP, JPG and PNG images or any file,
        /// starts in LastPanoDir, and sets IsPanorama to true on success.
        /// </summary>
        void BrowsePanorama()
        {
            string filters = "VSE Images|*.BMP;*.JPG;*.PNG|All Files|*.*";

            Action<List<string>> openPSDYes = delegate(List<string> openfiles)
            {
                //we opened 1 at a time!!
                if (openfiles.Count > 0)
                {
                    string selected = openfiles.First();
                    if (File.Exists(selected))
                    {
                        SelectedProject = selected;
                        IsPanorama = true;
                        LastPanoDir = Path.GetDirectoryName(selected);
                        this.DialogResult = true;
                    }
                }
            };

            Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", LastPanoDir, filters, false, openPSDYes, null);
        }

        /// <summary>
        /// Holding Shift, or StandAlone, selects the Win32 dialog filtered to project and PSD
        /// files; otherwise the custom file browser opens on the session folder shortcut. Either
        /// way, a picked .psd updates LastPSDdir, anything else updates LastProjectDir, and
        /// IsPanorama is set to false.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            List<string> files = new List<string>();

            //Shift click to get classic open file dialog
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift || StandAlone == true)
            {
                string filters = "VSE Projects|*.lsproj;*.hsproj|Adobe® Photoshop®|*.psd";
                Action<List<string>> openFiles = delegate(List<string> openfiles)
                {
                    //we opened 1 at a time!!
                    if (openfiles.Count > 0)
                    {
                        files.Add(openfiles.First());
                    }
                    if (files != null && files.Count > 0 && files[0] != null)
                    {
                        // The extension is lowercased before the Contains test, so ".psd" and
                        // ".PSD" both count as PSD.
                        if (Path.GetExtension(files[0]).ToLower().Contains("psd"))
                        {
                            IsPanorama = false;
                            LastPSDdir = Path.GetDirectoryName(files[0]);
                        }
                        else
                        {
                            IsPanorama = false;
                            LastProjectDir = Path.GetDirectoryName(files[0]);
                        }

                        SelectedProject = files[0];
                        this.DialogResult = true;
                    }
                };

                Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", LastProjectDir, filters, false, openFiles, null);
 
                // Returning here keeps the custom browser from opening after the Win32 dialog.
                return;
            }

            List<string> exts = new List<string>();
            exts.Add(".lsproj");
            exts.Add(".hsproj");
            exts.Add(".psd");

            // ListOfHiddenExtensions is static, so these additions are shared and stay in place
            // after this dialog closes.
            Components.UI.FileBrowsers.FileBrowser.ListOfHiddenExtensions.Add(".lsproj");
            Components.UI.FileBrowsers.FileBrowser.ListOfHiddenExtensions.Add(".hsproj");

            files = XDFileBrowserController.StartFileBrowser(this, System.Windows.Controls.SelectionMode.Single, DirectoryProperties.ShortcutType.SessionFolder, DirectoryProperties.ShortcutType.SessionFolder,
                            exts);
            if (files != null && files.Count > 0 && files[0] != null)
            {

                if (Path.GetExtension(files[0]).ToLower().Contains("psd"))
                {
                    IsPanorama = false;
                    LastPSDdir = Path.GetDirectoryName(files[0]);
                }
                else
                {
                    IsPanorama = false;
                    LastProjectDir = Path.GetDirectoryName(files[0]);
                }

                SelectedProject = files[0];
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Maps the selected index into MRUlist and keeps that entry's local path. A browse
        /// sentinel opens the matching browser and clears the selection. Clearing raises
        /// SelectionChanged again, which the -1 check ends, and it also lets the same entry be
        /// picked again.
        /// </summary>
        private void RecectProjectsListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            if (lb == null)
                return;
            if (lb.SelectedIndex == -1)
                return;

            SelectedProject = MRUlist[(lb.SelectedIndex)].uri.LocalPath;

            // Both the sentinel path and the lowercased selection are compared in lowercase, so
            // the stored casing of the sentinel Uri does not matter.
            if (SelectedProject.ToLower() == "c:\\from photoshop....png")
            {
                BrowsePSD();
                lb.SelectedIndex = -1;
                return;
            }

            if (SelectedProject.ToLower() == "c:\\from panorama....png")
            {
                BrowsePanorama();
                lb.SelectedIndex = -1;
                return;
            }

            //we want users to be able to slide... so don't close until we confirm theLength of the stroke
            needsSelectedClose = true;

        }

        /// <summary>
        /// Same flow as the recent list, but indexes Newlist, where the PSD sentinel sits at index
        /// 0 and the panorama sentinel at index 1 when holosets are supported.
        /// </summary>
        private void NewProjectsListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            if (lb == null)
                return;
            if (lb.SelectedIndex == -1)
                return;

            SelectedProject = Newlist[(lb.SelectedIndex)].uri.LocalPath;

            if (SelectedProject.ToLower() == "c:\\from photoshop....png")
            {
                BrowsePSD();
                lb.SelectedIndex = -1;
                return;
            }

            if (SelectedProject.ToLower() == "c:\\from panorama....png")
            {
                BrowsePanorama();
                lb.SelectedIndex = -1;
                return;
            }

            needsSelectedClose = true;

        }

        /// <summary>
        /// Returns an empty string when the key is missing or cannot be read. If the value is absent
        /// or not a string, the result is also an empty string.
        /// </summary>
        private String GetProductNameFromRegistry()
        {
            var productName = String.Empty;
            try
            {
                var key = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version\");
                if (key != null)
                {
                    productName = key.GetValue(@"product") as string ?? String.Empty;
                }
            }
            catch
            {
                return productName;
            }

            return productName;
        }

        /// <summary>
        /// Completes the click-to-open started by a selection handler. If the button is released
        /// over the selected item's container, the dialog closes with DialogResult true. If it is
        /// released over the list but off that item, for example after dragging onto padding, the
        /// selection is cleared instead. Releasing outside both lists leaves the selection
        /// untouched.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only the window itself is accepted as sender.
            if (!(sender is StartupDialog)) return;

            if (needsSelectedClose)
            {
                if (NewProjectsListbox.IsMouseOver && NewProjectsListbox.SelectedItem != null)
                {
                    // Get the hover item
                    object item = NewProjectsListbox.SelectedItem;

                    // Convert it to an actuall visual element.
                    ListBoxItem newProjectsLstBxItem = (ListBoxItem)
                      NewProjectsListbox.ItemContainerGenerator.ContainerFromItem(item);

                    // ContainerFromItem gives null when the item has no generated container, in
                    // which case the selection is cleared rather than closing.
                    if (newProjectsLstBxItem != null && newProjectsLstBxItem.IsMouseOver)
                    {
                        this.DialogResult = true;
                        e.Handled = true;
                    }
                    // else - Mouse is over pane border itself. Can happen if Panels' children are smaller.

                    else
                        NewProjectsListbox.SelectedIndex = -1;
                }
                else if (RecectProjectsListbox.IsMouseOver && RecectProjectsListbox.SelectedItem != null)
                {
                    // Get the hover item
                    object item = RecectProjectsListbox.SelectedItem;
                    // Convert it to an actuall visual element.
                    ListBoxItem recProjectsLstBxItem = (ListBoxItem)
                      RecectProjectsListbox.ItemContainerGenerator.ContainerFromItem(item);

                    if (recProjectsLstBxItem != null && recProjectsLstBxItem.IsMouseOver)
                    {
                        this.DialogResult = true;
                        e.Handled = true;
                    }
                    // else - Mouse is over pane border itself. Can happen if Panels' children are smaller.

                    else
                        RecectProjectsListbox.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// When the window is visible, marks a double-click as handled in the preview phase if it
        /// lands on an item's image, its "Bd" template border, or its text, and that element
        /// carries data. This stops the double-click before the bubbling handlers. The TextBlock
        /// branch casts the Tag to Uri, so the template must store the item Uri there.
        /// </summary>
        private void lstbx_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Image 1
            if (e.MouseDevice.DirectlyOver is Image)
            {
                if (!IsVisible) return;

                if (((Image)e.MouseDevice.DirectlyOver).DataContext == null) return;
                e.Handled = true;
            }
            // Image 2
            else if (e.MouseDevice.DirectlyOver is Border &&
                       ((Border)e.MouseDevice.DirectlyOver).Name.Equals("Bd") &&
                       ((Border)e.MouseDevice.DirectlyOver).TemplatedParent != null &&
                       ((Border)e.MouseDevice.DirectlyOver).TemplatedParent is ListBoxItem)

            {
                if (!IsVisible) return;
                if (((ListBoxItem)((Border)e.MouseDevice.DirectlyOver).TemplatedParent).DataContext == null) return;
                e.Handled = true;
            }
            // Textblock
            else if (e.MouseDevice.DirectlyOver is TextBlock)
            {
                if (!IsVisible) return;
                if (string.IsNullOrEmpty(((Uri)((TextBlock)e.MouseDevice.DirectlyOver).Tag).LocalPath)) return;
                e.Handled = true;
            }
            else if (e.MouseDevice.DirectlyOver is Border && ((Border)e.MouseDevice.DirectlyOver).Name.Equals("b2"))
            {
                ControlsHelper.FindSpecificParentByNameAndDoAction<Grid>(((Border)e.MouseDevice.DirectlyOver), "NotSoTop", grid =>
                  {
                      ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<TextBlock>(grid, tb =>
                      {
                          if ((string.IsNullOrEmpty(((Uri)tb.Tag).LocalPath))) return;
                      });
                  });

            }
        }

        /// <summary>
        /// Marks an item double-click as handled when the window is visible and the item has data.
        /// It takes no other action, so opening still goes through selection and mouse-up.
        /// </summary>
        private void listBoxItem_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Image 3
            if (e.MouseDevice.DirectlyOver is Image)
            {
                if (!IsVisible) return;

                if (((ListBoxItem)sender).DataContext == null) return;
                e.Handled = true;
            }
            else if (sender is ListBoxItem)
            {
                if (!IsVisible) return;
                if (((ListBoxItem)sender).DataContext == null) return;
                e.Handled = true;
            }
        }

        private void listBoxItem_Selected(object sender, RoutedEventArgs e)
        {
        }

        private void listBoxItem_Unselected(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// DragMove needs the left button to be down, which holds inside this handler, and it lets
        /// the window be dragged from any spot whose child does not handle the press.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Swallows keyboard focus arriving at a list item unless the mouse is over a context menu,
        /// so commands in an item's menu can still take focus.
        /// </summary>
        private void listBoxItem_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            bool bCameHereFromContextMenu = false;
            ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<ContextMenu>(System.Windows.Input.Mouse.DirectlyOver as FrameworkElement, cm =>
            {
                bCameHereFromContextMenu = true;
            });

            if (bCameHereFromContextMenu) return; // let it through

            e.Handled = true;
        }

        private void DeleteFiles(object sender, RoutedEventArgs e)
        {

        }

        private void RenameFile(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Enter closes the window without setting DialogResult, so ShowDialog returns false.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Close();
        }
    }
}
