/*
 * Holds the state of the main live switcher window: its servers, controllers, workspaces, timers,
 * tally and shortcut queues, and the settings and models it reads from. The static constructor
 * runs once, before any instance exists. It registers a LUT source service, registers the
 * XDSourceData dependency property and sets the social-media plugin flag to false. Two flags, XAML
 * initialized and configuration processed, can be set in either order from any thread, and
 * OnConfigProcessed runs when the second of them becomes true. Many public properties only forward
 * to the shared TcModel. Feature switches are read from string settings each time they are asked
 * for.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.AudioMixer;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Ext;
using Components.UI.IsoMonitors;
using Components.UI.Macros;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Services.InputService;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Framework.Licensing;
using Framework.UI;
using Framework.UI.Video.WebServer;
using Modules.UI.Utilities.DriveDiagnostic.Controls;
using Modules2.Replay.WPF;
using VizEngineNotificationServer = Components.UI.Ext.GalvavikEngineNotificationServer;

namespace Modules.UI
{
    /// <summary>
    /// Interaction logic for tc-hd_live.xaml
    /// </summary>
    public partial class TCHDLive : Window, I_PreviewHandler, ITitleEditOwner, IMacroVarsDatalink, IShortcutProvider, ITCHDLiveService, IExtApp, ControlsHelper.IHasSwitcherHwnd, IDisposable
    {
public const string ANIM_SHARE_NAME = "Animation Stores";
        public const string FBANIM_SHARE_NAME = "Frame Buffer Animations";
        public const string LIVESET_SHARE_NAME = "Livesets";

        private const string SHARE_NOCONFIGURATION_TITLE = "Non-Usable Configuration";
        private const string SHARE_NOCONFIGURATION_MESSAGE = "Error: [Unhandled message Error]";

        private XDDelegateManager _delegateManager;
        private TopBar _TopBarControl;
        private Components.UI.StreamUpdate.Updater UpdaterInstance;
        
        private DispatcherTimer _auto_close_timer;
        private DateTime _auto_close_last_update;
        bool m_completelyLoaded;
        /// <summary>
        /// Readonly means these references can be assigned only here or in a constructor, so both
        /// panels keep the same object for the whole life of the window.
        /// </summary>
        public readonly OutputConfigPanel OutputConfigPanel;
        public readonly Components.UI.IsoMonitors.ConfigPanel InputConfigPanel;

        public const double FTB_DIP_VALUE = 0.95;
        public const int NUM_TOTAL_WORKSPACE_SLOTS = 8;
        public const int MAX_SLOTS_PER_WORKSPACE = 4;
        public const int MIN_SLOTS_PER_WORSPACE = 2;

        private PageDictionary _varsPageDict = new PageDictionary();
  
        /// <summary>
        /// The number of lower tabs
        /// </summary>
        public readonly int NUM_LOWER_TABS;
        /// <summary>
        /// Readonly fixes only the list references, so the tab names and their input indexes can
        /// still be added, removed or changed.
        /// </summary>
        public readonly List<string> TAB_NAMES;
        public readonly List<int> TAB_INPUT_INDEXES;

        bool _Disposed;

        private const int GAZE_CORRECTION = 0;
        private const int GREEN_SCREEN_BLURRED = 1;
        private const int GREEN_SCREEN_REMOVED = 2;
        
        #region
        private const int INITIAL_AI_XML_LOAD_SIZE = 1226;
        /// <summary>
        /// The load size is the header plus the body, 52 + 1174 = 1226, so the three values stay
        /// consistent only if they are changed together.
        /// </summary>
        private const int INITIAL_AI_XML_BODY_SIZE = 1174;
        private const int INITIAL_AI_XML_HEADER_SIZE = 52;
        private const int AI_XML_FEATURES_SIZE = 56;
        #endregion

        /// <summary>
        /// This is a writable static rather than a constant, so an assignment changes the default
        /// height for every window instance at once.
        /// </summary>
        public static double MEDIA_PANE_DEFAULT_HEIGHT = 410;
        
        /// <summary>
        /// This is a public field created with the window, and every model-forwarding property
        /// below reads whatever instance it holds at the time of the call.
        /// </summary>
        public TcModel _TcModel = new TcModel();
        private bool m_SwitcherLoaded;
        private bool m_Loaded;
        private bool m_XamlInitialized;
        private bool m_ShuttingDown;
        private bool m_HasCleanedUp;
        private MePreviewManager m_MePreviewManager;
        private DwmManager m_DwmManager;
        private ErrorServer m_ErrorServer;
        private TCHDCommand m_TCHDCommand;
        private HardwareOutResponseServer m_HWOutResponseServer;
        private AudioEffectsResponseServer m_AudioEffectsResponseServer;
        private VizEngineNotificationServer m_VizEngineNotificationServer;
        private ExtIONotificationServer m_ExtIONotificationServer;
        private NotificationSystemServer m_NotificationSystemServer;
        private ProcessAutoPlay processAutoPlay;
        private ProcessSourceChanges process_Incoming_MainANDPreview_Changes;
        private SwitcherEventsServer m_SwitcherEventsServer;
        private Fc3ServiceDelegate m_ServiceDelegate;
        private TimecodeServer m_TimecodeServer;
        private Components.UI.WebBrowser.HtmlHostResponseServer m_htmlHostResponseServer;
        private LowerTabPane m_LowerTabPane;
        private object m_TitleItemToUpdate;
        private ITitleEditor m_TitleEditor;
        private IsoContextMenu m_IsoContextMenu;
        private AudioMixer4 m_AudioMixer;

        /// <summary>
        /// Starts empty rather than null, so code can add to it or enumerate it before any preview
        /// exists.
        /// </summary>
        private List<OpenGLPreview> m_PreviewRECTS = new List<OpenGLPreview>();
        
        private DateTime m_LastWin32MouseDown;
        private bool m_WindowedMode;
        private ColumnList m_Columns;
        private WorkspaceManager interfaceWorkspace;
        private List<WorkspaceManager> multiviewWorkspaces = new List<WorkspaceManager>();
        private WorkspaceManager caseDisplayWorkspace;
        private List<WorkspaceManager> Workspaces = new List<WorkspaceManager>();
        /// <summary>
        /// Both lists have no initializer and stay null until they are assigned.
        /// </summary>
        private List<int> m_inputsOnOutput, m_inputsOnPreview;

        private string m_ProcessToLaunchOnExit;
        private string m_ExitProcessArgs;

        private UiBlockDetector m_UiBlockDetector;

        /// <summary>
        /// Not readonly; the static constructor assigns it with a null default before any instance
        /// can read or set the property.
        /// </summary>
        public static DependencyProperty XDSourceDataProperty;
        private IntPtr m_HideEvent;
        private IntPtr m_ConfiguredEvent;
        private TcWndproc _TcWndProc;
        private KeyboardHook _KeyboardHook;
        private IntPtr _DesktopWind;
        private IntPtr _LastParentWindow;
        /// <summary>
        /// Null until assigned, so lookups before then would fail.
        /// </summary>
        private Dictionary<int, SourceActive> PreviousActiveColumnSources;
        /// <summary>
        /// Each window builds its own element, named scheduler_trigger with a name attribute of
        /// source_visibility.
        /// </summary>
        private XElement xeScheduler = new XElement("scheduler_trigger", new XAttribute("name", "source_visibility"));
        private LaunchExeAgent launchExeAgent;

        /// <summary>
        /// The source of the preview that was last right-clicked (its context menu acts on it).
        /// </summary>
        internal Framework.UI.Video.Switcher.DisplaySettings.VideoSource PreviewRectClicked { get; set; }

        /// <summary>
        /// Makes the iso under the mouse the selected one: the panel of its source is selected.
        /// </summary>
        internal void SelectIso(IIso iso)
        {
            // Every link in the chain is null-conditional, so a null iso, source, settings or
            // panel turns the call into a no-op instead of throwing.
            iso?.VideoSource?.WindowSettings?.InputConfigPanel?.SelectOnlyMeImplicit();
        }

        /// <summary>
        /// A left button went up in a preview's native window, which WPF never sees: the mouse
        /// capture and the audio slider drags that WPF started end here.
        /// </summary>
        internal void WELLEDEXLeftMouseUpIntert()
        {
            // Passing null releases whatever element holds mouse capture, which ends drags that
            // WPF started but will not see finish.
            System.Windows.Input.Mouse.Capture(null);
            // This step is skipped when the window procedure hook has not been created yet.
            _TcWndProc?.HandleTcMouseUp();
        }
        /// <summary>
        /// Registered with empty metadata, so the tab color defaults to null until it is set.
        /// </summary>
        public static readonly DependencyProperty SwitcherTabColorProperty = DependencyProperty.Register("SwitcherTabColor", typeof(Brush), typeof(TCHDLive), new UIPropertyMetadata());

        /// <summary>
        /// Defaults to false, and AffectsRender makes every change to it trigger a new render pass.
        /// </summary>
        public static DependencyProperty RecordingProperty = DependencyProperty.Register("Recording", typeof(bool), typeof(TCHDLive), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        private const int AUDIO_MIXER_PRESET_DOCK_COUNT = 2;

        private object _ShortcutStatesFc4Lock = new object();
        /// <summary>
        /// BlockingCollection with no argument is backed by a ConcurrentQueue, so items come out in
        /// the order they were added, and adding or taking is safe from several threads.
        /// </summary>
        private BlockingCollection<Object> _ShortcutStatesFc4Queue = new BlockingCollection<Object>();

        BlockingCollection<Object> _TallyPageQueue = new BlockingCollection<Object>();
        /// <summary>
        /// Null until assigned, unlike the single tally queue above, which is created with the
        /// window.
        /// </summary>
        private BlockingCollection<Object>[] _tallyCollections;

        private IxteZoTeeConfiguration m_TeeConfig;

        private PageDictionary _pgDict = new PageDictionary();
        /// <summary>
        /// Built while the window's fields are initialized, reading the configuration by the name
        /// Launcher.configuration.
        /// </summary>
        private Framework.UI.Video.Launcher.Configuration _launcherConfiguration = new Framework.UI.Video.Launcher.Configuration("Launcher.configuration");
        private XElement tallyXElement;
        private ColumnList m_ColumnList;
        private DispatcherTimer _UpdateStateTimer;
        private DispatcherTimer _streamUpdateTimer;
        private bool _IsAltDown;

        private object _ProcessConfigLock = new object();
        private bool _HasConfigBeenProcessed = false;
        private DateTime _StartupTime;
        private Components.UI.Switcher.CrosspointModel _CrosspointModel;
        private List<Components.UI.Ext.ExternalInputSourceController> m_ExtInputVideoSourceControllerList;
        private ExternalInputFormatController m_ExtInputVideoFormatController;
        private List<ExternalInputSourceController> m_ExtInputAudioSourceControllerList;
        private TimecodeController m_TimecodeController;
        private ExternalInputSourceController m_ExternalAudioTimeCodeController;
        protected List<Components.UI.Ext.ExternalOutputSourceController> m_ExtOutputAudioSourceControllerList;
        private Dictionary<int, ExternalSourceModel> m_HW_ExternalInputModel;

        private XElement xeTally;
        protected ExternalOutputPhoneController m_ExternalOutputPhoneController;

        private int m_num_video_inputs, m_num_audio_inputs;
        private const int m_num_no_follow_audio_inputs = 2;

        /// <summary>
        /// GetCursorPos fills the given POINT with the cursor position in screen coordinates, and
        /// WindowFromPoint returns the handle of the window under a screen point. Used together,
        /// they find the native window under the mouse.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref POINT pt);

        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(POINT p);

        /// <summary>
        /// Runs once per process, before the first instance or static member is used.
        /// XDSourceDataProperty must be registered here, because WPF rejects GetValue or SetValue
        /// on an unregistered property.
        /// </summary>
        static TCHDLive()
        {
            ServiceResolver.Register<ILutSourceService>(new LutSourceService());
            PropertyMetadata metadata = new PropertyMetadata(null);
            XDSourceDataProperty = DependencyProperty.Register("XDSourceData", typeof(SourceData), typeof(TCHDLive), metadata);
            IsSocialMediaPluginsAuthorized = false;
        }

        /// <summary>
        /// Exposes only the video input controllers, not the audio ones, and returns null while
        /// that list is unassigned.
        /// </summary>
        public IReadOnlyList<IExternalInputSourceController> ExternalInputSourceControllers => m_ExtInputVideoSourceControllerList;
        public bool HasConfigBeenProcessed { 
            get { return _HasConfigBeenProcessed; } 
            // This is a double-checked update. The outer comparison skips the lock when the value
            // is unchanged, and the inner one stops two threads that both passed it from applying
            // the same change twice. OnConfigProcessed runs only when this flag turns true while
            // the XAML is already initialized. Example: IsXamlInitialized is set to true first,
            // then this flag is set to true, so the call is made here. In the other order,
            // IsXamlInitialized makes it. Setting false triggers nothing.
            set {
                if(value != _HasConfigBeenProcessed)
                {
                    lock(_ProcessConfigLock)
                    {
                        if(value != _HasConfigBeenProcessed)
                        {
                            _HasConfigBeenProcessed = value;
                            if(_HasConfigBeenProcessed && m_XamlInitialized)
                                NetUtilities.InvokeIfNecessary(() => OnConfigProcessed(_StartupTime));
                        }
                    }
                }
            } 
        }
        public bool IsXamlInitialized
        {
            get { return m_XamlInitialized; }
            // Mirrors HasConfigBeenProcessed and uses the same lock, so whichever flag is set
            // second sees the other already true. Without the shared lock, both setters could miss
            // each other, and OnConfigProcessed would never run. If a flag goes back to false and
            // then true again, the call can run again.
            set
            {
                if (value != m_XamlInitialized)
                {
                    lock (_ProcessConfigLock)
                    {
                        if (value != m_XamlInitialized)
                        {
                            m_XamlInitialized = value;
                            if (_HasConfigBeenProcessed && m_XamlInitialized)
                                NetUtilities.InvokeIfNecessary(() => OnConfigProcessed(_StartupTime));
                        }
                    }
                }
            }
        }
        public event EventHandler ConfigProcessed;
        /// <summary>
        /// SetupDelegateManager runs on every assignment, including a null value or the same
        /// manager again.
        /// </summary>
        public XDDelegateManager DelegateManager { get { return _delegateManager; } set { _delegateManager = value; SetupDelegateManager(); } }
        public TcModel TcModel { get { return _TcModel; } }

        /// <summary>
        /// These properties keep no copies; each one returns the matching member of the current
        /// _TcModel.
        /// </summary>
        public Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings SwitcherDisplaySettings { get { return _TcModel.DisplaySettings; } }

        public Framework.UI.Video.Network.Output.Configuration NetworkOutputConfiguration { get { return _TcModel.NetworkOutputConfiguration; } }
        public List<Framework.UI.Video.Network.Output.Output> NetoutOutputClones { get { return _TcModel.NetOutOutputClones; } }
        public List<Framework.UI.Video.Network.Output.Output> NetoutHwInputs { get { return _TcModel.NetoutHwInputs; } }
        public List<Framework.UI.Video.Network.Output.Output> NetoutDdrInputs { get { return _TcModel.NetoutDdrInputs; } }
        public List<Framework.UI.Video.Network.Output.Output> NetoutBfrInputs { get { return _TcModel.NetoutBfrInputs; } }

        public Framework.UI.Video.Network.Output.Record RecordConfiguration { get { return _TcModel.RecordConfiguration; } }
        public List<Framework.UI.Video.Network.Output.Recorder> RecorderOutputClones { get { return _TcModel.RecorderOutputClones; } }
        public List<Framework.UI.Video.Network.Output.Recorder> RecorderHwInputs { get { return _TcModel.RecorderHwInputs; } }

        public TimecodeController TimecodeController { get { return m_TimecodeController; } }
        public ExternalInputSourceController ExternalAudioTimeCodeController { get { return m_ExternalAudioTimeCodeController; } }

        public bool HasCleanedUp { get { return m_HasCleanedUp; } }

        bool _isHLC100 = false;

        public TopBar TopBarControl { get { return _TopBarControl; } set { _TopBarControl = value; } }
        
       /// <summary>
       /// Returns the same top bar as TopBarControl, but has no setter.
       /// </summary>
       public TopBar ZennoNiaTopBar { get { return _TopBarControl; } }
        public LEDControl LEDControl { get { return m_LEDControl; } }
        private LEDControl m_LEDControl;

        public Brush SwitcherTabColor
        {
            get => (Brush)GetValue(SwitcherTabColorProperty);
            set => SetValue(SwitcherTabColorProperty, value);
        }

        private static bool m_MacrosInitialized = false;
        private static MacrosExplorer m_Editor = null;
        private bool _process1stTally;
        protected static Framework.UI.Video.CombineVideo.Configuration m_combineVideoConfiguration = null;
        protected static Framework.UI.Video.Switcher.InputPriority.InputPriority m_switcherInputPriority = null;
        protected static DriveSpeedResultsWindow DiagnosticWindow = null;
        private Components.UI.Switcher.ShowTab _showTab;
        private ShortcutStateConfiguration _shortcutStateConfiguration;
        private DeferredAction _WaitForLoadedDeferredAction;
        private bool IgnoreAutoJoystickPopupClosing;
        private DebounceDispatcher JoystickDelPopupThrottle = new DebounceDispatcher();
        private DebounceDispatcher DebounceSetForegroundWindowEvil = new DebounceDispatcher();

        /// <summary>
        /// True when any one of the three per-area switches below is on.
        /// </summary>
        public bool IsVizAIEnabled => EnableVizAIInput || EnableVizAIDDR || EnableVizAIME;
        /// <summary>
        /// The setting is read again on every access and compared without regard to case, so true,
        /// True and TRUE all enable it, and any other value disables it.
        /// </summary>
        public bool EnableVizAIInput => FrameWork.Versions.CLR.Access.Setting("/features/enable_viz_ai_input").Equals("true", StringComparison.OrdinalIgnoreCase);
        public bool EnableVizAIDDR => FrameWork.Versions.CLR.Access.Setting("/features/enable_viz_ai_ddr").Equals("true", StringComparison.OrdinalIgnoreCase);
        public bool EnableVizAIME => FrameWork.Versions.CLR.Access.Setting("/features/enable_viz_ai_me").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// These two are aliases that return exactly what the corresponding Viz properties return.
        /// </summary>
        public bool IsGalvavikAIEnabled => IsVizAIEnabled;
        public bool EnableGalvavikAIInput => EnableVizAIInput;
        public bool EnableBiDirectionalSDI => FrameWork.Versions.CLR.Access.Setting("/features/enable_bidirectional_sdi").Equals("true", StringComparison.OrdinalIgnoreCase);
        
        /// <summary>
        /// Returns null when the lower pane or its DDR list is missing, and an empty array when no
        /// DDR matches. Otherwise it keeps the DDRs whose content types contain Clips and returns
        /// their indexes in ascending order. Example: DDRs with index 3 (Clips), 1 (Clips) and 2
        /// (no Clips) give [1, 3].
        /// </summary>
        int[] ITCHDLiveService.DDRIndeciesForReplay {
            get {
                if (LowerTabsPane != null && LowerTabsPane.DdrList != null)
                    return LowerTabsPane.DdrList
                        .Where(x => x.Ddr.ContentTypes.Contains("Clips"))
                        .Select(x => x.Ddr.DDRIndex).OrderBy(x => x).ToArray();
                return null;           
            }
        }
        
        public LowerTabPane LowerTabsPane => m_LowerTabPane;

        private const int WINDOWS_LIVE_CALL_EXCLUSION_BUILD_MIN = 14393;
        private const int WINDOWS_LIVE_CALL_EXCLUSION_BUILD_MAX = -1;
        private bool m_winVersionCheckForAppDesk = false;
        private bool m_liveCallConnectNotification = false;

        public bool IsValidWindowsVersion { get; set; }
        public int WindowsBuildVersion { get; set; }

        private const int GoodWillPrevail = 0x165;
        private bool _serializeOnExit = false;

        EventHandler<TextSliderValueChangedEventArgs> textSliderValueChangedEventArgs;

        /// <summary>
        /// Static, so it is shared by every window. The static constructor sets it to false before
        /// any instance exists.
        /// </summary>
        public static bool IsSocialMediaPluginsAuthorized { get; set; }

        private LicenseMonitor m_licenseMonitor;
        private List<VizAIPlugin> lstVizAIPlugins;
        private DispatcherOperation _currInputChangedOp;
        private bool _hasBiDirectionalSDICard;
    }
}
