/*
 * A WPF main window that exposes launcher settings to XAML bindings. It combines
 * dependency-property wrappers, Win32 window constants, registry and URL templates, and change
 * notification for the chosen video format. Assigning VideoFormat moves the
 * SelectedFormatPresetChanged subscription from the old object to the new one. Each preset change
 * then rebuilds VideoSettingsString through SetSelectedFormatString. NDI quality changes are
 * routed from a static dependency-property callback to the instance's SetNDIOutputCodecQuality.
 * ProductConfig is shared state behind ShowHDROptions and ThreePlayBaseConfig, and both yield a
 * fallback when it is null.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using Components.UI.Macros;
using MIConvexHull;
using Components.UI.Styles;
using Components.UI.Controls;
using Framework;
using Framework.Licensing;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Microsoft.Win32;
using PrisaDex.XDControlPanel;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;

namespace XD300_Launcher
{
    // We need to obfuscate without changing the names of properties because of bindings in xaml
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public partial class MainWindow : Window, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// These are composite format strings. The registration template takes two arguments and
        /// each update template takes three. The two update templates differ only in their s query
        /// value.
        /// </summary>
        public const string REGISTRATION_URL = "http://register.vendor.example/register.aspx?ProductID={0}&ToasterId={1}";
        public const string UPDATE_URL_USA = "http://support.vendor.example/updates/updates.aspx?p={0}&v={1}&s=1&l={2}";
        public const string UPDATE_URL_MULTISTANDARD = "http://support.vendor.example/updates/updates.aspx?p={0}&v={1}&s=2&l={2}";

        /// <summary>
        /// The registry subkeys come in NT and VIZ pairs with matching relative paths. The first
        /// four end in a backslash, so a name can be appended directly, while the KVM pair has
        /// none.
        /// </summary>
        public const string ADMIN_SCREEN_REGISTRY_PATH_NT = @"Software\ZennoNia\XD\Admin Screen\";
        public const string ADMIN_SCREEN_REGISTRY_PATH_VIZ = @"Software\Selroto\XD\Admin Screen\";
        public const string VERSION_REGISTRY_PATH_NT = @"Software\ZennoNia\Version\";
        public const string VERSION_REGISTRY_PATH_VIZ = @"Software\Selroto\Version\";

        public const string KVM_REGISTRY_PATH_NT = @"SOFTWARE\ZennoNia\KVM";
        public const string KVM_REGISTRY_PATH_VIZ = @"SOFTWARE\Selroto\KVM";
        /// <summary>
        /// Session names longer than this will cause problems with ingest applications messing up formats.
        /// </summary>
        public const int MAX_SESSION_NAME_LENGTH = 65;
        
        public const string LAUNCH_CONFIG_FILE_NAME = "qkt44h.xml";

        public const string NDI_OUTPUT_QUALITY = "NDIOutputQuality";
        
        public const int WAIT_FOR_LIVE_EXIT_TIMEOUT = 15000; // wait up to 15 seconds for LIVE to respond to our request for it to exit.

        public const int WAIT_FOR_LIVE_TAB_OPEN_TIMEOUT = 35000; // wait up to 35 seconds for LIVE to open
        
        /// <summary>
        /// These two values form one width-by-height pair, so a check against them should compare
        /// both dimensions together.
        /// </summary>
        public const int WARNING_RESOLUTION_X = 3840;
        public const int WARNING_RESOLUTION_Y = 2160;

        /// <summary>
        /// These values match the Win32 SetWindowPos insert-after handles: top, bottom, topmost and
        /// not-topmost.
        /// </summary>
        public const int HWND_TOP = 0;
        public const int HWND_BOTTOM = 1;
        public const int HWND_TOPMOST = -1;
        public const int HWND_NOTOPMOST = -2;
        /// <summary>
        /// The SWP flags can be OR-combined so that SetWindowPos changes only the Z-order, without
        /// resizing, moving or activating the window.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOACTIVATE = 0x0010;
        /// <summary>
        /// Answering WM_MOUSEACTIVATE with MA_NOACTIVATE lets a window take a click without
        /// becoming the active window.
        /// </summary>
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int MA_NOACTIVATE = 0x0003;
        /// <summary>
        /// 183 is the Win32 error code for an object that already exists, and 5 is the ShowWindow
        /// command that shows a window in its current state.
        /// </summary>
        private const uint ERROR_ALREADY_EXISTS = 183;
        private const uint SW_SHOW = 5;

        private DriveList LocalDrives;

        public const string PRODUCT_WILD_CARD = "%PRODUCT%";
        private const int NO_WATERMARK = 0;
        private const int WATERMARK_SELROTO = 2;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These wrappers read and write through dependency properties. WPF bindings call SetValue
        /// directly, so any extra logic put in these setters would be skipped on binding updates.
        /// </summary>
        public GenlockSettings GenlockSettings
        {
            get { return (GenlockSettings)GetValue(GenlockSettingsProperty); }
            set { SetValue(GenlockSettingsProperty, value); }
        }

        public bool HasAddons
        {
            get { return (bool) GetValue(HasAddonsProperty); }
            set { SetValue(HasAddonsProperty, value); }
        }

        public bool SessionSetupExpanded
        {
            get { return (bool) GetValue(SessionSetupExpandedProperty); }
            set { SetValue(SessionSetupExpandedProperty, value); }
        }

        public bool StorageExpanded
        {
            get { return (bool) GetValue(StorageExpandedProperty); }
            set { SetValue(StorageExpandedProperty, value); }
        }


        public bool VideoSettingsExpanded
        {
            get { return (bool)GetValue(VideoSettingsExpandedProperty); }
            set { SetValue(VideoSettingsExpandedProperty, value); }
        }

        public string VideoSettingsString
        {
            get { return (string)GetValue(VideoSettingsStringProperty); }
            set { SetValue(VideoSettingsStringProperty, value); }
        }

        public bool ShowNonstandardWarning
        {
            get { return (bool)GetValue(ShowNonstandardWarningProperty); }
            set { SetValue(ShowNonstandardWarningProperty, value); }
        }

        /// <summary>
        /// This property is read-only here and reports m_MainWindowIsHidden as it currently stands.
        /// </summary>
        public bool IsHiddenForLaunch
        {
            get { return m_MainWindowIsHidden; }
        }

        private NewSessionVideoFormat _VideoFormat;
        /// <summary>
        /// The property is a plain CLR property, not a dependency property, so PropertyChanged is
        /// raised by hand. Assigning the same instance does nothing, and null is accepted and
        /// simply leaves no subscription.
        /// </summary>
        public NewSessionVideoFormat VideoFormat
        {
            get { return _VideoFormat; }
            set
            {
                if (_VideoFormat != value)
                {
                    // Unhooking the old format first stops a replaced object from calling back
                    // into this window, and from being kept alive by the subscription.
                    if (null != _VideoFormat)
                    {
                        _VideoFormat.SelectedFormatPresetChanged -= OnSelectedFormatPresetChanged;
                    }
                    _VideoFormat = value;
                    if (null != _VideoFormat)
                    {
                        _VideoFormat.SelectedFormatPresetChanged += OnSelectedFormatPresetChanged;
                    }
                    if (null != PropertyChanged)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("VideoFormat"));
                    }
                }
            }
        }

        public const int APPLICATIONS_MENU_DEFAULT = 0;

        // app specific startup config and flagz
        private bool _Disposed;

        private FormatProperties m_FormatProperties;
        private XElement m_Launcher;
        private bool m_HideNewMenu;
        private bool m_LaunchingApplication;
        private bool m_IsExiting;
        private bool m_Loaded;
        private AnimatedSplashScreen m_AppSplashScreen;
        private ProductConfig m_ProductConfig;

        private Rename_Dialog m_CurrentTextEntryDialog;
        private System.Windows.Controls.Primitives.Popup m_CurrentTextEntryPopup;
        private string m_CurrentTextEntryOriginalName;

        private ControlIndicatorPair[] m_ControlIndicatorPairs;
        private HorizontalIndicatorGroup m_NewSessionKeyboardIndicators;
        private KeyboardIndicatorGroup m_LiveTextKeyboardIndicators;
        private KeyboardIndicatorGroup m_SpeedEditKeyboardIndicators;
        private string m_ProcessToLaunchOnIOConfig;
        private string m_ProcessArgs;
        private bool m_UpdateRunning;

        private Window m_AboutPopup;
        private Window m_BrowserPopup;
        private AdminStateType m_AdminState;

        private IxtezoSplashWindow[] m_appSplashList;
        private IxtezoSplashWindow[] m_otherScreensSplashList;
        private IxtezoSplashWindow m_startupSplashScreen;
        private Process m_AppProcess;
        private Thread m_HideWindowsThread;
        private bool m_MainWindowIsHidden;
        private int m_TimeElapsedWaitingForLiveTabToOpen;

        private DispatcherTimer animTime;
        private DispatcherTimer mouseTime;
        public Canvas aCanvas;
        public Canvas bCanvas;
        public bool IsBCanvas;
        // Declare object for delaunay triangulation mesh
        public DelaunayTriangulation<Vertex, Cell> theMesh;
        public System.Windows.Shapes.Path thePath;
        public GeometryGroup theGroup;
        public RadialGradientBrush flareBrush;
        public RadialGradientBrush glowBrush;

        private bool _kvmReg;
        /// <summary>
        /// This value is computed on every read and falls back to false while no product config is
        /// set. No PropertyChanged is raised for it here.
        /// </summary>
        public bool ShowHDROptions => m_ProductConfig?.SupportsHDROptions ?? false;

        private bool? _advancedAspectSupport;

        /// <summary>
        /// This is a static change callback, so the sender is the instance whose property changed.
        /// The as-cast returns early for any other sender type.
        /// </summary>
        private static void NDIOutCodecQualityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MainWindow mainWindow = sender as MainWindow;
            if (mainWindow == null)
            {
                return;
            }

            mainWindow.SetNDIOutputCodecQuality();
        }

        /// <summary>
        /// The setter goes through SetValue, so NDIOutCodecQualityChanged runs only when the
        /// effective value actually changes. Setting 0.5 twice triggers SetNDIOutputCodecQuality
        /// once.
        /// </summary>
        public double NDIOutCodecQuality
        {
            get { return (double)GetValue(NDIOutCodecQualityProperty); }
            set
            {
                SetValue(NDIOutCodecQualityProperty, value);
            }
        }

        private void OnSelectedFormatPresetChanged(object sender, EventArgs e)
        {
            SetSelectedFormatString();
        }

        /// <summary>
        /// The string joins three parts with single spaces. Parts "A", "B" and "C" give "A B C",
        /// and an empty middle part leaves a double space. VideoFormat must be non-null before this
        /// is called, or the property access throws NullReferenceException.
        /// </summary>
        public void SetSelectedFormatString()
        {
            VideoSettingsString = string.Format("{0} {1} {2}", VideoFormat.BroadcastFormat,
                VideoFormat.AspectRatioString, VideoFormat.ShortTag);
        }

        public ProductConfig ProductConfig
        {
            get { return m_ProductConfig; }
        }

        /// <summary>
        /// The as-cast returns null when the config is null or is not a ThreePlayBaseConfig, so
        /// callers must check the result.
        /// </summary>
        public ThreePlayBaseConfig ThreePlayBaseConfig {
            get { return m_ProductConfig as ThreePlayBaseConfig; }
        }
    }
}
