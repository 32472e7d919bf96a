/*
 * Fills and labels the browser's expanders, each of which holds a list box of media items, and
 * adds new media locations picked by the user. The list-filling methods take a per-expander
 * collection from a CatTVINameFilesPerExpander, bind it to a list box, set the expander's header
 * from the items' folder, and then schedule filtering, scroll restore and thumbnail work. Shared
 * state (FolderName, CurrentCategory, _filterText, _listOfExpanders,
 * DictCategoryMappedToDirectory) links them, and AreWeClosingDownShop is checked before UI work so
 * nothing runs once the window is closing. The add-location handlers open a folder, file or web
 * dialog, then select an existing sidebar location or register and load a new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Processing.Helpers;
using Processing.QuickTime.CLR;
using Components.UI.Controls.Utilities;

namespace Components.UI.FileBrowsers;

/// <summary>
    /// Interaction logic for FileBrowser.xaml
    /// </summary>
    public partial class FileBrowser : ModalWindow, IDisposable
    {
        /// <summary>
        /// Binds an already built item collection to one expander's list box; count is the
        /// expander's index, and index 0 also gets the empty-folder header, scroll restore and
        /// thumbnail scheduling.
        /// </summary>
        private async Task BeenHereBefore(Expander EX, ListBox LB, ThreadSafeObservableCollection<FileIconSource> FISL, CatTVINameFilesPerExpander CTVINFPE, int count)
        {
            // Everything after this point runs as a continuation, so the caller gets control back
            // before any of the expander is changed.
            await Task.Yield();

            // Only a live, empty collection takes the empty branch; a disposed collection goes to
            // the else branch and is not read.
            var bExit = !FISL.IsDisposed && FISL.Count() == 0;
            if (bExit)
            {
                if (count == 0)
                {
                    EX.Visibility = Visibility.Visible;
                    var strBaseFolderName = Path.GetFileName(Path.GetDirectoryName(FolderName));
                    // For FolderName "D:\Media", GetDirectoryName gives "D:\" whose file name is
                    // empty, so the header falls back to "Media"; for "D:\Media\Clips" it stays
                    // "Media".
                    if (String.IsNullOrEmpty(strBaseFolderName))
                    {
                        strBaseFolderName = Path.GetFileName(FolderName);
                    }

                    EX.Header = strBaseFolderName;
                }
                else
                {
                    // Empty expanders after the first are hidden and their headers cleared.
                    EX.Visibility = Visibility.Collapsed;
                    EX.Header = string.Empty;
                }
            }
            else
            {
                EX.Visibility = Visibility.Visible;
                if (!FISL.IsDisposed)
                {
                    // When the first item sits directly in a drive root, e.g. "D:\clip.mov", the
                    // directory "D:\" equals its own root and becomes the header as is.
                    if (ControlsHelper.FastEquals(Path.GetDirectoryName(FISL.First().Filename), Path.GetPathRoot(Path.GetDirectoryName(FISL.First().Filename))))
                    {
                        EX.Header = Path.GetDirectoryName(FISL.First().Filename);
                    }
                    else
                    {
                        var DirPath = Path.GetDirectoryName(FISL.First().Filename);
                        // A folder whose last segment ends with _capture takes its header from the
                        // first expander key that starts with that folder; if no key matches, the
                        // header is left unchanged.
                        if (DirPath.Split('\\').Last().EndsWith(_capture) && CTVINFPE is { TheFilesPerExpander: not null })
                        {
                            var temp = CTVINFPE.TheFilesPerExpander.Keys.FirstOrDefault(key => key.StartsWith(DirPath));
                            if (!string.IsNullOrEmpty(temp))
                            {
                                EX.Header = temp.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Last();
                            }
                        }
                        else
                        {
                            // Otherwise the header is the last non-empty path segment, e.g.
                            // "D:\Media\Clips" gives "Clips".
                            EX.Header = DirPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Last();
                        }
                    }
                }

                // The window can start closing while this method waits after the yield, so the
                // list box is not touched in that case.
                if (AreWeClosingDownShop())
                {
                    return;
                }

                // Selection is cleared before the new source is set, so no selection is carried
                // over to the new items.
                LB.SelectedItem = null;
                LB.ItemsSource = FISL;
            }

            // Real filter text, meaning anything other than the localized "Filter" placeholder,
            // reschedules filtering 55 ms later at ApplicationIdle; repeated calls inside that
            // window are collapsed by the debounce.
            if (ControlsHelper.NotNullAndEmpty(_filterText.ToString()) && ControlsHelper.FastNotEquals(_filterText.ToString(), LocalizedString.GetStringResource("Filter")))
            {
                debounceTimer.Debounce(55, _deferFiltering, null, DispatcherPriority.ApplicationIdle);
            }
            else if (CTVINFPE.TheWBUSListPerExpander.Values.Any(va => va.FirstOrDefault() != null && va.FirstOrDefault().IsFiltered))
            {
                // When no text is set but some list still begins with an item flagged as filtered,
                // Filtering(false) is called and then the deferred filter is scheduled again.
                Filtering(false);
                debounceTimer.Debounce(55, _deferFiltering, null, DispatcherPriority.ApplicationIdle);
            }

            if (count == 0)
            {
                if (!ControlsHelper.FastEquals(_parentFrameWorkName, "Titles"))
                {
                    // Scroll positions are stored under FolderName.GetHashCode(); a folder with no
                    // stored position starts at offset 0. The "Titles" parent always scrolls to
                    // the top instead.
                    var dCurPosn = (ListOfScrollViewerPos.Count > 0 && ListOfScrollViewerPos.ContainsKey(FolderName.GetHashCode())) ? ListOfScrollViewerPos[FolderName.GetHashCode()] : 0;

                    scrollViewer1.ScrollToVerticalOffset(dCurPosn);
                    scrollViewer1.UpdateLayout();
                }
                else
                {
                    scrollViewer1.ScrollToTop();
                }

                CreateWB4Visible(false);
                // Thumbnail creation is deferred by 111.1 ms; calling Defer again before it fires
                // presumably pushes it back.
                _deferThumbnailCreation.Defer(TimeSpan.FromMilliseconds(111.1));
            }
        }

        /// <summary>
        /// Binds the collection stored under ExpanderName to the expander at index count, but only
        /// for the current category and when the sidebar path, the session folder or the initial
        /// directory matches FolderName. Cancellation surfaces as OperationCanceledException to the
        /// caller, while an ArgumentNullException raised inside is swallowed and leaves the
        /// expander as it was.
        /// </summary>
        private void ShowExpanderListBox(int count, string ExpanderName, CatTVINameFilesPerExpander CTFPE, CancellationToken token = default(CancellationToken))
        {
            if (AreWeClosingDownShop())
            {
                return;
            }
            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            ThreadSafeObservableCollection<FileIconSource> SourceOfListBox = null;
            try
            {
                if (CTFPE.TheCat == CurrentCategory)
                {
                    // FolderName.StartsWith(InitDir) also covers the equality test before it, so
                    // any folder under InitDir qualifies.
                    if (ControlsHelper.FastEquals(CTFPE.SideBarItemPath, ExpanderName) || ControlsHelper.FastEquals(FolderName, SessionName) ||
                        (!string.IsNullOrEmpty(CTFPE.InitDir) && ControlsHelper.FastEquals(CTFPE.InitDir, FolderName)) ||
                        (!string.IsNullOrEmpty(CTFPE.InitDir) && FolderName.StartsWith(CTFPE.InitDir)))
                    {
                        if (CTFPE.TheWBUSListPerExpander.TryGetValue(ExpanderName, out SourceOfListBox) && !SourceOfListBox.IsDisposed)
                        {
                            // A null result ends the method with nothing bound.
                            var CurrentExpander = GetListBox(count);

                            if (CurrentExpander == null)
                            {
                                return;
                            }
                            // The token is checked again here because GetListBox runs between the
                            // two checks.
                            if (token.IsCancellationRequested)
                            {
                                token.ThrowIfCancellationRequested();
                            }

                            var lb = ((Expander)CurrentExpander).Content as ListBox;
                            lb.ItemsSource = SourceOfListBox;
                            lb.SelectedItem = null;

                            if (ControlsHelper.NotNullAndEmpty(_filterText.ToString()) && ControlsHelper.FastNotEquals(_filterText.ToString(), LocalizedString.GetStringResource("Filter")))
                            {
                                debounceTimer.Debounce(55, _deferFiltering, null, DispatcherPriority.ApplicationIdle);
                            }

                            CurrentExpander.Visibility = Visibility.Visible;
                            // A drive root such as "D:\" is used as its own header.
                            if (ControlsHelper.FastEquals(ExpanderName, Path.GetPathRoot(ExpanderName)))
                            {
                                ((Expander)CurrentExpander).Header = ExpanderName;
                            }
                            else
                            {
                                // _complete and _inProgress keep their own text. In a session
                                // folder, a path such as "D:\Session\Camera1" whose last segment
                                // ends with an allowed subfolder name becomes "Camera1 on D:"; any
                                // other path shows its last non-empty segment.
                                var DirPath = ExpanderName;
                                if (ControlsHelper.FastEquals(DirPath, _complete))
                                {
                                    ((Expander)CurrentExpander).Header = _complete;
                                }
                                else if (ControlsHelper.FastEquals(DirPath, _inProgress))
                                {
                                    ((Expander)CurrentExpander).Header = _inProgress;
                                }
                                else if (ControlsHelper.FastEquals(FolderName, SessionName) && AllowedSessionSubFolderNames.Count > 0 && AllowedSessionSubFolderNames.Any(folderName => DirPath.Split('\\').Last().EndsWith(folderName)))
                                {
                                    ((Expander)CurrentExpander).Header = DirPath.Split('\\').Last() + " on " + DirPath.Split('\\').First();
                                }
                                else
                                {
                                    ((Expander)CurrentExpander).Header = DirPath.ToString().Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Last();
                                }
                            }
                            CreateWB4Visible(false);
                        }
                    }
                }
            }
            catch (ArgumentNullException)
            {
            }
        }

        /// <summary>
        /// Sets an item's recording and newly-received badges and returns whether the file is
        /// recording. Both badges are reset first; newly-received is shown only when the file is
        /// not recording, and clips are checked before stills. An empty path or a null item returns
        /// false without checking the file.
        /// </summary>
        private bool CheckIfRecording(string LocalPath, FileIconSource wbus)
        {
            bool bRecording = false;
            if (!string.IsNullOrEmpty(LocalPath))
            {
                if (wbus != null)
                {
                    wbus.IsRecording = Visibility.Collapsed;
                    wbus.IsNewlyReceived = Visibility.Collapsed;
                }

                try
                {
                    if (wbus != null)
                    {
                        bRecording = IsFileRecording(LocalPath);
                        wbus.IsRecording = bRecording ? Visibility.Visible : Visibility.Collapsed;
                        if (wbus.IsRecording == Visibility.Collapsed)
                        {
                            wbus.IsNewlyReceived = (NewlyReceivedClips != null && NewlyReceivedClips.Contains(LocalPath)) ? Visibility.Visible : Visibility.Collapsed;
                            if (wbus.IsNewlyReceived == Visibility.Collapsed)
                            {
                                wbus.IsNewlyReceived = (NewlyReceivedStills != null && NewlyReceivedStills.Contains(LocalPath)) ? Visibility.Visible : Visibility.Collapsed;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return bRecording;
        }

        /// <summary>
        /// Any exception from opening or querying the recording info is treated as not recording.
        /// </summary>
        private bool IsFileRecording(string filename)
        {
            try
            {
                using (var recordingFileInfo = new RecordingFileInfo(filename))
                {
                    return recordingFileInfo.IsRecording();
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Returns the items of an ItemsControl whose generated containers are at least partly
        /// visible inside parentToTestVisibility. Items are copied into an array first so the loop
        /// does not run over the live collection. Items with no generated container, such as
        /// virtualized ones, are skipped.
        /// </summary>
        private List<V> GetVisibleItemsFromListbox<T, U, V>(T listBox, U parentToTestVisibility) where T : ItemsControl where U : FrameworkElement
        {
            var visibleItems = new List<V>();
            try
            {
                var items = new V[listBox.Items.Count];
                listBox.Items.CopyTo(items, 0);

                foreach (var item in new List<V>(items))
                {
                    try
                    {
                        var container = listBox.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                        if (container != null && ControlsHelper.IsUserControlPartiallyVisible(container, parentToTestVisibility))
                        {
                            visibleItems.Add(item);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }
            catch (InvalidOperationException)
            {
            }

            return visibleItems;
        }

        /// <summary>
        /// Keeps only the list boxes that are descendants of the parent and at least partly visible
        /// in it; the input list is copied before looping so callers can change it meanwhile.
        /// </summary>
        private List<T> GetVisibleListBoxesFromScrollViewer<T, U>(List<T> listBoxes, U parentToTestVisibility) where T : ItemsControl where U : FrameworkElement
        {
            var visibleListBoxes = new List<T>();
            try
            {
                foreach (var listBox in new List<T>(listBoxes))
                {
                    try
                    {
                        if (parentToTestVisibility.IsAncestorOf(listBox) && ControlsHelper.IsUserControlPartiallyVisible(listBox, parentToTestVisibility))
                        {
                            visibleListBoxes.Add(listBox);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }
            catch (InvalidOperationException)
            {
            }

            return visibleListBoxes;
        }

        /// <summary>
        /// True when any stop condition holds: user cancel, unloading, disposing or disposed,
        /// dispatcher shutdown, or either cancellation source cancelled; a null
        /// _cancellationWBToken also counts as closing.
        /// </summary>
        private bool AreWeClosingDownShop()
        {
            return UserCancelled || _fileBrowserUnLoading || _cancellationWBToken == null || _cancellationWBToken.IsCancellationRequested ||
                   _tviExpCanTokenSrc.IsCancellationRequested || Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished ||
                   m_isDisposed || m_isDisposing;
        }

        /// <summary>
        /// Scales a bitmap to the target height, and to the target width only when the aspect
        /// ratios match after rounding to 0.1. For example, with a 160x90 target, a 1920x1080
        /// source gives 160/1920 and 90/1080, both about 0.083. A 1440x1080 source gives integer
        /// width 1440*90/1080 = 120, so scaleX is 120/1440 and the source aspect is kept.
        /// </summary>
        private static TransformedBitmap ScaleBitmapSource(ref SIZE size, BitmapSource inputBitmapSource)
        {
            int pixelHeight = inputBitmapSource.PixelHeight;
            int pixelWidth = inputBitmapSource.PixelWidth;
            double targetAspect = (double)size.cx / size.cy;
            double sourceAspect = (double)pixelWidth / pixelHeight;
            bool sameAspect = ControlsHelper.roundValue(targetAspect, 0.1) == ControlsHelper.roundValue(sourceAspect, 0.1);
            int targetHeight = size.cy;
            double scaleX = (double)(sameAspect ? size.cx : inputBitmapSource.PixelWidth * targetHeight / pixelHeight) / pixelWidth;
            double scaleY = (double)targetHeight / pixelHeight;

            return new TransformedBitmap(inputBitmapSource, new ScaleTransform(scaleX, scaleY));
        }

        /// <summary>
        /// Collapses every expander, optionally unbinding its list box, and can skip the first one.
        /// The loop runs over a snapshot of the list and stops at once if the window is closing.
        /// Each change runs synchronously through the expander's own Dispatcher, and the content is
        /// cast to ListBox, so every expander is expected to hold one.
        /// </summary>
        private void ClearControls(bool bForceNullingActiveLBoxes, bool Ignore1stExpander = false)
        {
            int index = 0;
            if (_listOfExpanders != null && _listOfExpanders.Count != 0)
            {
                foreach (var exp in _listOfExpanders.ToList())
                {
                    if (AreWeClosingDownShop())
                    {
                        return;
                    }

                    if (!Ignore1stExpander || index != 0)
                    {
                        if (exp != null)
                        {
                            exp.Dispatcher.Invoke(() =>
                            {
                                exp.Visibility = Visibility.Collapsed;
                                if (bForceNullingActiveLBoxes)
                                {
                                    ((ListBox)exp.Content).ItemsSource = null;
                                }
                            });
                        }
                    }

                    index++;
                }
            }
        }

        /// <summary>
        /// Lets the user pick a folder to add as a media location. If the folder is already known,
        /// its sidebar entry is selected; otherwise it is registered under Volumes and loaded. Any
        /// exception is swallowed.
        /// </summary>
        private void AddLocation_Button_Click(object sender, RoutedEventArgs e)
        {
            if (!LoadedProperly())
            {
                return;
            }

            try
            {
                using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    folderBrowserDialog.ShowNewFolderButton = false;
                    folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
                    folderBrowserDialog.Description = "Add Media Location...";

                    // Right-control handling is released while the dialog is open and turned back
                    // on only when the dialog is cancelled.
                    LetGoOfRCntrl(this, MultiSelect);

                    // The window handle is wrapped as the dialog owner, so the dialog is modal to
                    // this window.
                    IntPtr handle = new WindowInteropHelper(this).Handle;
                    if (folderBrowserDialog.ShowDialog(new OldWindow(handle)) == System.Windows.Forms.DialogResult.OK)
                    {
                        // A drive root such as "D:\" is kept as is, while "D:\Media" becomes
                        // "D:\Media\", matching the trailing-backslash form used for stored
                        // locations.
                        string strDirectory = Path.GetPathRoot(folderBrowserDialog.SelectedPath).Equals(folderBrowserDialog.SelectedPath)
                            ? folderBrowserDialog.SelectedPath
                            : folderBrowserDialog.SelectedPath + "\\";

                        // A folder already mapped in a non-Volumes category, compared
                        // case-insensitively, only selects its existing location; note that this
                        // lookup compares strDirectory case-sensitively.
                        if (DictCategoryMappedToDirectory
                            .Where(dict => dict.Key != DirectoryProperties.ShortcutType.Volumes)
                            .Any(kv => kv.Value.Any(dir => string.Equals(dir, folderBrowserDialog.SelectedPath + "\\", StringComparison.OrdinalIgnoreCase))))
                        {
                            var existingCategory = CategoryCollection.FirstOrDefault(x => x.Locations.Any(y => string.Equals(y.Path, strDirectory)));
                            if (existingCategory != null)
                            {
                                var existingLocation = existingCategory.Locations.FirstOrDefault(y => string.Equals(y.Path, strDirectory));
                                if (existingLocation != null)
                                {
                                    SelectMediaLocation(existingCategory, existingLocation, true);
                                }
                            }

                            return;
                        }

                        // Folders with the System attribute are ignored unless the selection is
                        // the root of a removable drive.
                        if (new DirectoryInfo(folderBrowserDialog.SelectedPath).Attributes.HasFlag(FileAttributes.System) &&
                            !DriveInfo.GetDrives().Any(dr => dr.Name.Equals(strDirectory) && dr.DriveType == DriveType.Removable))
                        {
                            return;
                        }

                        // A folder already loaded under Volumes selects the matching Volumes
                        // sidebar location by its SideBarItemPath, and the method returns whether
                        // or not a match is found.
                        if (LookUpMotherListByCategory != null && LookUpMotherListByCategory.Contains(DirectoryProperties.ShortcutType.Volumes) &&
                            LookUpMotherListByCategory[DirectoryProperties.ShortcutType.Volumes].Any(ccc => ccc.TheFilesPerExpander.ContainsKey(folderBrowserDialog.SelectedPath)))
                        {
                            var existingEntry = LookUpMotherListByCategory[DirectoryProperties.ShortcutType.Volumes]
                                .FirstOrDefault(ccc => ccc.TheFilesPerExpander.ContainsKey(folderBrowserDialog.SelectedPath));

                            if (existingEntry != null && !string.IsNullOrEmpty(existingEntry.SideBarItemPath) && existingEntry.TheFilesPerExpander != null)
                            {
                                string key = existingEntry.SideBarItemPath;
                                if (CategoryCollection.Count > 0)
                                {
                                    foreach (var category in CategoryCollection)
                                    {
                                        if (category.Locations.Count > 0 && category.Type == DirectoryProperties.ShortcutType.Volumes)
                                        {
                                            var location = category.Locations.FirstOrDefault(x => x.Path == key);
                                            if (location != null)
                                            {
                                                m_isInitialSelection = true;
                                                SelectMediaLocation(category, location, true);
                                                return;
                                            }
                                        }
                                    }
                                }

                                return;
                            }
                        }

                        // For a new location, FolderName is set without its trailing backslash
                        // before the expanders are cleared and unbound, so the following
                        // processing works on the new folder.
                        m_isInitialSelection = true;
                        CurrentCategory = DirectoryProperties.ShortcutType.Volumes;
                        FolderName = ControlsHelper.TrimIfEndsWith(folderBrowserDialog.SelectedPath, "\\");
                        ClearControls(true);
                        ProcessNewMedia(CurrentCategory, folderBrowserDialog.SelectedPath);
                        // The path comes straight from the dialog without a trailing backslash;
                        // AddMedia adds one for non-root folders.
                        AddMedia(eCameFrom.CameFromAddMediaDlg, folderBrowserDialog.SelectedPath);
                    }
                    else
                    {
                        TurnOnRCntrl(this, MultiSelect);
                    }

                    ForceRepaint();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the file dialog with the text of the MyComputer enum name as its starting
        /// directory and marks the event handled.
        /// </summary>
        private void AddFileBrowser(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            OpenBrowser(Environment.SpecialFolder.MyComputer.ToString());
        }

        private void OpenWebBrowserButton_Clicked(object sender, RoutedEventArgs e)
        {
            // A non-empty result replaces the whole selection with that one file and confirms it
            // through a simulated OK click.
            string selectedFile = Components.UI.WebBrowser.Controller.OpenWebBrowser(this, -1, string.Empty, 0, 0, false, true, false, false, 3840, 2160, false, false, false, null);
            if (!string.IsNullOrEmpty(selectedFile))
            {
                _listOfSelectedItems.Clear();
                _listOfSelectedItems.Add(selectedFile);
                Ok_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }

        /// <summary>
        /// Opens a native file dialog filtered to every category's media extensions and confirms
        /// the chosen files through the OK button. Main-window hit testing is switched off while
        /// the dialog is shown, and Topmost is restored afterwards.
        /// </summary>
        private void OpenBrowser(string dir)
        {
            if (!LoadedProperly())
            {
                return;
            }

            var sbExt = new StringBuilder(1000);
            // Each extension becomes '*' + ext + ';', so .mov and .mp4 give "*.mov;*.mp4;" before
            // the trailing NUL.
            ControlsHelper.ForEach(CategoryExtensions.Values, lstExt => lstExt.ForEach(ext => sbExt.Append('*').Append(ext).Append(';')));
            sbExt.Append("\0");

            // Topmost is saved here because the dialog can change it; it is restored after the
            // repaint.
            bool wasTopmost = Topmost;

            Action<List<string>> onFilesSelected = files =>
            {
                // Selected files replace the whole selection list before OK is raised, so earlier
                // picks are dropped.
                _listOfSelectedItems.Clear();
                _listOfSelectedItems.AddRange(files.ConvertAll(filename => filename));
                Ok_Button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            };

            Action onCancelled = () => TurnOnRCntrl(this, MultiSelect);

            bool allowMultiple = false;
            string title = LocalizedString.GetStringResource("SelectSingleFile");
            // Multiple selection is allowed only when the browser's selection mode is Multiple,
            // and the dialog title follows it.
            if (_selectMode == SelectionMode.Multiple)
            {
                title = LocalizedString.GetStringResource("SelectMultipleFiles");
                allowMultiple = true;
            }

            LetGoOfRCntrl(this, MultiSelect);

            try
            {
                System.Windows.Application.Current.MainWindow.IsHitTestVisible = false;
                Win32OpenFileDialogUtil.ShowOpenFileDialog(title, dir, "Media Files|" + sbExt.ToString(), allowMultiple, onFilesSelected, onCancelled, this);
                System.Windows.Application.Current.MainWindow.IsHitTestVisible = true;
            }
            catch
            {
            }

            ForceRepaint();
            Topmost = wasTopmost;
        }

        /// <summary>
        /// Registers directories under the Volumes category without duplicates, appending to the
        /// end of its list. Paths from the constructor, and drive roots from the dialog, are stored
        /// as given; other dialog paths get a trailing backslash, so "D:\Media" is stored as
        /// "D:\Media\". The duplicate check is case-sensitive, and other eCameFrom values add
        /// nothing.
        /// </summary>
        private void AddMedia(eCameFrom camefrom, params string[] Path)
        {
            if (Path.Count() == 0)
            {
                return;
            }

            try
            {
                foreach (string dir in Path)
                {
                    if (camefrom == eCameFrom.CameFromConstructor || (camefrom == eCameFrom.CameFromAddMediaDlg && System.IO.Path.GetPathRoot(dir).Equals(dir)))
                    {
                        if (!DictCategoryMappedToDirectory.ContainsKey(DirectoryProperties.ShortcutType.Volumes))
                        {
                            DictCategoryMappedToDirectory.Add(DirectoryProperties.ShortcutType.Volumes, new List<string> { dir });
                        }
                        else if (!DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.Volumes].Contains(dir))
                        {
                            DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.Volumes].Insert(DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.Volumes].Count, dir);
                        }
                    }
                    else if (camefrom == eCameFrom.CameFromAddMediaDlg)
                    {
                        if (!DictCategoryMappedToDirectory.ContainsKey(DirectoryProperties.ShortcutType.Volumes))
                        {
                            DictCategoryMappedToDirectory.Add(DirectoryProperties.ShortcutType.Volumes, new List<string> { dir + "\\" });
                        }
                        else if (!DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.Volumes].Contains(dir + "\\"))
                        {
                            DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.Volumes].Insert(DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.Volumes].Count, dir + "\\");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
