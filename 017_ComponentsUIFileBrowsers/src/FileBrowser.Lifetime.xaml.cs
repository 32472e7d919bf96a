/*
 * Runs the file browser window's setup and teardown. On its first Loaded event it checks the
 * inputs, builds the sidebar context menu that removes or adds media locations, adds recent
 * folders, and starts the background worker on a copy of the category map. It also wires the
 * filter box and the window's keyboard shortcuts. Worker progress reports are appended to
 * TheMotherList under _objLeftPaneTVILock and passed on to PopulateMediaLocations. Disposal
 * follows the Dispose(bool) pattern: the managed step cancels and waits for the two processing
 * tasks before disposing helpers, and the unmanaged step removes the WndProc hook.
 */
using Components.UI;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using IWshRuntimeLibrary;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using WindowsInput;
using System.Windows.Markup;
using System.ComponentModel.Design;
using ShortcutType = Components.UI.Config.DirectoryProperties.ShortcutType;

namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// Interaction logic for FileBrowser.xaml
    /// </summary>
    public partial class FileBrowser : ModalWindow, IDisposable, IComponentConnector
    {
        /// <summary>
        /// WPF can raise Loaded more than once for the same window, so _fileBrowserLoaded makes
        /// this setup run a single time.
        /// </summary>
        private void TheFileBrowser_Loaded(object Sender, RoutedEventArgs E)
        {
            if (_fileBrowserLoaded)
                return;

            _fileBrowserLoaded = true;

            LocationChanged += FileBrowser_LocationChanged;

            // OK starts disabled; the Ctrl+A handler below enables it once items are selected.
            Ok_Button.IsEnabled = false;

            // The category map and extension list must be non-empty and ListMediaLocations
            // non-null, otherwise an ArgumentException is thrown. _fileBrowserLoaded is already
            // set and LocationChanged already subscribed by then, so a later Loaded will not
            // retry.
            if (DictCategoryMappedToDirectory == null
                || DictCategoryMappedToDirectory.Count() == 0
                || CategoryExtensions == null
                || CategoryExtensions.Count() == 0
                || ListMediaLocations == null)
            {
                throw new ArgumentException("Argument is NULL");
            }

            _cm = new System.Windows.Controls.ContextMenu();

            MenuItem cmRemove = new() { Header = LocalizedString.GetStringResource("Remove") };
            // Remove only raises a flag; the actual removal happens in the Closed handler, which
            // reads the MediaLocation from the menu's DataContext.
            cmRemove.Click += delegate (object zender, RoutedEventArgs ee)
            {
                _removeAddMediaFolder = true;
            };

            MenuItem cmAddMediaMacro = new MenuItem { Header = LocalizedString.GetStringResource("BrowseLocationEllipsis") };
            // Browse clears the removal flag so the Closed handler removes nothing, then starts
            // NextTask running NavigateManuallyImp(false). PollingIdle is set only when the
            // install-location string is not already a media location.
            cmAddMediaMacro.Click += (zender, ee) =>
            {
                _removeAddMediaFolder = false;
                NextTask = new Task<FileBrowser.NextStep>(() =>
                {
                    return NavigateManuallyImp(false);
                });

                NextTask.Start();

                if (!ListMediaLocations.Contains(_stringForInstallLocation)) PollingIdle = true;
            };

            // Removal runs in this order: the CSSShortcuts path list, the visited list,
            // ListMediaLocations, the category's Locations, TheMotherList, and then the default
            // location is selected again.
            _cm.Closed += new RoutedEventHandler((object sender, RoutedEventArgs e) =>
            {
                if (_removeAddMediaFolder)
                {
                    MediaLocation ml = null;
                    if (sender is ContextMenu cm) ml = cm.DataContext as MediaLocation;
                    if (ml == null) return;

                    // Up to four spellings are tried until one removal succeeds. For
                    // "C:\Media\Shows" they are "C:\Media\Shows", "C:\Media\Shows\", the parent
                    // "C:\Media", then "C:\Media\". The indexer throws KeyNotFoundException when
                    // the map has no CSSShortcuts entry.
                    if (!DictCategoryMappedToDirectory[ShortcutType.CSSShortcuts].Remove(ml.Path))
                    {
                        string fp;
                        if (!DictCategoryMappedToDirectory[ShortcutType.CSSShortcuts].Remove((ml.Path.EndsWith("\\")) ? ml.Path.TrimEnd('\\') : ml.Path + "\\"))
                        {
                            fp = Path.GetDirectoryName(ml.Path);
                            if (!DictCategoryMappedToDirectory[ShortcutType.CSSShortcuts].Remove(fp))
                            {
                                DictCategoryMappedToDirectory[ShortcutType.CSSShortcuts].Remove(fp + "\\");
                            }
                        }
                    }

                    // A visited entry matches on category CSSShortcuts and the exact path. The
                    // lookup with the trailing backslash toggled runs only when a match was found
                    // but Remove returned false.
                    Pair<ShortcutType, string> paer = _directoriesVisited.FirstOrDefault(delegate (Pair<ShortcutType, string> paer)
                    {
                        return paer.First.Equals(ShortcutType.CSSShortcuts) && paer.Second.Equals(ml.Path);
                    });

                    if (paer != null)
                    {
                        if (!_directoriesVisited.Remove(paer))
                        {
                            paer = _directoriesVisited.FirstOrDefault(delegate (Pair<ShortcutType, string> paer)
                            {
                                return paer.First.Equals(ShortcutType.CSSShortcuts) && paer.Second.Equals((ml.Path.EndsWith("\\")) ? ml.Path.TrimEnd('\\') : (ml.Path + "\\"));
                            });

                            if (paer != null)
                                _directoriesVisited.Remove(paer);
                        }
                    }

                    // Same trailing-backslash fallback as above: "C:\Media\" falls back to
                    // "C:\Media", and "C:\Media" to "C:\Media\".
                    if (!ListMediaLocations.Remove(ml.Path))
                    {
                        ListMediaLocations.Remove((ml.Path.EndsWith("\\")) ? ml.Path.TrimEnd('\\') : ml.Path + "\\");
                    }

                    // The category is found by the removed location's Type. When its last location
                    // is removed, the category leaves CategoryCollection and
                    // m_LastSelectedCategory is cleared with it.
                    MediaCategory mc = CategoryCollection.FirstOrDefault<MediaCategory>(delegate (MediaCategory x) { return x.Type == ml.Type; });
                    if (mc != null)
                    {
                        mc.Locations.Remove(ml);
                        if (mc.Locations.Count == 0)
                        {
                            m_LastSelectedCategory = null;
                            CategoryCollection.Remove(mc);
                        }
                    }

                    // Only a path that has an entry in the lookup changes TheMotherList: its
                    // CSSShortcuts entry is removed and the list is resynced with the categories.
                    if (LookUpMotherListBySideBarItemPath != null && LookUpMotherListBySideBarItemPath.Contains(ml.Path))
                    {
                        CatTVINameFilesPerExpander c = LookUpMotherListBySideBarItemPath[ml.Path].FirstOrDefault(ccc => ccc.TheCat == ShortcutType.CSSShortcuts);
                        if (c != null) TheMotherList.TryRemove(c);

                        SyncMotherListItemAndCategory();
                    }

                    SetDefaultLocation();
                    // Clearing the flag here means a later close of the same menu, for example by
                    // clicking elsewhere, does not repeat the removal.
                    _removeAddMediaFolder = false;
                }


            });

            if (ListMediaLocations.Count > 0)
            {
                // Known media locations are added before the worker starts and are tagged as
                // coming from the constructor.
                AddMedia(eCameFrom.CameFromConstructor, ListMediaLocations.ToArray());
            }

            // If passed in, map recent media folders to RecentLocations Category
            if (ListRecentFolders != null && ListRecentFolders.Count > 0)
            {
                // Dictionary.Add throws ArgumentException if a RecentLocations entry already
                // exists in the map passed in.
                DictCategoryMappedToDirectory.Add(ShortcutType.RecentLocations, new List<string>());
                ListRecentFolders.ForEach((string recFolder) =>
                {
                    DictCategoryMappedToDirectory[ShortcutType.RecentLocations].Add(recFolder);
                });
            }

            _cm.Items.Add(cmRemove);
            _cm.Items.Add(cmAddMediaMacro);

            GetMediaReady2();

            // The worker gets a new dictionary holding new lists, so later UI-thread edits, such
            // as those in the Closed handler, do not change the collections it walks.
            var reqInfo = new Dictionary<string, object> {
                { "dictCategoryMappedToDirectoryKey", DictCategoryMappedToDirectory.ToDictionary(kv => kv.Key, kv => new List<string>(kv.Value)) },
                { "eCameFrom", eCameFrom.CameFromNada }
            };
            _backgroundWorkerThread.RunWorkerAsync(reqInfo);

            #region REAL time setup event handlers for TB filter


            // Right-Ctrl handling is released while the filter box has focus. SelectAll is posted
            // through the dispatcher rather than called directly, so it runs after the focusing
            // input has been processed.
            txtFilter.GotFocus += (s1, e1) =>
            {
                LetGoOfRCntrl(this, MultiSelect);
                (s1 as TextBox).Dispatcher.BeginInvoke(new Action(() => (s1 as TextBox).SelectAll()), DispatcherPriority.Normal);
            };


            txtFilter.LostFocus += (object s1, RoutedEventArgs e1) =>
            {
                TurnOnRCntrl(this, MultiSelect);
            };

            txtFilter.PreviewKeyDown += (zender, ee) =>
            {
                // Enter in the filter box moves focus to OK at Background priority and restores
                // right-Ctrl handling.
                if (ee.Key == Key.Enter)
                {
                    (zender as TextBox).Dispatcher.BeginInvoke(new Action(() => Ok_Button.Focus()), DispatcherPriority.Background);
                    ee.Handled = true;
                    TurnOnRCntrl(this, MultiSelect);
                }
            };

            // The placeholder text itself never filters. Setting the placeholder back in the empty
            // branch raises this event again, and that second call ends at this first check.
            txtFilter.TextChanged += (zender, ee) =>
            {
                if ((zender as TextBox).Text.Equals(LocalizedString.GetStringResource("Filter")))
                {
                    TurnOnRCntrl(this, MultiSelect);
                    return;
                }

                // An emptied box is reset through a posted action: _filterText is cleared, the
                // placeholder, low-contrast brush and magnifier return, each list box is told the
                // filter is gone, thumbnail creation is scheduled at ApplicationIdle, and items
                // are un-flagged.
                if (String.IsNullOrEmpty((zender as TextBox).Text))
                {
                    (zender as TextBox).Dispatcher.BeginInvoke(new Action<TextBox>((TextBox textbox) =>
                    {
                        _filterText.Length = 0;
                        textbox.Text = LocalizedString.GetStringResource("Filter");
                        textbox.SelectAll();
                        textbox.Foreground = (System.Windows.Media.Brush)FindResource("UIForegroundTextLOBrush");
                        Magnifying_Glass.Visibility = Visibility.Visible;
                        X_icon.Visibility = Visibility.Collapsed;
                        Ok_Button.Focus();

                        // All stops at the first false, so OnFilterClearedListBox must return true
                        // for every list box after the first to be visited.
                        _listOfExpanders
                        .ConvertAll((Expander le) => (ListBox)le.Content).All<ListBox>(OnFilterClearedListBox);

                        textbox.Dispatcher.BeginInvoke(new Action(() => _deferThumbnailCreation.Defer(TimeSpan.FromMilliseconds(0))),
                            DispatcherPriority.ApplicationIdle);

                        Filtering(false);
                    }), DispatcherPriority.Normal, zender);
                }
                else
                {
                    // _filterText is replaced with the current text, not appended to.
                    _filterText.Length = 0;
                    _filterText.Append((zender as TextBox).Text);

                    (zender as TextBox).Foreground = (System.Windows.Media.Brush)FindResource("UIForegroundTextHIBrush");

                    if (String.IsNullOrEmpty((zender as TextBox).Text))
                    {
                        Magnifying_Glass.Visibility = Visibility.Visible;
                        X_icon.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        X_icon.Visibility = Visibility.Visible;
                        Magnifying_Glass.Visibility = Visibility.Collapsed;
                        scrollViewer1.ScrollToTop();
                    }

                    // Items are flagged at once, and the heavier _deferFiltering pass goes through
                    // a 777 ms debounce at ApplicationIdle, so a burst of keystrokes does not run
                    // a full pass for each key.
                    Filtering();

                    debounceTimer.Debounce(777, _deferFiltering, null, DispatcherPriority.ApplicationIdle, null, false);
                }
            };
            #endregion

            // The window sees Enter during tunneling, before its children. OK_Click runs unless
            // the key came from the filter box, and the key is always marked handled.
            PreviewKeyDown += (object sender, KeyEventArgs e) =>
            {
                if (e.Key == Key.Enter)
                {
                    if (!(e.Source is TextBox t) || t.Name != "txtFilter")
                        OK_Click(this, null);

                    e.Handled = true;
                }
            };

            // Both key-down and key-up of Enter call OK_Click when the source is not the filter
            // box.
            PreviewKeyUp += (object sender, KeyEventArgs e) =>
            {
                if (e.Key == Key.Enter)
                {
                    if (!(e.Source is TextBox t) || t.Name != "txtFilter")
                        OK_Click(this, null);

                    e.Handled = true;
                }
                else if (((_selectMode == SelectionMode.Multiple) && (Keyboard.Modifiers == ModifierKeys.Control) && (e.Key == Key.A))
                    || (Keyboard.IsKeyDown(Key.A) && ((e.Key == Key.LeftCtrl) || (e.Key == Key.RightCtrl))))

                {
                    // The converted list has one ListBox per expander, so a zero count means no
                    // expanders exist yet.
                    if (_listOfExpanders
                        .ConvertAll((Expander le) => (ListBox)le.Content).Count() != 0)
                    {
                        // All is used only to visit each list box; the lambda always returns true,
                        // so every box is selected.
                        _listOfExpanders
                        .ConvertAll((Expander le) => (ListBox)le.Content).All<ListBox>
                        ((ListBox lb) =>
                        {
                            lb.SelectAll();
                            return true;
                        });

                        Ok_Button.Dispatcher.BeginInvoke(new Action(() => Ok_Button.IsEnabled = true),
                            DispatcherPriority.Background);
                    }
                }
            };

            stackPanel1.MouseLeftButtonDown += StackPanelMouseLeftButtonDown;
            SetupRubberBanding();
            // Binding trace output is lowered to Critical for the window's lifetime; the previous
            // level is kept in the static _level.
            SuppressFalseDataBindingTraceEvents();
        }
        /// <summary>
        /// When the sync succeeds, the entry for the current path and CurrentCategory is looked up,
        /// retrying with a trailing backslash. Only the first FileIconSource of each collection
        /// gets IsFiltered; three collections of ten items flag three items.
        /// </summary>
        private void Filtering(bool IsFiltering = true)
        {
            if (!SyncMotherListItemAndCategory()) return;

            if (LookUpMotherListBySideBarItemPath.Contains(m_CurrentLocationPath))
            {
                CatTVINameFilesPerExpander CatTVINameFilesPerExpander;

                CatTVINameFilesPerExpander = LookUpMotherListBySideBarItemPath[m_CurrentLocationPath].Where(cCc => cCc.TheCat == CurrentCategory).FirstOrDefault();
                if (CatTVINameFilesPerExpander is null) CatTVINameFilesPerExpander = LookUpMotherListBySideBarItemPath[m_CurrentLocationPath + "\\"].Where(cCc => cCc.TheCat == CurrentCategory).FirstOrDefault();

                if (CatTVINameFilesPerExpander != null && CatTVINameFilesPerExpander.TheCat == CurrentCategory)
                {
                    if (CatTVINameFilesPerExpander.TheWBUSListPerExpander != null)
                    {
                        foreach (var urls in CatTVINameFilesPerExpander.TheWBUSListPerExpander.Values)
                        {
                            if (urls.FirstOrDefault() != null)
                            {

                                FileIconSource FileIconSource = urls.FirstOrDefault();
                                if (FileIconSource != null)
                                {
                                    FileIconSource.IsFiltered = IsFiltering;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same checks as the Loaded guard, except that ListMediaLocations is not checked.
        /// </summary>
        private bool LoadedProperly()
        {
            return ((DictCategoryMappedToDirectory != null) && (DictCategoryMappedToDirectory.Count() > 0) &&
                    (CategoryExtensions != null) && (CategoryExtensions.Count() > 0));
        }
        /// <summary>
        /// WndProc is hooked only when the visual already has an HwndSource. Otherwise the handle
        /// is forced into existence and its source stored without adding a hook.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            _hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;

            if (_hwndSource != null)
            {
                _hwndSource.AddHook(WndProc);
            }
            else
            {
                nint _IntPtr = new WindowInteropHelper(this).EnsureHandle();
                _hwndSource = HwndSource.FromHwnd(_IntPtr);
            }
        }
        private void TheFileBrowser_Unloaded(object sender, RoutedEventArgs e)
        {
            UnLoad_FileBrowser((Visual)sender);
        }
        /// <summary>
        /// Runs once; the flag stops repeated Unloaded events, and right-Ctrl handling is released
        /// with true.
        /// </summary>
        private void UnLoad_FileBrowser(System.Windows.Media.Visual fb = null)
        {
            if (_fileBrowserUnLoading)
            {
                return;
            }
            else
            {
                _fileBrowserUnLoading = true;
                LetGoOfRCntrl(this, true);
            }
        }
        private void TheFileBrowser_Closed(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// ItemsSource is detached first so the list boxes stop referencing collections that are
        /// disposed further down.
        /// </summary>
        private void DisposeAllManagedData()
        {
            if (_listOfExpanders != null && _listOfExpanders.Count() > 0)
                foreach (Expander exp in _listOfExpanders)
                {
                    if (exp.Content is ListBox lb)
                        lb.ItemsSource = null;
                }

            #region Stop all running threads gracefully or via timeout
            // If the thumbnail token was already cancelled, both tasks get at most 3333 ms.
            // Otherwise both token sources are cancelled and the wait has no limit. Exceptions
            // from cancelled or faulted tasks are swallowed.
            if (_cancellationWBToken.Token.IsCancellationRequested)
            {
                try
                {
                    Task.WaitAll([_processWBsTask, _processFoldersAndFilesTask], 3333);

                }
                catch (AggregateException)
                {
                }
                catch (TaskCanceledException)
                {
                }
                catch (OperationCanceledException)
                {
                }
            }
            else
            {
                try
                {
                    _tviExpCanTokenSrc.Cancel(false);
                    _cancellationWBToken.Cancel(false);

                    // This wait lasts until the tasks have finished. A cancelled or faulted task
                    // surfaces as an exception that is caught below.
                    Task.WaitAll([_processWBsTask, _processFoldersAndFilesTask]);
                }
                catch (AggregateException)
                {
                }
                catch (TaskCanceledException)
                {
                }
                catch (OperationCanceledException)
                {
                }

            }

            // Token sources are disposed only after the waits, so the running tasks never observe
            // a disposed source.
            if (_tviExpCanTokenSrc != null)
            {
                _tviExpCanTokenSrc.Dispose();
                _tviExpCanTokenSrc = null;

            }

            if (_cancellationWBToken != null)
            {
                _cancellationWBToken.Dispose();
                _cancellationWBToken = null;
                // Task.Dispose throws InvalidOperationException on a task that has not completed,
                // so each task is disposed only after IsCompleted is checked.
                if (_processWBsTask.IsCompleted)
                {
                    _processWBsTask.Dispose();
                    _processWBsTask = null;

                }

                if (_processFoldersAndFilesTask.IsCompleted)
                {

                    _processFoldersAndFilesTask.Dispose();
                    _processFoldersAndFilesTask = null;
                }

            }
            #endregion

            if (_processFolders != null) _processFolders.Dispose();

            if (_processWriteableBitmaps != null) _processWriteableBitmaps.Dispose();

            if (rwlock != null) rwlock.Dispose();


            // Disposing this handle closes it, which BakGrndProgressChanged checks via
            // SafeWaitHandle.IsClosed before doing more work.
            if (_cancelTraversalSignal != null) _cancelTraversalSignal.Dispose();

            if (_deferThumbnailCreation != null) _deferThumbnailCreation.Dispose();

            if (_deferThumbnailCreationFlooding != null) _deferThumbnailCreationFlooding.Dispose();

            if (_deferScrollViewer != null) _deferScrollViewer.Dispose();

            if (_deferSideBarSelectItem != null) _deferSideBarSelectItem.Dispose();

            if (DeferEventFBNewlyReceived != null) DeferEventFBNewlyReceived.Dispose();
            if (deferMediaBrowserClose != null) deferMediaBrowserClose.Dispose();

            if (_backgroundWorkerThread != null)
            {
                _backgroundWorkerThread.Dispose();
            }

            // Each mother-list entry releases its own resources, then each non-null icon
            // collection in its per-expander map is disposed.
            if (TheMotherList != null)
                TheMotherList.ForEach((CatTVINameFilesPerExpander CTFPE) =>
                {
                    CTFPE.DisposeResources();
                    CTFPE.TheWBUSListPerExpander.ForEach((KeyValuePair<string, ThreadSafeObservableCollection<FileIconSource>> WBULS) =>
                    {
                        if (WBULS.Value != null) WBULS.Value.Dispose();
                    });
                });
        }
        /// <summary>
        /// Removes the WndProc hook added by InitializeWindowSource; any exception is ignored so
        /// teardown continues.
        /// </summary>
        private void FreeAllUnmanagedData()
        {
            #region FREE UNMANAGED RESOURCES
            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
            {
                if (this != null)
                {
                    try
                    {
                        _hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                        if (_hwndSource != null)
                        {
                            _hwndSource.RemoveHook(WndProc);
                        }
                    }
                    catch
                    {
                        // ignore throws here
                    }
                }

            });

            #endregion
        }




        #region IDisposable Members
        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~FileBrowser()
        {
            Dispose(false);
        }

        /// <summary>
        /// m_isDisposed makes a second call return at once. The finalizer path passes false, which
        /// skips the managed teardown, while the hook removal runs on both paths.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_isDisposed)
            {
                return;
            }

            m_isDisposing = true;

            if (disposing)
            {
                DisposeAllManagedData();
            }


            FreeAllUnmanagedData();



            m_isDisposing = false;
            m_isDisposed = true;
        }

        #endregion


        #region IsCurrentTreeViewItemMedia
        public bool IsCurrentTreeViewItemMedia
        {
            get { return (bool)GetValue(IsCurrentTreeViewItemMediaProperty); }

            set { SetValue(IsCurrentTreeViewItemMediaProperty, value); }
        }
        #endregion

        /// <summary>
        /// The switch is static and process-wide. Call this once before
        /// UnSuppressFalseDataBindingTraceEvents: a second call saves Critical, and restoring would
        /// then keep Critical instead of the earlier level.
        /// </summary>
        internal static void SuppressFalseDataBindingTraceEvents()
        {
            _level = PresentationTraceSources.DataBindingSource.Switch.Level;
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Critical;
        }

        internal static void UnSuppressFalseDataBindingTraceEvents()
        {
            PresentationTraceSources.DataBindingSource.Switch.Level = _level;
        }

        #region perceived loading time
        /// <summary>
        /// Expanders are created lazily up to the requested index. With no list and index 2,
        /// AddListBoxAndExpander runs three times; with one expander and index 3, it runs three
        /// more times. Index -1 returns null.
        /// </summary>
        Expander GetListBox(int iListBoxIndex)
        {
            if (_listOfExpanders == null)
                Enumerable.Range(0, iListBoxIndex + 1).ToList().ForEach(_ => AddListBoxAndExpander());
            else
                if (_listOfExpanders.Count <= iListBoxIndex)
                Enumerable.Range(0, (iListBoxIndex + 1) - _listOfExpanders.Count).ToList().ForEach(_ => AddListBoxAndExpander());

            if (iListBoxIndex != -1)
                return _listOfExpanders.ElementAt(iListBoxIndex);
            else
                return null;
        }
        #endregion
        #region Background Work

        /// <summary>
        /// The closing check runs before and again after taking the lock, so a report that waited
        /// on the lock does nothing once shutdown has begun.
        /// </summary>
        private void BakGrndProgressChanged(object sender, ProgressChangedEventArgs e, CancellationToken token = default(CancellationToken))
        {
            if (AreWeClosingDownShop()) { return; }
            lock (_objLeftPaneTVILock)
            {
                if (AreWeClosingDownShop()) { return; }
                try
                {
                    CatTVINameFilesPerExpander userState = e.UserState as CatTVINameFilesPerExpander;

                    // A missing user state is not added to the list.
                    if (userState is null) return;
                    // SyncMotherListItemAndCategory runs right after the add, so Last is taken to
                    // be this report's entry when CameFrom is reset.
                    TheMotherList.Add(userState);
                    _ = SyncMotherListItemAndCategory();

                    TheMotherList.Last<CatTVINameFilesPerExpander>().CameFrom = eCameFrom.CameFromNada;

                    // FolderName and _contentVerticalOffset are seeded from the user-handler
                    // values only while they are still empty, so the first report sets them and
                    // later reports keep them.
                    if (String.IsNullOrEmpty(FolderName))
                        FolderName = (!String.IsNullOrEmpty(UserHandlerFolder)) ?
                            UserHandlerFolder.TrimIfEndsWith("\\") : String.Empty;

                    if (String.IsNullOrEmpty(_contentVerticalOffset))
                        _contentVerticalOffset = (!String.IsNullOrEmpty(UserHandlerContentVerticalOffset)) ?
                            UserHandlerContentVerticalOffset : String.Empty;

                    if (userState is null ||
                        userState.TheFilesPerExpander is null) return;

                    int nFolders = userState.TheFilesPerExpander.Count;

                    // _maxListboxes only grows, and only for the entry whose path equals
                    // FolderName: with FolderName "C:\Media", a report for it with 5 folders
                    // raises 3 to 5.
                    if (FolderName.Equals(TheMotherList.Last<CatTVINameFilesPerExpander>().SideBarItemPath) && nFolders != 0 && _maxListboxes < nFolders)
                    {
                        _maxListboxes = nFolders;
                    }

                    Components.UI.Config.DirectoryProperties.ShortcutType cat = userState.TheCat;

                    if (_cancelTraversalSignal.SafeWaitHandle.IsClosed) { return; }

                    _stringBuilder.Length = 0;

                    MediaCategory mc = CategoryCollection.FirstOrDefault<MediaCategory>(
                        delegate (MediaCategory x)
                        {
                            return x.Type == cat;
                        });

                    // A cancelled token throws here; the catch-all below swallows it and every
                    // other exception, so a failed report is dropped silently.
                    if (token.IsCancellationRequested)
                        token.ThrowIfCancellationRequested();
                    else
                    {
                        PopulateMediaLocations(mc, cat, userState);
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        #endregion
    }
}
