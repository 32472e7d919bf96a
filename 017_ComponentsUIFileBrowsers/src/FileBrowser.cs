using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Macros;
using Components.UI.WebBrowser;
using Components.UI.WindowedControls;
using ConcurrentCollections;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;
using Framework.UI.Video;
using Microsoft.Win32;
using Modules2.Replay.WPF;
using WindowsInput.Native;
using static Components.UI.Config.DirectoryProperties;
using static Components.UI.Controls.ControlsHelper;
using static Components.UI.FileBrowsers.FileBrowser;
using Button = System.Windows.Controls.Button;
using Control = System.Windows.Controls.Control;
using Cursors = System.Windows.Input.Cursors;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Utilities = FrameWork.Win32Utilities.Utilities;
using SelectionMode = System.Windows.Controls.SelectionMode;

#region compiler directives

#if RELEASE
using System.IO.Compression;
#else
using System.IO.Compression;
using System.Windows.Shapes;
using Components.UI.Services;
#endif
#endregion

namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// <para>FileBrowser Dialog Box to handle file artifacts such as </para>
    /// <para>Videos, Audios, Transitions, Overlays, Projects,</para>
    /// <para>dealing</para>
    /// <para>with media locations ...etc</para>
    /// </summary>
    public partial class FileBrowser : ModalWindow, IDisposable
    {

        #region Class Variables and Properties
        public List<string> AllowedSessionSubFolderNames = ["Capture", "Import", "Encodings"];

        private double ThumbnailDefer = 111.3;

        private double SideBarSelectItemDefer = 255.3;

        private HashSet<string> ProcessedThumbnails = new HashSet<string>();

        private StringBuilder subFolder = new StringBuilder(355);

        private readonly ReaderWriterLockSlim rwlock = new ReaderWriterLockSlim();

        private object _objLeftPaneTVILock = new object();

        public Point CenterPoint { get; set; } = Point.Empty;

        public int TargetDisplayMultiviewIndex { get; set; } = -1;

        private bool? bSelectionIsInReverse = false;

        private StringBuilder sbFiles = new StringBuilder(250);

        private string ExpandFolder = string.Empty;

        private List<ThumbnailRequest> _ThumbnailRequests = new List<ThumbnailRequest>();

        private object _ThumbnailRequestsLock = new object();

        private List<Expander> _listOfExpanders = new List<Expander>();

        private List<double> _listOfHeighsForEachExpander = new List<double>();

        private BackgroundWorker _backgroundWorkerThread = new BackgroundWorker();

        private List<Pair<ShortcutType, string>> _directoriesVisited = new List<Pair<ShortcutType, string>>();

        private string _category = string.Empty;

        private string _contentVerticalOffset = string.Empty;

        private StringBuilder _filterText = new StringBuilder(100);

        private List<string> _listOfDeletedFiles = new List<string>();

        private EventWaitHandle _cancelTraversalSignal = new EventWaitHandle(false, EventResetMode.ManualReset, "cancel");

        private StringBuilder _imageDblClicked = new StringBuilder(150);

        private Dictionary<string, ImageSource> _listOfFilesToProcess = new Dictionary<string, ImageSource>();

        private List<int> _listOfProcessedFiles = new List<int>();

        private DispatcherTimer _mouseTimer = new DispatcherTimer();

        private List<string> _listOfSelectedItems = new List<string>();

        private List<double> _lstOfHeighsForEachExpander2 = new List<double>();

        private Dictionary<System.Windows.Controls.ListBox, List<ListBoxItem>> _dictSelectedListBoxIndex = new Dictionary<System.Windows.Controls.ListBox, List<ListBoxItem>>();

        private string _pathjBusy = string.Empty;

        private string _doubleClickedThumbnail = string.Empty;

        private StringBuilder _stringBuilder = new StringBuilder();

        private List<IEnumerable> _listOfRecordingsGrabWBUSL = new List<IEnumerable>();

        private Dictionary<ShortcutType, string> _dictCategoryHeaders = new Dictionary<ShortcutType, string>()
        {
            { ShortcutType.Videos, LocalizedString.GetStringResource("Clips") },
            { ShortcutType.Stills, LocalizedString.GetStringResource("Stills") },
            { ShortcutType.Titles, LocalizedString.GetStringResource("Titles") },
            { ShortcutType.MyMediaLocations, LocalizedString.GetStringResource("MyMediaLocations") },
            { ShortcutType.Audio, LocalizedString.GetStringResource("Audio") },
            { ShortcutType.Transitions, LocalizedString.GetStringResource("Transitions") },
            { ShortcutType.LiveSets, LocalizedString.GetStringResource("LiveSets") },
            { ShortcutType.OverlayEffects, LocalizedString.GetStringResource("OverlayEffects") },
            { ShortcutType.AnimationStores, LocalizedString.GetStringResource("AnimationStores") },
            { ShortcutType.FramebufferAnimations, LocalizedString.GetStringResource("FramebufferAnimations") },
            { ShortcutType.Borders, LocalizedString.GetStringResource("Borders") },
            { ShortcutType.LensFlares, LocalizedString.GetStringResource("LensFlares") },
            { ShortcutType.AnimatedTitleEffects, LocalizedString.GetStringResource("AnimatedTitleEffects") },
            { ShortcutType.RecentFolders, LocalizedString.GetStringResource("RecentFolders") }
        };

        public ConcurrentHashSet<CatTVINameFilesPerExpander> TheMotherList = new ConcurrentHashSet<CatTVINameFilesPerExpander>();

        private BlockingCollection<HashSet<FileIconSource>> _processWriteableBitmaps = new BlockingCollection<HashSet<FileIconSource>>();

        private bool UserSelectionFound = true;

        private bool m_isInitialSelection = true;

        private DebounceDispatcher debounceTimer = new DebounceDispatcher();

        /// <summary>
        /// ParentWindow The Main Window Calling This Constructor
        /// </summary>
        public FileBrowser(string framework,
            SelectionMode selectmode,
            ShortcutType flags,
            ShortcutType flagsWithCorrespondingPNG,
            SynchronizationContext uiContext,
            Window ParentWindow = null,
            System.Windows.Controls.Primitives.Popup ParentPopup = null)
        {
            ParentWindow = ParentWindow ?? System.Windows.Application.Current.MainWindow;
            Loaded += FileBrowser_Loaded;

            _uiContext = uiContext;

            TheInputSimulator = new WindowsInput.InputSimulator();

            ImageWidth = 210; ImageHeight = 118;
            MediaLocationCount = 0;
            ListOfScrollViewerPos = new Dictionary<int, double>();

            TheWinOwner = ParentWindow;
            ThePopOwner = ParentPopup;

            this.ShowWebBrowser = flags.HasFlag(DirectoryProperties.ShortcutType.Videolibraries);

            this.InitializeComponent();

            if (ThePopOwner != null)
            {
                var hwndSource = (HwndSource)PresentationSource.FromVisual(ThePopOwner.Child);

                if (hwndSource != null)
                {
                    var popHandle = hwndSource.Handle;

                    typeof(System.Windows.Window).InvokeMember("_ownerHandle",
                        BindingFlags.NonPublic | BindingFlags.SetField | BindingFlags.Instance | BindingFlags.Public,
                        null, this, new object[] { popHandle });

                    Utilities.FrameworkDebugOutput("ParentSet@Owner", "MEDIA.BROWSER.3");
                }

                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else if (TheWinOwner != null)
            {
                Owner = TheWinOwner;

                Utilities.FrameworkDebugOutput("ParentSet@Owner", "MEDIA.BROWSER.1");

                var theHandle = IntPtr.Zero;

                if (System.Windows.Application.Current.MainWindow is ControlsHelper.IHasSwitcherHwnd hasHwnd)
                {
                    theHandle = hasHwnd.GetSwitcherHandle();
                }
                else
                {
                    theHandle = new WindowInteropHelper(TheWinOwner).Handle;
                }

                if (theHandle != IntPtr.Zero)
                {
                    typeof(System.Windows.Window).InvokeMember("_ownerHandle",
                        BindingFlags.NonPublic | BindingFlags.SetField | BindingFlags.Instance | BindingFlags.Public,
                        null, this, new object[] { theHandle });

                    SwitcherWindowIntPrt = theHandle;

                    Utilities.FrameworkDebugOutput("ParentSet@" + theHandle.ToString(), "MEDIA.BROWSER.2");
                }

                WindowStartupLocation = WindowStartupLocation.Manual;

                var screen = GetWindowScreen(new WindowInteropHelper(TheWinOwner).Handle);

                SetWindowScreen(TheWinOwner, this, screen);
            }

            _selectMode = selectmode;

            // Disable this button when selection mode is single
            if (_selectMode == SelectionMode.Single)
            {
                Multi_Select_Toggle.IsEnabled = false;
            }

            _primaryCategories = ValidateCategoryEnum(flags);

            _categoriesWithCorrespondingPNG = ValidateCategoryEnum(flagsWithCorrespondingPNG);

            if (Framework.UI.Graphics.DisplayManager.PrimaryDisplay is not null && Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode is not null)
            {
                MaxWidth = (Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width - 100);
                MaxHeight = (Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height - 100);
            }

            SourceInitialized += InitializeWindowSource;

            _parentFrameWorkName = framework;

            _deferThumbnailCreation = DeferredAction.Create(() =>
            {
                Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                {
                    CreateWB4Visible();

                }));

            });

            _deferScrollViewer = DeferredAction.Create(() =>
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (scrollviewer1Schrolling)
                        scrollviewer1Schrolling = false;

                    if (scrollviewer1Sizing)
                        scrollviewer1Sizing = false;

                    if (scrollviewer1MouseWheeling)
                        scrollviewer1MouseWheeling = false;

                }));
            });

            _deferThumbnailCreationFlooding = DeferredAction.Create(() =>
            {
                if (AreWeClosingDownShop())
                {
                    return;
                }

                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (AreWeClosingDownShop())
                    {
                        return;
                    }

                    CreateWB4Visible();

                }));
            });

            _deferSideBarSelectItem = DeferredAction.Create(() =>
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (AreWeClosingDownShop())
                    {
                        return;
                    }

                    if (TheMotherList.Count > 0 && TheMotherList.ToList().TrueForAll(CTFPE => CTFPE.ProcessedAlready))
                    {
                        if (m_LastSelectedCategory?.SelectedLocation == null)
                        {
                            UserSelectionFound = false;
                            SetDefaultLocation();
                        }
                        _deferThumbnailCreationFlooding.Defer(TimeSpan.FromMilliseconds(ThumbnailDefer));
                    }
                }));
            });

            _deferFiltering = (o) =>
            {
                try
                {
                    _listOfExpanders.ForEach(eh);
                }
                catch { }
            };

            if (string.IsNullOrEmpty(_category))
            {
                _category = !string.IsNullOrEmpty(UserHandlerCategory) ? UserHandlerCategory : string.Empty;

                if (!string.IsNullOrEmpty(_category) && System.Enum.IsDefined(typeof(DirectoryProperties.ShortcutType), _category))
                    CurrentCategory = (DirectoryProperties.ShortcutType)System.Enum.Parse(typeof(DirectoryProperties.ShortcutType), _category);
            }

            #region Rewire
            DeferEventFBNewlyReceived = new DeferAction<CatTVINameFilesPerExpander, DirectoryProperties.ShortcutType, string>((ctnfpe, cat, path) => /* callback action */
            {
                if (ctnfpe != null && !string.IsNullOrEmpty(path))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        UserSelectionFound = true;
                        ClearControls(true);

                        ctnfpe.TheFilesPerExpander.ForEach(kv => kv.Value.Clear());
                        ctnfpe.TheWBUSListPerExpander.ForEach(kv => { if (!kv.Value.IsDisposed) kv.Value.Clear(); });

                        ExpandFolder = path;

                        ProcessNewMedia(cat, path);

                    }));
                }

            }, DispatcherPriority.Normal);
            #endregion



            FileBrowserNewReceived += FileBrowser_FileBrowserNewReceived;
            scrollViewer1.LayoutUpdated += scrollViewer1_LayoutUpdated;
            scrollViewer1.ScrollChanged += ScrollViewer1ScrollChanged;
            scrollViewer1.MouseWheel += scrollViewer1_MouseWheel;
            scrollViewer1.SizeChanged += scrollViewer1_SizeChanged;
            scrollViewer1.PanningMode = PanningMode.VerticalOnly;

            _tviExpCanTokenSrc = new CancellationTokenSource();

            _cancellationWBToken = new CancellationTokenSource();

            _processFolders = new BlockingCollection<ProcessFolder>();

            _processFoldersAndFilesTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    ProcessFoldersThread(_cancellationWBToken.Token);
                }
                catch (OperationCanceledException) { }
            });


            _processWriteableBitmaps = new BlockingCollection<HashSet<FileIconSource>>();

            _processWBsTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    ProcessWBsThread(_cancellationWBToken.Token);
                }
                catch (OperationCanceledException) { }
            });

            deferMediaBrowserClose = new DeferAction<object>((object ObjValue) =>
            {
                CancelAllBlockingCollections();

                CategoryCollection.Clear();

                var strValue = (string)ObjValue;

                if (_listOfSelectedItems.Count() == 0)
                {
                    _listOfSelectedItems.Add(strValue);
                }

                _doubleClickedThumbnail = strValue;

                if (DialogResult != true)
                {
                    try
                    {
                        DialogResult = true;
                    }
                    catch
                    {

                    }
                }

            }, DispatcherPriority.Normal);

        }

        #endregion


        private Point FindScreenCenterFromPoint(Point point)
        {
            if(point.IsEmpty)
            {
                return point;
            }

            List<Rectangle> allScreenRects = Framework.UI.UnifiedDisplayManager.DisplayManager.GetActiveDisplays.Select(x => x.ScreenRect).ToList();

            foreach (Rectangle screenRect in allScreenRects)
            {
                if (!screenRect.IsEmpty)
                {
                    if (((screenRect.Left <= point.X) && (screenRect.Right >= point.X))
                        && ((screenRect.Top <= point.Y) && (screenRect.Bottom >= point.Y)))
                    {
                        return new Point((screenRect.Left + (screenRect.Width / 2)), (screenRect.Top + (screenRect.Height / 2)));
                    }
                }
            }

            return point;
        }

        private void FileBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TargetDisplayMultiviewIndex > 0)
                {
                    var targetDisplay = Framework.UI.UnifiedDisplayManager.DisplayManager.GetActiveDisplays.FirstOrDefault(x => x.MultiviewIndex == TargetDisplayMultiviewIndex);

                    TargetDisplayMultiviewIndex = -1;

                    if (targetDisplay is not null)
                    {
                        targetDisplay.CenterWindowOnDisplay(this);
                        return;
                    }
                }

                if (CenterPoint.IsEmpty)
                {
                    Framework.UI.UnifiedDisplayManager.DisplayManager.CenterWindowOnPrimaryDisplay(this);
                }
                else
                {
                    var ActualCenterPoint = FindScreenCenterFromPoint(CenterPoint);

                    Framework.UI.UnifiedDisplayManager.DisplayManager.CenterWindowOnPoint(this, new Point(ActualCenterPoint.X - (int)this.Width / 2, ActualCenterPoint.Y - (int)this.Height / 2));
                }
            }
            catch (Exception ex)
            {
                Utilities.FrameworkDebugOutput(ex.ToString(), "MEDIA.BROWSER:Loaded:UnifiedDisplayManager.DisplayManager.CenterWindowOnPrimaryDisplay:Exception");
            }
        }



        private void GetMediaReady2()
        {
            for (int ndx = 0; ndx < DictCategoryMappedToDirectory.Count; ndx++)
            {
                if(AreWeClosingDownShop())
                {
                    break;
                }

                var kv = DictCategoryMappedToDirectory.ElementAt(ndx);
                var theCat = kv.Key;

                foreach (var path in kv.Value)
                {
                    if (AreWeClosingDownShop())
                    {
                        break;
                    }

                    if (!string.IsNullOrEmpty(path) && !string.IsNullOrWhiteSpace(path))
                    {
                        ProcessNewMedia(theCat, path);
                    }

                }///foreach (var path in kv.Value)

            }
        }



        private void ProcessNewMedia(ShortcutType theCat, string dir)
        {
            if (AreWeClosingDownShop() || _fileBrowserUnLoading)
            {
                return;
            }

            if (theCat == ShortcutType.None || string.IsNullOrEmpty(dir) || string.IsNullOrWhiteSpace(dir))
            {
                return;
            }

            try
            {

                if (theCat == ShortcutType.MyMediaLocations)
                {
                    var keyValue = new KeyValuePair<ShortcutType, Pair<string, List<string>>>(theCat, new Pair<string, List<string>>(string.Empty, new List<string>() { dir.TrimIfEndsWith("\\") }));

                    var processFolder = new ProcessFolder(dir, TreeViewItemNameLevel.TopLevelFolderOnly, keyValue);

                    if (!_cancellationWBToken.IsCancellationRequested)
                    {
                        _processFolders.Add(processFolder);
                    }

                }
                else if (theCat == ShortcutType.RecentFolders)
                {

                    var keyValue = new KeyValuePair<ShortcutType, Pair<string, List<string>>>(theCat, new Pair<string, List<string>>(string.Empty, new List<string>() { dir.TrimIfEndsWith("\\") }));

                    var processFolder = new ProcessFolder(dir, TreeViewItemNameLevel.TopLevelFolderOnly, keyValue);

                    if (!_cancellationWBToken.IsCancellationRequested)
                    {
                        _processFolders.Add(processFolder);
                    }

                }
                else if (TheMotherList != null)
                {
                    if (TheMotherList.Count > 1 && TheMotherList.ToList().TrueForAll(CTFPE => CTFPE.ProcessedAlready))
                    {
                        bool isRecordingsFolders = theCat == ShortcutType.Videos || theCat == ShortcutType.Stills;
                        bool isStillsFolders = theCat == ShortcutType.Stills;

                        bool isCurrentSessionName = FastEquals(UserHandlerFolder, SessionName);
                        bool isCurrentSessionRecordingsFolders = isRecordingsFolders && isCurrentSessionName;
                        bool isRecentRecentFolders = isStillsFolders && FastEquals(UserHandlerFolder, "Recent");
                        bool isRecentRecordingsFolders = theCat == ShortcutType.Videos && FastEquals(UserHandlerFolder, "Recent");

                        if ((isCurrentSessionRecordingsFolders || isRecentRecordingsFolders)
                            && !string.IsNullOrEmpty(CaptureClips) && AllRecordDirectories != null && CaptureClips.StartsWith(dir))
                        {
                            AddSessionRecordings();

                            var keyValue = new KeyValuePair<ShortcutType, Pair<string, List<string>>>(theCat, new Pair<string, List<string>>(SessionName, AllRecordDirectories.ToList()));
                            var processFolder = new ProcessFolder(dir, TreeViewItemNameLevel.TopLevelFolderOnly, keyValue, AllowedSessionSubFolderNames);

                            if (!_cancellationWBToken.IsCancellationRequested)
                            {
                                _processFolders.Add(processFolder);
                            }

                        }
                        else if ((isCurrentSessionRecordingsFolders || isRecentRecentFolders)
                            && !string.IsNullOrEmpty(CaptureStills) && AllGrabDirectories != null && CaptureStills.StartsWith(dir))
                        {
                            AddSessionGrabs();

                            var keyValue = new KeyValuePair<ShortcutType, Pair<string, List<string>>>(theCat, new Pair<string, List<string>>(SessionName, AllGrabDirectories.ToList()));
                            var processFolder = new ProcessFolder(dir, TreeViewItemNameLevel.TopLevelFolderOnly, keyValue, AllowedSessionSubFolderNames);

                            if (!_cancellationWBToken.IsCancellationRequested)
                            {
                                _processFolders.Add(processFolder);
                            }

                        }
                        else
                        {
                            var keyValue = new KeyValuePair<ShortcutType, Pair<string, List<string>>>(theCat, new Pair<string, List<string>>(string.Empty, new List<string>() { dir }));
                            var processFolder = new ProcessFolder(dir, TreeViewItemNameLevel.TopAndSubLevelFolders, keyValue);
                            if (!_cancellationWBToken.IsCancellationRequested)
                            {
                                _processFolders.Add(processFolder);
                            }
                        }
                    }
                    else
                    {
                        if (theCat == ShortcutType.Videos && !string.IsNullOrEmpty(CaptureClips) && AllRecordDirectories != null && CaptureClips.StartsWith(dir))
                        {
                            AddSessionRecordings();

                            var keyValue = new KeyValuePair<ShortcutType, Pair<string, List<string>>>(theCat, new Pair<string, List<string>>(SessionName, AllRecordDirectories.ToList()));
                            var processFolder = new ProcessFolder(dir, TreeViewItemNameLevel.TopLevelFolderOnly, keyValue, AllowedSessionSubFolderNames);
                            if (!_cancellationWBToken.IsCancellationRequested)
                            {
                                _processFolders.Add(processFolder);
                            }

                        }
                        else if (theCat == ShortcutType.Stills && !string.IsNullOrEmpty(CaptureStills) && AllGrabDirectories != null && CaptureStills.StartsWith(dir))
                        {
                            AddSessionGrabs();

                            var keyValue = new KeyValuePair<ShortcutType, Pair<string, List<string>>>(theCat, new Pair<string, List<string>>(SessionName, AllGrabDirectories.ToList()));
                            var processFolder = new ProcessFolder(dir, TreeViewItemNameLevel.TopLevelFolderOnly, keyValue, AllowedSessionSubFolderNames);

                            if (!_cancellationWBToken.IsCancellationRequested)
                            {
                                _processFolders.Add(processFolder);
                            }
                        }

                        var kv = new KeyValuePair<ShortcutType, Pair<string, List<string>>>(theCat, new Pair<string, List<string>>(string.Empty, new List<string>() { dir }));


                        var pf = new ProcessFolder(dir, TreeViewItemNameLevel.TopAndSubLevelFolders, kv);

                        if (!_cancellationWBToken.IsCancellationRequested)
                        {
                            _processFolders.Add(pf);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                for (Exception exception = e; exception != null; exception = exception.InnerException)
                {
                    Trace.WriteLine(exception.Message);
                }
            }
        }







        #region VideoBrowser - Events
        #endregion
    }
}
