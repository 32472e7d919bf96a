/*
 * Starts a WPF editor as a single instance, then runs a gated startup before showing the main
 * window. The constructor claims a named event, which lets a second copy detect the first, bring
 * its windows forward and stop; Main then skips Run. It also installs the shared style
 * dictionaries, records a build id and attaches exception handlers. On Startup the code swaps in a
 * palette taken from an XML argument and checks registration and subscription. It shows splash
 * windows per screen, checks the graphics device and asks for the EULA and registration. Every
 * path that leaves the startup handler closes the splash windows first.
 */
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using FrameWork.Versions.Base.CLR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Diagnostics;

namespace VSE
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Win32 error code that CheckSingletonProcess compares with the last error after
        /// CreateEvent, meaning the named event was already created by another process.
        /// </summary>
        private const int ERROR_ALREADY_EXISTS = 183;

        public readonly string RegistrationKey = @"Software\ZennoNia\ZennoNiaInstallInfo\InstallInfo\0b57ac1e\";
        public const int DaysToWarnAboutSubscription = 50;
        internal bool IsWithinDevelopment = false;
        /// <summary>
        /// Static because Main reads it after the constructor returns early; true means another
        /// instance was found and Run must not be called.
        /// </summary>
        private static bool ms_AbortingStartup = false;
        /// <summary>
        /// One splash window per screen, filled in Application_Startup and closed and cleared
        /// before each of its return points.
        /// </summary>
        private static List<IxtezoSplashWindow> ms_splashWindows;
        private DateTime BuildDate;
        private static ProductConfig m_ProductConfig;
        /// <summary>
        /// Palette read from the XML argument, or the default the reader falls back to; it is
        /// passed to MainWindow and picks which Brushes-Shared dictionary is loaded.
        /// </summary>
        private static string m_PaletteName;

        [DllImport("User32.dll")]
        static extern IntPtr SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll")]
        static extern IntPtr ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateEvent(IntPtr lpSecurityAttributes, bool isManualReset, bool initialState, string name);

        /// <summary>
        /// Runs before Startup, so anything set here is in place when Application_Startup runs, and
        /// ms_AbortingStartup is settled before Main decides whether to call Run.
        /// </summary>
        public App()
        {
            // Location is swapped to its .exe form before the folder is taken, and the working
            // directory becomes that folder so relative file paths resolve beside the executable
            // whatever the launch directory was.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.ChangeExtension(Assembly.GetEntryAssembly().Location, ".exe")));
            // With user overrides off, number and date formatting on this thread follows plain
            // en-US rules whatever the machine's regional settings are.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);

            // Resources are loaded before the singleton check, so even a second instance that is
            // about to quit loads them.
            EnsureApplicationResources();

            if (!CheckSingletonProcess())
            {
                // Other running copies are found by the entry assembly's file name, the same name
                // used for the singleton event.
                var currentProcesses = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location));
                for (int i = 0; i < currentProcesses.Count(); i++)
                {
                    // Only other processes are brought to the foreground, but ShowWindow below
                    // runs for every match, this process included.
                    if (currentProcesses[i].Id != Process.GetCurrentProcess().Id)
                        SetForegroundWindow(currentProcesses[i].MainWindowHandle);
                    ShowWindow(currentProcesses[i].MainWindowHandle, 3); //SW_SHOWMAXIMIZED);
                }
                // The early return leaves the build number and exception handlers unset; Main sees
                // this flag and never starts the dispatcher loop.
                ms_AbortingStartup = true;
                return;
            }

            // Stores the build id in Application.Current.Properties under "build_number", where
            // other code can read it.
            InitBuildNumber();

            IsWithinDevelopment = false;
            // Several handlers share the dispatcher events. HandleUnhandledException and
            // App_DispatcherUnhandledException mark an exception handled, and
            // AppDispatcherUnhandledException also shows its text, so UI-thread exceptions do not
            // end the process.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(App_UnhandledException);
            Application.Current.DispatcherUnhandledException += HandleUnhandledException;
            Application.Current.Dispatcher.UnhandledException += App_DispatcherUnhandledException;
            Application.Current.Exit += App_Exit;
            Application.Current.DispatcherUnhandledException += AppDispatcherUnhandledException;
        }

        /// <summary>
        /// Attached first to DispatcherUnhandledException; AppDispatcherUnhandledException is
        /// attached later to the same event and still runs, showing the message.
        /// </summary>
        private void HandleUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Adds the Onyx style dictionaries to the application resources in a fixed order.
        /// Application_Startup removes whatever is at index 0 of this list when a palette is set,
        /// so the order here decides which dictionary the palette replaces.
        /// </summary>
        public static void EnsureApplicationResources()
        {
            // Added first so that it can be the entry at index 0 that the palette swap removes.
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Brushes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);             
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Defaults-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Defaults-3play.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Buttons-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Buttons-3play.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Tabs-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Textboxes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/AnalogSwitcherButtons-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/AudioMixers-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/Ddrs-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/ScrollBars-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/Sliders-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/Menus-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/Misc-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/Misc-3play.xaml", UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/TimeCode-Shared.xaml", UriKind.Relative)) as ResourceDictionary);            
        }


        /// <summary>
        /// Hook handle handed back to CallNextHookEx in kbd_hook_fn; it is zero until a hook is
        /// installed and stored here.
        /// </summary>
        private static int kbd_hook;

        private const int show_window_hide = 0;
        private const int show_window_show = 5;

        [DllImport("User32.dll")]
        static extern nint FindWindow(string ClassName, string WindowName);

        [DllImport("User32.dll")]
        static extern bool EnableWindow(nint hWnd, bool bEnable);

        [DllImport("User32.dll")]
        static extern bool UpdateWindow(nint hWnd);

        [DllImport("User32.dll")]
        static extern nint GetParent(nint hWnd);

        [DllImport("User32.dll")]
        static extern nint GetShellWindow();

        [DllImport("User32.dll")]
        static extern bool ShowOwnedPopups(nint hWnd, bool fShow);

        [DllImport("User32.dll")]
        static extern nint GetDesktopWindow();

        [DllImport("User32.dll")]
        static extern nint GetWindow(nint hWnd, uint nCmd);

        private const int GW_HWNDNEXT = 2;

        private const int MOD_ALT = 0x0001;
        private const int MOD_CONTROL = 0x0002;
        private const int MOD_SHIFT = 0x0004;
        private const int MOD_WIN = 0x0008;

        private const int VK_TAB = 0x09;
        private const int VK_DELETE = 46;
        private const int VK_ESCAPE = 0x1B;
        private const int VK_LCONTROL = 0xA2;
        private const int VK_RCONTROL = 0XA3;
        private const int VK_LALT = 0xA4;
        private const int VK_RALT = 0xA5;
        private const int VK_LWIN = 0x5B;
        private const int VK_RWIN = 0x5C;
        private const int VK_APPS = 0x5D;

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint modifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// Low-level keyboard hook id for SetWindowsHookEx; such hooks see key events before any
        /// window gets them.
        /// </summary>
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        private const int WM_KILLFOCUS = 0x0008;
        /// <summary>
        /// Bit in KBDLLHOOKSTRUCT.flags that is set while Alt is held, used to detect Alt+Tab.
        /// </summary>
        private const int LLKHF_ALTDOWN = 0x0020;

        [DllImport("user32.dll")]
        private static extern int SetWindowsHookEx(int idHook, App.HookProc lpfn,
    IntPtr hInstance, int threadId);
        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(int idHook);
        [DllImport("user32.dll")]
        private static extern int CallNextHookEx(int idHook, int nCode,
    IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Remembers across hook calls whether a Control key is down, because each callback sees
        /// only one key event.
        /// </summary>
        private static bool control_pressed = false;

        // Declare the structure deriving from the System.ValueType class.
        public struct KBDLLHOOKSTRUCT
        {
            public uint vkCode;
            public uint scanCode;
            public uint flags;
            public uint time;
            public IntPtr dwExtraInfo;
        }
        // Create a managed delegate class.
        public delegate int HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", EntryPoint = "GetLastError")]
        private static extern System.UInt32 GetLastError();
        [DllImport("user32.dll")]
        private static extern System.UInt32 SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Low-level keyboard callback that swallows the Apps key, both Windows keys, Alt+Tab and
        /// Ctrl+Esc, and passes every other event on. Returning nonzero stops the event from
        /// reaching other hooks and windows.
        /// </summary>
        public static int kbd_hook_fn(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // lParam points to the KBDLLHOOKSTRUCT for this event; vkCode and flags are read from
            // it.
            KBDLLHOOKSTRUCT param = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(
                lParam, typeof(KBDLLHOOKSTRUCT));
            string str = Marshal.PtrToStringAuto(wParam);

            // A negative nCode means the event must be passed on untouched, so only non-negative
            // codes are examined.
            if (nCode >= 0)
            {
                // WM_SYSKEYDOWN is checked as well as WM_KEYDOWN because keys pressed while Alt is
                // held, such as Tab in Alt+Tab, arrive as system key messages.
                if (wParam.ToInt32() == WM_KEYDOWN || wParam.ToInt32() == WM_SYSKEYDOWN)
                {
                    if (param.vkCode == VK_LCONTROL || param.vkCode == VK_RCONTROL)
                    {
                        control_pressed = true;
                    }
                    // Ctrl+Esc is found from the saved control_pressed state, since the Escape
                    // event does not carry the Control state. Alt+Tab is found from the ALTDOWN
                    // bit of the Tab event itself.
                    if (param.vkCode == VK_APPS || param.vkCode == VK_LWIN || param.vkCode == VK_RWIN ||
                      (param.vkCode == VK_TAB && ((param.flags & LLKHF_ALTDOWN) != 0)) ||
                      (param.vkCode == VK_ESCAPE && control_pressed == true))
                    {
                        return 1; //event is consumed by return a nonzero value
                    }
                }
                else if (wParam.ToInt32() == WM_KEYUP || wParam.ToInt32() == WM_SYSKEYUP)
                {
                    // Clearing the flag on key-up stops a later lone Escape from being swallowed
                    // as Ctrl+Esc.
                    if (param.vkCode == VK_LCONTROL || param.vkCode == VK_RCONTROL)
                    {
                        control_pressed = false;
                    }
                }
            }
            // Passes events that are not blocked down the hook chain so other hooks and the
            // focused window still receive them.
            return CallNextHookEx(kbd_hook, nCode, wParam, lParam);
        }

        public delegate bool enum_proc_delegate(nint hWnd, nint lParam);

        [DllImport("User32.dll")]
        static extern bool EnumWindows(nint lpEnumFunc, nint lParam);

        /// <summary>
        /// EnumWindows-style callback that hides or shows each window's owned pop-ups. An lParam of
        /// zero shows them and any other value hides them. Returning true keeps the enumeration
        /// going.
        /// </summary>
        bool enum_proc(nint hWnd, nint lParam)
        {
            ShowOwnedPopups(hWnd, lParam.ToInt32() == 0);
            return true;
        }

        /// <summary>
        /// Application Entry Point. Application_Startup sets the palette, checks the registration,
        /// the subscription and the EULA, then creates and shows the main window.
        /// </summary>
        [System.STAThreadAttribute()]
        public static void Main()
        {
            // Creating the App runs the constructor, which may set ms_AbortingStartup when another
            // instance is already running.
            App app = new App();

            // Startup is attached only on a normal start, so Application_Startup never runs in a
            // process that found an existing instance.
            if (ms_AbortingStartup == false)
            {
                app.Startup += new StartupEventHandler(Application_Startup);
                app.Run();
                app.Shutdown(0);
            }
        }

        protected void App_Exit(object sender, ExitEventArgs e)
        {
        }

        /// <summary>
        /// Setting Handled keeps the dispatcher running after an exception on the UI thread instead
        /// of ending the application.
        /// </summary>
        protected void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Do not close app        
            e.Handled = true;
        }

        protected void App_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

        #region CheckSingletonProcess
        /// <summary>
        /// Returns false when another process already created an event with this executable's name.
        /// The handle is kept open and not closed, so the name stays taken for as long as this
        /// process runs.
        /// </summary>
        bool CheckSingletonProcess()
        {
            string product_name = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            // A manual-reset, non-signalled event is used only for its name; if the name exists,
            // CreateEvent still returns a handle to it and reports ERROR_ALREADY_EXISTS.
            IntPtr hEvent = CreateEvent(IntPtr.Zero, true, false, product_name);
            // The import sets SetLastError, so GetLastWin32Error reliably holds the error left by
            // CreateEvent.
            int error = Marshal.GetLastWin32Error();
            if (error == ERROR_ALREADY_EXISTS)
                return false;
            else
                return true;
        }
        #endregion

        private static bool m_VerdiOrVectar { get; set; }
        /// <summary>
        /// Turns the assembly version's Build and Revision fields into a timestamp and a short
        /// build id.
        /// </summary>
        private void InitBuildNumber()
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            // Build counts days from the start of 2000 and Revision counts two-second steps. A
            // Revision of 21600 adds 43200 seconds, or 12 hours, so the hour field becomes 12.
            BuildDate = new DateTime(2000, 1, 1).AddDays(v.Build).AddSeconds(v.Revision * 2);
            string y = BuildDate.Year.ToString();
            // The id is a two-digit year, two-digit month and two-digit day, then a dot and the
            // two-digit hour, all zero-padded by the d2 format.
            string buildId = y.Substring(y.Length - 2) + string.Format("{0:d2}{1:d2}.{2:d2}", BuildDate.Month, BuildDate.Day, BuildDate.Hour); ;
            
            Application.Current.Properties["build_number"] = buildId;
        }

        /// <summary>
        /// Returns an empty string when the key is missing or reading it throws. It returns null
        /// when the key exists but its "product" value is missing or not a string.
        /// </summary>
        private static string GetProductNameFromRegistry()
        {
            string product_name = string.Empty;

            // Check if certain registry key exists

            try
            {
                Microsoft.Win32.RegistryKey versionKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version\");
                if (versionKey != null)
                {
                    product_name = versionKey.GetValue("product") as string;
                }
            }
            catch
            {
                return product_name;
            }

            return product_name;
        }

        /// <summary>
        /// Finds an XML file in the first or second command-line argument and reads either the
        /// palette or the product name from it. The lookup goes under an optional products/product
        /// wrapper, then version/user_interface@palette or version/product@name.
        /// </summary>
        private static string GetPaletteOrProductNameFromXML(bool getPalette)
        {
            // GetCommandLineArgs puts the program path at index 0, so index 1 is normally the
            // first real argument; both are tried.
            string[] arrArgs = Environment.GetCommandLineArgs();

            XElement xmlNode = null;
            if (arrArgs.Count() > 0)
            {
                string filepath = arrArgs[0];
                // The extension test uses Contains, so any extension that includes "xml" passes; a
                // file that fails to parse is treated as absent.
                if (File.Exists(filepath) && Path.GetExtension(filepath).ToLower().Contains("xml"))
                {
                    try
                    {
                        xmlNode = XElement.Load(filepath);
                    }
                    catch
                    {
                        xmlNode = null;
                    }
                }
            }

            // The second argument is tried only when the first did not give a parsed XML root.
            if (xmlNode == null && arrArgs.Count() > 1)
            {
                string filepath = arrArgs[1];
                if (File.Exists(filepath) && Path.GetExtension(filepath).ToLower().Contains("xml"))
                {
                    try
                    {
                        xmlNode = XElement.Load(filepath);
                    }
                    catch
                    {
                        xmlNode = null;
                    }
                }
            }

            if (xmlNode != null)
            {
                XElement innerNode = xmlNode;
                // With a products root, the first product child is used. Otherwise the root itself
                // is treated as the product element.
                if (string.Compare(xmlNode.Name.LocalName.ToString(), "products") == 0)
                {
                    innerNode = xmlNode.Element("product");
                }

                // Every step of the path is null-checked, so a missing element or attribute falls
                // through to the defaults below instead of throwing.
                if (getPalette)
                {
                    if (innerNode != null && innerNode.Element("version") != null &&
                                innerNode.Element("version").Element("user_interface") != null &&
                                    innerNode.Element("version").Element("user_interface").Attribute("palette") != null)
                        return innerNode.Element("version").Element("user_interface").Attribute("palette").Value; ;
                }
                else
                {
                    if (innerNode != null && innerNode.Element("version") != null &&
                                innerNode.Element("version").Element("product") != null &&
                                    innerNode.Element("version").Element("product").Attribute("name") != null)
                        return innerNode.Element("version").Element("product").Attribute("name").Value; ;
                }

            }

            // Palette lookups always end with a value, "Neo" by default. Product name lookups
            // return null when nothing is found.
            if (getPalette)
                return "Neo";

            return null;
        }

        /// <summary>
        /// Runs the startup gate in order: palette, registration and subscription, splash windows,
        /// graphics check, EULA, registration dialog, subscription warnings, then the main window.
        /// Each refusal closes the splash windows and shuts the application down.
        /// </summary>
        private static void Application_Startup(object sender, StartupEventArgs args)
        {
            // Example: an argument file with <products><product><version><user_interface
            // palette="X"/></version></product></products> gives "X". Without such a file the
            // default palette name is returned.
            m_PaletteName = GetPaletteOrProductNameFromXML(true);

            if (!String.IsNullOrEmpty(m_PaletteName))
            {
                // The dictionary at index 0 is removed and the palette's Brushes-Shared is
                // appended last. In WPF the last merged dictionary wins key lookups, so the
                // palette brushes take precedence.
                var oldDictionary = Application.Current.Resources.MergedDictionaries[0];
                Application.Current.Resources.MergedDictionaries.Remove(oldDictionary);
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(string.Format("/Components.UI.Styles;Component/{0}/Brushes-Shared.xaml", m_PaletteName), UriKind.Relative)) as ResourceDictionary);
            }

            // m_ProductConfig may come back null; the subscription dialog below checks for that
            // before reading ProductID.
            m_ProductConfig = ProductConfigRetriever.GetProductConfig(ProductType.VirtualSetEditor_1_0);
            RegistrationDialogModel registrationDialogModel = new RegistrationDialogModel(ProductCategory.System, true);
            FrameWork.Versions.Base.CLR.Registration.InitRegistrationObject(ProductCategory.System);
            // The product counts as registered only if the registration object reports registered
            // and its product type is this editor's.
            bool is_registered = registrationDialogModel.RegistrationObject.IsRegistered() && (registrationDialogModel.RegistrationObject.ProductType() == ProductType.VirtualSetEditor_1_0);

            ZennoNiaLrsError internal_error;
            string external_error;

            // When m_VerdiOrVectar is true the server subscription check is skipped entirely, and
            // is_registered is later forced to true.
            if (is_registered && !m_VerdiOrVectar)
            {
                try
                {
                    // A null or empty serial is replaced by a fixed string before the call; the
                    // hardware id is always sent with it.
                    int daysLeft = ZennoNiaSubscriptionCheck.GetDaysLeft(string.IsNullOrEmpty(registrationDialogModel.RegistrationObject.SerialNumber()) ? "DEADBEEF" : registrationDialogModel.RegistrationObject.SerialNumber(), registrationDialogModel.RegistrationObject.HardwareId(), out internal_error, out external_error);

                    // A failed server validation clears the registration; a serial unknown to the
                    // server gets a zero-day timeout. Any other result goes on to the day
                    // comparison.
                    if (internal_error == ZennoNiaLrsError.A_NLA_LICENSE_SERVER_FAILED_TO_VALIDATE)
                    {
                        registrationDialogModel.RegistrationObject.NukeRegistration();
                    }
                    else if (internal_error == ZennoNiaLrsError.NLA_SERVER_HAS_NO_RECORD_OF_SERIAL)
                    {
                        // A zero timeout is set here instead of clearing the registration, so the
                        // registration object is kept.
                        registrationDialogModel.RegistrationObject.SetRegistrationTimeout(0);
                    }
                    else
                    {
                        if (daysLeft > 0)
                        {
                            // The timeout is raised only when the server's days exceed the local
                            // days. For example, 30 server days against 480 local hours, which is
                            // 20 days, gives 10, so the timeout becomes 30.
                            int num = daysLeft - registrationDialogModel.RegistrationObject.TimeLimitedHoursLeft() / 24;
                            if (num > 0)
                            {
                                registrationDialogModel.RegistrationObject.SetRegistrationTimeout(daysLeft);
                            }
                        }
                        // The local hours left are read again after any timeout change. Fifteen
                        // days or fewer counts as expired for this message.
                        if (registrationDialogModel.RegistrationObject.TimeLimitedHoursLeft() / 24 <= 15)
                        {
                            OpenMsgBox("Please Renew", "Your subscription has run out. Please renew your subscription at https://shop.example/");
                        }
                        else if (registrationDialogModel.RegistrationObject.TimeLimitedHoursLeft() / 24 <= 45)
                        {
                            // The days shown have 15 taken off. For example, 40 days left locally
                            // is reported as 25.
                            OpenMsgBox("Please Renew", string.Format("Your subscription only has {0} days left. Please renew your subscription at https://shop.example/", registrationDialogModel.RegistrationObject.TimeLimitedHoursLeft() / 24 - 15));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Evaluated again because the steps above may have cleared the registration or changed
            // its timeout.
            is_registered = registrationDialogModel.RegistrationObject.IsRegistered() && (registrationDialogModel.RegistrationObject.ProductType() == ProductType.VirtualSetEditor_1_0);
            if (m_VerdiOrVectar)
                is_registered = true;

            // Created before the graphics check and dialogs, so the splash stays up during them
            // and must be closed on every way out.
            ms_splashWindows = new List<IxtezoSplashWindow>();
            foreach (var screenInfo in System.Windows.Forms.Screen.AllScreens)
            {
                // The argument is true for screens other than the primary one, so the primary
                // screen gets a different splash.
                IxtezoSplashWindow splashWindow = new IxtezoSplashWindow(!screenInfo.Primary);
                IxtezoSplashWindow.EnableSplashScreen(splashWindow, screenInfo);
                ms_splashWindows.Add(splashWindow);
            }

            // An empty or null result means the device is supported; any other text is shown as
            // the reason and stops startup.
            var graphics_card = Components.LiveSet.Preview.CLR.Device.IsDeviceSupported();
            if (!string.IsNullOrEmpty(graphics_card))
            {
                OKDialog unsupported_graphics_card = new OKDialog();
                unsupported_graphics_card.Dialog_Title.Content = LocalizedString.GetStringResource("UnsupportedVideoCard");
                unsupported_graphics_card.Dialog_Message.Text = graphics_card;

                unsupported_graphics_card.WindowStartupLocation = WindowStartupLocation.Manual;
                DisplayMode curDisplayMode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                // Centres the dialog on the primary display. For a display at Left 0 that is 1920
                // wide and a dialog 400 wide, Left becomes 0 + 960 - 200 = 760.
                unsupported_graphics_card.Left = curDisplayMode.Left + (curDisplayMode.Width / 2) - (unsupported_graphics_card.Width / 2);
                unsupported_graphics_card.Top = curDisplayMode.Top + (curDisplayMode.Height / 2) - (unsupported_graphics_card.Height / 2);
                unsupported_graphics_card.ShowDialog();

                if (ms_splashWindows != null)
                {
                    foreach (var window in ms_splashWindows)
                    {
                        window.Close();
                    }
                }
                // Shutdown ends the Run loop; the return stops the rest of this handler from
                // running.
                ms_splashWindows.Clear();
                Application.Current.Shutdown();
                return;
            }

            // show EULA
            {
                EULA eula_dialog = new EULA(EulaType.VirtualSetEditor, "VirtualSetEditor", false);
                eula_dialog.SetMaskEnabled(false);
                // The short-circuit skips the dialog when the EULA was already accepted. A dialog
                // closed without a result counts as declined.
                bool dialog_result = eula_dialog.IsEULAAccepted() || eula_dialog.ShowDialog().GetValueOrDefault();
                eula_dialog.Close();
                if (!dialog_result)
                {
                    if (ms_splashWindows != null)
                    {
                        foreach (var window in ms_splashWindows)
                        {
                            window.Close();
                        }
                    }
                    ms_splashWindows.Clear();

                    Application.Current.Shutdown();
                    return;
                }
                else
                {
                    // show registration screen
                    bool dialogResult = true;

                    // In development mode the registration dialog's result is ignored and startup
                    // goes on. Otherwise its result decides whether startup goes on.
                    if ((System.Windows.Application.Current as App).IsWithinDevelopment)
                    {
                        if (!is_registered)
                            DialogModel.OpenDialog(registrationDialogModel);
                    }
                    else if (!(System.Windows.Application.Current as App).IsWithinDevelopment && !is_registered)
                    {
                        if (!is_registered)
                            dialogResult = DialogModel.OpenDialog(registrationDialogModel).DialogResult.GetValueOrDefault();
                    }

                    // dialogResult stays true when no dialog was shown, so only a refused
                    // registration dialog ends startup here.
                    if (!dialogResult)
                    {
                        if (ms_splashWindows != null)
                        {
                            foreach (var window in ms_splashWindows)
                            {
                                window.Close();
                            }
                        }
                        ms_splashWindows.Clear();

                        Application.Current.Shutdown();
                        return;
                    }
                }
            }

            // The registration object is asked again after the dialog, since registering in it may
            // have changed the state.
            if (registrationDialogModel.RegistrationObject.IsRegistered() || m_VerdiOrVectar)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    string regCode = registrationDialogModel.RegistrationObject.RegistrationCode();
                    int timeLeft = registrationDialogModel.RegistrationObject.TimeLimitedHoursLeft();

                    // The server check is repeated under a wait cursor, with the same rule that
                    // only a larger server day count raises the timeout. Any failure is ignored so
                    // startup continues.
                    int daysLeft = ZennoNiaSubscriptionCheck.GetDaysLeft(string.IsNullOrEmpty(registrationDialogModel.RegistrationObject.SerialNumber()) ? "DEADBEEF" : registrationDialogModel.RegistrationObject.SerialNumber(), registrationDialogModel.RegistrationObject.HardwareId(), out internal_error, out external_error);
                    if (daysLeft > 0)
                    {
                        int num = daysLeft - registrationDialogModel.RegistrationObject.TimeLimitedHoursLeft() / 24;
                        if (num > 0)
                        {
                            registrationDialogModel.RegistrationObject.SetRegistrationTimeout(daysLeft);
                        }
                    }
                }
                catch
                {
                }

                Mouse.OverrideCursor = null;
            }
            else
            {
                // An unregistered product still starts; it only shows a localized warning before
                // continuing.
                OKDialog registrationWarning = new OKDialog();
                registrationWarning.Dialog_Title.Content = LocalizedString.GetStringResource("VseNotRegistered");
                registrationWarning.Dialog_Message.Text = LocalizedString.GetStringResource("UntilRegisteredCommaExportWillBeDisabledPeriod");
                registrationWarning.ShowDialog();
            }

            // Shown for time-limited systems with between 1 and 1199 hours left, which is under 50
            // days. The dialog receives the whole days left, with the fraction dropped by integer
            // division.
            if (registrationDialogModel.RegistrationObject.IsTimeLimitedSystem() && registrationDialogModel.RegistrationObject.TimeLimitedHoursLeft() < 1200 && registrationDialogModel.RegistrationObject.TimeLimitedHoursLeft() > 0)
            {
                SubscriptionRunningOutDialogModel subDlgModel = new SubscriptionRunningOutDialogModel(registrationDialogModel.RegistrationObject.TimeLimitedHoursLeft() / 24);
                subDlgModel.Serial = registrationDialogModel.RegistrationObject.SerialNumber();
                subDlgModel.ProductId = m_ProductConfig == null ? "" : m_ProductConfig.ProductID;
                DialogModel.OpenDialog(subDlgModel);
            }
            (Application.Current as App).MainWindow = new MainWindow(m_PaletteName);
            (Application.Current as App).MainWindow.Show();

            // The splash windows are closed only after the main window is shown, so no screen is
            // left without a window in between.
            if (ms_splashWindows != null)
            {
                foreach (var window in ms_splashWindows)
                {
                    window.Close();
                }
            }
            ms_splashWindows.Clear();
        }
        /// <summary>
        /// Also attached to DispatcherUnhandledException. It shows the full exception text and then
        /// marks it handled so the application keeps running.
        /// </summary>
        private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.ToString());
            e.Handled = true;
        }

        /// <summary>
        /// Wraps MessageBox.Show because that method takes the message before the caption; this
        /// helper takes the title first.
        /// </summary>
        private static void OpenMsgBox(string title, string message)
        {
            MessageBox.Show(message, title);
        }
    }
}
