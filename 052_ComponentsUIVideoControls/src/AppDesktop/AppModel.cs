/*
 * Models one external desktop application: its XML-configured launch and capture settings, how to
 * find its running process and window, and how to place, maximize, restore and publish that window
 * for capture. GetRunningProcess matches window titles and classes against the process list given
 * to SetProcesses, and most other methods start from its result. Init resolves the executable
 * path, optionally launches the app and creates the layout popup. After that, Update keeps
 * IsRunning, WindowState, the popup position and the shared external-app entry in step with the
 * real window. While IsLive is true, a helper process blocks input to the window and reports
 * clicks over a named pipe, which are hit-tested against caller rectangles. SetProcesses and
 * SetGroup must run before Init, because lookups return null without a process list and FC4Name
 * and Category come from the group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Windows.Controls.Primitives;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using Framework.UI.Video.ExternalApp;
using System.Threading.Tasks;
using System.Threading;
using Components.UI.Config;
using AppDesktopWindow = Components.UI.VideoControls.AppDesktop.AppDesktopWindow;
using System.Management.Automation;
using Components.UI.Shortcuts;
using System.Management.Automation.Runspaces;
using Framework.UI.UnifiedDisplayManager;
using Components.UI.VideoControls.AppDesktop.Zoom;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Framework.UI;
using System.Threading.Channels;
using System.IO.Pipes;
using System.Reflection;


namespace Components.UI.VideoControls.AppDesktop
{
    public partial class AppModel
    {
        #region Dll Imports
        /// <summary>
        /// Reads a window's class name into the buffer and returns its length. GetWindowClassName
        /// uses it to tell apart windows that have the same title.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        /// <summary>
        /// Shell association lookup. The two enums below declare only the single member each that
        /// this class names.
        /// </summary>
        [DllImport("Shlwapi.dll", SetLastError = true)]
        static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, [In, Out] ref uint pcchOut);
        [Flags]
        public enum AssocF
        {
            None = 0,
        }
        public enum AssocStr
        {
            Command = 1,
        }

        /// <summary>
        /// ShowWindow command that shows a window without activating it. PseudoMaximize uses it so
        /// that restoring a maximized or minimized app does not take focus from the controller.
        /// </summary>
        private const int SW_SHOWNOACTIVATE = 4;
        /// <summary>
        /// Window style bits that, together with the popup, visible and system-menu bits, identify
        /// the third-party popup in MoveThirdPartyPopupIfNecessary.
        /// </summary>
        private const long WS_CLIPSIBLINGS = 0x04000000L;
        private const long WS_CLIPCHILDREN = 0x02000000L;
        private const long WS_MINIMIZEBOX = 0x00020000L;
        /// <summary>
        /// The move/size-end event is hooked as a one-event range. The skip flags drop events
        /// raised by this process and thread, so moving the controller's own windows never marks an
        /// app active.
        /// </summary>
        private const uint EVENT_SYSTEM_MOVESIZEEND = 0x000B;
        private const uint WINEVENT_SKIPOWNTHREAD = 0x0001;
        private const uint WINEVENT_SKIPOWNPROCESS = 0x0002;
        #endregion

        #region Statics
        /// <summary>
        /// Shared by all instances: the per-app caller rectangles reported by the capture side. The
        /// pipe callback syncs it before hit-testing a click.
        /// </summary>
        private static readonly Framework.UI.Video.ExternalApp.FeedbackType _appRectFeedback = new Framework.UI.Video.ExternalApp.FeedbackType("external_apps_feedback");
        /// <summary>
        /// Shared list of external-app entries. UpdateFc4, UpdateFullScreenFc4 and
        /// RelearnRequestedHandler each edit it inside a ChangeBlock and repeat the edit until
        /// ChangedAndSync accepts it.
        /// </summary>
        private static readonly Framework.UI.Video.ExternalApp.ExternalAppSettings _externalAppSettings = new Framework.UI.Video.ExternalApp.ExternalAppSettings("external_apps");
        /// <summary>
        /// Static, so one subscriber hears every app. It is raised after PseudoMaximize,
        /// RestorePresetSize and any move/size-end in a hooked window.
        /// </summary>
        public static event EventHandler AppLocationChanged;
        /// <summary>
        /// Read once when the type loads. When true, the layout popup is never opened automatically
        /// in AppModel_IsActiveChanged or Update.
        /// </summary>
        private static readonly bool m_SupportsRegionCapture = FrameWork.Versions.CLR.Access.Setting("/features/lcc_region_capture").Equals("true");
        /// <summary>
        /// Set through SetNumHWInputs. The _assign_inputs shortcut starts numbering at this value
        /// plus one unless the shortcut gives a number.
        /// </summary>
        private static int m_numHWInputs = 0;

        // Helper processes that block input to live windows
        private static readonly string _lockout_exe64 = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? string.Empty, "Application.DisableWindowInput.x64.exe");
        /// <summary>
        /// The 32-bit helper is found in a sibling Bin32 folder relative to this assembly.
        /// StartLockoutProc picks the helper whose bitness matches the target process.
        /// </summary>
        private static readonly string _lockout_exe32 = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? string.Empty, @"..\Bin32\Application.DisableWindowInput.x86.exe");
        #endregion
        #region Member Variables
        /// <summary>
        /// Last handle published through TargetWindow. It is zero while the app is not running or
        /// has no window.
        /// </summary>
        private nint m_targetWindowHandle = IntPtr.Zero;
        private bool m_enableTracking = true;
        private readonly SessionHandler m_sessionHandler = SessionHandler.GetSessionHandler();
        private bool m_isRunning;
        /// <summary>
        /// Counts black-window relaunches made by Update. At 5 Update stops relaunching and reports
        /// a failure; ResetLaunchTryCount sets it back to zero.
        /// </summary>
        private uint m_relaunchTryCount;
        /// <summary>
        /// Zero means no move/size hook is installed. AddMoveEventHandler only installs a hook when
        /// this is zero.
        /// </summary>
        private nint m_hWinEventHook = IntPtr.Zero;
        private string m_shortcutPrefix;
        /// <summary>
        /// Keys that a coordinate dictionary must contain before CheckLocationAndMove or
        /// MoveToPreviousPosition trust it. The "maximized" key is read on its own.
        /// </summary>
        private IEnumerable<string> m_coordsDictKeys = new List<string>() { "left", "top", "right", "bottom", "minimized" };
        /// <summary>
        /// Process snapshot from SetProcesses. GetRunningProcess and GetWindowWithClassName search
        /// only this list and never query the system.
        /// </summary>
        private List<Process> m_Procs;
        private WindowState m_windowState;
        private WidgetPopup m_layoutPopup;
        private volatile bool m_isActiveApp;
        private bool m_userCanAccessExePath = true;
        private string m_packageFamilyName = "";
        /// <summary>
        /// Holding the callback in a field keeps the delegate given to SetWinEventHook from being
        /// garbage collected while the hook is live.
        /// </summary>
        private NATIVE_UTIL.WinEventDelegate m_Delegate;
        // MinimizeOnStartup tracks the initial startup state of monitored applications. A true value indicates an application 
        // was minimized when it started (e.g. via AutoStart, InitKeyPresses, or a TargetWindowChanged event). It will be false
        // when monitoring applications that were running before the app was launched and those that are started manually after 
        // the app is launched. Each application will get a single chance to be minimized so that we can remember whether
        // an application was minimized by the controller or by the user.
        private bool m_minimizeOnStartup = false;
        // Tracks the previous active state of monitored applications. Ensures that the controller doesn't automatically open 
        // up the layout popup if the user opened up the application minimized and then pressed the maximize button.
        private bool m_previousActiveState = false;
        // Tracks the previous coordinates of the application, so the application window
        // is only moved when it needs to be.
        private NATIVE_UTIL.RECT m_previousRect = new NATIVE_UTIL.RECT();
        // When an application is launched via the controller, record that in this variable so that
        // the controller can wait for the Close event before triggering the Update method
        // of the ProcessWatcher class. This allows the controller time to launch multiple applications
        // in a row without the ProcessWatcher trying to immediately update the Controller FC-4 regarding
        // which applications are running.
        private bool m_startWaitignForClose = false;
        /// <summary>
        /// Set on launch when LoadingWindow is positive. Update then sleeps that many milliseconds
        /// once, clears the flag and looks the process up again.
        /// </summary>
        private bool m_waitForLoadingScreen = false;
        /// <summary>
        /// Set by StartApp and LaunchNormalizeOrMinimize. It makes the next MoveToPreviousPosition
        /// ignore a saved "minimized" state, and that call clears it.
        /// </summary>
        private bool m_normalizeWhenLaunched = false;
        // The application will be moved when one of the following is true:
        // 1. An AppDesktopWindow has requested a move to a new position and doesn't represent the app position (RequesterForDelayedMove)
        //    -OR-
        // 2. The user has opened up the just started application (MinimizeOnStartup) 
        //    -OR-
        // 3. The application was already running and has just been detected as running (AppIsNotExpectedToBeMoved) 
        // ...and the application is running
        private Point m_delayedMoveSize = new Point();
        // track the previous positions of each window
        private Dictionary<IntPtr, NATIVE_UTIL.RECT> positions = new Dictionary<IntPtr, NATIVE_UTIL.RECT>();
        /// <summary>
        /// Backing field for IsLive. It can only become true after Init has created the layout
        /// popup.
        /// </summary>
        private bool m_isLive = false;
        /// <summary>
        /// When true, every launch adds "-orange-product true" to Args unless the flag is already
        /// there.
        /// </summary>
        private bool _isOrangeProduct;
        /// <summary>
        /// Input-blocking helper started while live. It is cleared only when the helper's Exited
        /// event fires.
        /// </summary>
        private Process? m_lockoutProc;
        /// <summary>
        /// At most one inbound message pipe, named after the captured app's process id. It is
        /// replaced each time StartLockoutProc runs.
        /// </summary>
        private NamedPipeServerStream? _pipeServer = null;

        // embedded Zoom window
        private ZoomMeetingControl m_zoomWindow = null;
        #endregion
        #region Events
        /// <summary>
        /// Raised once at the end of a full Init, with null event args.
        /// </summary>
        public event EventHandler XmlPropertiesUpdated;
        public event EventHandler<Boolean> IsRunningChanged;
        /// <summary>
        /// Private. Init attaches AppModel_FirstHook, which detaches itself after one call, and
        /// appModel_TargetWindowChanged, which handles every change.
        /// </summary>
        private event EventHandler<IntPtr> TargetWindowChanged;
        public event EventHandler<WindowState> WindowStateChanged;
        public event EventHandler<Boolean> IsActiveChanged;
        public event EventHandler DisabledButtonClicked;
        #endregion
        #region XmlSerializableProperties
        [XmlAttribute]
        public bool EmbeddedApp { get; set; }
        [XmlAttribute]
        public bool ShowControls { get; set; } = true;
        [XmlAttribute]
        public int OutputThumbWidth { get; set; }
        [XmlAttribute]
        public int OutputThumbHeight { get; set; }
        [XmlAttribute]
        public string RegSetting { get; set; }
        /// <summary>
        /// Key sequence sent once, through KeySimulator, to the first target window that
        /// TargetWindow is set to.
        /// </summary>
        [XmlAttribute]
        public string InitKeyPresses { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public bool BlackoutDetection { get; set; }
        /// <summary>
        /// Window class searched for across the app's processes. When a process has a window of
        /// this class, that process's main window becomes the move and capture handle.
        /// </summary>
        [XmlAttribute]
        public string CaptureClass { get; set; }
        [XmlAttribute]
        public string AspectRatio { get; set; }
        /// <summary>
        /// Title condition checked by MaximizeOnMatch when going live: "CONTAINS_text", an exact
        /// title, "*suffix" or "prefix*".
        /// </summary>
        [XmlAttribute]
        public string MaximizeOn { get; set; }
        [XmlAttribute]
        public string MaximizeOnAlt { get; set; }
        /// <summary>
        /// Chooses a real maximize with the window saved for Restore (RealMaximize) over resizing
        /// the window to the display bounds (PseudoMaximize).
        /// </summary>
        [XmlAttribute]
        public bool UseRealMaximize { get; set; }

        [XmlAttribute]
        public uint MaxRows { get; set; }

        [XmlAttribute]
        public uint MaxColumns { get; set; }

        [XmlAttribute]
        public bool WebHosted { get; set; }

        [XmlAttribute]
        public string WebSite { get; set; }

        [XmlAttribute]
        public string DisplayName { get; set; }

        /// <summary>
        /// May hold environment-folder tokens and the [MAX_NUM], [CONTAINS_...] and [LATEST]
        /// tokens, which NormalizeExePath resolves during Init.
        /// </summary>
        [XmlAttribute]
        public string ExePath { get; set; }

        [XmlAttribute]
        public string IconPath { get; set; }

        [XmlAttribute]
        public string RelativeIconPath { get; set; }

        [XmlAttribute]
        public bool AutoStart { get; set; }

        [XmlAttribute]
        public string Args { get; set; }

        /// <summary>
        /// Used only when ExePath is empty. Format is "hive|subkey" or "hive|subkey|valueName";
        /// without a value name the key's default value is read.
        /// </summary>
        [XmlAttribute]
        public String RegPath { get; set; }

        /// <summary>
        /// Oldest title pattern. GetHWndTitle falls back to it only when the v3 groups and
        /// HWndTitle_v2 are both empty.
        /// </summary>
        [XmlAttribute]
        public string HWndTitle { get; set; }

        [XmlAttribute] public string HWndTitle_v2 { get; set; }

        /// <summary>
        /// Grouped title patterns. Besides being flattened into the pattern string, they rank
        /// matches in GetRunningProcess, skipping groups marked PriorityIgnore.
        /// </summary>
        [XmlArray] public List<HWndGroup> HWndTitle_v3 { get; set; } = new List<HWndGroup>();

        /// <summary>
        /// Cache of the flattened v3 groups, built on the first GetHWndTitle call that finds
        /// groups.
        /// </summary>
        [XmlIgnore]
        string HWndTitle_v3_str = string.Empty;

        /// <summary>
        /// Flattens every v3 group value into one backslash-separated pattern, e.g. groups
        /// ["A*","B"] and ["C"] give "A*\B\C". The cache is never rebuilt, so groups added after
        /// the first call do not change the result. With no v3 values the result is HWndTitle_v2,
        /// or HWndTitle when that is empty.
        /// </summary>
        public string GetHWndTitle()
        {
            if (string.IsNullOrEmpty(HWndTitle_v3_str) && HWndTitle_v3.Any())
            {
                foreach (HWndGroup hwndGroup in HWndTitle_v3)
                {
                    foreach (string title in hwndGroup.Values)
                    {
                        HWndTitle_v3_str += title + "\\";
                    }
                }
                HWndTitle_v3_str = HWndTitle_v3_str.TrimEnd('\\');
            }

            return
                    string.IsNullOrEmpty(HWndTitle_v3_str) ? (string.IsNullOrEmpty(HWndTitle_v2) ? HWndTitle : HWndTitle_v2) : HWndTitle_v3_str;
        }

        /// <summary>
        /// Backslash-separated list of window classes. GetRunningProcess uses it to choose between
        /// several windows whose titles match.
        /// </summary>
        [XmlAttribute]
        public string WindowClass { get; set; }

        [XmlAttribute]
        public bool ShowInTaskbar { get; set; }

        [XmlIgnore]
        public bool PostShowCollapse { get; set; }

        [XmlAttribute]
        public bool KillOnExit { get; set; }

        /// <summary>
        /// Backslash-separated process names. When the running process has one of these names,
        /// Update measures its main window instead of the matched target window.
        /// </summary>
        [XmlAttribute]
        public string UseMainWindowCaptureOn { get; set; }

        /// <summary>
        /// The window and caller crop values are not used here; UpdateFc4 serializes them into the
        /// LayoutConfig of the external-app entry.
        /// </summary>
        [XmlAttribute]
        public int WndCropLeft { get; set; }

        [XmlAttribute]
        public int WndCropTop { get; set; }

        [XmlAttribute]
        public int WndCropRight { get; set; }

        [XmlAttribute]
        public int WndCropBottom { get; set; }

        [XmlAttribute]
        public int CallerCropLeft { get; set; }

        [XmlAttribute]
        public int CallerCropTop { get; set; }

        [XmlAttribute]
        public int CallerCropRight { get; set; }

        [XmlAttribute]
        public int CallerCropBottom { get; set; }

        /// <summary>
        /// Key of this app's external-app entry and of its session element, which is named by
        /// lowercasing it, replacing backslashes with hyphens and adding "_app". A value starting
        /// with "region_capture" makes this a region capture app.
        /// </summary>
        [XmlAttribute]
        public String FC4Name { get; set; }

        [XmlAttribute]
        public Boolean CaptureMonitor { get; set; }

        /// <summary>
        /// Makes MoveToPreviousPosition show the window normally before placing it, even when no
        /// position is saved for it.
        /// </summary>
        [XmlAttribute]
        public bool NormalizeOnFirstLaunch { get; set; }

        /// <summary>
        /// When true, MoveToPreviousPosition ignores saved coordinates and places the window at the
        /// desktop origin.
        /// </summary>
        [XmlAttribute]
        public bool DisableSerialization { get; set; }

        /// <summary>
        /// Number of milliseconds to delay before the application will be positioned/resized
        /// </summary>
        [XmlAttribute]
        public int LoadingWindow { get; set; }

        /// <summary>
        /// Exact title of a separate popup that MoveThirdPartyPopupIfNecessary moves back onto a
        /// saved desktop. Update only looks for it when this is not null.
        /// </summary>
        [XmlAttribute]
        public string PopupTitle { get; set; }

        [XmlAttribute]
        public bool CaptureFullApp { get; set; }

        /// <summary>
        /// Label prefix for sub-sources: caller N is named "DisplayName (CallerPrefixN)", counting
        /// N from 1.
        /// </summary>
        [XmlAttribute]
        public string CallerPrefix { get; set; }

        /// <summary>
        /// Number of caller sub-sources. Init lowers it to the lcc_limit setting when that setting
        /// parses and is smaller.
        /// </summary>
        [XmlAttribute]
        public int NumSubSources { get; set; }

        /// <summary>
        /// When true, going live never starts the input-blocking helper.
        /// </summary>
        [XmlAttribute]
        public bool DisableLockoutOnLive { get; set; }

        /// <summary>
        /// Launched through the shell's AppsFolder with a package id instead of starting the
        /// executable directly.
        /// </summary>
        [XmlAttribute]
        public bool WindowsStoreApp { get; set; }
        [XmlAttribute]
        public bool CaptureScreen { get; set; }

        [XmlArray]
        public List<Region> Regions { get; set; } = new List<Region>();

        /// <summary>
        /// Only the first non-empty value is kept, so the dynamic shortcuts are registered once.
        /// For prefix "app1" it registers "app1_close", "app1_open" and the other suffixes, all
        /// routed to OnShortcutReceived. If no shortcut service exists, the prefix is still stored
        /// but nothing is registered.
        /// </summary>
        [XmlAttribute]
        public string ShortcutPrefix
        {
            get
            {
                return m_shortcutPrefix;
            }
            set
            {
                if (string.IsNullOrEmpty(m_shortcutPrefix) && !string.IsNullOrEmpty(value))
                {
                    m_shortcutPrefix = value;
                    var sc = Shortcuts.Shortcuts.GetShortcuts();
                    if (sc == null)
                        return;

                    string[] shortcuts =
                    {
                        "_close",
                        "_open",
                        "_set_live",
                        "_relearn",
                        "_assign_inputs", 
                        "_select_color_group"
                    };

                    foreach (string shortcut in shortcuts)
                    {
                        string fullShortcut = $"{m_shortcutPrefix}{shortcut}";
                        sc.AddDynamicShortcut(fullShortcut);
                        sc.AttachToShortcut(fullShortcut, OnShortcutReceived);
                    }   
                }               
            }
        }
        /// <summary>
        /// App desktop that asked for this window to be moved. Update hands it to DelayedMove,
        /// which clears it, and while it is set AppPositioningIsFinished stays false.
        /// </summary>
        internal AppDesktopWindow RequesterForDelayedMove { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Set from the window style in Update. WindowStateChanged fires only when the value really
        /// changes.
        /// </summary>
        [XmlIgnore]
        public WindowState WindowState
        {
            get { return m_windowState; }
            private set
            {
                if (value == m_windowState)
                    return;
                m_windowState = value;

                if (WindowStateChanged != null)
                    WindowStateChanged(this, m_windowState);
            }
        }

        /// <summary>
        /// True once this model has no reason to place the window again. MoveToPreviousPosition,
        /// PositionWindows and MoveToPreviousPosition's delayed check set it.
        /// </summary>
        [XmlIgnore]
        public bool AppIsNotExpectedToBeMoved { get; set; }

        /// <summary>
        /// True only when no startup minimize is pending, no desktop is waiting to move the window,
        /// and AppIsNotExpectedToBeMoved is set. The setter writes only that last flag, so setting
        /// true does not make the getter true.
        /// </summary>
        [XmlIgnore]
        public bool AppPositioningIsFinished
        {
            get { return (!m_minimizeOnStartup && RequesterForDelayedMove == null && AppIsNotExpectedToBeMoved); }
            set { if (value != AppIsNotExpectedToBeMoved) { AppIsNotExpectedToBeMoved = value; } }
        }

        /// <summary>
        /// Volatile because the move/size hook and the UI thread both write it. IsActiveChanged
        /// fires only on a change, but LastActiveApp is updated on every assignment of true.
        /// </summary>
        [XmlIgnore]
        public bool IsActiveApp
        {
            get { return m_isActiveApp; }
            set
            {
                if (value != m_isActiveApp)
                {
                    m_isActiveApp = value;
                    if (IsActiveChanged != null)
                        IsActiveChanged(this, m_isActiveApp);
                }
                if (value == true)
                {
                    ProcessOrchestrator.LastActiveApp = FC4Name;
                }
            }
        }

        /// <summary>
        /// Applies both maximize conditions when going live, except for the "verdi" category. A
        /// title matching both conditions is maximized twice.
        /// </summary>
        private void EnterProductionMode()
        {
            if (Category != "verdi")
            {
                MaximizeOnMatch(MaximizeOn);
                MaximizeOnMatch(MaximizeOnAlt);
            }
        }

        /// <summary>
        /// Reads up to 255 title characters of the current target window and tests the condition in
        /// this order: "CONTAINS_" substring, exact title when there is no '*', leading '*' as an
        /// ends-with match, trailing '*' as a starts-with match. For example "*- Editor" matches
        /// "Notes - Editor". An empty condition does nothing.
        /// </summary>
        private void MaximizeOnMatch(string condition)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return;
            }

            StringBuilder sb = new StringBuilder(255);
            NATIVE_UTIL.GetWindowText(m_targetWindowHandle, sb, sb.Capacity);

            if (condition.StartsWith("CONTAINS_") && sb.ToString().Contains(condition.Replace("CONTAINS_", string.Empty)))
            {
                if (UseRealMaximize)
                {
                    RealMaximize();
                }
                else
                {
                    PseudoMaximize();
                }
            }
            else if (!condition.Contains('*') && sb.ToString().Equals(condition))
            {
                if (UseRealMaximize)
                {
                    RealMaximize();
                }
                else
                {
                    PseudoMaximize();
                }
            }
            else if (condition.StartsWith("*") &&
                     (sb.ToString().EndsWith(condition.TrimStart('*')) ||
                      sb.ToString().Equals(condition.TrimStart('*'))))
            {
                if (UseRealMaximize)
                {
                    RealMaximize();
                }
                else
                {
                    PseudoMaximize();
                }
            }
            else if (condition.EndsWith("*"))
            {
                if (sb.ToString().StartsWith(condition.TrimEnd('*')) ||
                    sb.ToString().Equals(condition.TrimEnd('*')))
                {
                    if (UseRealMaximize)
                    {
                        RealMaximize();
                    }
                    else
                    {
                        PseudoMaximize();
                    }
                }
            }
        }

        /// <summary>
        /// Same-value assignments are ignored. For ordinary apps a new handle re-evaluates the
        /// lockout helper before TargetWindowChanged is raised, so handlers see the helper state
        /// for the new window.
        /// </summary>
        internal nint TargetWindow
        {
            get
            {
                return m_targetWindowHandle;
            }
            set
            {
                if (value == m_targetWindowHandle)
                    return;

                m_targetWindowHandle = value;
                if (!IsWebBrowser && !IsRegionCaptureApp)
                {
                    UpdateIsLive();
                }
                if (TargetWindowChanged != null)
                    TargetWindowChanged(this, m_targetWindowHandle);
            }
        }

        [XmlIgnore]
        public String Category { get; private set; }

        [XmlIgnore]
        public String GroupName { get; private set; }

        [XmlIgnore]
        public Boolean PriorityLoaded { get; private set; }

        [XmlIgnore]
        public AppCoordinates AppDesktopCoords { get; set; }

        /// <summary>
        /// Only checks that a path string is set, not that the file exists; Init checks the file.
        /// </summary>
        [XmlIgnore]
        public Boolean IsValid
        {
            get
            {
                return !String.IsNullOrEmpty(ExePath);
            }
        }

        /// <summary>
        /// IsRunningChanged fires only on a real change. Run's background watcher and Update both
        /// write this.
        /// </summary>
        [XmlIgnore]
        public Boolean IsRunning
        {
            get
            {
                return m_isRunning;
            }
            set
            {
                if (m_isRunning == value)
                    return;

                m_isRunning = value;
                if (IsRunningChanged != null)
                    IsRunningChanged(this, m_isRunning);
            }
        }

        [XmlIgnore]
        public Boolean IsWebBrowser { get; private set; }
        [XmlIgnore]
        public Boolean IsSkypeTx { get; private set; }
        [XmlIgnore]
        public Boolean IsRegionBrowser { get; private set; }
        [XmlIgnore]
        public Boolean IsRegionCaptureApp { get; private set; }
        [XmlIgnore]
        public Boolean RegionCaptureReset { get; set; }
        [XmlIgnore]
        public string RegionCapturePresetName { get; set; }
        [XmlIgnore]
        public Boolean IsDisabled { get; private set; }
        [XmlIgnore]
        public Boolean ButtonIsEnabled { get; set; } = true;
        [XmlIgnore]
        public Boolean AppLaunchIsEnabled { get; set; } = true;

        [XmlIgnore]
        public ImageSource GeneratedIcon { get; private set; }

        /// <summary>
        /// Ignored while controls are hidden or before Init has created the popup. On a change it
        /// updates the popup and republishes the entry, with cursor capture turned off while live.
        /// </summary>
        [XmlIgnore]
        public bool IsLive
        {
            get => m_isLive;
            set
            {
                if (!ShowControls)
                    return;
                if (m_layoutPopup == null)
                    return;
                if (m_isLive == value)
                    return;
                m_isLive = value;
                m_layoutPopup.IsLive = value;
                UpdateFc4(GetRunningProcess(), IsRunning, !value);
                // Going live keeps the popup open, applies MaximizeOn, starts the lockout helper
                // for ordinary apps and asks the capture side to relearn the window.
                if (m_isLive)
                {
                    if (!IsWebBrowser && m_layoutPopup != null)
                        m_layoutPopup.KeepOpen = true;
                    EnterProductionMode();
                    if (!IsWebBrowser && !IsRegionCaptureApp)
                        UpdateIsLive();
                    RelearnRequestedHandler(this, EventArgs.Empty);
                }
                else
                {
                    // Leaving live lets the popup close, stops the helper and puts the window back
                    // where RealMaximize or PseudoMaximize found it.
                    if (!IsWebBrowser && m_layoutPopup != null)
                        m_layoutPopup.KeepOpen = false;

                    if (!IsWebBrowser && !IsRegionCaptureApp)
                        ExitLockoutProc();
                    Restore();
                }
            }
        }

        [XmlIgnore]
        public bool LaunchedInThisSession { get; private set; }

        /// <summary>
        /// The setter republishes the entry on every assignment, even when the value is unchanged.
        /// </summary>
        [XmlIgnore]
        public bool EnableTracking
        {
            get => m_enableTracking;

            set
            {
                m_enableTracking = value;
                UpdateFc4(GetRunningProcess(), IsRunning, !m_isLive);
            }
        }

        private ThirdPartyPopup? m_thirdPartyPopup { get; set; }

        #endregion
        #region GeneralMethods
        /// <summary>
        /// The return value says only whether the bitness query worked. is32Bit is true on a 32-bit
        /// OS; on a 64-bit OS IsWow64Process sets it true for WOW64 processes. Reading Handle
        /// throws for processes this one cannot open, which returns false.
        /// </summary>
        private static bool Check32BitProcess(Process process, out bool is32Bit)
        {
            is32Bit = true;
            if (!Environment.Is64BitOperatingSystem)
            {
                return true;
            }

            try
            {
                if (!NATIVE_UTIL.IsWow64Process(process.Handle, out is32Bit))
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        #endregion
        #region LiveAppUtility

        /// <summary>
        /// Runs at most one helper, and only when a target window and its process are known. The
        /// pipe server is created and waiting before the helper starts, so the helper can connect
        /// as soon as it runs.
        /// </summary>
        private void StartLockoutProc()
        {
            if (m_lockoutProc != null || TargetWindow == IntPtr.Zero)
                return;

            RunningProcess runningProcess = GetRunningProcess();
            if (runningProcess?.Process == null)
            {
                return;
            }
            if (!Check32BitProcess(runningProcess.Process, out var is32BitProcess))
            {
                return;
            }

            // The pipe name uses the captured app's process id, not the helper's id.
            var pipeName = $"AppDesktopPipe.{runningProcess.Process.Id}";
            KillPipeServer();
            _pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In, 1,
                PipeTransmissionMode.Message, PipeOptions.Asynchronous);
            _pipeServer.BeginWaitForConnection(WaitForPipeConnectionCallBack, _pipeServer);

            // The helper receives the target window handle as a decimal argument. Standard input
            // is redirected so ExitLockoutProc can send "quit".
            var procStartInfo = new ProcessStartInfo(is32BitProcess ? _lockout_exe32 : _lockout_exe64,
                TargetWindow.ToString())
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                CreateNoWindow = true
            };
            try
            {
                m_lockoutProc = new Process { StartInfo = procStartInfo, EnableRaisingEvents = true };
                m_lockoutProc.Start();
                m_lockoutProc.StandardInput.AutoFlush = true;
                m_lockoutProc.Exited += LockoutProcExited;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks the helper to quit through its standard input. m_lockoutProc stays set until
        /// LockoutProcExited runs.
        /// </summary>
        private void ExitLockoutProc()
        {
            if (m_lockoutProc == null)
                return;

            try
            {
                m_lockoutProc.StandardInput.WriteLine("quit");
            }
            catch
            {
            }
            KillPipeServer();
        }

        /// <summary>
        /// Reads one XML element per line from the helper. Lines are acted on only while a color
        /// group is selected, and only WM_LBUTTONDOWN elements with integer x and y are hit-tested.
        /// </summary>
        private void WaitForPipeConnectionCallBack(IAsyncResult iar)
        {
            if (_pipeServer == null)
                return;

            try
            {
                // EndWaitForConnection throws if the pipe was closed while waiting. The catch
                // below ends the callback quietly in that case.
                _pipeServer.EndWaitForConnection(iar);
                using (StreamReader sr = new StreamReader(_pipeServer))
                {
                    while (_pipeServer.IsConnected)
                    {
                        string line = sr.ReadLine();
                        if (line == null)
                        {
                            break;
                        }

                        if (string.IsNullOrEmpty(line))
                            continue;
                        
                        if (m_layoutPopup == null || m_layoutPopup.SelectedColorGroup == ColorGroup.NONE)
                            continue;

                        try
                        {
                            XElement inputElement = XElement.Parse(line);

                            if (string.Compare(inputElement.Name.LocalName, "WM_LBUTTONDOWN", true) != 0) 
                                continue;
                            int x = 0;
                            int y = 0;
                            var xAttribute = inputElement.Attribute("x");
                            var yAttribute = inputElement.Attribute("y");
                            if (!int.TryParse(xAttribute?.Value, out x))
                            {
                                continue;
                            }

                            if (!int.TryParse(yAttribute?.Value, out y))
                            {
                                continue;
                            }

                            // Syncing first makes the hit test use the newest caller rectangles
                            // for this window.
                            _appRectFeedback.Sync();
                            foreach (var app in _appRectFeedback.Apps)
                            {
                                if (app.WindowHandle != TargetWindow)
                                    continue;
                                foreach (var caller in app.Callers)
                                {
                                    if (caller.CallerIndex < 0) 
                                        continue;
                                    // Bounds are inclusive on both sides. A caller at Left 10, Top
                                    // 20, Width 100, Height 50 takes clicks from x 10 to 110 and y
                                    // 20 to 70, so (50,40) hits it.
                                    var maxX = caller.Left + caller.Width;
                                    var maxY = caller.Top + caller.Height;
                                    if (x < caller.Left || x > maxX || y < caller.Top || y > maxY) 
                                        continue;
                                    var label = caller.CallerIndex < 0
                                        ? "Full Application"
                                        : CallerPrefix + (caller.CallerIndex + 1).ToString();
                                    // With display name "Desk", prefix "Cam" and caller index 0
                                    // the name is "Desk (Cam1)". It is sent with the selected
                                    // color to the set_color_group_input_by_name shortcut.
                                    var callerName = $"{DisplayName} ({label})";
                                    var args = new ShortcutEventArgs();
                                    args.ShortcutName = "set_color_group_input_by_name";
                                    args.SetValue("name", callerName);
                                    args.SetValue("color", m_layoutPopup.SelectedColorGroup.ToString());
                                    Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                                    // Flashing needs the UI thread; the shortcut above fires on
                                    // the pipe thread.
                                    NetUtilities.BeginInvokeIfNecessary(() =>
                                    {
                                        if (NATIVE_UTIL.GetWindowRect(TargetWindow, out var r))
                                        {
                                            var cx = r.TOP + caller.Top;
                                            var ct = r.LEFT + caller.Left;

                                            WindowFlasher.Flash(cx,
                                                ct, caller.Width, caller.Height,
                                                m_layoutPopup.SelectedColorGroup);
                                        }
                                    });
                                    // Only the first caller hit and the first entry for this
                                    // window are handled for each click.
                                    break;
                                }

                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The helper has ended, so its pipe is closed as well, and clearing the field lets the
        /// next StartLockoutProc start a new helper.
        /// </summary>
        private void LockoutProcExited(object sender, EventArgs e)
        {
            KillPipeServer();
            m_lockoutProc = null;
        }

        /// <summary>
        /// Closing the server ends any pending connection wait or read. The callback then leaves
        /// through its catch. Errors while closing are ignored.
        /// </summary>
        private void KillPipeServer()
        {
            if (_pipeServer != null)
            {
                try
                {
                    _pipeServer.Close();
                }
                catch
                {
                }
                _pipeServer = null;
            }
        }
        #endregion LiveAppUtility
        #region Notifications

        /// <summary>
        /// Removes the move/size hook when the model is collected. RemoveMoveEventHandler sends the
        /// work to the UI thread if needed.
        /// </summary>
        ~AppModel()
        {
            RemoveMoveEventHandler();
        }


        /// <summary>
        /// Does nothing without a target window or when lockout is disabled. When not live only the
        /// pipe is closed; the helper itself is stopped by ExitLockoutProc.
        /// </summary>
        private void UpdateIsLive()
        {
            if (TargetWindow == IntPtr.Zero || DisableLockoutOnLive)
                return;
            if (IsLive)
                StartLockoutProc();
            else
            {
                KillPipeServer();
            }
        }

        /// <summary>
        /// Dispatches on a substring of the shortcut name. After an "_open" launch, control goes on
        /// to the later suffix checks.
        /// </summary>
        private void OnShortcutReceived(object sender, ShortcutEventArgs e)
        {
            if (e.ShortcutName.Contains("_open"))
            {
                if (IsRunning)
                {
                    NotificationSystem.Instance.AddMessage($"{e.ShortcutName}: Application {DisplayName} is already running.", PriorityLevel.Normal);
                    return;
                }
                if (AppDesktopWindow._AppDesktopWindows.IsEmpty)
                {
                    NotificationSystem.Instance.AddMessage($"Please open an App Desktop before launching {DisplayName}.", PriorityLevel.Normal);
                    return;
                }
                // The first registered app desktop serves as the requester for the launch.
                var appWindow = AppDesktopWindow._AppDesktopWindows.FirstOrDefault();

                LaunchNormalizeOrMinimize(appWindow.Value);
            }

            if (e.ShortcutName.Contains("_close"))
            {
                if (!IsRunning)
                {
                    NotificationSystem.Instance.AddMessage($"{e.ShortcutName}: Application {DisplayName} is already closed.", PriorityLevel.Normal);
                    return;
                }
                StopApp();
                return;
            }

            if (e.ShortcutName.Contains("_set_live") && !IsWebBrowser)
            {
                if (!IsRunning)
                {
                    NotificationSystem.Instance.AddMessage($"{e.ShortcutName}: Application {DisplayName} is not running.", PriorityLevel.Normal);
                    return;
                }
                // The value may arrive as a bool or as a string such as "true". Strings that do
                // not parse leave IsLive unchanged.
                if (e.HasValue("value"))
                {
                    if (e.GetValue("value").GetType() == typeof(Boolean))
                    {
                        IsLive = (Boolean)e.GetValue("value");
                    }
                    else if (e.GetValue("value").GetType() == typeof(string))
                    {
                        bool isLive = false;
                        if (Boolean.TryParse((string)e.GetValue("value"), out isLive))
                        {
                            IsLive = isLive;
                        }
                    }
                }
            }
            else if(e.ShortcutName.Contains("_relearn") && !IsWebBrowser)
            {
                if (!IsRunning)
                {
                    NotificationSystem.Instance.AddMessage($"{e.ShortcutName}: Application {DisplayName} is not running.", PriorityLevel.Normal);
                    return;
                }
                RelearnRequestedHandler(this, EventArgs.Empty);
            }
            else if (e.ShortcutName.Contains("_assign_inputs"))
            {
                // Numbering starts after the hardware inputs. With 4 inputs, NumSubSources 2 and
                // prefix "Cam", input5 gets "Desk (Cam1)" and input6 gets "Desk (Cam2)". A string
                // value that fails to parse sets input to 0.
                int input = m_numHWInputs + 1;
                if (e.HasValue("value"))
                {
                    if (e.GetValue("value").GetType() == typeof(int))
                    {
                        input = (int)e.GetValue("value");
                    }
                    else if (e.GetValue("value").GetType() == typeof(string))
                    {
                        int.TryParse((string)e.GetValue("value"), out input);
                    }
                }
                
                // For a web browser each titled region takes one input, named from the group and
                // the region title. Untitled regions use no number.
                if (IsWebBrowser)
                {
                    if (Regions == null)
                        return;

                    foreach (var region in Regions)
                    {                                                
                        if (!string.IsNullOrEmpty(region.Title))
                        {
                            string webName = $"{GroupName} ({region.Title})";
                            string input_shortcut = $"input{input}_video_source";
                            var param = new ShortcutEventArgs();
                            param.ShortcutName = input_shortcut;
                            param.SetValue("source_name", webName);
                            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(param.ShortcutName, param);
                            input++;
                        }
                    }
                }
                else if (!IsRegionCaptureApp)
                {
                    for (int i = 0; i < NumSubSources; i++)
                    {
                        string callerName = $"{DisplayName} ({CallerPrefix}{i + 1})";
                        string input_shortcut = $"input{input}_video_source";
                        var param = new ShortcutEventArgs();
                        param.ShortcutName = input_shortcut;
                        param.SetValue("source_name", callerName);
                        Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(param.ShortcutName, param);
                        input++;
                    }
                }
            }
            else if (e.ShortcutName.Contains("_select_color_group") && !IsWebBrowser)
            {
                if (!IsRunning)
                {
                    NotificationSystem.Instance.AddMessage($"{e.ShortcutName}: Application {DisplayName} is not running.", PriorityLevel.Normal);
                    return;
                }
                // Takes the value either as a ColorGroup or as its name. The event's own Value is
                // then tried as well, and when it parses it overrides the selection.
                if (e.HasValue("value") && m_layoutPopup != null)
                {
                    if (e.GetValue("value").GetType() == typeof(ColorGroup))
                    {
                        m_layoutPopup.SelectedColorGroup = (ColorGroup)e.GetValue("value");
                    }
                    else if (e.GetValue("value").GetType() == typeof(string))
                    {
                        ColorGroup parsedValue = ColorGroup.NONE;
                        if (Enum.TryParse((string)e.GetValue("value"), out parsedValue))
                        {
                            m_layoutPopup.SelectedColorGroup = parsedValue;
                        }
                    }
                }
                if (Enum.TryParse(e.Value.ToString(), out ColorGroup color) && m_layoutPopup != null)
                {
                    m_layoutPopup.SelectedColorGroup = color;
                }
            }
        }

        private void OnIsLiveChanged(object sender, bool isLive)
        {
            IsLive = isLive;
        }
        #endregion

        #region Visual Studio/App Manager
        /// <summary>
        /// Finds the entry for this FC4Name and Category, sets the relearn type and increments its
        /// timestamp so readers see a new request. The loop repeats until the change syncs; with no
        /// entry, nothing changes.
        /// </summary>
        void RelearnRequestedHandler(object sender, EventArgs e)
        {
            using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(_externalAppSettings))
            {
                do
                {
                    Framework.UI.Video.ExternalApp.ExternalApp externalApp = _externalAppSettings.ExternalApps.FirstOrDefault(x => x.Name == FC4Name && x.Category == Category);
                    if (externalApp == null)
                    {
                        break;
                    }
                    externalApp.RelearnCommand.Type = FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_type_enum.RELEARN_KEY_SEWITCH;
                    externalApp.RelearnCommand.TimeStamp++;
                }
                while (!_externalAppSettings.ChangedAndSync(change));
            }
        }

        /// <summary>
        /// Returns every value of the named subkey keyed by value name, or an empty dictionary when
        /// the subkey does not exist.
        /// </summary>
        static Dictionary<string, object> GetRegistrySubKeys(RegistryKey key, String root)
        {
            var dict = new Dictionary<string, object>();

            using (var rootKey = key.OpenSubKey(root))
            {
                if (rootKey == null)
                    return dict;
                var valueNames = rootKey.GetValueNames();
                foreach (var v in valueNames)
                {
                    var value = rootKey.GetValue(v);
                    dict.Add(v, value);
                }
                rootKey.Close();
            }

            return dict;
        }

        /// <summary>
        /// Fills DisplayName, ExePath and Name from the default browser. Known display names map to
        /// fixed process names; other browsers take the text of their short name before "HTML",
        /// lowercased.
        /// </summary>
        Boolean InitDefaultWebBrowser()
        {
            try
            {
                try
                {
                    DetectDefaultBrowser db = new DetectDefaultBrowser();
                    DisplayName = db.GetDisplayName();
                    ExePath = db.GetExePath();
                    switch (DisplayName)
                    {
                        case "Firefox":
                            Name = "firefox";
                            break;
                        case "Microsoft Edge":
                            Name = "msedge";
                            break;
                        case "Google Chrome":
                            Name = "chrome";
                            break;
                        case "Opera Internet Browser":
                            DisplayName = "Opera";
                            Name = "opera";
                            break;
                        default:
                            DisplayName = db.GetShortName().Split(new String[] { "HTML" }, StringSplitOptions.None)[0];
                            Name = DisplayName.ToLower();
                            break;
                    }
                    return true;
                }
                catch (InvalidOperationException)
                {
                    // When detection throws InvalidOperationException, a fixed browser path under
                    // the x86 Program Files folder is used instead. If that file is missing, the
                    // thrown exception reaches the outer catch and the method returns false.
                    var path = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\Microsoft\Edge\Application\msedge.exe";
                    if (!File.Exists(path))
                        throw new InvalidDataException("Failed to obtain the default web browser.");
                    DisplayName = "Microsoft Edge";
                    Name = "msedge";
                    ExePath = path;
                    return true;
                }
            }
            catch { return false; }
        }
        /// <summary>
        /// Opens the popup when a running, non-minimized app becomes active, and closes it when the
        /// app has just turned inactive. Both paths run synchronously on the popup's dispatcher and
        /// give way while apps are closing.
        /// </summary>
        private void AppModel_IsActiveChanged(object sender, bool e)
        {
            if (m_layoutPopup == null)
                return;
            if (WindowState != WindowState.Minimized && IsActiveApp && IsRunning)
            {
                m_layoutPopup.Dispatcher.Invoke((Action)(() =>
                {
                    if (ProcessOrchestrator.IsClosingApps || m_SupportsRegionCapture)
                        return;
                    OpenLayoutPoput();
                }));
            }
            else if (WindowState != WindowState.Minimized && IsActiveApp != m_previousActiveState && !IsActiveApp)
            {
                m_layoutPopup.Dispatcher.Invoke((Action)(() =>
                {
                    if (!ProcessOrchestrator.IsClosingApps) { m_layoutPopup.IsOpen = false; }
                }));
            }
        }

        void OpenLayoutPoput()
        {
            m_layoutPopup.IsOpen = true;
        }

        /// <summary>
        /// Task.FromResult runs the lookup synchronously on the caller's thread. It polls every 200
        /// ms, at most 25 times (5000 ms), until a process with a window appears. A process found
        /// without a target window falls back to its main window.
        /// </summary>
        private async Task<RunningProcess> GetRunningProcessWait()
        {
            //Wait up to 5 seconds to find the process
            return await Task.FromResult(new Func<RunningProcess>(() =>
            {
                int loops = 0;
                RunningProcess proc = GetRunningProcess();

                while ((proc == null || (proc != null && proc.TargetWindow == IntPtr.Zero)) && loops < 5000)
                {
                    loops += 200;
                    Thread.Sleep(200);
                    proc = GetRunningProcess();
                }

                if (proc != null && proc.TargetWindow == IntPtr.Zero && proc.Process.MainWindowHandle != IntPtr.Zero)
                {
                    proc = new RunningProcess(proc.Process, proc.Process.MainWindowHandle);
                }

                return proc;
            })());
        }

        /// <summary>
        /// Looks only at the display whose top-left equals the saved desktop coordinates. It shows
        /// the window normally, then moves it to that display's origin, keeping its size, when the
        /// window is not inside the display within ScreenBorderTolerance. Minimized windows and
        /// incomplete coordinates are left alone.
        /// </summary>
        private void CheckLocationAndMove(nint windowHandle)
        {
            if (AppDesktopCoords == null)
                return;

            foreach (var d in DisplayManager.GetActiveDisplays)
            {
                if (AppDesktopCoords.Left != d.Screen.Bounds.Left ||
                    AppDesktopCoords.Top != d.Screen.Bounds.Top)
                    continue;

                NATIVE_UTIL.ShowWindow(windowHandle, NATIVE_UTIL.SW_SHOWNORMAL);
                var coords = GetWindowCoords(windowHandle);

                if (coords == null || coords.Count <= 0 || !m_coordsDictKeys.All(key => coords.ContainsKey(key)) || coords["minimized"] == 1)
                {
                    break;
                }

                // A window is "near" a border when its right edge is within the tolerance of the
                // display's right edge or its left edge is past the display's left edge. A near
                // window still counts as inside when it is clear of the left edge by the tolerance
                // and inside the right edge.
                bool nearHorizontalBorder = d.Screen.Bounds.Right < coords["right"] + AppDesktopWindow.ScreenBorderTolerance || d.Screen.Bounds.Left > coords["left"];
                bool isWithin = !nearHorizontalBorder || (d.Screen.Bounds.Left < coords["left"] - AppDesktopWindow.ScreenBorderTolerance && d.Screen.Bounds.Right > coords["right"]);
                bool nearVerticalBorder = d.Screen.Bounds.Bottom < coords["bottom"] + AppDesktopWindow.ScreenBorderTolerance || d.Screen.Bounds.Top > coords["top"];

                if (isWithin && (!nearVerticalBorder
                    || (d.Screen.Bounds.Top < coords["top"] - AppDesktopWindow.ScreenBorderTolerance && d.Screen.Bounds.Bottom > coords["bottom"])))
                {
                    break;
                }

                NATIVE_UTIL.SetWindowPos(windowHandle, NATIVE_UTIL.HWND_NOTOPMOST, AppDesktopCoords.Left, AppDesktopCoords.Top, 0, 0, NATIVE_UTIL.SWP_NOSIZE | NATIVE_UTIL.SWP_SHOWWINDOW);
                break;
            }
        }

        /// <summary>
        /// A new window drops live mode and moves the move/size hook to the new window. The window
        /// is placed here only when no desktop is waiting to move it and saved coordinates exist.
        /// </summary>
        void appModel_TargetWindowChanged(object sender, nint e)
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                if (IsLive)
                {
                    IsLive = false;
                    m_layoutPopup.IsOpen = false;
                }
                RunningProcess runningProcess = GetRunningProcess();
                if (runningProcess == null)
                {
                    return;
                }
                RemoveMoveEventHandler();
                AddMoveEventHandler();
                //if we already did a move in ProcessWatcher, then skip
                if (RequesterForDelayedMove != null || AppDesktopCoords == null || TargetWindow == IntPtr.Zero)
                    return;

                IntPtr targetWindowForMove = TargetWindow;

                //check for threaded apps
                if (!string.IsNullOrEmpty(CaptureClass))
                {
                    IntPtr res = GetWindowWithClassName(Name, CaptureClass);
                    if (res != IntPtr.Zero)
                    {
                        targetWindowForMove = res;
                    }
                }
                CheckLocationAndMove(targetWindowForMove);
            });
        }

        /// <summary>
        /// Starts the hook when the app starts running. When it stops outside a shutdown, it leaves
        /// live mode, closes the popup, unhooks and clears the active flag; a region browser also
        /// becomes unlaunchable.
        /// </summary>
        void AppModel_IsRunningChanged(object sender, Boolean e)
        {
            if (IsRunning && m_hWinEventHook == IntPtr.Zero)
            {
                AddMoveEventHandler();
            }

            if (!IsRunning && !ProcessOrchestrator.IsClosingApps)
            {
                NetUtilities.InvokeIfNecessary(() =>
                {
                    if (ProcessOrchestrator.IsClosingApps) { return; }
                    IsLive = false;
                    if (m_layoutPopup != null)
                        m_layoutPopup.IsOpen = false;
                });
                if (m_hWinEventHook != IntPtr.Zero)
                {
                    RemoveMoveEventHandler();
                }
                IsActiveApp = false;

                if (!IsRunning && IsRegionBrowser)
                {
                    AppLaunchIsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Steps run in a fixed order: a web-hosted app uses the bundled host executable, then a
        /// registry path, then folder tokens, [MAX_NUM], [CONTAINS_...] and [LATEST]. Any exception
        /// other than access denied empties ExePath. The finally block always recomputes IconPath.
        /// </summary>
        void NormalizeExePath()
        {
            try
            {
                if (WebHosted)
                {
                    ExePath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                                                                "Application.WebCallerHost.exe");
                    return;
                }
                else if (string.IsNullOrEmpty(ExePath) && !string.IsNullOrEmpty(RegPath))
                {
                    String[] reg = RegPath.Split('|');
                    if (reg.Length < 2 || String.IsNullOrEmpty(reg[0]) || String.IsNullOrEmpty(reg[1]))
                        return;

                    RegistryKey rKey = null;
                    if (reg[0] == Registry.LocalMachine.Name)
                        rKey = Registry.LocalMachine;
                    else if (reg[0] == Registry.CurrentUser.Name)
                        rKey = Registry.CurrentUser;
                    else if (reg[0] == Registry.Users.Name)
                        rKey = Registry.Users;
                    else if (reg[0] == Registry.ClassesRoot.Name)
                        rKey = Registry.ClassesRoot;
                    else if (reg[0] == Registry.CurrentConfig.Name)
                        rKey = Registry.CurrentConfig;
                    if (rKey == null)
                        return;

                    // A missing subkey leaves ExePath null, which the next check treats as empty.
                    ExePath = rKey.OpenSubKey(reg[1])?.GetValue(reg.Length > 2 ? reg[2] : string.Empty).ToString();
                }
                    
                if (String.IsNullOrEmpty(ExePath))
                    return;

                if (ExePath.Contains("%LocalAppData%"))
                    ExePath = ExePath.Replace("%LocalAppData%", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

                if (ExePath.Contains("%AppData%"))
                    ExePath = ExePath.Replace("%AppData%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

                if (ExePath.ToLower().Contains("%programfiles%"))
                    ExePath = ExePath.Replace("%programfiles%", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringComparison.OrdinalIgnoreCase);

                if (ExePath.ToLower().Contains("%programfiles(x86)%"))
                    ExePath = ExePath.Replace("%programfiles(x86)%", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), StringComparison.OrdinalIgnoreCase);

                // "C:\Tools\App-[MAX_NUM]\app.exe" finds "App-" directories under "C:\Tools\",
                // strips the prefix and the dots and keeps the largest number. With "App-1.2" and
                // "App-3.0" the numbers are 12 and 30, so the result is
                // "C:\Tools\App-3.0\app.exe". With no numeric directory "App-[MAX_NUM]" becomes
                // "0".
                if (ExePath.Contains("[MAX_NUM]"))
                {
                    var path = ExePath.Split(new string[] { "[MAX_NUM]" }, StringSplitOptions.RemoveEmptyEntries)[0];

                    var splitSlash = path.Split('\\');
                    string lastString = string.Empty;
                    if (!string.IsNullOrEmpty(splitSlash[splitSlash.Length - 1]))
                    {
                        lastString = splitSlash[splitSlash.Length - 1];
                    }

                    //version starts with [MAX_NUM]
                    var maxNum = -1;
                    var maxPath = "0";
                    var temp = path.Split(new string[] { lastString }, StringSplitOptions.RemoveEmptyEntries)[0];


                    if (string.IsNullOrEmpty(temp) || !Directory.Exists(temp))
                        return;

                    var dirs = Directory.GetDirectories(temp);
                    //return the dir with highest number
                    //append maxPath string to temp (before [MAX_NUM] string).
                    foreach (var dir in dirs)
                    {
                        var splitStrings = dir.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                        var lookLastString = splitStrings[splitStrings.Length - 1];
                        var hyphenLastString = lookLastString.Split(new[] { lastString }, StringSplitOptions.RemoveEmptyEntries);
                        var finalString = hyphenLastString[hyphenLastString.Length - 1].Replace(".",
                            String.Empty);
                        int num;
                        if (int.TryParse(finalString,
                            out num) &&
                        num > maxNum)
                        {
                            maxNum = num;
                            maxPath = splitStrings[splitStrings.Length - 1];
                        }
                    }

                    //replace until -[MAX_NUM]-
                    ExePath = ExePath.Replace(lastString + "[MAX_NUM]", maxPath);
                }

                // "C:\Apps\[CONTAINS_pro][CONTAINS_x64]\bin\a.exe" keeps the filters "pro" and
                // "x64" and the text after the last token, "\bin\a.exe". It then takes the first
                // directory under "C:\Apps\" whose full path contains every filter, ignoring case.
                // With no match only the trailing text remains.
                if (ExePath.Contains("[CONTAINS_"))
                {
                    var splitStrings = ExePath.Split(new string[] { "[CONTAINS_" }, StringSplitOptions.None);
                    string restOfPath = string.Empty;
                    var filters = new List<string>();
                    for (int i = 1; i < splitStrings.Length; i++)
                    {
                        restOfPath = splitStrings[i].Split(']')[1];
                        var label = splitStrings[i].Substring(0, splitStrings[i].IndexOf(']'));
                        filters.Add(label);
                    }

                    Func<string, bool> ack = (x =>
                    {
                        return filters.All(y => x.ToLowerInvariant().Contains(y.ToLowerInvariant()));
                    });

                    var matchingFolder = Directory.GetDirectories(splitStrings[0]).FirstOrDefault(ack);

                    ExePath = matchingFolder + restOfPath;
                }

                // Needs exactly one token with text on both sides. It searches the root's
                // subdirectories from newest to oldest creation time and takes the first one
                // holding a file with the trailing part's file name.
                if (ExePath.Contains("[LATEST]"))
                {
                    const string tokenLatest = "[LATEST]";
                    var latestPathSplit = ExePath.Split(new string[] { tokenLatest }, StringSplitOptions.RemoveEmptyEntries);
                    if (latestPathSplit.Length == 2)
                    {
                        var rootPath = latestPathSplit[0];
                        var filePath = latestPathSplit[1];
                        var userDirs = new DirectoryInfo(rootPath).GetDirectories();
                        var orderedDirs = userDirs.OrderByDescending(x => x.CreationTime).ToList();
                        foreach (var dir in orderedDirs)
                        {
                            var fullPath = Path.Combine(dir.FullName, Path.GetFileName(filePath));
                            if (File.Exists(fullPath))
                            {
                                ExePath = fullPath;
                                break;
                            }
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Without access to the path, a package-installed app is found through an
                // out-of-process PowerShell 5.1 session. The first PackageFamilyName containing
                // DisplayName becomes the launch id, or null when none matches.
                m_userCanAccessExePath = false;
                if (WindowsStoreApp)
                {
                    var processInstance = new PowerShellProcessInstance(new Version(5, 1), null,
                        ScriptBlock.Create("Set-ExecutionPolicy -ExecutionPolicy RemoteSigned -Scope CurrentUser"), false);
                    using var runspace = RunspaceFactory.CreateOutOfProcessRunspace(new TypeTable(Array.Empty<string>()), processInstance);
                    runspace.Open();
                    using var shell = PowerShell.Create(runspace);
                    Collection<PSObject> inputObject = shell
                        .AddCommand("Get-AppxPackage")
                        .Invoke();

                    m_packageFamilyName = inputObject
                        .SelectMany(x => x.Members)
                        .FirstOrDefault(x => x.Name == "PackageFamilyName" &&
                            !string.IsNullOrEmpty(x.Value.ToString()) &&
                            x.Value.ToString().Contains(DisplayName))?.Value.ToString();
                }
            }
            catch (Exception)
            {
                ExePath = string.Empty;
            }
            finally
            {
                // The icon path is relative to the executable's folder and is only set while that
                // folder is readable; otherwise it is null and Init generates an icon instead.
                if (!string.IsNullOrEmpty(RelativeIconPath) && m_userCanAccessExePath)
                {
                    string iconExePath = Path.GetDirectoryName(ExePath);
                    IconPath = iconExePath != null ? Path.Combine(iconExePath, RelativeIconPath) : null;
                }
                else
                {
                    IconPath = null;
                }
            }
        }


        /// <summary>
        /// Publishes this app's window, process and crop settings to its shared entry, creating the
        /// entry if it is missing. It does nothing when controls are hidden, FC4Name is empty, no
        /// process is given, or a region capture app is neither live nor being reset.
        /// </summary>
        void UpdateFc4(RunningProcess process, Boolean running, bool captureCursor = true)
        {
            if (!ShowControls || string.IsNullOrEmpty(FC4Name) || process == null || IsRegionCaptureApp && !IsLive && !RegionCaptureReset)
                return;
            _externalAppSettings.Sync();

            // All region capture apps share one entry name, so only one of them is published at a
            // time.
            string FC4NameToUse = IsRegionCaptureApp ? "region_capture_preset" : FC4Name;
            using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(_externalAppSettings))
            {
                do
                {
                    Framework.UI.Video.ExternalApp.ExternalApp externalApp = _externalAppSettings.ExternalApps.ToList().FirstOrDefault(x => x.Name == FC4NameToUse && x.Category == Category);
                    if (externalApp == null)
                    {
                        _externalAppSettings.AddDefaultItemToList("ExternalApps", null);
                        externalApp = _externalAppSettings.ExternalApps.Last();
                    }
                    if (IsRegionCaptureApp)
                    {
                        // A live region capture app keeps its current handle, so a window change
                        // does not move the capture while live.
                        if (!IsLive || TargetWindow == IntPtr.Zero)
                        {
                            TargetWindow = running ? process.TargetWindow : IntPtr.Zero;
                        }
                    }
                    else
                    {
                        TargetWindow = running ? process.TargetWindow : IntPtr.Zero;
                        
                    }
                    externalApp.Name = FC4NameToUse;
                    externalApp.Path = ExePath;
                    externalApp.Category = Category;
                    externalApp.ProcessId = process.Process.Id;
                    externalApp.TrackingEnabled = EnableTracking;

                    var cropConfig = new CropConfig
                    {
                        WndCropLeft = WndCropLeft,
                        WndCropTop = WndCropTop,
                        WndCropRight = WndCropRight,
                        WndCropBottom = WndCropBottom,
                        CallerCropLeft = CallerCropLeft,
                        CallerCropTop = CallerCropTop,
                        CallerCropRight = CallerCropRight,
                        CallerCropBottom = CallerCropBottom,
                        OutputThumbWidth = OutputThumbWidth,
                        OutputThumbHeight = OutputThumbHeight
                    };

                    externalApp.LayoutConfig = XmlUtil<CropConfig>.Serialize(cropConfig);
                    // The capture handle is only published while running and live, or always for a
                    // web browser; otherwise zero stops capture. A window with CaptureClass
                    // replaces it when one is found.
                    externalApp.WindowHandle = (running && (IsLive || IsWebBrowser)) ? TargetWindow : IntPtr.Zero;
                    if (!string.IsNullOrEmpty(CaptureClass) & running && (IsLive || IsWebBrowser))
                    {
                        var handleWithClass = this.GetWindowWithClassName(Name, CaptureClass);
                        if (handleWithClass != IntPtr.Zero)
                        {
                            externalApp.WindowHandle = handleWithClass;
                        }
                    }
                    externalApp.IsRunning = running;
                    externalApp.CursorCaptureEnabled = captureCursor;
                    externalApp.CaptureMonitor = CaptureMonitor;
                }
                while (!_externalAppSettings.ChangedAndSync(change));
            }
        }

        /// <summary>
        /// Publishes one entry per multiview index, named "fullscreen_capture_N" in the
        /// region_capture category. Disabling publishes a zero handle but still reports the entry
        /// as running.
        /// </summary>
        public static void UpdateFullScreenFc4(nint hWnd, bool enable, int multiviewIndex)
        {
            _externalAppSettings.Sync();

            string FC4NameToUse = $"fullscreen_capture_{multiviewIndex}";
            using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(_externalAppSettings))
            {
                do
                {
                    Framework.UI.Video.ExternalApp.ExternalApp externalApp = _externalAppSettings.ExternalApps.ToList().FirstOrDefault(x => x.Name == FC4NameToUse && x.Category == "region_capture");
                    if (externalApp == null)
                    {
                        _externalAppSettings.AddDefaultItemToList("ExternalApps", null);
                        externalApp = _externalAppSettings.ExternalApps.Last();
                    }
                    externalApp.Name = FC4NameToUse;
                    externalApp.Category = "region_capture";
                    externalApp.TrackingEnabled = false;
                    externalApp.WindowHandle = enable ? hWnd : IntPtr.Zero;
                    externalApp.IsRunning = true;
                    externalApp.CursorCaptureEnabled = false;
                    externalApp.CaptureMonitor = true;
                }
                while (!_externalAppSettings.ChangedAndSync(change));
            }
        }

        /// <summary>
        /// Runs only for an empty category or "verdi". It expands Program Files tokens, then
        /// rewrites the "product=" line of an info.ini next to the executable to a fixed product
        /// name. Blank lines are dropped on rewrite, and a file already holding that name is left
        /// alone.
        /// </summary>
        private static void EditTitle(string exePath, string category)
        {
            if ((!string.IsNullOrEmpty(category) && category != "verdi") || string.IsNullOrEmpty(exePath))
                return;
            var searchExePath = exePath;
            try
            {
                if (searchExePath.ToLower().Contains("%programfiles%"))
                    searchExePath = searchExePath.Replace("%programfiles%",
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringComparison.OrdinalIgnoreCase);

                if (searchExePath.ToLower().Contains("%programfiles(x86)%"))
                    searchExePath = searchExePath.Replace("%programfiles(x86)%",
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), StringComparison.OrdinalIgnoreCase);

                searchExePath = searchExePath.Substring(0, searchExePath.LastIndexOf('\\'));
                if (!Directory.Exists(searchExePath))
                    return;
                var file = searchExePath + "\\info.ini";
                if (!File.Exists(file))
                    return;
                string[] generatedInfo;
                using (var sr = new StreamReader(file))
                {
                    var fileText = sr.ReadToEnd();
                    generatedInfo = Regex.Split(fileText, "\r\n");
                }
                string prefix = "product=";
                if (Array.Exists(generatedInfo,
                    e => e.Equals(prefix + "Viz Verdi")))
                    return; //Already same
                using (var sw = new StreamWriter(file))
                {
                    foreach (var line in generatedInfo)
                    {
                        if (string.IsNullOrEmpty(line))
                            continue;
                        sw.WriteLine(line.StartsWith(prefix) ? prefix + "Viz Verdi" : line);
                    }
                    sw.Flush();
                }
            }
            catch (Exception ex)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Could not overwrite Verdi app title to Viz Verdi. Error message: " + ex.Message);
            }
        }

        /// <summary>
        /// Places the window relative to the requesting desktop's screen origin, saves the desktop
        /// coordinates and clears the request. It then applies a preset size recorded by
        /// RestorePresetSize while the request was pending, and republishes.
        /// </summary>
        void DelayedMove(Window requester)
        {
            RunningProcess process = GetRunningProcess();

            if (process == null || process.TargetWindow == IntPtr.Zero)
                return;

            NetUtilities.InvokeIfNecessary(() =>
            {
                Point p = requester.PointToScreen(new Point(0, 0));
                MoveToPreviousPosition(requester as AppDesktopWindow, process, p);
                if (RequesterForDelayedMove != null)
                {
                    RequesterForDelayedMove.SaveCoordsForAppDesktop(null, null, this);
                }
                RequesterForDelayedMove = null;
                if (IsRegionCaptureApp && m_delayedMoveSize.X > 0)
                {
                    RestorePresetSize((int)m_delayedMoveSize.X, (int)m_delayedMoveSize.Y);
                    m_delayedMoveSize.X = 0;
                }
                UpdateFc4(process, true, true);
            });
        }

        /// <summary>
        /// Runs on a pool thread. Already-maximized windows are left as they are. The pre-maximize
        /// rectangle is saved in positions so Restore can put it back. The final SetWindowPos
        /// changes only z-order.
        /// </summary>
        async void RealMaximize()
        {
            await Task.Run(() =>
            {
                RunningProcess process = GetRunningProcess();

                if (process != null && process.TargetWindow != IntPtr.Zero)
                {
                    var oldStyle = NATIVE_UTIL.GetWindowLong(process.TargetWindow, NATIVE_UTIL.GWL_STYLE);

                    //already maximized so just return
                    if ((oldStyle & NATIVE_UTIL.WS_MAXIMIZE) == NATIVE_UTIL.WS_MAXIMIZE)
                    {
                        return;
                    }

                    NATIVE_UTIL.RECT rect;
                    NATIVE_UTIL.GetWindowRect(process.TargetWindow, out rect);

                    if (positions.ContainsKey(process.TargetWindow))
                    {
                        positions.Remove(process.TargetWindow);
                    }
                    positions.Add(process.TargetWindow, rect);

                    NATIVE_UTIL.ShowWindow(process.TargetWindow, NATIVE_UTIL.SW_SHOWMAXIMIZED);
                    NATIVE_UTIL.SetWindowPos(process.TargetWindow, NATIVE_UTIL.HWND_NOTOPMOST, 0, 0, 0, 0, NATIVE_UTIL.SWP_NOSIZE | NATIVE_UTIL.SWP_NOMOVE);
                }
            });
        }

        /// <summary>
        /// Resizes the window to cover its display instead of maximizing it. CurrentDPI is treated
        /// as a percentage: at 150 on a 1920x1080 display the size is 2880 by 1620 minus 82.5,
        /// which becomes 1537 when cast. The rectangle before the change is saved for Restore.
        /// </summary>
        public async void PseudoMaximize(bool restoreIfNeeded = false)
        {
            await Task.Run(() =>
            {
                RunningProcess process = GetRunningProcess();

                if (process != null && process.TargetWindow != IntPtr.Zero)
                {
                    var oldStyle = NATIVE_UTIL.GetWindowLong(process.TargetWindow, NATIVE_UTIL.GWL_STYLE);

                    // With restoreIfNeeded a maximized or minimized window is first shown without
                    // activation so the resize applies to a normal window; without it a maximized
                    // window is left as is.
                    if ((oldStyle & NATIVE_UTIL.WS_MAXIMIZE) == NATIVE_UTIL.WS_MAXIMIZE)
                    {
                        if (restoreIfNeeded)
                        {
                            NATIVE_UTIL.ShowWindow(process.TargetWindow, SW_SHOWNOACTIVATE);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (restoreIfNeeded && ((oldStyle & NATIVE_UTIL.WS_MINIMIZE) == NATIVE_UTIL.WS_MINIMIZE))
                    {
                        //this is a special case where the application starts off minimized and
                        //restoring it to the position it was already in won't recreate its swapchain/refresh the window
                        NATIVE_UTIL.ShowWindow(process.TargetWindow, SW_SHOWNOACTIVATE);
                    }

                    Display display = DisplayManager.GetDisplayFromHwnd(process.TargetWindow);

                    //cropwindow is destroyed when we minimize, this will recreate cropwindow on restore (out of bounds if we don't use dpi)
                    float dpiScale = (int)display.CurrentDPI / 100f;

                    int newTop = display.ScreenRect.Y;
                    int newLeft = display.ScreenRect.X;

                    double displayWidth = display.GetCurrentBoundsIgnoreDiscrepancy.Width * dpiScale;
                    double displayHeight = display.GetCurrentBoundsIgnoreDiscrepancy.Height * dpiScale - 55 * dpiScale;

                    NATIVE_UTIL.GetWindowRect(process.TargetWindow, out NATIVE_UTIL.RECT rect);
                    if (positions.ContainsKey(process.TargetWindow))
                    {
                        positions.Remove(process.TargetWindow);
                    }
                    positions.Add(process.TargetWindow, rect);
                    NATIVE_UTIL.SetWindowPos(process.TargetWindow, IntPtr.Zero, newLeft, newTop, (int)displayWidth, (int)displayHeight, 0);

                    NetUtilities.InvokeIfNecessary(() =>
                    {
                        AppLocationChanged?.Invoke(this, EventArgs.Empty);
                    });
                }
            });
        }

        /// <summary>
        /// The requested size is always stored first so DelayedMove can apply it later. Nothing
        /// moves when a size is not positive or a desktop move is pending. At 800x600 and DPI 125
        /// the window becomes 1000x750 at the display's origin.
        /// </summary>
        public async void RestorePresetSize(int width, int height)
        {
            m_delayedMoveSize.X = width;
            m_delayedMoveSize.Y = height;
            if (width <= 0 || height <= 0 || RequesterForDelayedMove != null)
                return;
               
            await Task.Run(() =>
            {
                RunningProcess process = GetRunningProcess();
                if (process != null && process.TargetWindow != IntPtr.Zero)
                {
                    var oldStyle = NATIVE_UTIL.GetWindowLong(process.TargetWindow, NATIVE_UTIL.GWL_STYLE);
                    if ((oldStyle & NATIVE_UTIL.WS_MAXIMIZE) == NATIVE_UTIL.WS_MAXIMIZE)
                    {
                        NATIVE_UTIL.ShowWindow(process.TargetWindow, NATIVE_UTIL.SW_SHOWNORMAL);
                    }

                    Display display = DisplayManager.GetDisplayFromHwnd(process.TargetWindow);

                    //cropwindow is destroyed when we minimize, this will recreate cropwindow on restore (out of bounds if we don't use dpi)
                    float dpiScale = (int)display.CurrentDPI / 100f;
                    int newTop = display.ScreenRect.Y;
                    int newLeft = display.ScreenRect.X;

                    NATIVE_UTIL.GetWindowRect(process.TargetWindow, out NATIVE_UTIL.RECT rect);
                    if (positions.ContainsKey(process.TargetWindow))
                    {
                        positions.Remove(process.TargetWindow);
                    }
                    positions.Add(process.TargetWindow, rect);
                    NATIVE_UTIL.SetWindowPos(process.TargetWindow, IntPtr.Zero, newLeft, newTop, (int)(width * dpiScale), (int)(height * dpiScale), 0);

                    NetUtilities.InvokeIfNecessary(() =>
                    {
                        AppLocationChanged?.Invoke(this, EventArgs.Empty);
                    });
                }
            });
        }

        /// <summary>
        /// Acts only when a saved rectangle exists. A maximized window is just shown normally and
        /// keeps its saved rectangle; otherwise the saved position and size are applied and then
        /// forgotten.
        /// </summary>
        async void Restore()
        {
            await Task.Run(() =>
            {
                RunningProcess process = GetRunningProcess();

                if (process != null && process.TargetWindow != IntPtr.Zero
                    && positions.ContainsKey(process.TargetWindow))
                {
                    var oldStyle = NATIVE_UTIL.GetWindowLong(process.TargetWindow, NATIVE_UTIL.GWL_STYLE);
                    if ((oldStyle & NATIVE_UTIL.WS_MAXIMIZE) == NATIVE_UTIL.WS_MAXIMIZE)
                    {
                        NATIVE_UTIL.ShowWindow(process.TargetWindow, NATIVE_UTIL.SW_SHOWNORMAL);
                        return;
                    }

                    NATIVE_UTIL.RECT tempRect = positions[process.TargetWindow];

                    int width = Math.Abs(tempRect.RIGHT - tempRect.LEFT);
                    int height = Math.Abs(tempRect.BOTTOM - tempRect.TOP);

                    NATIVE_UTIL.SetWindowPos(process.TargetWindow, IntPtr.Zero, tempRect.LEFT, tempRect.TOP, width, height, 0);

                    positions.Remove(process.TargetWindow);
                }
            });
        }

        /// <summary>
        /// True when the running process's name exactly matches one of the backslash-separated
        /// names in UseMainWindowCaptureOn.
        /// </summary>
        private bool CheckUseMainWindowCapture()
        {
            string[] tokens = UseMainWindowCaptureOn?.Split('\\');
            RunningProcess p = GetRunningProcess();
            if (p == null || tokens == null)
            {
                return false;
            }

            return tokens.Any(proc => p.Process.ProcessName.Equals(proc));
        }

        /// <summary>
        /// Tracks one popup window of the app's processes. A known popup that still exists has its
        /// location checked once. Otherwise the windows are filtered for one titled PopupTitle with
        /// the popup style set and no minimize box; exactly one match becomes the tracked popup.
        /// </summary>
        private void MoveThirdPartyPopupIfNecessary()
        {
            List<ProcWnd> procWnds = new List<ProcWnd>();
            if (m_thirdPartyPopup != null)
            {
                // Processes are queried by name from the system here, not taken from the
                // SetProcesses snapshot.
                foreach (var process in GetProcessesByNames())
                {
                    procWnds.AddRange(WindowUtil.GetWindows(process.Id));
                }

                if (procWnds.Any(x => x.Hwnd == m_thirdPartyPopup.Hwnd))
                {
                    if (m_thirdPartyPopup.LocationChecked)
                    {
                        return;
                    }

                    if (!ProcessOrchestrator.IsClosingApps)
                    {
                        // LocationChecked is tested again on the UI thread because several queued
                        // checks can be waiting at once.
                        NetUtilities.BeginInvokeIfNecessary(() =>
                        {
                            if (m_thirdPartyPopup.LocationChecked || ProcessOrchestrator.IsClosingApps) { return; }
                            m_thirdPartyPopup.LocationChecked = true;
                            CheckLocationAndMove(m_thirdPartyPopup.Hwnd);
                        });
                    }
                }
            }

            if (m_thirdPartyPopup == null)
            {
                foreach (var process in GetProcessesByNames())
                {
                    procWnds.AddRange(WindowUtil.GetWindows(process.Id));
                }
            }

            if (procWnds.Count <= 0)
                return;

            procWnds = procWnds.Distinct().ToList();
            procWnds = procWnds.Where(x =>
            {
                var intStyle = NATIVE_UTIL.GetWindowLong(x.Hwnd, NATIVE_UTIL.GWL_STYLE);
                return x.Title == PopupTitle &&
                (intStyle & NATIVE_UTIL.WS_POPUP) == NATIVE_UTIL.WS_POPUP && //is popup type
                (intStyle & NATIVE_UTIL.WS_VISIBLE) == NATIVE_UTIL.WS_VISIBLE && //is visible
                (intStyle & NATIVE_UTIL.WS_SYSMENU) == NATIVE_UTIL.WS_SYSMENU && //has close button
                (intStyle & WS_CLIPCHILDREN) == WS_CLIPCHILDREN &&
                (intStyle & WS_CLIPSIBLINGS) == WS_CLIPSIBLINGS &&
                !((intStyle & WS_MINIMIZEBOX) == WS_MINIMIZEBOX); //has no minimize box
            }).ToList();

            if (procWnds.Count != 1)
                return;

            m_thirdPartyPopup = new ThirdPartyPopup(procWnds[0].Hwnd);
            if (!ProcessOrchestrator.IsClosingApps)
            {
                NetUtilities.BeginInvokeIfNecessary(() =>
                {
                    if (m_thirdPartyPopup.LocationChecked || ProcessOrchestrator.IsClosingApps) { return; }
                    m_thirdPartyPopup.LocationChecked = true;
                    CheckLocationAndMove(m_thirdPartyPopup.Hwnd);
                });
            }
        }

        /// <summary>
        /// Puts the window where it was last saved for this desktop, or at the given screen point,
        /// and republishes it. Saved attributes are keyed by the desktop origin, so a desktop at
        /// (1920,0) reads "left_1920_0", "maximized_1920_0" and so on. Exceptions are swallowed.
        /// </summary>
        void MoveToPreviousPosition(AppDesktopWindow requester, RunningProcess runningProcessArg, Point point)
        {
            try
            {
                RunningProcess runningProcess = runningProcessArg;
                if (runningProcess == null || runningProcess.TargetWindow == IntPtr.Zero)
                {
                    runningProcess = GetRunningProcess();
                    if (runningProcess == null || runningProcess.TargetWindow == IntPtr.Zero)
                    {
                        return;
                    }
                }

                XElement appSettings = m_sessionHandler.GetXmlElement(FC4Name.ToLower().Replace('\\', '-') + "_app");
                bool didMove = false;

                var intStyle = NATIVE_UTIL.GetWindowLong(runningProcess.TargetWindow, NATIVE_UTIL.GWL_STYLE);
                // With more than one desktop, a visible, non-minimized window that the user did
                // not just start and that lies on another desktop is left where it is; this
                // desktop only saves its coordinates.
                if (!m_minimizeOnStartup &&
                    AppDesktopWindow.InstanceCount > 1 &&
                    (intStyle & NATIVE_UTIL.WS_MINIMIZE) != NATIVE_UTIL.WS_MINIMIZE &&
                    NATIVE_UTIL.IsWindowVisible(runningProcess.TargetWindow) &&
                    !requester.PartOfAppIsWithinWindow(GetWindowCoords(runningProcess.TargetWindow)))
                {
                    requester.SaveCoordsForAppDesktop(null, null, this);
                    UpdateFc4(runningProcess, true, true);
                    AppIsNotExpectedToBeMoved = true;
                    return;
                }

                IDictionary<string, XAttribute> attrs = new Dictionary<string, XAttribute>();

                // A saved minimized state for this desktop leaves the window untouched unless this
                // is a fresh launch.
                if (appSettings != null && !m_normalizeWhenLaunched)
                {
                    attrs.Add("minimized", appSettings.Attribute("minimized_" + requester.Left + "_" + requester.Top));
                    int minimized;
                    if (attrs["minimized"] != null && int.TryParse(attrs["minimized"].Value, out minimized) && minimized == 1)
                    {

                        m_minimizeOnStartup = false;
                        AppIsNotExpectedToBeMoved = true;
                        return;
                    }
                }
                else
                {
                    m_normalizeWhenLaunched = false;
                }

                if (appSettings != null || NormalizeOnFirstLaunch || Category == "web_browser" || Category == "verdi")
                {
                    NATIVE_UTIL.ShowWindow(runningProcess.TargetWindow, NATIVE_UTIL.SW_SHOWNORMAL);
                }

                if (appSettings != null)
                {
                    foreach (var key in m_coordsDictKeys)
                    {
                        if (!attrs.ContainsKey(key))
                        {
                            attrs.Add(key, appSettings.Attribute(key + "_" + requester.Left + "_" + requester.Top));
                        }
                    }

                    attrs.Add("maximized", appSettings.Attribute("maximized_" + requester.Left + "_" + requester.Top));
                    // Saved coordinates are used only when every key, "maximized" included, is
                    // present, all parse and serialization is enabled. "minimized" is forced to 0
                    // so the overlap test treats the rectangle as shown.
                    if (!attrs.Values.Contains(null) && !DisableSerialization)
                    {
                        var success = true;
                        var coordsDict = m_coordsDictKeys.ToDictionary(s => s, s => 0);

                        foreach (var key in m_coordsDictKeys)
                        {
                            success = int.TryParse(attrs[key].Value, out var val) && success;
                            if (!success)
                                break;
                            coordsDict[key] = val;
                        }

                        coordsDict["minimized"] = 0;

                        if (success && requester.PartOfAppIsWithinWindow(coordsDict))
                        {
                            NATIVE_UTIL.ShowWindow(runningProcess.TargetWindow, NATIVE_UTIL.SW_SHOWNORMAL);
                            NATIVE_UTIL.MoveWindow(runningProcess.TargetWindow, coordsDict["left"], coordsDict["top"], coordsDict["right"] - coordsDict["left"], coordsDict["bottom"] - coordsDict["top"], true);
                            didMove = true;
                        }
                    }

                    // If the window still does not overlap the desktop, it is moved to the
                    // desktop's top-left, keeping its size.
                    if (!requester.PartOfAppIsWithinWindow(GetWindowCoords(runningProcess.TargetWindow)))
                    {
                        NATIVE_UTIL.SetWindowPos(runningProcess.TargetWindow, NATIVE_UTIL.HWND_NOTOPMOST, (int)requester.Left, (int)requester.Top, 0, 0, NATIVE_UTIL.SWP_NOSIZE | NATIVE_UTIL.SWP_SHOWWINDOW);
                    }

                    if (attrs["maximized"] != null && int.TryParse(attrs["maximized"].Value, out var maximized)
                                                    && maximized == 1)
                    {
                        NATIVE_UTIL.ShowWindow(runningProcess.TargetWindow, NATIVE_UTIL.SW_SHOWMAXIMIZED);
                        didMove = true;
                    }
                }

                // Without saved state, or when nothing moved, the window goes to the requester's
                // screen origin.
                if (appSettings == null || !didMove)
                {
                    NATIVE_UTIL.ShowWindow(runningProcess.TargetWindow, NATIVE_UTIL.SW_SHOWNORMAL);

                    NATIVE_UTIL.SetWindowPos(runningProcess.TargetWindow, NATIVE_UTIL.HWND_NOTOPMOST, (int)point.X, (int)point.Y, 0, 0, NATIVE_UTIL.SWP_NOSIZE | NATIVE_UTIL.SWP_SHOWWINDOW);
                }

                var newCoords = GetWindowCoords(runningProcess.TargetWindow);

                // Some apps move themselves after being placed. After 200 ms at idle priority the
                // window is moved back to the placed rectangle if it has left the desktop, and
                // only then is positioning marked finished.
                if (requester.PartOfAppIsWithinWindow(newCoords))
                {
                    _ = Task.Run(() =>
                    {
                        Thread.Sleep(200);
                        NetUtilities.BeginInvokeIfNecessary(() =>
                        {
                            var coords = GetWindowCoords(runningProcess.TargetWindow);
                            if (coords != null && coords.Count > 0 && coords.ContainsKey("minimized") &&
                                coords["minimized"] == 0 && !requester.PartOfAppIsWithinWindow(coords))
                            {
                                Point p = requester.PointToScreen(new Point(0, 0));
                                NATIVE_UTIL.MoveWindow(runningProcess.TargetWindow, newCoords["left"], newCoords["top"], newCoords["right"] - newCoords["left"], newCoords["bottom"] - newCoords["top"], true);
                            }

                            AppIsNotExpectedToBeMoved = true;

                        }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    });
                }
                else
                {
                    AppIsNotExpectedToBeMoved = true;
                }

                NATIVE_UTIL.SetForegroundWindow(runningProcess.TargetWindow);
                UpdateFc4(runningProcess, true, true);
                m_minimizeOnStartup = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called for move/size-end events from the hooked thread. The hook flags do not ask for
        /// in-context delivery, so the callback runs in this process on the thread that installed
        /// it.
        /// </summary>
        void OnLocationChanged(IntPtr hWinEventHook, uint eventType, IntPtr lParam, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            // 0x000B is EVENT_SYSTEM_MOVESIZEEND
            if (eventType != EVENT_SYSTEM_MOVESIZEEND) return;
            IsActiveApp = true;
            AppLocationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Installs at most one hook, on the UI thread, limited to the target window's process and
        /// thread, so only that app's moves and resizes arrive.
        /// </summary>
        void AddMoveEventHandler()
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                if (m_hWinEventHook != IntPtr.Zero)
                    return;
                var runningProcess = GetRunningProcess();
                IntPtr targetHWND;
                if (runningProcess != null && runningProcess.TargetWindow != IntPtr.Zero)
                {
                    targetHWND = runningProcess.TargetWindow;
                }
                else
                {
                    return;
                }
                if (targetHWND != IntPtr.Zero)
                {
                    m_Delegate = OnLocationChanged;
                    m_hWinEventHook = NATIVE_UTIL.SetWinEventHook(EVENT_SYSTEM_MOVESIZEEND, EVENT_SYSTEM_MOVESIZEEND, IntPtr.Zero, m_Delegate, (uint)runningProcess.Process.Id, NATIVE_UTIL.GetWindowThreadProcessId(runningProcess.TargetWindow, IntPtr.Zero), WINEVENT_SKIPOWNPROCESS | WINEVENT_SKIPOWNTHREAD);
                }

                else
                {
                    RemoveMoveEventHandler();
                    m_hWinEventHook = IntPtr.Zero;
                }
            });
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Queries the system for each backslash-separated process name in Name and returns every
        /// instance found.
        /// </summary>
        private List<Process> GetProcessesByNames()
        {
            var tmpProcList = new List<Process>();
            foreach (var xProcName in Name.Split('\\'))
            {
                if (Process.GetProcessesByName(xProcName).Length > 0)
                {
                    tmpProcList.AddRange(Process.GetProcessesByName(xProcName));
                }
            }
            return tmpProcList;
        }

        /// <summary>
        /// Returns an empty string when the class cannot be read.
        /// </summary>
        private static string GetWindowClassName(IntPtr hwnd)
        {
            StringBuilder strClassName = new StringBuilder(255);

            var success = GetClassName(hwnd, strClassName, strClassName.Capacity);
            return strClassName.ToString();
        }

        /// <summary>
        /// Returns the main window of the first listed process that has a window of the given
        /// class, not the class-matched window itself. Processes without a main window are skipped.
        /// </summary>
        private IntPtr GetWindowWithClassName(string name, string className)
        {
            foreach (var proc in name.Split('\\'))
            {
                foreach (var prc in m_Procs)
                {
                    if (prc.ProcessName.Equals(proc))
                    {
                        List<ProcWnd> procWnds = new List<ProcWnd>();
                        if (prc.ProcessName.Equals(proc) &&
                            prc.MainWindowHandle != IntPtr.Zero)
                        {
                            procWnds.AddRange(WindowUtil.GetWindows(prc.Id));
                        }
                        if (procWnds.Any(hwnd => GetWindowClassName(hwnd.Hwnd).Equals(className)))
                        {
                            return prc.MainWindowHandle;
                        }
                    }
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Watches a launched process on a pool thread. If no window appears within
        /// GetRunningProcessWait's wait, the process is killed and marked stopped; otherwise the
        /// thread blocks until the process exits and then publishes it as stopped.
        /// </summary>
        void Run(RunningProcess process)
        {
            if (!IsRunning)
                return;

            Task.Run(async () =>
            {
                try
                {
                    if (process != null)
                    {
                        IntPtr targetWIndowHandle = process.TargetWindow;

                        if (targetWIndowHandle == IntPtr.Zero)
                        {
                            process = await GetRunningProcessWait();
                            if(process != null)
                            { 
                                targetWIndowHandle = process.TargetWindow;
                            }
                        }

                        if (process == null || targetWIndowHandle == IntPtr.Zero)
                        {
                            if (process != null && !process.Process.HasExited)
                            {
                                process.Process.Kill();
                            }

                            IsRunning = false;
                            UpdateFc4(process, false);
                            return;
                        }

                        process.Process.WaitForExit();
                        IsRunning = false;
                        UpdateFc4(process, false, true);
                    }
                }
                catch (Exception)
                {
                    IsRunning = false;
                    UpdateFc4(process, false, true);
                }
            });
        }

        /// <summary>
        /// Returns true when the child window is already on the app's monitor. Otherwise it moves
        /// the child one sixth into the app window, keeping its size: for an app at 0,0,1200,600
        /// the child goes to (200,100). Returns false when a monitor is missing or inactive.
        /// </summary>
        private bool MoveChildWindowIfNeeded(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero)
            {
                return false;
            }

            RunningProcess process = GetRunningProcess();
            if (process != null && process.TargetWindow != IntPtr.Zero)
            {
                Display childMonitor = DisplayManager.GetDisplayFromHwnd(hwnd);
                Display monitorForApp = DisplayManager.GetDisplayFromHwnd(process.TargetWindow);
                if (childMonitor == null || monitorForApp == null || !monitorForApp.Active)
                {
                    return false;
                }
                else if (childMonitor == monitorForApp)
                {
                    return true;
                }
                else if (NATIVE_UTIL.GetWindowRect(process.TargetWindow, out var appDims))
                {
                    return NATIVE_UTIL.SetWindowPos(hwnd, process.TargetWindow, appDims.LEFT + (int)(Math.Abs(appDims.RIGHT - appDims.LEFT) / 6.0f),
                                                    appDims.TOP + (int)((appDims.BOTTOM - appDims.TOP) / 6.0f), 0, 0,
                                                    NATIVE_UTIL.SWP_NOSIZE);
                }
            }
            return false;
        }

        /// <summary>
        /// Treats a window as black when two patches of the screen inside its top-right area are
        /// all black: 20x20 pixels 16 px in from the right and top, and 10x10 pixels 16 px in from
        /// the bottom-right. For frame right 1000, top 100 and bottom 700 these are x 964–983 by y
        /// 116–135, and x 974–983 by y 674–683.
        /// </summary>
        static bool IsWindowBlack(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero)
            {
                return false;
            }

            NATIVE_UTIL.RECT dim;

            // On OS versions 6 and later the DWM frame bounds exclude the invisible resize border;
            // if that call fails, the plain window rectangle is used.
            if (System.Environment.OSVersion.Version.Major < 6)
            {
                NATIVE_UTIL.GetWindowRect(hwnd, out dim);
            }
            else if (NATIVE_UTIL.DwmGetWindowAttribute(hwnd, NATIVE_UTIL.DWMWA_EXTENDED_FRAME_BOUNDS, out dim, Marshal.SizeOf(typeof(NATIVE_UTIL.RECT))) != NATIVE_UTIL.S_OK)
            {
                NATIVE_UTIL.GetWindowRect(hwnd, out dim);
            }

            // Windows under 50 px in either dimension are never reported black.
            if (((dim.RIGHT - dim.LEFT) < 50) || ((dim.BOTTOM - dim.TOP) < 50))
            {
                return false;
            }

            int testMaxX = dim.RIGHT - 16;
            int testCY = dim.TOP + 16;
            int testMinX = testMaxX - 20;
            int testMaxY = testCY + 20;

            IntPtr desktop = NATIVE_UTIL.GetDesktopWindow();
            if (desktop == IntPtr.Zero)
            {
                return false;
            }

            IntPtr dc = NATIVE_UTIL.GetWindowDC(desktop);
            if (dc == IntPtr.Zero)
            {
                return false;
            }

            for (int cy = testCY; cy < testMaxY; cy++)
            {
                for (int cx = testMinX; cx < testMaxX; cx++)
                {
                    // GetPixel returns 0 only for black, so any other value, including the
                    // invalid-color result for clipped points, ends the test.
                    if (NATIVE_UTIL.GetPixel(dc, cx, cy) != 0)
                    {
                        NATIVE_UTIL.ReleaseDC(desktop, dc);
                        return false;
                    }
                }
            }

            testMaxX = dim.RIGHT - 16;
            testMaxY = dim.BOTTOM - 16;
            testCY = testMaxY - 10;
            testMinX = testMaxX - 10;

            for (int cy = testCY; cy < testMaxY; cy++)
            {
                for (int cx = testMinX; cx < testMaxX; cx++)
                {
                    if (NATIVE_UTIL.GetPixel(dc, cx, cy) != 0)
                    {
                        NATIVE_UTIL.ReleaseDC(desktop, dc);
                        return false;
                    }
                }
            }

            NATIVE_UTIL.ReleaseDC(desktop, dc);
            return true;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Static, so every instance numbers its inputs from the same count.
        /// </summary>
        public static void SetNumHWInputs(int numHWInputs)
        {
            AppModel.m_numHWInputs = numHWInputs;
        }

        /// <summary>
        /// Keeps the caller's list itself. Later changes to that list are seen by the next lookup.
        /// </summary>
        public void SetProcesses(List<Process> procs)
        {
            m_Procs = procs;
        }

        /// <summary>
        /// FC4Name is taken from the group only when this app has none, and Category only when the
        /// group's is non-empty. GroupName and PriorityLoaded are always replaced.
        /// </summary>
        public void SetGroup(AppGroup group)
        {
            if (string.IsNullOrEmpty(FC4Name) && !string.IsNullOrEmpty(group.FC4Name))
                FC4Name = group.FC4Name;

            if (!string.IsNullOrEmpty(group.Category))
                Category = group.Category;
            GroupName = group.DisplayName;
            PriorityLoaded = group.PriorityLoad;
        }
        /// <summary>
        /// With onlyCheck true it only validates and returns false for a disabled app. A full init
        /// returns true even when the app is disabled or failed to launch, and false only when the
        /// default browser cannot be found.
        /// </summary>
        public Boolean Init(Boolean onlyCheck = false, Boolean isOrangeProduct = false)
        {
            _isOrangeProduct = isOrangeProduct;
            // Attached before anything can set TargetWindow, so the first window found receives
            // InitKeyPresses.
            TargetWindowChanged += AppModel_FirstHook;
            EditTitle(ExePath, Category);
            IsSkypeTx = Name.Equals("SkypeTX");
            if (Name.Equals("web_browser"))
            {
                IsWebBrowser = true;
                if (!InitDefaultWebBrowser())
                    return false;
            }
            if (FC4Name?.StartsWith("region_capture") ?? false)
            {
                IsRegionCaptureApp = true;
                Category = "region_capture";

                if (FC4Name?.EndsWith("regbrowser") ?? false)
                {
                    IsRegionBrowser = true;
                }
            }

            //sanitize NumSubSources
            var lcc_limit = FrameWork.Versions.CLR.Access.Setting("/features/lcc_limit");
            int limit;
            if (NumSubSources != 0 && int.TryParse(lcc_limit, out limit) && NumSubSources > limit)
            {
                // reset number of sub sources to max limit
                NumSubSources = limit;
            }

            NormalizeExePath();

            // The file check applies only when the path is readable. A package-installed app
            // without access instead needs the package family name found by NormalizeExePath.
            if (m_userCanAccessExePath && !EmbeddedApp)
            {
                if (String.IsNullOrEmpty(ExePath) ||
                    (!String.IsNullOrEmpty(ExePath) && !File.Exists(ExePath)))
                {
                    IsDisabled = true;

                    return !onlyCheck;
                }
            }
            else if (WindowsStoreApp && !EmbeddedApp 
                    && String.IsNullOrEmpty(m_packageFamilyName))
            {
                IsDisabled = true;

                return !onlyCheck;
            }


            if (onlyCheck)
            {
                return true;
            }

            IsActiveChanged += AppModel_IsActiveChanged;
            RunningProcess process = GetRunningProcess();

            if (IsRegionBrowser)
            {
                AppLaunchIsEnabled = (process != null);
            }

            // AutoStart launches minimized when no instance is found, or adopts a running instance
            // for waiting and placement. An ExePath equal to the literal "EDGE_NULL" is never
            // launched.
            if (AutoStart)
            {
                bool forceDisable = false;
                if (string.IsNullOrEmpty(ExePath))
                {
                    //Check if device/group is turned on/valid
                    forceDisable = true;
                }

                if (process == null && ExePath != "EDGE_NULL")
                {
                    try
                    {
                        if (_isOrangeProduct)
                        {
                            if (string.IsNullOrEmpty(Args))
                                Args = "-orange-product true";
                            else if (!Args.Contains("-orange-product "))
                                Args += " -orange-product true";
                        }
                        if (!WindowsStoreApp)
                        {
                            Process.Start(new ProcessStartInfo(ExePath, Args)
                            {
                                WindowStyle = ProcessWindowStyle.Minimized
                            });
                        }
                        else if (m_userCanAccessExePath)
                        {
                            string[] exeParts = ExePath.Split('\\');
                            string[] tempIds = exeParts[exeParts.Length - 2].Split('_');
                            string id = tempIds[0] + "_" + tempIds[tempIds.Length - 1];
                            Process.Start("explorer", "shell:AppsFolder\\" + id + "!App");
                        }
                        else
                        {
                            Process.Start("explorer", "shell:AppsFolder\\" + m_packageFamilyName + "!App");
                        }

                        LaunchedInThisSession = true;

                        m_startWaitignForClose = true;

                        if (LoadingWindow > 0)
                        {
                            m_waitForLoadingScreen = true;
                        }

                        // Marks the window for one minimize by Update and for placement once it
                        // appears.
                        m_minimizeOnStartup = true;
                        AppIsNotExpectedToBeMoved = false;
                        process = GetRunningProcess();
                    }
                    catch (Exception)
                    {
                        forceDisable = true;
                    }
                }
                else if (process != null)
                {
                    m_startWaitignForClose = true;

                    if (LoadingWindow > 0)
                    {
                        m_waitForLoadingScreen = true;
                    }
                    AppIsNotExpectedToBeMoved = false;
                }

                // A failed or impossible launch disables the app but still counts as a successful
                // init.
                if (forceDisable)
                {
                    IsDisabled = true;
                    return true;
                }
                Run(process);

            }

            // Only enabled apps react to running changes with hooks, popup closing and the like.
            if (!IsDisabled)
            {
                IsRunningChanged += AppModel_IsRunningChanged;
            }

            if (IconPath == null)
            {
                GeneratedIcon = GetIcon(ExePath);
            }

            // Registration and the TargetWindowChanged handler come after the launch decision, so
            // the watcher sees a fully set-up model.
            ProcessWatcher.RegisterAppModel(this);
            TargetWindowChanged += appModel_TargetWindowChanged;
            XmlPropertiesUpdated?.Invoke(this, null);

            if (ShowControls)
            {
                m_layoutPopup = new WidgetPopup(this)
                {
                    StaysOpen = true,
                    IsOpen = false,
                    RunningProcess = GetRunningProcess()
                };
                m_layoutPopup.IsLiveChanged += OnIsLiveChanged;
                m_layoutPopup.RelearnRequested += RelearnRequestedHandler;
                // Restores the color group saved in this app's session element, when one exists
                // and parses.
                var color_group_app = m_sessionHandler.GetXmlElement(FC4Name.ToLower().Replace('\\', '-') + "_app")?.Attribute("color_group");
                if (color_group_app != null && Enum.TryParse(color_group_app.Value, out ColorGroup prevColorGroup))
                    m_layoutPopup.SelectedColorGroup = prevColorGroup;
                IsLive = false;
            }

            return true;
        }

        /// <summary>
        /// Detaches itself before anything else, so keys are sent at most once, and only when
        /// InitKeyPresses is set.
        /// </summary>
        void AppModel_FirstHook(object sender, IntPtr e)
        {
            TargetWindowChanged -= AppModel_FirstHook;
            if (string.IsNullOrEmpty(InitKeyPresses))
            {
                return;
            }
            KeySimulator.Simulate(InitKeyPresses, TargetWindow);
        }

        public ImageSource GetIcon(string fileName)
        {
            // For web-hosted and package apps, Args is read as space-separated flag/value pairs
            // and the icon is fetched from a public favicon service for the host of the "-addr"
            // URI. An odd token count or a missing "-addr" makes this return null.
            if (WebHosted || WindowsStoreApp)
            {
                try
                {
                    var dict = new Dictionary<string, string>();
                    var split = Args.Split(' ');
                    for (uint i = 0; i < split.Length; i += 2)
                        dict.Add(split[i], split[i + 1]);
                    String favicon = String.Empty;

                    if (dict.ContainsKey("-facetime") &&
                        dict["-facetime"].ToLowerInvariant().Equals("true"))
                    {
                        favicon = "http://www.google.com/s2/favicons?domain=facetime.apple.com";
                    }
                    else
                    {
                        var uri = new Uri(dict["-addr"]);
                        favicon = "http://www.google.com/s2/favicons?domain=" + uri.DnsSafeHost;
                    }

                    return new BitmapImage(new Uri(favicon));

                }
                catch
                {
                    return null;
                }
            }

            // Otherwise the icon associated with the file is converted to a WPF image. A missing
            // file gives null.
            if (String.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return null;

            System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(fileName);
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon
                (icon.Handle, new Int32Rect(0,0,icon.Width, icon.Height),
                BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Looks the window up again on each call instead of using the cached TargetWindow.
        /// </summary>
        public nint GetHwnd()
        {
            RunningProcess process = GetRunningProcess();

            if (process != null && process.TargetWindow != IntPtr.Zero)
                return process.TargetWindow;

            return IntPtr.Zero;
        }

        public nint GetHwndMain()
        {
            RunningProcess process = GetRunningProcess();

            if (process != null && process.Process.MainWindowHandle != IntPtr.Zero)
                return process.Process.MainWindowHandle;

            return IntPtr.Zero;
        }
        /// <summary>
        /// Runs on the UI thread. It clears the startup flag even when the window is already
        /// minimized, so the startup minimize happens at most once.
        /// </summary>
        public void Minimize(RunningProcess proc = null)
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                RunningProcess process = proc ?? GetRunningProcess();
                if (process == null || process.TargetWindow == IntPtr.Zero)
                {
                    return;
                }
                var oldStyle = NATIVE_UTIL.GetWindowLong(process.TargetWindow, NATIVE_UTIL.GWL_STYLE);
                if ((oldStyle & NATIVE_UTIL.WS_MINIMIZE) != NATIVE_UTIL.WS_MINIMIZE)
                {
                    NATIVE_UTIL.ShowWindow(process.TargetWindow, NATIVE_UTIL.SW_SHOWMINIMIZED);
                }
                m_minimizeOnStartup = false;
            });
        }

        public void ResetLaunchTryCount()
        {
            m_relaunchTryCount = 0;
        }

        /// <summary>
        /// Re-syncs the model with the real window each call. It publishes handle changes, does
        /// pending startup work, keeps the popup next to the foreground window and relaunches black
        /// windows. All exceptions are swallowed.
        /// </summary>
        public void Update()
        {
            if (EmbeddedApp)
            {
                UpdateEmbeddedApp();
            }
            else
            {
                try
                {
                    RunningProcess process = GetRunningProcess();

                    if (process != null && process.TargetWindow != IntPtr.Zero)
                    {
                        IsRunning = true;

                        // A changed window handle is published right away so capture follows the
                        // new window.
                        if (TargetWindow != process.TargetWindow && !EmbeddedApp)
                            UpdateFc4(process, true, true);

                        if (m_minimizeOnStartup || m_startWaitignForClose || RequesterForDelayedMove != null)
                        {
                            if (m_minimizeOnStartup)
                            {
                                NetUtilities.InvokeIfNecessary(() =>
                                {
                                    if (m_minimizeOnStartup)
                                    {
                                        Minimize(null);
                                    }
                                });
                            }

                            // Blocks the calling thread for LoadingWindow milliseconds, once, then
                            // looks the process up again because splash screens often hand over to
                            // another window.
                            if (m_waitForLoadingScreen)
                            {
                                Thread.Sleep(LoadingWindow);
                                m_waitForLoadingScreen = false;

                                process = GetRunningProcess();
                            }

                            if (m_startWaitignForClose || RequesterForDelayedMove != null)
                            {
                                // Queued to the UI thread. Run is started only once per launch,
                                // and DelayedMove handles a desktop that is waiting to move the
                                // window.
                                NetUtilities.BeginInvokeIfNecessary(() =>
                                {
                                    if (IsRunning && process != null && process.TargetWindow != IntPtr.Zero)
                                    {
                                        if (m_startWaitignForClose)
                                        {
                                            m_startWaitignForClose = false;
                                            Run(process);
                                        }

                                        if (RequesterForDelayedMove != null)
                                        {
                                            DelayedMove(RequesterForDelayedMove);
                                        }
                                    }
                                });
                            }
                        }

                        if (PopupTitle != null)
                        {
                            MoveThirdPartyPopupIfNecessary();
                        }
                    }

                    if (IsRunning && m_hWinEventHook == IntPtr.Zero)
                    {
                        AddMoveEventHandler();
                    }
                    // Marks the app stopped only when positioning is finished, so a launch still
                    // waiting for its window is not counted as dead.
                    if (!EmbeddedApp && AppPositioningIsFinished && IsRunning && process == null && !ProcessOrchestrator.IsClosingApps)
                    {
                        IsRunning = false;
                        m_layoutPopup?.Dispatcher.Invoke(() =>
                            {
                                if (!ProcessOrchestrator.IsClosingApps) { m_layoutPopup.IsOpen = false; }
                            });
                    }

                    if (!ShowControls)
                        return;

                    // if our app is not foreground, then do nothing
                    if (process == null || (process.TargetWindow != WindowManager.GetForegroundWindow() && process.Process.MainWindowHandle != WindowManager.GetForegroundWindow()))
                    {
                        return;
                    }

                    IntPtr curWind = CheckUseMainWindowCapture() ? process.Process.MainWindowHandle : process.TargetWindow;

                    NATIVE_UTIL.RECT rect;
                    NATIVE_UTIL.GetWindowRect(curWind, out rect);

                    //ignore when app pos finished is false as we haven't moved the application yet
                    if (AppPositioningIsFinished && m_previousRect.Equals(rect))
                    {
                        if (m_layoutPopup != null && !m_SupportsRegionCapture)
                        {
                            if (WindowState != WindowState.Minimized && IsActiveApp && IsRunning)
                            {
                                m_layoutPopup.Dispatcher.Invoke(OpenLayoutPoput);
                            }
                            else if (WindowState != WindowState.Minimized && IsActiveApp != m_previousActiveState && !IsActiveApp)
                            {
                                m_layoutPopup.Dispatcher.Invoke(new Action(() => { m_layoutPopup.IsOpen = false; }));
                            }
                        }
                        m_previousActiveState = IsActiveApp;
                        return;
                    }

                    if (!EmbeddedApp)
                        UpdateFc4(process, true, true);
                    IsRunning = true;
                    m_previousRect = rect;

                    // A minimize bit wins over a maximize bit when both are set.
                    long style = NATIVE_UTIL.GetWindowLong(curWind, NATIVE_UTIL.GWL_STYLE);

                    if ((style & NATIVE_UTIL.WS_MINIMIZE) == NATIVE_UTIL.WS_MINIMIZE)
                    {
                        WindowState = WindowState.Minimized;
                    }
                    else if ((style & NATIVE_UTIL.WS_MAXIMIZE) == NATIVE_UTIL.WS_MAXIMIZE)
                    {
                        WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        WindowState = WindowState.Normal;
                    }

                    if (!ProcessOrchestrator.IsClosingApps) 
                    {
                        m_layoutPopup?.Dispatcher.Invoke(() =>
                        {
                            if (ProcessOrchestrator.IsClosingApps) { return; }
                            // The popup is closed before it is placed. Because of that, this
                            // returns whenever the window is minimized.
                            m_layoutPopup.IsOpen = false;

                            if (m_layoutPopup == null || (!m_layoutPopup.IsOpen && WindowState == WindowState.Minimized))
                            {
                                return;
                            }

                            if (BlackoutDetection && WindowManager.IsInitialized())
                            {
                                // After five relaunch attempts it only reports a failure, until
                                // ResetLaunchTryCount is called.
                                if (m_relaunchTryCount >= 5)
                                {
                                    NotificationSystem.Instance.AddMessage($"Application {DisplayName} has failed to launch properly.", PriorityLevel.High);
                                    return;
                                }
                                else if (IsWindowBlack(process.TargetWindow))
                                {
                                    m_relaunchTryCount++;
                                    process.Process.Kill();
                                    if (!AppDesktopWindow._AppDesktopWindows.IsEmpty)
                                    {
                                        var appWindow = AppDesktopWindow._AppDesktopWindows.FirstOrDefault();
                                        IsRunning = false;
                                        StartApp(appWindow.Value, true);
                                        NotificationSystem.Instance.AddMessage($"Application {DisplayName} has stopped responding, attempting to restart the application.", PriorityLevel.Normal);
                                    }
                                    return;
                                }
                            }

                            // Centers the popup over the window in device-independent units. At
                            // DPI 150 with left 300, right 1500 and a 200-wide widget: newLeft
                            // 200, half-width 400, offset 300, so the popup's left is 500.
                            float dpiScale = DisplayManager.GetPrimaryDisplay != null ? (int)DisplayManager.GetPrimaryDisplay.CurrentDPI / 100f : 1f;
                            var newLeft = rect.LEFT / dpiScale;

                            var horOffset = Math.Abs(rect.RIGHT / dpiScale - newLeft) * 0.5 - (double)m_layoutPopup.GetWidgetWidth / 2.0;

                            var left = newLeft + horOffset;
                            m_layoutPopup.Placement = PlacementMode.Absolute;


                            m_layoutPopup.HorizontalOffset = left;
                            m_layoutPopup.VerticalOffset = rect.TOP / dpiScale;
                        });
                    }
                }
                catch (TaskCanceledException) { }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Minimizes the running window only when it is not minimized and overlaps the given
        /// desktop.
        /// </summary>
        public void MinimizeAppWithinScreen(AppDesktopWindow appDesktopWindow)
        {
            if (!IsRunning)
                return;

            RunningProcess process = GetRunningProcess();
            if (process == null || process.TargetWindow == IntPtr.Zero)
            {
                return;
            }

            long style = NATIVE_UTIL.GetWindowLong(process.TargetWindow, NATIVE_UTIL.GWL_STYLE);
            bool notMinimized = !((style & NATIVE_UTIL.WS_MINIMIZE) == NATIVE_UTIL.WS_MINIMIZE);
            bool withinDesktop = appDesktopWindow.PartOfAppIsWithinWindow(GetWindowCoords(process.TargetWindow));
            //Minimize apps that are on "Screen" type app desktop
            if (notMinimized && withinDesktop)
            {
                NATIVE_UTIL.ShowWindow(process.TargetWindow, NATIVE_UTIL.SW_SHOWMINIMIZED);
            }
        }

        /// <summary>
        /// A zero handle means the current target window. A minimized or zero-size window gives
        /// only {"minimized": 1}; a normal one gives left, top, right, bottom, minimized 0 and
        /// maximized. An empty dictionary means there is no window or the query failed.
        /// </summary>
        public Dictionary<string, Int32> GetWindowCoords(IntPtr windowHandle = 0, Boolean useDwm = false, Boolean includeDpi = false)
        {
            IntPtr hWnd = windowHandle;

            Dictionary<string, Int32> coordDict = new Dictionary<string, Int32>();
            try
            {
                if (hWnd == 0)
                {
                    RunningProcess process = GetRunningProcess();
                    if (process == null || process.TargetWindow == IntPtr.Zero)
                    {
                        return coordDict;
                    }

                    hWnd = process.TargetWindow;
                }

                var style = NATIVE_UTIL.GetWindowLong(hWnd, NATIVE_UTIL.GWL_STYLE);
                NATIVE_UTIL.RECT dim;
                if (!useDwm || NATIVE_UTIL.DwmGetWindowAttribute(hWnd, NATIVE_UTIL.DWMWA_EXTENDED_FRAME_BOUNDS, out dim,
                    Marshal.SizeOf(typeof(NATIVE_UTIL.RECT))) != NATIVE_UTIL.S_OK)
                {
                    NATIVE_UTIL.GetWindowRect(hWnd, out dim);
                }

                if ((style & NATIVE_UTIL.WS_MINIMIZE) == NATIVE_UTIL.WS_MINIMIZE || dim.LEFT == dim.RIGHT || dim.TOP == dim.BOTTOM)
                {
                    coordDict.Add("minimized", 1);
                }
                else
                {
                    coordDict.Add("left", dim.LEFT);
                    coordDict.Add("top", dim.TOP);
                    coordDict.Add("right", dim.RIGHT);
                    coordDict.Add("bottom", dim.BOTTOM);
                    coordDict.Add("minimized", 0);
                    coordDict.Add("maximized", ((style & NATIVE_UTIL.WS_MAXIMIZE) == NATIVE_UTIL.WS_MAXIMIZE) ? 1 : 0);
                }

                if (includeDpi)
                {
                    Display display = DisplayManager.GetDisplayFromHwnd(hWnd);
                    coordDict.Add("dpi", (int)display.CurrentDPI);
                }
            }
            catch
            {
            }

            return coordDict;
        }

        /// <summary>
        /// Returns at once when already running, when the web host runtime is missing, or when the
        /// button is disabled. A launch-disabled app raises DisabledButtonClicked instead. force
        /// starts a new process even when one is found.
        /// </summary>
        public void StartApp(Window requester, Boolean force)
        {
            try
            {
                RunningProcess process = GetRunningProcess();

                if (IsRunning)
                    return;

                if (Name.Contains("Application.WebCallerHost"))                 //WebCaller (Apple device and intuition controls)
                {
                    Boolean installed = false;
                    try
                    {
                        // The runtime counts as installed when this registry client key holds a
                        // non-empty "pv" value. Any error counts as not installed.
                        RegistryKey registryView = Registry.LocalMachine;
                        registryView = registryView.OpenSubKey(@"Software\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}", false);
                        if (registryView != null)
                        {
                            var value = registryView.GetValue("pv") as string;
                            if (!String.IsNullOrEmpty(value))
                                installed = true;
                        }
                    }
                    catch { }

                    //WebView2Runtime component isn't installed, display a notification
                    if (!installed)
                    {
                        var msg = Framework.UI.Localization.LocalizedString.GetStringResource("WebView2Runtime");
                        msg = String.Format(msg, DisplayName);

                        NotificationSystem.Instance.AddMessage(msg, PriorityLevel.High, "https://developer.microsoft.com/en-us/microsoft-edge/webview2/#download-section", "https://developer.microsoft.com/en-us/microsoft-edge/webview2/#download-section", false, false);
                        return;
                    }
                }

                if (!ButtonIsEnabled)
                {
                    return;
                }

                if (!AppLaunchIsEnabled)
                {
                    DisabledButtonClicked?.Invoke(this, EventArgs.Empty);
                    return;
                }

                if (_isOrangeProduct)
                {
                    if (string.IsNullOrEmpty(Args))
                        Args = "-orange-product true";
                    else if (!Args.Contains("-orange-product "))
                        Args += " -orange-product true";
                }

                if ((process == null) | force)
                {
                    if (!WindowsStoreApp)
                    {
                        var processInfo = new ProcessStartInfo(ExePath, Args)
                        {
                            WindowStyle = ProcessWindowStyle.Minimized
                        };
                        // Region capture apps are started from their own folder so relative paths
                        // inside them resolve.
                        if (IsRegionCaptureApp)
                        {
                            processInfo.WorkingDirectory = Path.GetDirectoryName(ExePath);
                        }
                        Process.Start(processInfo);
                    }
                    else if (m_userCanAccessExePath)
                    {
                        string[] exeParts = ExePath.Split('\\');
                        string[] tempIds = exeParts[exeParts.Length - 2].Split('_');
                        string id = tempIds[0] + "_" + tempIds[tempIds.Length - 1];
                        Process.Start("explorer", "shell:AppsFolder\\" + id + "!App");
                    }
                    else
                    {
                        Process.Start("explorer", "shell:AppsFolder\\" + m_packageFamilyName + "!App");
                    }
                    LaunchedInThisSession = true;

                    m_startWaitignForClose = true;

                    if (LoadingWindow > 0)
                    {
                        m_waitForLoadingScreen = true;
                    }
                    //if we have to launch the app, then we should save the 
                    //delayed move operation for when the app actually starts to run
                    process = GetRunningProcess();
                }
                // These run whether or not a process was started, so an existing instance is also
                // minimized once, watched by Run and moved to the requesting desktop.
                m_minimizeOnStartup = true;
                AppIsNotExpectedToBeMoved = false;
                Run(process);
                RequesterForDelayedMove = requester as AppDesktopWindow;
                m_normalizeWhenLaunched = true;
            }
            catch { }
        }

        /// <summary>
        /// The app counts as running while its meeting dialog is open or while its remote control
        /// state is Open. Only the app with this display name is handled.
        /// </summary>
        private void UpdateEmbeddedApp()
        {
            if (DisplayName.Equals("Zoom"))
            {
                IsRunning = (m_zoomWindow != null) || ZoomMeetingControlViewModel.ZoomApplication.Control.State == FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.state_enum.Open;
            }
        }

        /// <summary>
        /// Focuses an open dialog, starts an already-open remote session, or shows a modal dialog
        /// owned by the first desktop. ShowDialog blocks until it closes, and the field is cleared
        /// afterwards.
        /// </summary>
        private void RunEmbeddedApp()
        {
            if (DisplayName.Equals("Zoom"))
            {
                if (m_zoomWindow != null)
                {
                    m_zoomWindow.Focus();
                }
                else if (ZoomMeetingControlViewModel.ZoomApplication.Control.State == FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.state_enum.Open)
                {
                    ZoomMeetingControlViewModel.ZoomApplication.Control.Action = FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.action_enum.Start;
                }
                else
                {
                    var windows = AppDesktopWindow._AppDesktopWindows.FirstOrDefault();

                    m_zoomWindow = new ZoomMeetingControl() { Owner = windows.Value, WindowStartupLocation = WindowStartupLocation.CenterOwner };

                    m_zoomWindow.ShowDialog();

                    m_zoomWindow = null;
                }
            }
        }

        /// <summary>
        /// For a running app with a window: a minimized or hidden window is brought back to its
        /// saved place, and a live window is raised without moving. Otherwise the window is brought
        /// forward when another app was last active and it is on this desktop, or minimized. The
        /// embedded or normal start path runs afterwards; StartApp returns at once for running
        /// apps.
        /// </summary>
        public void LaunchNormalizeOrMinimize(Window requester, bool skipMinimize = false)
        {
            var process = GetRunningProcess();

            if (process != null && process.TargetWindow != IntPtr.Zero && IsRunning)
            {
                var style = NATIVE_UTIL.GetWindowLong(process.TargetWindow, NATIVE_UTIL.GWL_STYLE);
                var tempRequester = requester as AppDesktopWindow;
                var p = requester.PointToScreen(new Point(0, 0));
                if ((style & NATIVE_UTIL.WS_MINIMIZE) == NATIVE_UTIL.WS_MINIMIZE || !NATIVE_UTIL.IsWindowVisible(process.TargetWindow))
                {
                    AppIsNotExpectedToBeMoved = false;
                    var tempProc = process;
                    NetUtilities.InvokeIfNecessary(() =>
                    {
                        m_normalizeWhenLaunched = true;
                        MoveToPreviousPosition(tempRequester, tempProc, p);
                        IsActiveApp = true;
                        if (tempRequester != null)
                        {
                            tempRequester.SaveCoordsForAppDesktop(null, null, this);
                        }
                    });
                }
                else if (IsRunning)
                {
                    if (IsLive)
                    {
                        NATIVE_UTIL.SetForegroundWindow(process.TargetWindow);
                        NATIVE_UTIL.SetWindowPos(process.TargetWindow, NATIVE_UTIL.HWND_NOTOPMOST, 0, 0, 0, 0, NATIVE_UTIL.SWP_NOSIZE | NATIVE_UTIL.SWP_NOMOVE | NATIVE_UTIL.SWP_SHOWWINDOW);
                        return;
                    }
                    else
                    {
                        // Coordinates are saved under FC4Name before the window changes, so
                        // minimizing does not lose its position.
                        var withinScreen = tempRequester.PartOfAppIsWithinWindow(GetWindowCoords(process.TargetWindow));
                        tempRequester.SaveCoordsForAppDesktop(null, FC4Name, this);

                        if (!String.IsNullOrEmpty(ProcessOrchestrator.LastActiveApp) && 
                            ProcessOrchestrator.LastActiveApp != FC4Name && withinScreen)
                        {
                            NATIVE_UTIL.SetForegroundWindow(process.TargetWindow);
                            IsActiveApp = true;
                        }
                        else
                        {
                            if (!skipMinimize)
                            {
                                NATIVE_UTIL.ShowWindow(process.TargetWindow, NATIVE_UTIL.SW_SHOWMINIMIZED);
                            }
                            if (!withinScreen)
                            {
                                var tempProc = process;
                                AppIsNotExpectedToBeMoved = false;
                                NetUtilities.InvokeIfNecessary(() =>
                                {
                                    MoveToPreviousPosition(tempRequester, tempProc, p);
                                });
                                IsActiveApp = true;
                            }
                            else
                            {
                                IsActiveApp = false;
                            }
                            tempRequester.SaveCoordsForAppDesktop(null, null, this);
                        }
                    }
                }
            }
            if (EmbeddedApp)
            {
                RunEmbeddedApp();
            }
            else
            {
                StartApp(requester, false);
            }
        }

        /// <summary>
        /// The handle is cleared only when unhooking succeeds, so a failed unhook is tried again on
        /// the next call.
        /// </summary>
        public void RemoveMoveEventHandler()
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                if (m_hWinEventHook == IntPtr.Zero)
                    return;
                if (NATIVE_UTIL.UnhookWinEvent(m_hWinEventHook))
                {
                    m_hWinEventHook = IntPtr.Zero;
                }
            });
        }

        /// <summary>
        /// Static. For each app it checks whether this desktop's origin has a saved minimized
        /// state. An app saved as not minimized gets this desktop as its move requester; the others
        /// are marked as not needing a move. The flag ends up describing the last app that had a
        /// saved value.
        /// </summary>
        public static void PositionWindows(AppDesktopWindow appDesktop)
        {
            try
            {
                var newAppDesktopWindow = false;
                // check if this location has been used previously
                foreach (var app in ProcessOrchestrator.GetProcesses())
                {
                    var appSettings = SessionHandler.GetSessionHandler().GetXmlElement(app.Value.FC4Name.ToLower().Replace('\\', '-') + "_app");
                    var minimizedAttribute = appSettings?.Attribute("minimized_" + appDesktop.Left + "_" + appDesktop.Top);
                    if (minimizedAttribute == null)
                    {
                        app.Value.AppIsNotExpectedToBeMoved = true;
                    }
                    else
                    {
                        newAppDesktopWindow = int.TryParse(minimizedAttribute.Value, out var minimized);
                        if (newAppDesktopWindow && minimized == 0)
                        {
                            app.Value.RequesterForDelayedMove = appDesktop;
                        }
                        else
                        {
                            app.Value.AppIsNotExpectedToBeMoved = true;
                        }
                    }
                }

                // else normalize app positions
                if (!newAppDesktopWindow && AppDesktopWindow.InstanceCount == 0)
                {
                    foreach (AppModel app in ProcessOrchestrator.GetProcesses().Select(x => x.Value))
                    {
                        if (app == null)
                            continue;

                        if (app.Category.Equals("Verdi", StringComparison.OrdinalIgnoreCase) &&
                            app.NormalizeOnFirstLaunch)
                        {
                            app.RequesterForDelayedMove = appDesktop;
                            continue;
                        }

                        IntPtr temp = app.TargetWindow;
                        if (temp == IntPtr.Zero)
                        {
                            RunningProcess process = app.GetRunningProcess();

                            if (process == null || process.TargetWindow == IntPtr.Zero)
                            {
                                continue;
                            }

                            temp = process.TargetWindow;
                        }

                        if (temp != IntPtr.Zero && !appDesktop.PartOfAppIsWithinWindow(app.GetWindowCoords(temp)))
                        {
                            app.RequesterForDelayedMove = appDesktop;
                        }
                    }
                }
            }
            catch (Exception)
            { }

            // Counted even when the loops above threw, so later desktops skip the first-desktop
            // normalization.
            AppDesktopWindow.InstanceCount++;

            NATIVE_UTIL.SetWindowPos(Process.GetCurrentProcess().Handle, NATIVE_UTIL.HWND_BOTTOM, 0, 0, 0, 0,
                NATIVE_UTIL.SWP_NOSIZE | NATIVE_UTIL.SWP_SHOWWINDOW);
        }

        public RunningProcess GetRunningProcess()
        {
            return GetRunningProcess(Name, GetHWndTitle(), WindowClass);
        }

        /// <summary>
        /// Finds the app's window in the SetProcesses snapshot. winName is a backslash list of
        /// title patterns: a leading '*' means ends-with, a trailing '*' starts-with, both
        /// contains, none exact, and "[EMPTY]" matches untitled windows. Without winName it returns
        /// the first process with the first listed name and its main window, trying no other names.
        /// </summary>
        public RunningProcess GetRunningProcess(string name, string winName, string className)
        {
            if (m_Procs == null || !m_Procs.Any())
                return null;

            string[] windowClasses = className?.Split('\\');
            var possibleTitles = new List<WinTitle>();
            var found = new Dictionary<Tuple<string, string, IntPtr, Process>, bool>();
            foreach (var proc in name.Split('\\'))
            {
                if (string.IsNullOrEmpty(winName))
                {
                    return m_Procs.Where(clsProcess => clsProcess.ProcessName.Equals(proc)).Select(clsProcess => new RunningProcess(clsProcess, clsProcess.MainWindowHandle))
                        .FirstOrDefault();
                }

                // For example "*- Editor\Start*" gives an ends-with pattern "- Editor" and a
                // starts-with pattern "Start". Parts starting with "$A" are matched as substrings.
                possibleTitles =
                    winName.Split('\\')
                        .Select(x => new
                        {
                            part = x,
                            startAst = !string.IsNullOrEmpty(x) && (x.StartsWith("*") || x.StartsWith("$A"))
                        })
                        .Select(x => new { x.part, x.startAst, endAst = !string.IsNullOrEmpty(x.part) && (x.part.EndsWith("*") || x.part.StartsWith("$A")) })
                        .Where(x => !string.IsNullOrEmpty(x.part))
                        .Select(x => new WinTitle(x.part.Trim('*').Trim(' '), x.startAst, x.endAst)).ToList();

                foreach (var x in possibleTitles.Where(x => string.IsNullOrEmpty(x.Part) || string.IsNullOrWhiteSpace(x.Part)).ToList())
                {
                    possibleTitles.Remove(x);
                }

                if (winName.Contains("[EMPTY]"))
                {
                    possibleTitles.Add(new WinTitle(string.Empty, true, true));
                }

                foreach (var prc in m_Procs)
                {
                    bool variableFound = false;
                    string scriptVariable = string.Empty;
                    if (prc.MainWindowHandle != IntPtr.Zero)
                    {
                        // Windows are also collected from ApplicationFrameHost processes, which
                        // host the windows of package apps.
                        if (prc.ProcessName.Equals(proc) ||
                            (prc.ProcessName.Equals(@"ApplicationFrameHost")))
                        {
                            var procWnds = new List<ProcWnd>();
                            procWnds.AddRange(WindowUtil.GetWindows(prc.Id));

                            if (procWnds.Any())
                            {
                                var count = 0;
                                foreach (var title in possibleTitles)
                                {
                                    foreach (var procWnd in procWnds)
                                    {
                                        var add = true;
                                        if (!string.IsNullOrEmpty(title.Part) || (title.StartAst && title.EndAst))
                                        {
                                            // The "$A" marker is removed from the pattern itself,
                                            // so later windows are compared without it.
                                            if (title.Part.Contains("$A"))
                                            {
                                                variableFound = true;
                                                title.Part = title.Part.Replace("$A", string.Empty);
                                            }

                                            // Zero-width spaces are stripped so titles that
                                            // contain them still match.
                                            var wndTitle = procWnd.Title.Replace('\u200B'.ToString(), string.Empty);

                                            if (title.StartAst && title.EndAst && string.IsNullOrEmpty(title.Part))
                                            {
                                                add = string.IsNullOrEmpty(wndTitle);
                                            }
                                            else if (title.StartAst && title.EndAst)
                                            {
                                                add = wndTitle.Contains((title.Part));
                                            }
                                            else if (title.EndAst)
                                            {
                                                add = wndTitle.StartsWith(title.Part);
                                            }
                                            else if (title.StartAst)
                                            {
                                                add = wndTitle.EndsWith(title.Part);
                                            }
                                            else
                                            {
                                                add = wndTitle.Equals(title.Part);
                                            }
                                        }

                                        if (!add)
                                            continue;

                                        count++;

                                        // After a "$A" match the rest of the window's title is
                                        // written into the pattern whose text is "$B", and a
                                        // window titled exactly that rest is also recorded.
                                        if (variableFound)
                                        {
                                            variableFound = false;
                                            scriptVariable = procWnd.Title.Replace(title.Part, string.Empty);
                                            possibleTitles.Single(x => x.Part.Equals("$B")).Part = scriptVariable;
                                            ProcWnd procWndTemp = procWnds.FirstOrDefault(
                                                    x => x.Title.Replace('\u200B'.ToString(), string.Empty).Equals(scriptVariable));
                                            if (procWndTemp != null)
                                            {
                                                found.TryAdd(new Tuple<string, string, IntPtr, Process>(scriptVariable,
                                                      GetWindowClassName(procWndTemp.Hwnd), procWndTemp.Hwnd, prc), WindowUtil.GetChildWindows(procWndTemp.Hwnd).Any());

                                            }
                                        }
                                        if (FC4Name.Equals("teams") && !NATIVE_UTIL.IsWindowVisible(procWnd.Hwnd))
                                        {
                                            continue;
                                        }
                                        // Each key is a pattern, a class, a handle and a process;
                                        // the value says whether the window has child windows.
                                        // TryAdd keeps the first entry for a repeated key.
                                        found.TryAdd(new Tuple<string, string, IntPtr, Process>(title.Part,
                                        GetWindowClassName(procWnd.Hwnd), procWnd.Hwnd, prc), WindowUtil.GetChildWindows(procWnd.Hwnd).Any());
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (!found.Any())
                return null;

            // When an empty-title pattern is present, the first configured class that any recorded
            // window has decides the result.
            if (possibleTitles.Any(x => string.IsNullOrEmpty(x.Part)) && windowClasses != null)
            {
                foreach (var windowClass in windowClasses)
                {
                    if (found.Any(x => x.Key.Item2.Equals(windowClass)))
                    {
                        var tuple = found.Where(x => x.Key.Item2.Equals(windowClass)).ToArray()[0].Key;
                        return new RunningProcess(tuple.Item4, tuple.Item3);
                    }
                }
            }

            // Next, the first non-ignored v3 group value that was matched is preferred, choosing a
            // window with children first.
            if (HWndTitle_v3.Any())
            {
                List<string> targetGroups = new List<string>();
                //add in check for priority ignore
                HWndTitle_v3.Where(x => !x.PriorityIgnore).ToList().ForEach(x => x.Values.ForEach(y => targetGroups.Add(y.Trim('*'))));
                //we have found the windows for this indexed hwnd_v3 tag
                string[] intersection = found.Keys.Select(x => x.Item1).Intersect(targetGroups).ToArray();
                if (intersection.Any())
                {
                    if (found.Any(x => x.Key.Item1.Equals(intersection[0]) && x.Value))
                    {
                        Tuple<string, string, IntPtr, Process> tuple = found.Where(x => x.Key.Item1.Equals(intersection[0]) && x.Value).ToArray()[0].Key;
                        return new RunningProcess(tuple.Item4, tuple.Item3);
                    }
                    if (found.Any(x => x.Key.Item1.Equals(intersection[0])))
                    {
                        Tuple<string, string, IntPtr, Process> tuple = found.Where(x => x.Key.Item1.Equals(intersection[0])).ToArray()[0].Key;
                        return new RunningProcess(tuple.Item4, tuple.Item3);
                    }
                }
            }

            // Then the first pattern wins, again preferring windows with children. Later steps
            // test class and pattern together, and finally any pattern in order.
            if (found.Any(x => x.Key.Item1.Equals(possibleTitles[0].Part) && x.Value))
            {
                Tuple<string, string, IntPtr, Process> tupleTemp = found.Where(x => x.Key.Item1.Equals(possibleTitles[0].Part) && x.Value).ToArray()[0].Key;
                return new RunningProcess(tupleTemp.Item4, tupleTemp.Item3);
            }
            if (found.Any(x => x.Key.Item1.Equals(possibleTitles[0].Part)))
            {
                Tuple<string, string, IntPtr, Process> tupleTemp = found.Where(x => x.Key.Item1.Equals(possibleTitles[0].Part)).ToArray()[0].Key;
                return new RunningProcess(tupleTemp.Item4, tupleTemp.Item3);
            }

            if (windowClasses != null)
            {
                foreach (var windowClass in windowClasses)
                {
                    foreach (var title in possibleTitles)
                    {
                        if (found.Any(x => x.Key.Item1.Equals(title.Part) && x.Value && x.Key.Item2.Equals(windowClass)))
                        {
                            Tuple<string, string, IntPtr, Process> tuple = found.Where(x => x.Key.Item1.Equals(title.Part) && x.Value && x.Key.Item2.Equals(windowClass)).ToArray()[0].Key;
                            // This branch returns the process's main window rather than the
                            // matched window.
                            return new RunningProcess(tuple.Item4, tuple.Item4.MainWindowHandle);
                        }
                        if (found.Any(x => x.Key.Item1.Equals(title.Part) && x.Key.Item2.Equals(windowClass)))
                        {
                            Tuple<string, string, IntPtr, Process> tuple = found.Where(x => x.Key.Item1.Equals(title.Part) && x.Key.Item2.Equals(windowClass)).ToArray()[0].Key;
                            return new RunningProcess(tuple.Item4, tuple.Item3);
                        }
                    }
                }
            }

            foreach (var title in possibleTitles)
            {
                if (found.Any(x => x.Key.Item1.Equals(title.Part) && x.Value))
                {
                    Tuple<string, string, IntPtr, Process> tuple = found.Where(x => x.Key.Item1.Equals(title.Part) && x.Value).ToArray()[0].Key;
                    return new RunningProcess(tuple.Item4, tuple.Item3);
                }

                if (found.Any(x => x.Key.Item1.Equals(title.Part)))
                {
                    Tuple<string, string, IntPtr, Process> tuple = found.Where(x => x.Key.Item1.Equals(title.Part)).ToArray()[0].Key;
                    return new RunningProcess(tuple.Item4, tuple.Item3);
                }

            }
            // Null means no recorded window matched any pattern or class rule.
            return null;
        }
        #endregion
    }
}
