using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Config.Config2;
using Components.UI.VideoControls;
using Framework.UI.Admin;
using Framework.UI.Localization;
using PrisaDex.XDControlPanel.CustomControls;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// The window's constants, state, dependency property wrappers and the handlers that its
    /// other pieces name and no piece declares.
    /// </summary>
    public partial class MainWindow
    {
        #region Constants

        /// <summary>File name of the launch configuration (in the temp folder).</summary>
        public const string LAUNCH_CONFIG_FILE_NAME = "qkt44h.xml";

        /// <summary>Longer session names cause problems with ingest applications.</summary>
        public const int MAX_SESSION_NAME_LENGTH = 65;

        public const string ADMIN_SCREEN_REGISTRY_PATH_NT = @"Software\ZennoNia\XD\Admin Screen\";
        public const string ADMIN_SCREEN_REGISTRY_PATH_VIZ = @"Software\Selroto\XD\Admin Screen\";
        public const string VERSION_REGISTRY_PATH_NT = @"Software\ZennoNia\Version\";
        public const string VERSION_REGISTRY_PATH_VIZ = @"Software\Selroto\Version\";
        public const string KVM_REGISTRY_PATH_NT = @"SOFTWARE\ZennoNia\KVM";
        public const string KVM_REGISTRY_PATH_VIZ = @"SOFTWARE\Selroto\KVM";
        public const string ASC_INSTALLED_VERSIONS_REGISTRY_PATH_NT = @"Software\ZennoNia\Animation Store Creator\";
        public const string ASC_INSTALLED_VERSIONS_REGISTRY_PATH_VIZ = @"Software\Selroto\Animation Store Creator\";
        public const string VSE_INSTALLED_VERSIONS_REGISTRY_PATH_NT = @"Software\ZennoNia\Virtual Set Editor\";
        public const string VSE_INSTALLED_VERSIONS_REGISTRY_PATH_VIZ = @"Software\Selroto\Virtual Set Editor\";

        /// <summary>The admin screen's registry value naming a session to open at start.</summary>
        public const string AUTO_LAUNCH_VALUE_NAME = "auto_launch_session";

        /// <summary>{0} the session, {1} the seconds left.</summary>
        public const string AUTO_OPEN_WARNING_STRING = "Opening {0} in {1} seconds";

        /// <summary>The version key's count of SDI I/O cards.</summary>
        public const string MATROX_CARD_COUNT = "matrox_card_count";

        /// <summary>The user setting for genlocking the SDI cards to blackburst.</summary>
        public const string MATROX_GENLOCK_BLACKBURST = "matrox_genlock_blackburst";

        public const string NDI_OUTPUT_QUALITY = "NDIOutputQuality";

        /// <summary>Together a 3840 by 2160 resolution threshold.</summary>
        public const int WARNING_RESOLUTION_X = 3840;
        public const int WARNING_RESOLUTION_Y = 2160;

        /// <summary>The oldest display drivers the switcher runs with (as 029 gives them).</summary>
        public const int INTEL_MIN_DISPLAY_DRIVER_VERSION = 154901;
        public const int INTEL_MIN_DISPLAY_DRIVER_DATE = 20171201;
        public const int NVIDIA_MIN_DISPLAY_DRIVER_VERSION = 135900;
        public const int NVIDIA_MIN_DISPLAY_DRIVER_DATE = 20170101;

        /// <summary>Answering WM_MOUSEACTIVATE with MA_NOACTIVATEANDEAT ignores the click.</summary>
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int MA_NOACTIVATEANDEAT = 0x0004;

        #endregion

        #region State

        private ProductConfig m_ProductConfig;
        private XElement m_Launcher;
        private FormatProperties m_FormatProperties;
        private bool m_Loaded;
        private bool m_LaunchingApplication;
        private bool m_tempLimitTest;
        private bool m_CardChangeError;
        private bool _kvmReg;
        private bool? _advancedAspectSupport;
        private int m_MatroxCardCount;
        private SDIConfigHelper m_SdiConfigHelper;
        private DriveList LocalDrives;
        private AppType m_CurrentAppType = AppType.Other;
        private Window m_AboutPopup;
        private RadioButton m_LastSelectedPage;
        private SessionPreset m_CustomPreset;
        private EventHandler<string> m_renamingEventHandler;
        private DispatcherTimer m_autoOpenTimer;
        private DispatcherTimer m_vizAITimer;
        private int m_vizAITimerAnimation;
        private Button m_vizAIPluginInstallerButton;
        private bool m_ignoreInitialVizAIButtonConfiguration;
        private VizAIPluginStep m_vizAIPluginStep = VizAIPluginStep.None;

        /// <summary>The session drive control that was chosen last.</summary>
        public SessionDriveUserControl LastSelectedSessionControl { get; set; }

        public ProductConfig ProductConfig
        {
            get { return m_ProductConfig; }
        }

        /// <summary>
        /// The video format of a new session: every format is offered (the product configuration
        /// names none to leave out).
        /// </summary>
        public NewSessionVideoFormat VideoFormat { get; set; } = new NewSessionVideoFormat(FormatFlags.None);

        public ObservableCollection<SessionPreset> SessionPresets
        {
            get { return m_SessionPresets; }
        }

        public AddOnCollection AddOnsList
        {
            get { return m_AddOns; }
        }

        public SupplementalCollection DocsList
        {
            get { return m_DocsList; }
        }

        public SupplementalCollection SupportList
        {
            get { return m_SupportList; }
        }

        public SupplementalCollection LicenseList
        {
            get { return m_LicenseList; }
        }

        /// <summary>Whether the product offers NTSC-O (the whole rates 24, 30 and 60).</summary>
        public bool IsNtscOtherSupported
        {
            get { return m_ProductConfig != null && m_ProductConfig.SupportsNtscO; }
        }

        /// <summary>
        /// Premium access is a paid feature: a product that offers it takes a feature key for it.
        /// </summary>
        public bool RequiresPremiumAccessFeatureKey
        {
            get { return m_ProductConfig == null || m_ProductConfig.SupportsPremiumAccess; }
        }

        /// <summary>Whether the product runs the DHCP lite service, whose settings are then shown.</summary>
        public bool ShowDHCPGrid
        {
            get { return m_ProductConfig != null && m_ProductConfig.LaunchDhcpLite(); }
        }

        #endregion

        #region Dependency property wrappers

        public double NDIOutCodecQuality
        {
            get { return (double)GetValue(NDIOutCodecQualityProperty); }
            set { SetValue(NDIOutCodecQualityProperty, value); }
        }

        public bool CanConfigureNdiCodecQualityOverride
        {
            get { return (bool)GetValue(CanConfigureNdiCodecQualityOverrideProperty); }
            set { SetValue(CanConfigureNdiCodecQualityOverrideProperty, value); }
        }

        public bool MatroxGenlockBlackburst
        {
            get { return (bool)GetValue(MatroxGenlockBlackburstProperty); }
            set { SetValue(MatroxGenlockBlackburstProperty, value); }
        }

        public SessionDetails SelectedSessionDetails
        {
            get { return (SessionDetails)GetValue(SelectedSessionDetailsProperty); }
            set { SetValue(SelectedSessionDetailsProperty, value); }
        }

        public PlacementMode ManageSessionPopupPlacement
        {
            get { return (PlacementMode)GetValue(ManageSessionPopupPlacementProperty); }
            set { SetValue(ManageSessionPopupPlacementProperty, value); }
        }

        public SessionPreset SelectedSessionPreset
        {
            get { return (SessionPreset)GetValue(SelectedSessionPresetProperty); }
            set { SetValue(SelectedSessionPresetProperty, value); }
        }

        public bool ShowNonstandardWarning
        {
            get { return (bool)GetValue(ShowNonstandardWarningProperty); }
            set { SetValue(ShowNonstandardWarningProperty, value); }
        }

        public bool ConnectorChangesPending
        {
            get { return (bool)GetValue(ConnectorChangesPendingProperty); }
            set { SetValue(ConnectorChangesPendingProperty, value); }
        }

        public LivePanelPasswordViewModel LivePanelModel
        {
            get { return (LivePanelPasswordViewModel)GetValue(LivePanelModelProperty); }
            set { SetValue(LivePanelModelProperty, value); }
        }

        public string KVMModeString
        {
            get { return (string)GetValue(KVMModeStringProperty); }
            set { SetValue(KVMModeStringProperty, value); }
        }

        public Color BackdropGradientTopColor
        {
            get { return (Color)GetValue(BackdropGradientTopColorProperty); }
            set { SetValue(BackdropGradientTopColorProperty, value); }
        }

        public Color BackdropGradientBottomColor
        {
            get { return (Color)GetValue(BackdropGradientBottomColorProperty); }
            set { SetValue(BackdropGradientBottomColorProperty, value); }
        }

        public SolidColorBrush BackdropSolidColorBrush
        {
            get { return (SolidColorBrush)GetValue(BackdropSolidColorBrushProperty); }
            set { SetValue(BackdropSolidColorBrushProperty, value); }
        }

        public SolidColorBrush BackdropLabelBrush
        {
            get { return (SolidColorBrush)GetValue(BackdropLabelBrushProperty); }
            set { SetValue(BackdropLabelBrushProperty, value); }
        }

        public string BackdropImageFilePath
        {
            get { return (string)GetValue(BackdropImageFilePathProperty); }
            set { SetValue(BackdropImageFilePathProperty, value); }
        }

        public double BackdropImageBlurAmount
        {
            get { return (double)GetValue(BackdropImageBlurAmountProperty); }
            set { SetValue(BackdropImageBlurAmountProperty, value); }
        }

        public double BackdropImageOpacityAmount
        {
            get { return (double)GetValue(BackdropImageOpacityAmountProperty); }
            set { SetValue(BackdropImageOpacityAmountProperty, value); }
        }

        public double BackdropImageScaleAmount
        {
            get { return (double)GetValue(BackdropImageScaleAmountProperty); }
            set { SetValue(BackdropImageScaleAmountProperty, value); }
        }

        #endregion

        #region Window handlers

        /// <summary>
        /// Takes the configuration of the product that the start found (the one
        /// ProductConfigRetriever looked up last); false, and the window is not built, when there
        /// is none.
        /// </summary>
        private bool ConfigureAdminScreen()
        {
            m_ProductConfig = ProductConfigRetriever.GetProductConfig();
            return m_ProductConfig != null;
        }

        /// <summary>While a program is being started, clicks do not activate the window.</summary>
        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEACTIVATE && m_LaunchingApplication)
            {
                handled = true;
                return new IntPtr(MA_NOACTIVATEANDEAT);
            }
            return IntPtr.Zero;
        }

        private void OnMainWindowExit(object sender, ExitEventArgs e)
        {
            SystemUtilities.KillAllPDFs();
        }

        /// <summary>A display changed: the window takes the primary display again.</summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                System.Drawing.Rectangle bounds = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Bounds;
                WindowState = WindowState.Normal;
                Left = bounds.Left;
                Top = bounds.Top;
                WindowState = WindowState.Maximized;
            }));
        }

        /// <summary>Stops watching the drives and gives the displays back their own scaling.</summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            DiskManager.Inst.DriveMonitoring_Stop();
            if (Framework.UI.UnifiedDisplayManager.DisplayManager.CanUseUdm)
            {
                Framework.UI.UnifiedDisplayManager.DisplayManager.GetActiveDisplays.ForEach(x => x.SetDPI(x.OriginalDPI));
            }
        }

        /// <summary>Any key calls off the automatic opening of the last session.</summary>
        private void MainWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            CancelStartupEvents();
        }

        /// <summary>Any click calls off the automatic opening of the last session.</summary>
        private void MainWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CancelStartupEvents();
        }

        /// <summary>The open-session page shows the sessions of the chosen drive as they are now.</summary>
        private void OpenSessionOptionsGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                LastSelectedSessionControl?.RefreshSessionList();
            }
        }

        /// <summary>The configuration page shows the SDI cards' current connector split.</summary>
        private void ConfigurationOptionsGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && m_SdiConfigHelper != null && !ConnectorChangesPending)
            {
                if (m_SdiConfigHelper.CardAIsValid)
                    ConnectorCardAComboBox.SelectedIndex = m_SdiConfigHelper.CardAInputCount;
                if (m_MatroxCardCount == 2 && m_SdiConfigHelper.CardBIsValid)
                    ConnectorCardBComboBox.SelectedIndex = m_SdiConfigHelper.CardBInputCount;
            }
        }

        #endregion

        #region Sessions and drives

        private void Drives_CollectionChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(UpdateVolumesCombo));
        }

        /// <summary>
        /// Lists the drives a new session can go on, with the sessions drive chosen (else the
        /// first); with no drive, a new session cannot be made.
        /// </summary>
        private void UpdateVolumesCombo()
        {
            if (NewSessionVolumeCombo == null)
                return;
            NewSessionVolumeCombo.ItemsSource = LocalDrives.Drives;
            NewSessionSettingsGrid.IsEnabled = LocalDrives.Drives.Count > 0;
            foreach (NTDriveInfo drive in LocalDrives.Drives)
            {
                if (char.ToUpper(drive.Name[0]) == char.ToUpper(m_SessionsDrive))
                {
                    NewSessionVolumeCombo.SelectedItem = drive;
                    return;
                }
            }
            if (LocalDrives.Drives.Count > 0)
                NewSessionVolumeCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills the template list: first the empty session (tag "?"), then every session on
        /// every drive, shown by name and tagged with its drive.
        /// </summary>
        private void PopulateTemplates()
        {
            SessionTemplateComboBox.Items.Clear();
            SessionTemplateComboBox.Items.Add(new ComboBoxItem { Content = LocalizedString.GetStringResource("EmptySession"), Tag = "?" });
            string sessionsFolder = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Sessions);
            string relative = string.IsNullOrEmpty(sessionsFolder) ? string.Empty : sessionsFolder.Substring(Path.GetPathRoot(sessionsFolder).Length);
            foreach (NTDriveInfo drive in LocalDrives.Drives)
            {
                string folder = Path.Combine(drive.Name, relative);
                if (!Directory.Exists(folder))
                    continue;
                foreach (string session in Directory.GetDirectories(folder))
                {
                    string name = Path.GetFileName(session);
                    if (File.Exists(Path.Combine(session, name + ".Session")))
                        SessionTemplateComboBox.Items.Add(new ComboBoxItem { Content = name, Tag = drive.Name });
                }
            }
            SessionTemplateComboBox.SelectedIndex = 0;
        }

        #endregion

        /// <summary>
        /// Starts the program that m_CurrentAppType names: the switcher (XD) gets the launch
        /// configuration and the product's name, LiveText the launch configuration, an add-on
        /// nothing. The panel hides while the switcher or LiveText runs and comes back when it
        /// ends.
        /// </summary>
        private void Start(string applicationPath)
        {
            try
            {
                var startInfo = new ProcessStartInfo(applicationPath) { WorkingDirectory = Path.GetDirectoryName(applicationPath) ?? string.Empty };
                if (m_CurrentAppType == AppType.XD)
                    startInfo.Arguments = "\"" + m_launcherPath + "\" /product=" + m_ProductConfig.Name;
                else if (m_CurrentAppType == AppType.LiveText)
                    startInfo.Arguments = "\"" + m_launcherPath + "\"";
                Process process = Process.Start(startInfo);
                if (process != null && m_CurrentAppType != AppType.AddOn)
                {
                    Hide();
                    process.EnableRaisingEvents = true;
                    process.Exited += (sender, e) => Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Show();
                        UserHandler.GetUserHandler().LoadUserFromDisk();
                    }));
                }
            }
            finally
            {
                m_LaunchingApplication = false;
            }
        }
    }
}
