/*
 * Holds the state of a modal media file-browser window. It declares Win32 imports for network-path
 * checks, window lookup and repainting, and WPF dependency properties for selection mode and
 * counters. It also keeps category and location settings, plus fields for tasks, cancellation
 * sources and deferred actions. Several members are static, so the current category, current
 * location path, category collection and hidden-extension tables are shared by every instance
 * rather than kept per window. The static constructor fills the category-to-hidden-extension table
 * once, before the type is first used. Host code can set the category and folder as strings
 * through the user-handler properties, which write into that shared state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Services;
using Components.UI.WebBrowser;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Modules2.Replay.WPF;
using Debugger = System.Diagnostics.Debugger;
using ShortcutType = Components.UI.Config.DirectoryProperties.ShortcutType;

namespace Components.UI.FileBrowsers
{
    public partial class FileBrowser : ModalWindow, IDisposable
    {
        /// <summary>
        /// Returns true when the path is a UNC path or sits on a mapped network drive, which lets
        /// callers tell network locations from local ones.
        /// </summary>
        [DllImport("shlwapi.dll")]
        static extern bool PathIsNetworkPath(string pszPath);

        /// <summary>
        /// Looks up a top-level window by class name and title and returns IntPtr.Zero if none
        /// matches; SetLastError lets the failure code be read through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Passing IntPtr.Zero for lpRect marks the whole client area as needing a repaint; it only
        /// queues the repaint.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);

        /// <summary>
        /// Paints at once if the window has a pending update region, so calling it after
        /// InvalidateRect forces an immediate redraw instead of waiting for the message loop.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool UpdateWindow(IntPtr hWnd);

        /// <summary>
        /// Sends the message and blocks until the target window's procedure has handled it.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);


        #region Private Variables

        private bool buggerBreak;
        private bool m_isDisposed;
        private bool m_isDisposing;
        private SynchronizationContext _uiContext;
        #endregion

        #region Public Properties

        public Dictionary<ShortcutType, List<string>> DictCategoryMappedToDirectory { get; set; }
        public List<FileType> ListFileType { get; set; }
        public Dictionary<ShortcutType, List<string>> CategoryExtensions { get; set; }
        public List<string> ListMediaLocations { get; set; }
        public QueueSizeLimited<string> ListRecentFolders { get; set; }
        public string SessionName { get; set; }
        public string SessionClips { get; set; }
        public string SessionGrabs { get; set; }
        public HashSet<string> AllRecordDirectories { get; set; }
        public HashSet<string> AllGrabDirectories { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        public int MediaLocationCount { get; set; }
        public Window TheWinOwner { get; set; }
        public Popup ThePopOwner { get; set; }

        /// <summary>
        /// used by handler
        /// </summary>
        public string FolderName
        {
            // Reads and writes the static m_CurrentLocationPath, so setting the folder on one
            // browser instance changes it for every instance.
            get { return m_CurrentLocationPath;}
            set { m_CurrentLocationPath = value; }
        }

        public string UserHandlerCategory
        {
            get { return CurrentCategory.ToString(); }
            // The raw string is kept in _category, but CurrentCategory changes only when the
            // string exactly matches an enum member name. Enum.IsDefined is case-sensitive and,
            // for a string, checks names only. For example, "Photoshop" switches the category,
            // while "photoshop" or "3" leave it unchanged. Because the getter returns
            // CurrentCategory, reading back an invalid value yields the previous category name.
            set
            {
                _category = value;
                if (!string.IsNullOrEmpty(_category) && Enum.IsDefined(typeof(ShortcutType), _category))
                {
                    CurrentCategory = (ShortcutType)Enum.Parse(typeof(ShortcutType), _category);
                }
            }
        }

        /// <summary>
        /// Plain alias of FolderName, so it also writes the shared static location path.
        /// </summary>
        public string UserHandlerFolder
        {
            get { return FolderName; }
            set { FolderName = value; }
        }

        public int RecentClipFileNum
        {
            // WPF bindings and styles set the value through SetValue directly and skip this
            // wrapper, so any logic added to these setters would not run for bound values.
            get { return (int)GetValue(RecentClipFileNumProperty); }
            set { SetValue(RecentClipFileNumProperty, value); }
        }
        public int RecentStillFileNum
        {
            get { return (int)GetValue(RecentStillFileNumProperty); }
            set { SetValue(RecentStillFileNumProperty, value); }
        }
        public bool MultiSelect
        {
            get { return (bool)GetValue(MultiSelectProperty); }
            set { SetValue(MultiSelectProperty, value); }
        }
        public bool ShowWebBrowser
        {
            get { return (bool)GetValue(ShowWebBrowserProperty); }
            set { SetValue(ShowWebBrowserProperty, value); }
        }

        public static readonly DependencyProperty RecentClipFileNumProperty =
            DependencyProperty.Register("RecentClipFileNum", typeof(int), typeof(FileBrowser),
            new PropertyMetadata(0));

        public static readonly DependencyProperty RecentStillFileNumProperty =
            DependencyProperty.Register("RecentStillFileNum", typeof(int), typeof(FileBrowser),
            new PropertyMetadata(0));

        /// <summary>
        /// MyValueChanged runs only when the effective value actually changes; setting MultiSelect
        /// to its current value does not invoke it.
        /// </summary>
        public static readonly DependencyProperty MultiSelectProperty =
            DependencyProperty.Register("MultiSelect", typeof(bool), typeof(FileBrowser),
            new PropertyMetadata(false, new PropertyChangedCallback(MyValueChanged)));


        public static readonly DependencyProperty ShowWebBrowserProperty =
            DependencyProperty.Register("ShowWebBrowser", typeof(bool), typeof(FileBrowser),
            new PropertyMetadata(false));



        /// <summary>
        /// Volatile because the flag is read and written from more than one thread without a lock,
        /// so each read sees the latest write.
        /// </summary>
        public volatile bool UserCancelled = false;
        #endregion

        #region Constructors/Destructors
        /// <summary>
        /// The field initializer for DictOfFilterHiddenExtensions runs before this body, so the
        /// list exists when these Adds execute. A list of pairs is used instead of a Dictionary
        /// because Photoshop maps to both ".psd" and ".psdz", and a Dictionary would throw on the
        /// duplicate key.
        /// </summary>
        static FileBrowser()
        {
            DictOfFilterHiddenExtensions.Add(new KeyValuePair<ShortcutType, string>(ShortcutType.Transitions, ".trans"));
            DictOfFilterHiddenExtensions.Add(new KeyValuePair<ShortcutType, string>(ShortcutType.OfxPlugins, ".ofx"));
            DictOfFilterHiddenExtensions.Add(new KeyValuePair<ShortcutType, string>(ShortcutType.ProjectFiles, ".liveset"));
            DictOfFilterHiddenExtensions.Add(new KeyValuePair<ShortcutType, string>(ShortcutType.Photoshop, ".psd"));
            DictOfFilterHiddenExtensions.Add(new KeyValuePair<ShortcutType, string>(ShortcutType.Photoshop, ".psdz"));
            DictOfFilterHiddenExtensions.Add(new KeyValuePair<ShortcutType, string>(ShortcutType.EffectPresets, ".effect"));
            DictOfFilterHiddenExtensions.Add(new KeyValuePair<ShortcutType, string>(ShortcutType.Flares, ".flare"));
        }

        #endregion

        #region Public Methods

        public event EventHandler FileBrowserClosing;
        public event EventHandler<RecentFilesChangedEventArgs> FileBrowserNewReceived;

        #endregion

        #region Private Methods

        private bool scrollviewer1Schrolling;
        private bool scrollviewer1Sizing;
        private bool scrollviewer1MouseWheeling;


/// <summary>
/// Static backing field, so the selected category is global to all FileBrowser instances.
/// </summary>
private static DirectoryProperties.ShortcutType _currentCategory;

public static DirectoryProperties.ShortcutType CurrentCategory
{
    get => _currentCategory;
    set => _currentCategory = value;
}

        #endregion
        /// <summary>
        /// Volatile so the shift state written on one thread is seen on another without locking.
        /// </summary>
        private volatile bool bIsUsingShift = false;
        private double diff;

        #region Move Items Up/Down in Filebrowser ListBox
        private MediaLocation m_LastSelectedLocation;

        #endregion


        #region Recent Backup

        private RecentFilesChangedEventArgs _rfceaStored;


        #endregion
        private bool _fileBrowserLoaded = false;

        #region Called on Init

        /// <summary>
        /// Exposes the static collection, so every instance binds to the same categories. Changes
        /// to an ObservableCollection bound in WPF are expected on the UI thread.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MediaCategory> CategoryCollection
        {
            get { return m_CategoryCollection; }
        }

        /// <summary>
        /// used by custom user handler
        /// </summary>

        public string UserHandlerContentVerticalOffset { get; set; }

        public Dictionary<int, double> ListOfScrollViewerPos { get; set; }

        public Dictionary<ShortcutType, string> TopDirectory { get; set; }

        #endregion

        #region Win32 Constants

        private const int WM_SYSCOMMAND = 0x0112; //Level 2: Using WM_SYSCOMMAND Messages
        private const int WM_WINDOWPOSCHANGING = 0x0046;
        private const int WM_EXITSIZEMOVE = 0x0232;

        private HwndSource _hwndSource;

        #endregion

        #region Installer Variables

        private const int _mediaRecursionDepth = 1;

        private const int _maxTimeToRecurse = 5000;

        /// <summary>
        /// The recordings and grabs sections share the same "Recent" label.
        /// </summary>
        private const string _sessionRecording = "Recent";

        private const string _inProgress = "In Progress";

        private const string _complete = "Complete";

        private const string _sessionGrabs = "Recent";

        private const string _capture = "Capture";

        private const string _custom = "Custom";

        private const string _recent = "Received";

        private SelectionMode _selectMode = SelectionMode.Single;

        private ShortcutType _categoriesWithCorrespondingPNG;

        #endregion

        private string _parentFrameWorkName = "";
        // ReSharper disable InconsistentNaming

        #region Debug Vairables

        private static System.Text.StringBuilder _loadedFirstTimeAlready = new System.Text.StringBuilder();

        /// <summary>
        /// Static and volatile, starting true, so the filtering state is shared across instances
        /// and visible across threads.
        /// </summary>
        private static volatile bool _isFiltering = true;

        private int _maxListboxes = 0;

        private static SourceLevels _level;

        #endregion

        public static System.Threading.Thread StartupThread = null;

        private ContextMenu _cm;

        private bool _removeAddMediaFolder = false;

        private ShortcutType _primaryCategories;

        #region Deferred Actions


        private DeferredAction _deferScrollViewer;

        private DeferredAction _deferSideBarSelectItem;

        private DeferredAction _deferThumbnailCreation;

        private DeferredAction _deferThumbnailCreationFlooding;

        private Action<object> _deferFiltering;


        private DeferAction<CatTVINameFilesPerExpander, ShortcutType, string> DeferEventFBNewlyReceived;

        private DeferAction<object> deferMediaBrowserClose;

        #endregion

        private volatile bool _fileBrowserUnLoading = false;
        private volatile bool _gotKeyboardFocus = false;
        private bool _ignoreEnter = false;


        /// <summary>
        /// Readonly only fixes the reference; the list contents can still be added to or cleared.
        /// </summary>
        public static readonly List<string> ListOfHiddenExtensions = new List<string>();

        #region Hidden Extensions, PreferredCategoryOrder

        /// <summary>
        /// Registered with UIPropertyMetadata and a default of false.
        /// </summary>
        public static readonly DependencyProperty IsCurrentTreeViewItemMediaProperty =
            DependencyProperty.Register("IsCurrentTreeViewItemMedia", typeof(bool), typeof(FileBrowser),
            new UIPropertyMetadata(false));

        public static readonly List<ShortcutType> PreferredCategoryOrder = new List<ShortcutType>();

        /// <summary>
        /// Pairs of category and extension, filled once by the static constructor; a category may
        /// appear more than once.
        /// </summary>
        internal static readonly List<KeyValuePair<ShortcutType, string>> DictOfFilterHiddenExtensions =
            new List<KeyValuePair<ShortcutType, string>>();

        private static ObservableCollection<MediaCategory> m_CategoryCollection = new ObservableCollection<MediaCategory>();

        private MediaCategory m_LastSelectedCategory;

        /// <summary>
        /// Static, so it is shared through FolderName and UserHandlerFolder by all instances.
        /// </summary>
        private static string m_CurrentLocationPath;

        public Dictionary<ShortcutType, List<string>> DictShowEvenIfEmpty;

        /// <summary>
        /// An ILookup returns an empty sequence for a missing key instead of throwing, so lookups
        /// by an unknown sidebar path or category yield no items.
        /// </summary>
        private ILookup<string, CatTVINameFilesPerExpander> LookUpMotherListBySideBarItemPath;

         private ILookup<ShortcutType, CatTVINameFilesPerExpander> LookUpMotherListByCategory;

        #region Create ShortcutType Category for Media Locations w/ Checkboxes

        private System.Threading.Tasks.Task _processWBsTask = null;

        private System.Threading.Tasks.Task _processFoldersAndFilesTask = null;

        /// <summary>
        /// BlockingCollection supports producer/consumer use, where one side adds ProcessFolder
        /// items and another takes them, blocking while the collection is empty.
        /// </summary>
        private BlockingCollection<ProcessFolder> _processFolders;

        /// <summary>
        /// Cancelling this source signals every token taken from it; a source can be cancelled only
        /// once, so a new one is needed to start over.
        /// </summary>
        private CancellationTokenSource _cancellationWBToken;

        private CancellationTokenSource _tviExpCanTokenSrc;

        #endregion

        #endregion
    }
}
