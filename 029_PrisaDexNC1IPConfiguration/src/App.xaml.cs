/*
 * Runs startup for a WPF configurator that either opens its own main window or hands off to an
 * external launcher process. OnStartup reads command-line flags, or injects a default set for one
 * registry product name. It then runs registration or lease-based licensing through
 * HandleStartupAsync, checks the display adapter and card channels, and finally calls either
 * LaunchNC1Application or opens MainWindow. The static fields m_ProductType, m_ProductConfig,
 * _Force_WaterMark and ms_AbortingStartup carry results from the static licensing methods back to
 * OnStartup, and any step that sets ms_AbortingStartup makes the app shut down instead of
 * continuing. On the launcher path the app rewrites the launcher's XML config, passes window
 * handles and license leases over LicensingCommunicationServer, and shuts itself down once the
 * launcher exits or signals that it is configured.
 */
using Components.UI.Config;
using Components.UI.WindowedControls;
using Framework.Licensing;
using Framework.Licensing.Data;
using Framework.Licensing.TELDEVEL;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Enums;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Xml.Linq;
using Microsoft.Win32;
using Framework.UI.Localization;
using System.Xml;
using VizLicCntlr = Framework.UI.Admin.GalvavikLicCntlr;

namespace PrisaDex.NC1IPConfiguration
{
    public partial class App : System.Windows.Application, IDisposable
    {
        /// <summary>
        /// Created by StartLicenseMonitor only on lease-based licensing paths that keep run-time
        /// checks; it stays null otherwise.
        /// </summary>
        private static LicenseMonitor _licenseMonitor;
        /// <summary>
        /// Card model, serial number and SDI input/output counts, filled by ParseMatroxCardInfo.
        /// All four are reset to empty or zero when the expected card model is not found.
        /// </summary>
        public string _CardModel;
        public string _CardSerial;
        public int _CardIn;
        public int _CardOut;
        private bool _Disposed = false;
        /// <summary>
        /// Shown by LaunchNC1Application and closed by CloseSplashAndExit, which also clears it so
        /// a later call skips the close.
        /// </summary>
        private SplashScreen _SplashScreen;
        /// <summary>
        /// Launcher process started by LaunchNC1Application; Dispose closes its handle.
        /// </summary>
        private Process _NC1LauncherProcess;
        /// <summary>
        /// Job object the launcher process is added to right after it starts. OnStartup creates it
        /// with the breakaway and die-on-unhandled-exception limit flags.
        /// </summary>
        protected Job _NC1Job;
        /// <summary>
        /// Set by -skip_registration. It skips all product selection and licensing in OnStartup,
        /// leaving m_ProductConfig null until something else loads it.
        /// </summary>
        private bool _SkipRegistration;

        /// <summary>
        /// Upper clamp applied to the stored num_launches count before it is incremented.
        /// </summary>
        public const int NUM_LAUNCHES_TO_SHOW_CONFIG = 8;
        /// <summary>
        /// File name appended to the folder from GetLauncherConfigPath; the launcher receives the
        /// joined, quoted path as its only argument.
        /// </summary>
        public const string LAUNCH_CONFIG_FILE_NAME = "qkt44h.xml";

        private static bool _IsAvTest = false;
        /// <summary>
        /// Set by -av_test. When true, LaunchNC1Application leaves the num_launches registry count
        /// unchanged.
        /// </summary>
        public static bool IsAvTest
        {
            get { return _IsAvTest; }
            set { _IsAvTest = value; }
        }
        // _IsMatroxLe4 -> true if -matrox_le4
        // _IsMatroxLe5 -> true if -matrox_le5
        protected bool _IsNC1Sdi;
        protected bool _IsMatroxLe4;
        /// <summary>
        /// With -product_sdi, the LE5 flag makes OnStartup read channel counts from the card before
        /// deciding whether to auto-launch.
        /// </summary>
        protected bool _IsMatroxLe5;
        /// <summary>
        /// Set by -4_pin_layout. Combined with -matrox_le5 on the branded path, it selects the
        /// Tetra or WOW LE5 product types.
        /// </summary>
        protected bool _Is4PinLayout;

        /// <summary>
        /// Set by -product_sdi. It picks the SDI variant of each product type and is passed on to
        /// MainWindow.
        /// </summary>
        public bool IsNC1SdiProduct
        {
            get { return _IsNC1Sdi; }
        }

        public bool IsMatroxLe4
        {
            get { return _IsMatroxLe4; }
        }

        public bool IsMatroxLe5
        {
            get { return _IsMatroxLe5; }
        }

        public bool Is4PinLayout
        {
            get { return _Is4PinLayout; }
        }

        /// <summary>
        /// Both properties expose the static values written by the licensing methods, so they read
        /// null and NOT_CE_PRODUCT until licensing has run.
        /// </summary>
        public ProductConfig ProductConfig
        {
            get { return m_ProductConfig; }
        }

        public ProductType ProductType
        {
            get { return m_ProductType; }
        }

        /// <summary>
        /// Always true, so OnStartup runs the display adapter check on every start that reaches it.
        /// </summary>
        public bool PreventTetraLaunchingOnIntelArc
        {
            get { return true; }
        }

        /// <summary>
        /// Managed layout of the Win32 DISPLAY_DEVICE structure for EnumDisplayDevices. With
        /// CharSet.Unicode, the fixed-length strings are 32 and 128 UTF-16 characters, and cb must
        /// hold the marshaled size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DISPLAY_DEVICE
        {
            [MarshalAs(UnmanagedType.U4)]
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            [MarshalAs(UnmanagedType.U4)]
            public DisplayDeviceStateFlags StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        /// <summary>
        /// Holds only the two state bits this file tests; the values match the Win32
        /// attached-to-desktop and primary-device flags.
        /// </summary>
        [Flags]
        public enum DisplayDeviceStateFlags : int
        {
            /// <summary>The device is part of the desktop.</summary>
            AttachedToDesktop = 0x1,
            /// <summary>The device is the primary desktop display.</summary>
            PrimaryDevice = 0x4
        }

        /// <summary>
        /// Unicode entry point, so strings marshal into the DISPLAY_DEVICE layout above. It returns
        /// false once iDevNum passes the last device.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "EnumDisplayDevices", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);
        /// <summary>
        /// Cleared by -skip_driver_check. It is only consulted on the path that opens MainWindow,
        /// not when auto-launching.
        /// </summary>
        bool DoDriverCheck = true;

        /// <summary>
        /// Driver Minimum Version Data
        /// </summary>
        public const int INTEL_MIN_DISPLAY_DRIVER_VERSION = 154901;
        /// <summary>
        /// Each minimum is a version and date pair passed to VideoDriverCheck. The TETRA_ pair
        /// replaces the first pair when the registry product name is the Tetra product, while the
        /// NVIDIA pair is used in both cases.
        /// </summary>
        public const int INTEL_MIN_DISPLAY_DRIVER_DATE = 20171201;
        public const int NVIDIA_MIN_DISPLAY_DRIVER_VERSION = 135900;
        public const int NVIDIA_MIN_DISPLAY_DRIVER_DATE = 20170101;
        public const int TETRA_INTEL_MIN_DISPLAY_DRIVER_VERSION = 1015319;
        public const int TETRA_INTEL_MIN_DISPLAY_DRIVER_DATE = 20240215;

        // Run the base class startup code and load the SplashScreen image.
        protected override async void OnStartup(StartupEventArgs args)
        {
            // Each argument is logged with its index before any parsing.
            for (int i = 0; i < args.Args.Length; ++i)
                Utilities.FrameworkDebugOutput(String.Format("Arguments {0} : {1}", i, args.Args[i]));

            // Registered before any licensing or dialog code runs, so exceptions thrown on the
            // dispatcher during the rest of startup are logged and marked handled instead of
            // ending the process.
            Current.DispatcherUnhandledException += AppDispatcherUnhandledException;

            // May be empty or null; the comparisons below only match the exact Tetra product name.
            string productName = GetProductNameFromRegistry();
            // With no arguments, a shortcut missing from both the user's and the public desktop is
            // recreated. CreateTetraShortcut writes it to the user's desktop only.
            if(productName == "SELROTO_CONNECT_TETRA" && args.Args.Count() == 0)
            {
                string localDeskShortCut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "LorraVel Tetra.lnk");
                string publicDeskShortCut = Path.Combine(@"C:\Users\Public\Desktop", "LorraVel Tetra.lnk");
                if (File.Exists(localDeskShortCut) == false && File.Exists(publicDeskShortCut) == false)
                    CreateTetraShortcut();
            }
            // The job is created before argument parsing so it already exists when
            // LaunchNC1Application adds the launcher process to it.
            uint nc1JobFlags = (uint)(JobObjectLimitFlags.Die_On_Unhandled_Exception | JobObjectLimitFlags.Breakaway_Ok);
            _NC1Job = new Job(nc1JobFlags);

            // Stays false unless -auto_launch is given and num_launches holds a positive DWORD. A
            // machine without a positive count therefore opens MainWindow even when started with
            // -auto_launch.
            bool launchingNC1product = false;
            RegistryKey registryKey = NC1Registry.GetRegistryKey("Software\\NC1\\Configuration\\");
            List<string> argsList = new List<string>(args.Args);
            // For the Tetra product with no arguments, the same flags the shortcut passes are
            // injected, plus -neo, so a bare start behaves like a shortcut start.
            if (productName == "SELROTO_CONNECT_TETRA" && argsList.Count == 0)
            {
                argsList.Add("-auto_launch");
                argsList.Add("-product_sdi");
                argsList.Add("-matrox_le5");
                argsList.Add("-4_pin_layout");
                argsList.Add("-brand_viz");
                argsList.Add("-neo");
            }
            // Flags are matched case-insensitively and in any order. Unknown arguments are
            // ignored, and a flag given twice just sets its field again.
            foreach (string arg in argsList)
            {
                if (String.Equals("-auto_launch", arg, StringComparison.OrdinalIgnoreCase) &&
                    registryKey != null)
                {
                    // The count is only used when stored as a DWORD; a string or any other type
                    // leaves auto-launch off.
                    object numLaunches = registryKey.GetValue("num_launches");
                    if (numLaunches is int && (int)numLaunches > 0)
                        launchingNC1product = true;
                }

                if (String.Equals("-av_test", arg, StringComparison.OrdinalIgnoreCase))
                    IsAvTest = true;
                if (String.Equals("-skip_driver_check", arg, StringComparison.OrdinalIgnoreCase))
                    DoDriverCheck = false;
                if (String.Equals("-skip_registration", arg, StringComparison.OrdinalIgnoreCase))
                    _SkipRegistration = true;
                if (String.Equals("-product_sdi", arg, StringComparison.OrdinalIgnoreCase))
                    _IsNC1Sdi = true;
                if (String.Equals("-matrox_le4", arg, StringComparison.OrdinalIgnoreCase))
                    _IsMatroxLe4 = true;
                if (String.Equals("-matrox_le5", arg, StringComparison.OrdinalIgnoreCase))
                    _IsMatroxLe5 = true;
                if (String.Equals("-4_pin_layout", arg, StringComparison.OrdinalIgnoreCase))
                    _Is4PinLayout = true;
                if (String.Equals("-brand_viz", arg, StringComparison.OrdinalIgnoreCase))
                    _IsVizBrand = true;
                // Both -topaz and -neo swap the first merged resource dictionary for the shared
                // Neo brush dictionary. This requires the application resources to already hold at
                // least one merged dictionary.
                if (String.Equals("-topaz", arg, StringComparison.OrdinalIgnoreCase))
                {
                    ResourceDictionary dict = Current.Resources.MergedDictionaries[0];
                    Current.Resources.MergedDictionaries.Remove(dict);
                    Current.Resources.MergedDictionaries.Add(
                        LoadComponent(new System.Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
                }
                if (String.Equals("-neo", arg, StringComparison.OrdinalIgnoreCase))
                {
                    ResourceDictionary dict = Current.Resources.MergedDictionaries[0];
                    Current.Resources.MergedDictionaries.Remove(dict);
                    Current.Resources.MergedDictionaries.Add(
                        LoadComponent(new System.Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
                }
            }

            // Dialogs shown before MainWindow would otherwise end the application when they close,
            // under the default OnLastWindowClose mode. From here on, the app runs until Shutdown
            // is called explicitly.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            if (!_SkipRegistration)
            {
                int? isSoftwareOnly = GetProductAndSoftwareOnly();
                // On the branded path, software-only installs get the NDI configurator types. LE5
                // with the 4-pin layout gets Tetra (SDI) or WOW LE5, and anything else gets LE4
                // (SDI) or WOW LE5. For example, -brand_viz -product_sdi -matrox_le5 -4_pin_layout
                // on a non-software-only install yields SELROTO_CONNECT_TETRA.
                if (_IsVizBrand)
                {
                    if (isSoftwareOnly != null && isSoftwareOnly > 0)
                    {
                        await HandleStartupAsync(ProductCategory.LIVE_IO, (_IsNC1Sdi ? ProductType.SELROTO_NDI_CONFIGURATOR : ProductType.SELROTO_NDI_CONFIGURATOR_IP), true);
                    }
                    else if (_IsMatroxLe5 && _Is4PinLayout)
                    {
                        await HandleStartupAsync(ProductCategory.LIVE_IO, (_IsNC1Sdi ? ProductType.SELROTO_CONNECT_TETRA : ProductType.SELROTO_SDI_IO_WOW_LE5), true);
                    }
                    else
                    {
                        await HandleStartupAsync(ProductCategory.LIVE_IO, (_IsNC1Sdi ? ProductType.SELROTO_SDI_IO_LE4 : ProductType.SELROTO_SDI_IO_WOW_LE5), true);
                    }
                }
                else
                {
                    // Unbranded starts pick the SDI or IP type from -product_sdi and pass
                    // brand_viz false, so HandleStartup always opens the registration dialog when
                    // registration is needed.
                    await HandleStartupAsync(ProductCategory.LIVE_IO, (_IsNC1Sdi ? ProductType.NC1_SDI_IO : ProductType.NC1_IP_IO), false);
                }
            }
            // Runs even with -skip_registration; a matching adapter shows the warning and marks
            // startup as aborted.
            if (PreventTetraLaunchingOnIntelArc && IsIntelArcCardInUse())
            {
                MessageBox.Show(
                    Strings.PreventTetraLaunchingOnIntelArc,
                    "Intel® Arc™ Graphics", MessageBoxButton.OK, MessageBoxImage.Warning);
                ms_AbortingStartup = true;
            }
            // ms_AbortingStartup may have been set by the licensing methods or the adapter check.
            // Either way, the app shuts down without calling base.OnStartup.
            if (ms_AbortingStartup)
            {
                this.Shutdown();
            }
            else
            {
                // For the SDI LE5 product the card is queried first. Zero inputs and zero outputs,
                // which is also the result when the expected model was not seen, turn auto-launch
                // off so MainWindow opens instead.
                if (_IsNC1Sdi && _IsMatroxLe5)
                {
                    ParseMatroxCardInfo();
                    // No SDI channels were found on the card.
                    if (_CardIn == 0 && _CardOut == 0)
                    {
                        launchingNC1product = false;
                    }
                }
                if (launchingNC1product)
                {
                    Utilities.FrameworkDebugOutput("LaunchNC1Application");
                    LaunchNC1Application();
                }
                else
                {
                    // The window work runs inside a Task.Run body and is handed to
                    // NetUtilities.InvokeIfNecessary. The await waits for that task, so
                    // base.OnStartup runs after it.
                    await Task.Run(() =>
                    {
                        NetUtilities.InvokeIfNecessary(() =>
                        {
                            if (DoDriverCheck)
                            {
                                // The product name is read again here. For the Tetra product, a
                                // failed check shows a warning and starts a browser through
                                // StartBreakawayProcess, but startup still continues.
                                if (string.Equals(GetProductNameFromRegistry(), "SELROTO_CONNECT_TETRA", StringComparison.OrdinalIgnoreCase))
                                {
                                    VideoDriverCheck driverCheck = new VideoDriverCheck(TETRA_INTEL_MIN_DISPLAY_DRIVER_VERSION, TETRA_INTEL_MIN_DISPLAY_DRIVER_DATE, NVIDIA_MIN_DISPLAY_DRIVER_VERSION, NVIDIA_MIN_DISPLAY_DRIVER_DATE);
                                    if (driverCheck.CheckDrivers() == false)
                                    {
                                        MessageBox.Show(
                                            "Please update your Intel GPU drivers before you use this product.",
                                            driverCheck.OldDriverCardName, MessageBoxButton.OK, MessageBoxImage.Warning);
                                        WindowsLock.StartBreakawayProcess(driverCheck.BrowserProcess, "https://www.intel.com/content/www/us/en/support/detect.html");
                                    }
                                    if (ms_AbortingStartup)
                                    {
                                        this.Shutdown();
                                    }
                                }
                                else
                                {
                                    // Other products run the check with the general minimums and
                                    // ignore the result.
                                    VideoDriverCheck driverCheck = new VideoDriverCheck(INTEL_MIN_DISPLAY_DRIVER_VERSION, INTEL_MIN_DISPLAY_DRIVER_DATE, NVIDIA_MIN_DISPLAY_DRIVER_VERSION, NVIDIA_MIN_DISPLAY_DRIVER_DATE);
                                    driverCheck.CheckDrivers();
                                }
                            }
                            // MainWindow is only created when nothing above aborted startup; it
                            // receives this App and the SDI flag.
                            if (!ms_AbortingStartup)
                            {
                                MainWindow mainWindow = new MainWindow(this, _IsNC1Sdi);
                                mainWindow.Init();
                                mainWindow.Show();
                            }
                        });

                    });
                }
            }
            // The launch branch also reaches this point, right after it starts the launcher.
            if (!ms_AbortingStartup)
            {
                base.OnStartup(args);
            }
        }

        /// <summary>
        /// Enumerates display adapters and reports whether any adapter attached to the desktop has
        /// a description containing both search words, ignoring case.
        /// </summary>
        private bool IsIntelArcCardInUse()
        {
            string intel = "Intel";
            string arc = "Arc";
            DISPLAY_DEVICE d = new DISPLAY_DEVICE();
            uint devIdx = 0;
            // EnumDisplayDevices requires cb to be set to the struct size. The same struct is
            // reused for every index, so each call overwrites the previous adapter's fields.
            d.cb = Marshal.SizeOf<DISPLAY_DEVICE>(d);
            d.StateFlags |= DisplayDeviceStateFlags.AttachedToDesktop;

            try
            {
                // Passing null for lpDevice enumerates adapters rather than monitors, and flag 1
                // asks for the device interface name in DeviceID. The post-increment starts at
                // index 0, and the loop stops on the first false return.
                while (EnumDisplayDevices(null, devIdx++, ref d, 1))
                {
                    if (
                        ((d.StateFlags & DisplayDeviceStateFlags.AttachedToDesktop) == DisplayDeviceStateFlags.AttachedToDesktop) &&
                        d.DeviceString.Contains(intel, StringComparison.OrdinalIgnoreCase) &&
                        d.DeviceString.Contains(arc, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure during enumeration is reported as no matching card, letting startup
                // continue.
                return false;
            }
            return false;
        }

        /// <summary>
        /// Builds a .lnk through the Windows Script Host COM object on the current user's desktop,
        /// pointing at the configurator under Program Files. Any COM or file error is swallowed, so
        /// a failed shortcut never stops startup.
        /// </summary>
        private void CreateTetraShortcut()
        {
            try
            {
                object shellType = new object();
                string CommonFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                // SpecialFolders.Item takes the folder name by reference as an object, which is
                // why the string is assigned to an object variable.
                shellType = "Desktop";
                string ShortcutPath = (string)shell.SpecialFolders.Item(ref shellType) + "\\LorraVel Tetra.lnk";

                IWshRuntimeLibrary.IWshShortcut ShortCut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(ShortcutPath);
                ShortCut.WorkingDirectory = $@"{CommonFolder}\selroto\LorraVel Tetra\AddOns\Selroto IO Configurator";
                ShortCut.TargetPath = $@"{CommonFolder}\selroto\LorraVel Tetra\AddOns\Selroto IO Configurator\Selroto IO Configurator.exe";
                ShortCut.IconLocation = $@"{CommonFolder}\selroto\LorraVel Tetra\Installer_icon.ico";
                // The same flags OnStartup injects for a bare start, without -neo.
                ShortCut.Arguments = "-auto_launch -product_sdi -matrox_le5 -4_pin_layout -brand_viz";
                ShortCut.Save();
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// These are static so the static licensing methods can set them, and OnStartup and the
        /// instance properties can read them afterwards.
        /// </summary>
        protected static ProductType m_ProductType = ProductType.NOT_CE_PRODUCT;  // .NET value to describe our product type.
        public static bool _Force_WaterMark { get; set; } = false;     // Option to force watermark in both legacy and new license system.
        /// <summary>
        /// Nothing in this file resets it once set; OnStartup then shuts down instead of opening a
        /// window.
        /// </summary>
        protected static bool ms_AbortingStartup = false;      // True if we are not continuing to open main window.
        protected static ProductConfig m_ProductConfig = null;

        protected bool _IsVizBrand = false;  // True if Selroto branding is on for the "-brand_viz" command line parameter.

        /// <summary>
        /// Chooses the product configuration and enforces a single running instance. It then either
        /// delegates to the registration flow or leases a license and settles the watermark state.
        /// Every failure path sets ms_AbortingStartup and returns rather than throwing.
        /// </summary>
        private static async Task HandleStartupAsync(ProductCategory pCategory, ProductType pType, bool brand_viz = false)
        {
            m_ProductType = pType;
            m_ProductConfig = ProductConfigRetriever.GetProductConfig(pType);
            if (m_ProductConfig == null)
            {
                // No acceptable product found.  Show dialog and tell user to install NC1.
                OKDialog dialog = new OKDialog();
                dialog.Dialog_Title.Content = Strings.ProductConfigError;
                dialog.Dialog_Message.Text = Strings.IxteZoInstallationNotDetected;
                dialog.ShowDialog();
                ms_AbortingStartup = true;
                return;
            }
            else
            {
                // Named events act as a cross-process lock. If this product's launch event or the
                // launcher's configured event already exists, another instance is running;
                // otherwise this instance creates its own launch event.
                if (LicensingCommunicationServer.EventAlreadyExist("ZENNONIA_LAUNCH_" + m_ProductConfig.Name) ||
                    LicensingCommunicationServer.EventAlreadyExist("NTK_UI_CONFIGURED"))
                {
                    // Another instance is already running.
                    OKDialog dialog = new OKDialog();
                    dialog.Dialog_Title.Content = "Application launch error";
                    dialog.Dialog_Message.Text = "Another copy of this application is already running.\n";
                    dialog.ShowDialog();
                    ms_AbortingStartup = true;
                    return;
                }
                LicensingCommunicationServer.SetNamedEvent("ZENNONIA_LAUNCH_" + m_ProductConfig.Name);
            }

            bool isOk = false;
            // Products without Selroto licensing go through the registration dialog flow.
            // Watermark and the licence monitor are not set up on that path.
            if (m_ProductConfig.SelrotoLicensing == false)
            {
                HandleStartup(pCategory, pType, brand_viz);
                return;
            }

            // The EULA choice depends first on the software-only registry flag and then on the
            // product type; HandleStartup repeats the same selection.
            int? isSoftwareOnly = GetProductAndSoftwareOnly();
            EULA eula = null;
            if (isSoftwareOnly != null && isSoftwareOnly > 0)
            {
                eula = (pType == ProductType.SELROTO_NDI_CONFIGURATOR || pType == ProductType.SELROTO_NDI_CONFIGURATOR_IP) ? new EULA(EulaType.Ndi_Sw) : new EULA(EulaType.Zennonia_Sw);
            }
            else if (pType == ProductType.SELROTO_SDI_IO_LE4 || pType == ProductType.SELROTO_SDI_IO_WOW_LE5 || pType == ProductType.SELROTO_CONNECT_TETRA)
            {
                eula = new EULA(EulaType.Wow_Le4);
            }
            else
            {
                eula = new EULA(EulaType.Svc);
            }
            eula.SetMaskEnabled(false);

            // With requestLicense false and silent true, the lease below is attempted without
            // prompting. The monitor's legacy controller is created later with the opposite
            // settings.
            VizLicCntlr vizLicenseCntlr = new VizLicCntlr(m_ProductConfig.ProductType, requestLicense: false, silent: true, pCategory);
            vizLicenseCntlr.EULAUri = eula.GetUri();
            isOk = await vizLicenseCntlr.LeaseAsync(allowVideoControlAppLaunch: false);

            // The controller can request a watermark even when the lease succeeds. A failed lease
            // falls back to a watermark only if both the product config and the controller allow
            // it; otherwise startup aborts.
            _Force_WaterMark = vizLicenseCntlr.WatermarkWithVizLicense;
            if (!isOk)
            {
                if (m_ProductConfig.ShowWatermarkWhenUnregistered && vizLicenseCntlr.SkipLicenseAndShowWatermark)
                {
                    _Force_WaterMark = true;
                }
                else
                {
                    ms_AbortingStartup = true;
                    return;
                }
            }

            // The watermark named event is raised here and raised again just before the launcher's
            // config file is rewritten.
            if (_Force_WaterMark)
            {
                LicensingCommunicationServer.SetWatermarkEvent();
            }
            StartLicenseMonitor();
        }

        /// <summary>
        /// Creates the run-time license monitor unless the product disables run-time checks or
        /// startup has already fallen back to an allowed watermark.
        /// </summary>
        private static void StartLicenseMonitor()
        {
            // Do not perform run-time license checks for SW only products no matter what setting we read from File, the exe settings or license preference override.
            if (m_ProductConfig.SelrotoLicensingNoRuntimeChecks)
            {
                return;
            }

            // Do not perform run-time license checks if user does not have a valid license at the start and product is configured to show WM.
            if (_Force_WaterMark && m_ProductConfig.ShowWatermarkWhenUnregistered)
            {
                return;
            }

            // The monitor is keyed to this assembly's full name and to the config's core and
            // additional product codes.
            _licenseMonitor = new LicenseMonitor(typeof(App).Assembly.FullName, m_ProductConfig.CoreProductCodes, m_ProductConfig.AdditionalProductCodes, m_ProductConfig.SelrotoLicensingLocalOnly, m_ProductConfig.UseSelrotoTestEnvironment);
            // Unlike the startup lease, this controller may request a license and show UI, and it
            // carries ProductCategory.INVALID.
            _licenseMonitor.VizLicCntlrForLegacy = new VizLicCntlr(m_ProductConfig.ProductType, requestLicense: true, silent: false, ProductCategory.INVALID);
        }

        // Start up Registration dialog and log into NT network services.
        protected static void HandleStartup(ProductCategory pCategory, ProductType pType, bool brand_viz = false)
        {
            // Registration flow for products without lease-based licensing. It decides from the
            // stored registration whether dialogs are needed, refreshes the subscription on
            // registered machines, and sets ms_AbortingStartup when the user declines or
            // registration fails.
            ZennoNiaLrsError nwError = new ZennoNiaLrsError();
            string nwMessageString = "";

            int? isSoftwareOnly = GetProductAndSoftwareOnly();
            EULA eula = null;
            if (isSoftwareOnly != null && isSoftwareOnly > 0)
            {
                eula = (pType == ProductType.SELROTO_NDI_CONFIGURATOR || pType == ProductType.SELROTO_NDI_CONFIGURATOR_IP) ? new EULA(EulaType.Ndi_Sw) : new EULA(EulaType.Zennonia_Sw);
            }
            else if (pType == ProductType.SELROTO_SDI_IO_LE4 || pType == ProductType.SELROTO_SDI_IO_WOW_LE5 || pType == ProductType.SELROTO_CONNECT_TETRA)
            {
                eula = new EULA(EulaType.Wow_Le4);
            }
            else
            {
                eula = new EULA(EulaType.Svc);
            }
            eula.SetMaskEnabled(false);

            bool isOk = false;
            bool isRegistered = false;
            bool productSupported = true;
            bool openDialog = true;
            // For branded products the registration dialog is only shown on software-only
            // installs; otherwise accepting the EULA is enough to continue.
            if (brand_viz)
                openDialog = isSoftwareOnly != null && isSoftwareOnly > 0;
            RegistrationDialogModel registrationDialog = new RegistrationDialogModel(pCategory);

            // A registration only counts if its stored product type also has a product config.
            isRegistered = registrationDialog.RegistrationObject.IsRegistered() && ProductConfigRetriever.GetProductConfig(registrationDialog.RegistrationObject.ProductType()) != null;
            Utilities.FrameworkDebugOutput("NC1IO isRegistered == " + isRegistered.ToString());
            // m_ProductType comes from the stored registration but m_ProductConfig from the
            // requested type, so the two can differ until a dialog refreshes both below.
            m_ProductType = registrationDialog.RegistrationObject.ProductType();

            m_ProductConfig = ProductConfigRetriever.GetProductConfig(pType);

            string pmod = registrationDialog.RegistrationObject.ComputerPlatform().ToString();
            int hwtype = (int)registrationDialog.RegistrationObject.ZennoNiaHardwareType();
            productSupported = m_ProductConfig != null;

            isOk = isRegistered;
            // Dialogs are needed when the machine is not registered, when the requested type has
            // no config, or when the registration holds NOT_CE_PRODUCT.
            if ((!isRegistered) || (!productSupported) || (m_ProductType == ProductType.NOT_CE_PRODUCT))
            {
                // Without the registration dialog, an already accepted EULA skips the dialog
                // entirely. With it, the EULA is shown first, and because && short-circuits, the
                // registration dialog opens only if the EULA is accepted.
                if(!openDialog)
                    isOk = eula.IsEULAAccepted() || eula.ShowDialog().Value;
                else
                    isOk = eula.ShowDialog().Value && ((RegistrationDialogModel)DialogModel.OpenDialog(registrationDialog)).DialogResult.Value;

                // Both product fields are re-read from the registration object, which the dialog
                // may have changed.
                m_ProductType = registrationDialog.RegistrationObject.ProductType();
                m_ProductConfig = ProductConfigRetriever.GetProductConfig(m_ProductType);
            }
            else if (isRegistered && !eula.IsEULAAccepted())
            {
                // Show the EULA.
                if (! eula.ShowDialog().Value)
                {
                    ms_AbortingStartup = true;
                }
            }
            else if (registrationDialog.RegistrationObject.IsRegistered())
            {
                // update registration timeout (this just writes the registry value)
                try
                {
                    // An empty stored serial is replaced with a fixed literal before the
                    // subscription query.
                    int days_left = ZennoNiaSubscriptionCheck.GetDaysLeft(
                            String.IsNullOrEmpty(registrationDialog.RegistrationObject.SerialNumber()) ?
                                "DEADBEEF" : registrationDialog.RegistrationObject.SerialNumber(),
                            registrationDialog.RegistrationObject.HardwareId(),
                            out nwError,
                            out nwMessageString);

                    Utilities.FrameworkDebugOutput(String.Format("1) ZennoNia registration -  error_code: {0}, error_string: {1}", nwError.ToString(), nwMessageString));

                    // An invalid-parameter reply removes the stored registration, and a server
                    // error sets the timeout to zero. Neither path aborts this start, because isOk
                    // is still true.
                    if (nwError == ZennoNiaLrsError.LRS_INVALID_PARAM)
                    {
                        Utilities.FrameworkDebugOutput("2) ZennoNia registration nuked");
                        registrationDialog.RegistrationObject.NukeRegistration();
                    }
                    else if (nwError == ZennoNiaLrsError.LRS_SERVER_ERR)
                    {
                        Utilities.FrameworkDebugOutput("3) ZennoNia registration timeout set to 0");
                        registrationDialog.RegistrationObject.SetRegistrationTimeout(0);
                    }
                    else
                    {
                        Utilities.FrameworkDebugOutput("4) ZennoNia registration not nuked");
                        // The timeout is only ever extended. Hours are converted to whole days by
                        // integer division, so 1000 hours left gives 41 days; a server answer of
                        // 60 days then replaces it, while 30 would not.
                        if (days_left > 0 && days_left > (registrationDialog.RegistrationObject.TimeLimitedHoursLeft() / 24))
                        {
                            registrationDialog.RegistrationObject.SetRegistrationTimeout(days_left);
                        }

                        // Fifteen remaining days or fewer shows the expired message, and 16 to 45
                        // days shows the count minus 15. For example, 720 hours (30 days) reports
                        // 15 days left.
                        if (registrationDialog.RegistrationObject.TimeLimitedHoursLeft() / 24 <= 15)
                        {
                            OpenMsgBox(
                                "Please Renew",
                                String.Format("Your subscription has run out. Please renew your subscription at https://store.example/"));
                        }
                        else if (registrationDialog.RegistrationObject.TimeLimitedHoursLeft() / 24 <= 45)
                        {
                            OpenMsgBox(
                                "Please Renew",
                                String.Format("Your subscription only has {0} days left. Please renew your subscription at https://store.example/",
                                    (registrationDialog.RegistrationObject.TimeLimitedHoursLeft() / 24) - 15));
                        }
                    }
                }
                catch (Exception subsException)
                {

                }
            }

            // Reached on every branch. A registered machine whose EULA was refused has isOk true
            // here but is already aborting.
            if (!isOk)
            {
                ms_AbortingStartup = true;
            }
        }

        /// <summary>
        /// Returns the card info tool's path only for the Tetra product and only if the file
        /// exists. Every other case, including a missing config, yields an empty string.
        /// </summary>
        private string GetXinfoCLIExePath()
        {
            // Falls back to the Tetra config when licensing has not set one, as with
            // -skip_registration, and stores it in m_ProductConfig for later callers.
            if (ProductConfig == null)
                m_ProductConfig = ProductConfigRetriever.GetProductConfig(ProductType.SELROTO_CONNECT_TETRA);
            if (ProductConfig == null)
                return String.Empty;

            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\";
            // The folder is "selroto" if the product name contains it, ignoring case, and
            // "ZennoNia" otherwise.
            string product_install_dir = programFiles + (ProductConfig.Name.ToLower().Contains("selroto") ? "selroto" : "ZennoNia") + "\\";
            if (ProductConfig.ProductType == ProductType.SELROTO_CONNECT_TETRA)
            {
                product_install_dir += "LorraVel Tetra" + "\\AddOns\\Selroto IO Configurator\\mveXinfoCLI.exe";
            }
            else
            {
                return String.Empty;

            }

            try
            {
                if (!String.IsNullOrEmpty(product_install_dir) && System.IO.File.Exists(product_install_dir))
                {
                    return product_install_dir;
                }
            }
            catch
            {
                return String.Empty;
            }
            return String.Empty;
        }
        ///<summary>
        ///Read the card model, serial number and SDI channel counts from the Matrox xinfo tool.
        ///</summary>
        public void ParseMatroxCardInfo()
        {
            // Runs the card info tool with -r and scans its redirected output for serial, model
            // and SDI channel lines, storing the values in the _Card fields. Scanning stops at the
            // first SDI line seen after a matching model; if that never happens, all four fields
            // are reset.
            bool SDI_Found;
            // An empty path makes Process.Start throw, which lands in the catch and leaves the
            // card fields unchanged.
            string xinfoPath = GetXinfoCLIExePath();
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = xinfoPath;
                p.StartInfo.Arguments = "-r";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardInput = true;
                p.Start();

                if (p == null)
                {
                    return;
                }
                SDI_Found = false;

                // Output lines arrive on a thread other than the caller's. Each line's parsing
                // runs through ExceptionLogger.PerformActionAndLogExceptions.
                p.OutputDataReceived += (sender, e) =>
                {
                    Action<string> action = (outputData) =>
                    {
                        // Once SDI_Found is set, every later line is ignored, so the first
                        // matching card's values are kept. Null data, which marks the end of
                        // output, is skipped as well.
                        if (!String.IsNullOrEmpty(outputData) && (!SDI_Found))
                        {
                            if (outputData.StartsWith("serial number:", StringComparison.OrdinalIgnoreCase))
                            {
                                string[] tokens = outputData.Split(':');
                                _CardSerial = tokens.Length > 1 ? tokens[1].Trim() : string.Empty;
                            }
                            if (outputData.StartsWith("hardware model:", StringComparison.OrdinalIgnoreCase))
                            {
                                string[] tokens = outputData.Split(':');
                                _CardModel = tokens.Length > 1 ? tokens[1].Trim() : string.Empty;
                            }
                            // For a line such as "SDI: in: 4 out: 4", splitting on ':' leaves the
                            // in count with a trailing " out" in the third token and the out count
                            // in the fourth, so both parse as 4. A failed parse stores 0.
                            if (outputData.StartsWith("SDI:", StringComparison.OrdinalIgnoreCase))
                            {
                                string[] tokens = outputData.Split(':');
                                string CardIn = tokens.Length > 1 ? tokens[2].Trim() : string.Empty;
                                CardIn = CardIn.Replace(" out", "", StringComparison.OrdinalIgnoreCase);
                                string CardOut = tokens.Length > 1 ? tokens[3].Trim() : string.Empty;
                                Int32.TryParse(CardIn, out _CardIn);
                                Int32.TryParse(CardOut, out _CardOut);
                                // The match requires the model line to come before the SDI line,
                                // because the model check uses the value already stored.
                                if (IsMatroxLe5 == true)
                                {
                                    if (!String.IsNullOrEmpty(_CardModel) && (_CardModel.Contains("DLE5L")))
                                        SDI_Found = true;
                                }
                            }
                        }
                    };
                    ExceptionLogger.PerformActionAndLogExceptions<string>(action, e.Data);
                };
                // The handler is attached before BeginOutputReadLine so no line is missed.
                p.BeginOutputReadLine();

                if (p != null)
                {
                    // Polls every 100 ms until the tool exits. The parameterless WaitForExit then
                    // waits for the redirected output to be fully read, so the handler has seen
                    // every line before SDI_Found is checked.
                    while (!p.HasExited)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    p.WaitForExit();
                }

                if (p != null)
                {
                    p.Close();
                    p.Dispose();
                }
                if (!SDI_Found)
                {
                    _CardModel = string.Empty;
                    _CardSerial = string.Empty;
                    _CardIn = 0;
                    _CardOut = 0;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing tool, is only logged; the card fields keep
                // whatever was parsed before it.
                Utilities.FrameworkDebugOutput(String.Format("Exception occured {0}", ex.ToString()), "WPF");
                Utilities.FrameworkDebugOutput("Couldn't read from the Matrox xinfo app", "WPF");
            }
        }

        /// <summary>
        /// Collects the container types of all core and additional product codes and drops
        /// duplicates with the same Firmcode and CmActId, keeping the first. It then calls
        /// CodeMeter.GetContainers keyed by the first core product code and makes the results
        /// unique by container serial. ProductConfig must be set and must have at least one core
        /// code.
        /// </summary>
        public IEnumerable<Container> GetContainers()
        {
            var containerTypes = ProductConfig.CoreProductCodes.SelectMany(x => x.GetContainerTypes(ProductConfig.UseSelrotoTestEnvironment)).ToList();
            if (ProductConfig.AdditionalProductCodes.Count > 0)
            {
                var additionalProductCodeTypes = ProductConfig.AdditionalProductCodes.SelectMany(x => x.GetContainerTypes(ProductConfig.UseSelrotoTestEnvironment)).ToList();
                containerTypes.AddRange(additionalProductCodeTypes);
            }

            containerTypes = containerTypes.GroupBy(x => new { x.Firmcode, x.CmActId }).Select(x => x.First()).ToList();
            return Framework.Licensing.TELDEVEL.CodeMeter.GetContainers(ProductConfig.CoreProductCodes.First(), ProductConfig.UseSelrotoTestEnvironment, ProductConfig.SelrotoLicensingLocalOnly, containerTypes).DistinctBy(x => x.ContainerSerial).ToList();
        }

        // Open the NC1's live panels.
        public void LaunchNC1Application()
        {
            // Show splashscreen before launching the live panel

            try
            {
                // The splash image comes from the product config when licensing set one. Otherwise
                // it is chosen by registry product name, with a generic image as the last choice.
                string splashImagePath = string.Empty;
                if (m_ProductConfig != null)
                {
                    splashImagePath = m_ProductConfig.AppSplashPath;
                }
                else if (string.Equals(GetProductNameFromRegistry(), "NC1IOSDI", StringComparison.OrdinalIgnoreCase))
                {
                    splashImagePath = "Images/NC1IO_splash.bmp";
                }
                else if (string.Equals(GetProductNameFromRegistry(), "NC1IOIP", StringComparison.OrdinalIgnoreCase))
                {
                    splashImagePath = "Images/NC1IO_IP_Splash.bmp";
                }
                else if (string.Equals(GetProductNameFromRegistry(), "SELROTO_SDI_IO", StringComparison.OrdinalIgnoreCase))
                {
                    splashImagePath = "Images/Selroto_SDI_IO_Splash.bmp";
                }
                else if (string.Equals(GetProductNameFromRegistry(), "SELROTO_2110_IO", StringComparison.OrdinalIgnoreCase))
                {
                    splashImagePath = "Images/Selroto_2110_IO_Splash.bmp";
                }
                else if (string.Equals(GetProductNameFromRegistry(), "SELROTO_CONNECT_TETRA", StringComparison.OrdinalIgnoreCase))
                {
                    splashImagePath = "Images/LorraVel_Tetra_Splash.png";
                }
                else
                {
                    splashImagePath = "Images/GenericAppSplashScreen.bmp";
                }

                _SplashScreen = new SplashScreen(splashImagePath);
                // Show(false) disables auto-close, so the splash stays until CloseSplashAndExit
                // closes it. Any failure here is only logged, and the launch continues.
                _SplashScreen.Show(false);
                if (MainWindow != null)
                {
                    MainWindow.Hide();
                }
            }
            catch
            {
                Utilities.FrameworkDebugOutput("Failed to show splash screen.");
            }

            // Launches are counted in the registry, and the clamp keeps the stored value at 9 or
            // below. A stored 12 becomes min(12, 8) + 1 = 9, a stored 3 becomes 4, and a missing
            // or non-DWORD value becomes 1.
            if (! IsAvTest)
            {
                RegistryKey registryKey = NC1Registry.GetRegistryKey("Software\\NC1\\Configuration\\");
                if (registryKey != null)
                {
                    int numLaunches = 0;
                    object value = registryKey.GetValue("num_launches");
                    if (value is int)
                    {
                        numLaunches = Math.Min(((int)value), NUM_LAUNCHES_TO_SHOW_CONFIG);  // Clamp high end value at 8.
                    }
                    numLaunches++;
                    try
                    {
                        registryKey.SetValue("num_launches", numLaunches, RegistryValueKind.DWord);
                    }
                    catch
                    {
                        Utilities.FrameworkDebugOutput("Failed to write num_launches to registry.");
                    }
                }
            }
            try
            {
                string appPath = string.Empty;

                // The launcher is looked for three folder levels above this assembly, first in
                // Bin64 and then in Bin64\Release. If neither location exists, the method returns
                // without starting anything.
                string dirPath = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)));
                List<string> subDirPaths = new List<string>() { "Bin64", @"Bin64\Release" };
                string appName = "Application.Launcher.x64.exe";

                foreach (string dirName in subDirPaths)
                {
                    string filePath = Path.Combine(dirPath, dirName) + "\\" + appName;
                    if (File.Exists(filePath))
                    {
                        appPath = filePath;
                        break;
                    }
                }

                Utilities.FrameworkDebugOutput("Launching NC1, AppPath :" + appPath);
                if (String.IsNullOrEmpty(appPath))
                {
                    return;
                }

                // The config path is empty for an unrecognized product, leaving only the file name
                // as the argument. The whole path is quoted so folders with spaces survive.
                string configPath = GetLauncherConfigPath();
                string appArgs = "\"" + configPath + LAUNCH_CONFIG_FILE_NAME + "\"";

                // The watermark flag is written into the launcher's config before the launcher
                // starts, so the launcher reads the current value.
                FixWatermarkSettingInConfigFile(configPath + LAUNCH_CONFIG_FILE_NAME);
                _NC1LauncherProcess = new Process();
                // This task is started before the process and blocks until the ready event, then
                // on the UI thread exchanges window handles. If the config has no product codes,
                // legacy validation is announced. Otherwise every active lease is sent, followed
                // by legacy when no watermark is forced and no lease exists, or by TELDEVEL.
                Task.Run(() =>
                {
                    LicensingCommunicationServer.WaitForReadyEvent();
                    this.Dispatcher.Invoke(() =>
                    {
                        IntPtr windowHanle = new WindowInteropHelper(MainWindow).Handle;
                        LicensingCommunicationServer.RegisterExternalHandle(_NC1LauncherProcess.MainWindowHandle);
                        LicensingCommunicationServer.SendHandle(_NC1LauncherProcess.MainWindowHandle, windowHanle);
                        if (m_ProductConfig.CoreProductCodes.Count == 0 && m_ProductConfig.AdditionalProductCodes.Count == 0)
                        {
                            LicensingCommunicationServer.Send(new LicenseMessage { Message = "Use legacy license validation" });
                            return;
                        }

                        List<LeaseObject> leases = this.GetContainers().SelectMany(x => x.ActiveLeases).ToList();
                        leases.ForEach(x =>
                        {
                            LicensingCommunicationServer.Send(x);
                        });

                        if (App._Force_WaterMark == false && leases.Count == 0)
                        {
                            LicensingCommunicationServer.Send(new LicenseMessage { Message = "Use legacy license validation" });
                            return;
                        }
                        LicensingCommunicationServer.Send(new LicenseMessage { Message = "Use TELDEVEL license validation" });
                    });
                });

                _NC1LauncherProcess.StartInfo.FileName = appPath;
                _NC1LauncherProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(appPath);
                _NC1LauncherProcess.StartInfo.Arguments = appArgs;
                _NC1LauncherProcess.StartInfo.CreateNoWindow = false;
                // EnableRaisingEvents must be set before Start for Exited to fire. The exit
                // handler closes the splash and shuts this app down.
                _NC1LauncherProcess.EnableRaisingEvents = true;
                _NC1LauncherProcess.Exited += (sender, args) =>
                {
                    NetUtilities.InvokeIfNecessary(() =>
                       {
                           CloseSplashAndExit();
                       });
                };
                _NC1LauncherProcess.Start();
                // The launcher is added to the job right after Start, so it runs under the job
                // created in OnStartup.
                _NC1Job.AddProcess(_NC1LauncherProcess.Handle);
                Task.Run(() =>
                {
                    // Creates or opens the manual-reset configured event and waits up to 60000 ms
                    // (60 s). Whether the event was signaled or the wait timed out, this app then
                    // closes its splash and exits; whichever of this and the Exited handler comes
                    // first ends the app.
                    NativeMethods.WaitForSingleObject(NativeMethods.CreateEvent(IntPtr.Zero, true, false, "NTK_UI_CONFIGURED"), 60000u);
                    NetUtilities.InvokeIfNecessary(() =>
                    {
                        CloseSplashAndExit();
                    });
                });
            }
            catch
            {
                // Any launch failure still closes the splash and shuts down, because ShutdownMode
                // is explicit and nothing else would end the app.
                Utilities.FrameworkDebugOutput("Failed to launch the NC1 live panel");
                NetUtilities.InvokeIfNecessary(() =>
                {
                    CloseSplashAndExit();
                });
            }
        }

        /// <summary>
        /// Maps the registry product name to the folder holding the launcher config. The two NC1
        /// names and Tetra get fixed folders, and the two Selroto IO names get the user's temp
        /// folder. Anything else, including a null name, gets an empty string.
        /// </summary>
        public string GetLauncherConfigPath()
        {
            string configPath = string.Empty;
            if (string.Equals(GetProductNameFromRegistry(), "NC1IOSDI", StringComparison.OrdinalIgnoreCase))
            {
                configPath = "C:\\NC1SDI\\";
            }
            else if (string.Equals(GetProductNameFromRegistry(), "NC1IOIP", StringComparison.OrdinalIgnoreCase))
            {
                configPath = "C:\\NC1IP\\";
            }
            else if (string.Equals(GetProductNameFromRegistry(), "SELROTO_SDI_IO", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(GetProductNameFromRegistry(), "SELROTO_2110_IO", StringComparison.OrdinalIgnoreCase))
            {
                configPath = Path.GetTempPath();
            }
            else if (string.Equals(GetProductNameFromRegistry(), "SELROTO_CONNECT_TETRA", StringComparison.OrdinalIgnoreCase))
            {
                configPath = "C:\\SELROTO_TETRA\\";
            }
            return configPath;
        }

        /// <summary>
        /// Raises the watermark event when forced, then sets the watermark attribute to true or
        /// false on every parameters element under each module whose filename starts with
        /// Module.CombineVideo. It saves the result without an XML declaration.
        /// </summary>
        private void FixWatermarkSettingInConfigFile(string configPath)
        {
            Utilities.FrameworkDebugOutput("Fixing watermark setting Force=" + _Force_WaterMark, "VIZ_LIC");
            if (_Force_WaterMark)
            {
                LicensingCommunicationServer.SetWatermarkEvent();
            }
            // A missing file is skipped silently. Any exception, such as a module without a
            // filename attribute, ends the rewrite, and one thrown before the save leaves the file
            // as it was.
            if (!string.IsNullOrEmpty(configPath) && File.Exists(configPath))
            {
                try
                {
                    var doc = XElement.Load(configPath);
                    
                    foreach (var module in doc.Descendants("module"))
                    {
                        if (module.Attribute("filename").Value.StartsWith("Module.CombineVideo."))
                        {
                            foreach (var parameters in module.Descendants("parameters"))
                            {
                                parameters.SetAttributeValue("watermark", _Force_WaterMark);
                            }
                        }
                    }
                    SaveWithoutXMLHeader(doc, configPath);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Writes the element to path with indentation and without an XML declaration, creating the
        /// folder first. If topElementName is given, the root is renamed for the write and restored
        /// afterwards.
        /// </summary>
        private bool SaveWithoutXMLHeader(XElement element, string path, string topElementName = null)
        {
            var spoofDocName = element.Name.LocalName;

            Directory.CreateDirectory(Path.GetDirectoryName(path));

            if (!String.IsNullOrEmpty(topElementName))
            {
                element.Name = topElementName;
            }

            bool retVal = true;

            // With less than 1 MB free on the drive, the file is left untouched, a message is
            // shown and false is returned.
            if (DiskSpaceChecker.MegabytesOnDriveForPath(path) < 1)
            {
                OpenMsgBox("XML Could Not Be Saved, Out of Disk Space.", "XML Save Failed");
                retVal = false;
            }
            else
            {
                var settings = new XmlWriterSettings()
                {
                    OmitXmlDeclaration = true,
                    Indent = true,
                };
                using (var writer = XmlWriter.Create(path, settings))
                {
                    element.Save(writer);
                }
            }
            // reset name
            element.Name = spoofDocName;
            return retVal;
        }

        /// <summary>
        /// Can be reached from the Exited handler, the configured-event task and the launch catch.
        /// Clearing _SplashScreen makes later calls skip the close, and the splash fades out over 3
        /// seconds.
        /// </summary>
        private void CloseSplashAndExit()
        {
            if (_SplashScreen != null)
            {
                try
                {
                    _SplashScreen.Close(new TimeSpan(0, 0, 3));
                }
                catch
                {
                }
                _SplashScreen = null;
            }
            this.Shutdown();
        }

        /// <summary>
        /// Returns the is_software_only value from the local machine version key. It is null when
        /// the key is missing or the value is absent or not a DWORD, and callers treat only values
        /// above 0 as software-only.
        /// </summary>
        private static int? GetProductAndSoftwareOnly()
        {
            string regKey = @"Software\ZennoNia\Version\";
            RegistryKey productKey = Registry.LocalMachine.OpenSubKey(regKey);
            if (productKey != null)
            {
                // is_software_only is a DWORD, DWORD / Not 0 indicates that its Card configuration is software_only
                return productKey.GetValue("is_software_only") as int?;
            }
            return null;
        }

        // Exception handler.
        protected void AppDispatcherUnhandledException(object sender,
            System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;  // Try not to crash out.
            // The stack trace is built with file info so line numbers are available where symbols
            // exist. The loop keeps the first frame that reports a nonzero line, and logs 0 when
            // none does.
            StackTrace st = new StackTrace(e.Exception, true);
            int line = 0;
            for (int i = 0; line < 1 && i < st.FrameCount; ++i)
            {
                line = st.GetFrame(i).GetFileLineNumber();
            }
            Utilities.FrameworkDebugOutput("Exception on Line Number: " + line.ToString(), "WPF");
            Utilities.FrameworkDebugOutput(e.Exception.ToString(), "WPF");
        }

        /// <summary>
        /// Opens a MessageDialogModel with the given title and message; the title defaults to
        /// "Message".
        /// </summary>
        public static void OpenMsgBox(string message, string title = "Message")
        {
            MessageDialogModel.OpenDialog(new MessageDialogModel(title, message));
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);

            // It is reasonable to call SuppressFinalize for System.Component because Component has a finalizer, and all classes derived from it might have finalizers.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing`  equals true , the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        ///
        /// If disposing equals false , the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_Disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Only managed cleanup happens, and only through Dispose(). The job is
                    // disposed before the launcher handle is closed, and _Disposed makes any
                    // repeated call do nothing.
                    if (_NC1Job != null)
                    {
                        _NC1Job.Dispose();
                        _NC1Job = null;
                    }
                    if (_NC1LauncherProcess != null)
                    {
                        _NC1LauncherProcess.Close();
                        _NC1LauncherProcess = null;
                    }
                }

                // Note disposing has been done.
                _Disposed = true;

            }
        }

        #endregion
        // Get the product name stored in registry
        public static string GetProductNameFromRegistry()
        {
            // Reads the product name string from the local machine version key. The result is
            // empty when the key is missing or reading throws. It is null when the value is
            // missing or not a string, because the as cast overwrites the empty default.
            string product_num = string.Empty;
            try
            {
                string regKey = @"Software\ZennoNia\Version\";
                RegistryKey version_key = Registry.LocalMachine.OpenSubKey(regKey);
                if (version_key != null)
                {
                    product_num = version_key.GetValue("product_number_zennonia_connect1") as string;  // get HKLM\software\ZennoNia\Version\product_number_zennonia_connect1;
                }
            }
            catch
            {
                return product_num;
            }
            return product_num;
        }
    }
}
