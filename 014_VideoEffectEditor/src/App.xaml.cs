/*
 * Startup shell for the WPF editor. The constructor blocks a second instance, merges the shared
 * style dictionaries and wires the exception handlers. Main then shows a splash image, builds the
 * App and the main window, and runs the dispatcher. Application_Startup reads an optional XML
 * product file from the command line, swaps the colour palette, checks registration, subscription
 * days, the preview device and the EULA, and only then shows the main window. Every shutdown path
 * closes the per-screen splash windows first. The Win32 imports back the single-instance check and
 * a low-level keyboard hook that swallows system key combinations.
 */
using System;
using System.IO;
using System.Windows;
using System.Reflection;
using System.Management;
using System.Diagnostics;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Utilities.VideoEffect.Compiler.CLR;
using Microsoft.Win32;
using System.Globalization;
using System.Threading;
using Components.UI.WindowedControls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Framework.UI.Admin;
using FrameWork.Versions.Base.CLR;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Framework.UI;
using System.Xml.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Linq;
using System.Security.Cryptography;

namespace Video_Effect_Editor
{
    public partial class App : Application
    {
        /// <summary>
        /// Win32 error code that CreateEvent leaves in the last-error slot when a named event of
        /// that name already exists; CheckSingletonProcess compares against it.
        /// </summary>
        private const int ERROR_ALREADY_EXISTS = 183;
        public readonly string RegistrationKey = "Software\\ZennoNia\\ZennoNiaInstallInfo\\InstallInfo\\0b57ac1e\\";
        /// <summary>
        /// Fifty days, which is the same span as the 1200-hour literal used for the subscription
        /// dialog in Application_Startup.
        /// </summary>
        public const int DaysToWarnAboutSubscription = 50;


        public App()
            : base()
        {
            // Relative paths, such as the splash image, resolve against the current directory.
            // This points it at the folder of the entry executable, whatever directory the process
            // was launched from.
            System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.ChangeExtension(Assembly.GetEntryAssembly().Location, ".exe")));

            // The culture is fixed to en-US with user overrides off, so number and date formatting
            // on this thread do not follow the machine's regional settings.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
            // This runs after base() has made this instance Application.Current, because
            // EnsureApplicationResources reaches the resources through Application.Current.
            EnsureApplicationResources();

            // For a second instance, every process with the same executable name is brought
            // forward and maximized (nCmdShow 3), including this one. The static abort flag then
            // tells Main not to run the dispatcher.
            if (!CheckSingletonProcess())
            {
                Process[] processes = Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location));
                for (int i = 0; i < processes.Count(); i++)
                {
                    if (processes[i].Id != Process.GetCurrentProcess().Id)
                    {
                        SetForegroundWindow(processes[i].MainWindowHandle);
                    }

                    ShowWindow(processes[i].MainWindowHandle, 3);
                }
                ms_AbortingStartup = true;
                return;
            }
            // The exception hooks below are attached only on the normal path. An aborted second
            // instance never gets them.
            InitBuildNumber();
            
            IsWithinDevelopment = false;
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(App_UnhandledException);
            // Two handlers are attached to Application.DispatcherUnhandledException: this one and
            // AppDispatcherUnhandledException further down. Both mark the exception handled, so
            // the UI thread keeps running, and the later one also shows the exception text in a
            // message box.
            Application.Current.DispatcherUnhandledException += HandleUnhandledException;
            Application.Current.Dispatcher.UnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            Application.Current.Exit += new ExitEventHandler(App_Exit);

            Application.Current.DispatcherUnhandledException += AppDispatcherUnhandledException;
        }

        /// <summary>
        /// Marks any UI-thread exception as handled so WPF does not end the process. Later handlers
        /// on the same event still run.
        /// </summary>
        private void HandleUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Merges the style dictionaries into the application resources in a fixed order.
        /// Brushes-Shared must stay first, because Application_Startup removes
        /// MergedDictionaries[0] when it loads a palette-specific brush set. Moving it would remove
        /// the wrong dictionary.
        /// </summary>
        static public void EnsureApplicationResources()
        {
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

        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(IntPtr hWnd);
        [DllImport("User32.dll")]
        private static extern IntPtr ShowWindow(IntPtr hWnd, Int32 nCmdShow);
        /// <summary>
        /// ShowWindow command values for hide and show. The single-instance code passes the literal
        /// 3 instead.
        /// </summary>
        const int show_window_hide = 0;
        const int show_window_show = 5;

        /// <summary>
        /// SetLastError = true is what makes Marshal.GetLastWin32Error reliable after this call in
        /// CheckSingletonProcess.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateEvent(
        IntPtr lpSecurityAttributes, bool isManualReset, bool initialState, string name);

        [DllImport("User32.dll")]
        private static extern IntPtr FindWindow(string ClassName, string WindowName);

        [DllImport("User32.dll")]
        private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        [DllImport("User32.dll")]
        private static extern bool UpdateWindow(IntPtr hWnd);

        [DllImport("User32.dll")]
        private static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("User32.dll")]
        private static extern IntPtr GetShellWindow();

        [DllImport("User32.dll")]
        private static extern bool ShowOwnedPopups(IntPtr hWnd, bool fShow);

        [DllImport("User32.dll")]
        private static extern IntPtr GetDesktopWindow();

        [DllImport("User32.dll")]
        private static extern IntPtr GetWindow(IntPtr hWnd, uint nCmd);
        /// <summary>
        /// GetWindow command that returns the next window in Z order.
        /// </summary>
        const int GW_HWNDNEXT = 2;

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool RegisterHotKey(IntPtr hWnd, int id, uint modifiers, uint vk);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// Modifier flags and virtual-key codes compared against KBDLLHOOKSTRUCT.vkCode in
        /// kbd_hook_fn.
        /// </summary>
        const int MOD_ALT = 0x1;
        const int MOD_CONTROL = 0x2;
        const int MOD_SHIFT = 0x4;
        const int MOD_WIN = 0x8;
        const int VK_TAB = 0x9;
        const int VK_DELETE = 0x2e;
        const int VK_ESCAPE = 0x1b;
        const int VK_LCONTROL = 0xa2;
        const int VK_RCONTROL = 0xa3;

        const int VK_LALT = 0xa4;
        const int VK_RALT = 0xa5;
        const int VK_LWIN = 0x5b;
        const int VK_RWIN = 0x5c;
        const int VK_APPS = 0x5d;
        
        [DllImport("user32.dll")]
        static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);
        
        [DllImport("user32.dll")]
        static extern bool UnhookWindowsHookEx(int idHook);
        
        [DllImport("user32.dll")]
        static extern int CallNextHookEx(int idHook, int nCode, IntPtr wParam, IntPtr lParam);
       
        [DllImport("kernel32.dll")]
        static extern uint GetLastError();
       
        [DllImport("user32.dll")]
        static extern uint SendMessage(
            IntPtr hWnd,          // handle to destination window
            uint Msg,             // message
            IntPtr wParam,  // first message parameter
            IntPtr lParam   // second message parameter
            );
        
        /// <summary>
        /// Hook handle that kbd_hook_fn passes as the first argument to CallNextHookEx.
        /// </summary>
        static int kbd_hook;
        
        public delegate int HookProc(int nCode, IntPtr wParam, IntPtr lParam);
        
        /// <summary>
        /// Hook type and keyboard message identifiers. The down and up pairs let kbd_hook_fn track
        /// Control separately from ordinary keys. LLKHF_ALTDOWN is the flag bit set when Alt is
        /// held.
        /// </summary>
        const int WH_KEYBOARD_LL = 13;
        const int WM_KEYDOWN = 256;
        const int WM_KEYUP = 257;
        const int WM_SYSKEYDOWN = 260;
        const int WM_SYSKEYUP = 261;
        const int WM_KILLFOCUS = 8;
        const int LLKHF_ALTDOWN = 0x20;
        
        /// <summary>
        /// Managed layout of the data a low-level keyboard hook receives through lParam. Field
        /// order and sizes must match the native structure for Marshal.PtrToStructure to read it
        /// correctly.
        /// </summary>
        public struct KBDLLHOOKSTRUCT
        {
            public uint vkCode;
            public uint scanCode;
            public uint flags;
            public uint time;
            public IntPtr dwExtraInfo;
        }
        
        /// <summary>
        /// Remembers across hook calls whether either Control key is held, because each low-level
        /// event reports only one key.
        /// </summary>
        static bool control_pressed = false;

        /// <summary>
        /// Low-level keyboard hook callback. A negative nCode is passed straight on. On key-down,
        /// Control sets the flag, and the Apps key, either Windows key, Alt+Tab and Control+Escape
        /// return 1, which stops the key from going any further. On key-up, Control clears the
        /// flag. Every other event goes to the next hook. Example: pressing Control then Escape
        /// sets control_pressed on the first event, and the Escape key-down then returns 1.
        /// </summary>
        public static int kbd_hook_fn(int nCode, IntPtr wParam, IntPtr lParam)
        {
            KBDLLHOOKSTRUCT hookStruct = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));

            Marshal.PtrToStringAuto(wParam);

            if (nCode >= 0)
            {
                if (wParam.ToInt32() == WM_KEYDOWN || wParam.ToInt32() == WM_SYSKEYDOWN)
                {
                    if ((hookStruct.vkCode == VK_LCONTROL) || (hookStruct.vkCode == VK_RCONTROL))
                    {
                        control_pressed = true;
                    }

                    // Alt+Tab is recognised by the LLKHF_ALTDOWN bit in flags, not by tracked
                    // state, so it works whichever Alt key is used.
                    if ((hookStruct.vkCode == VK_APPS) || (hookStruct.vkCode == VK_LWIN) || (hookStruct.vkCode == VK_RWIN) 
                        || ((hookStruct.vkCode == VK_TAB) && ((hookStruct.flags & LLKHF_ALTDOWN) != 0))
                        || ((hookStruct.vkCode == VK_ESCAPE) && control_pressed))
                    {
                        return 1;
                    }
                }
                else if (wParam.ToInt32() == WM_KEYUP || wParam.ToInt32() == WM_SYSKEYUP)
                {
                    if ((hookStruct.vkCode == VK_LCONTROL) || (hookStruct.vkCode == VK_RCONTROL))
                    {
                        control_pressed = false;
                    }
                }
            }

            return CallNextHookEx(kbd_hook, nCode, wParam, lParam);
        }

        public delegate bool enum_proc_delegate(IntPtr hWnd, IntPtr lParam);

        [DllImport("User32.dll")]
        static extern bool EnumWindows(IntPtr lpEnumFunc, IntPtr lParam);

        /// <summary>
        /// EnumWindows callback. An lParam of 0 shows each window's owned pop-ups and any other
        /// value hides them. Returning true keeps the enumeration going.
        /// </summary>
        private bool enum_proc(IntPtr hWnd, IntPtr lParam)
        {
            ShowOwnedPopups(hWnd, lParam.ToInt32() == 0);
            return true;
        }


        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        public static void Main()
        {
            // The registry product name picks the splash image. A missing key or value gives null
            // or empty, which falls to the default image.
            string splashScreenBitmap = string.Empty;
            string productName = GetProductNameFromRegistry();
            if (string.Equals(productName, "Vectar", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(productName, "Verdi", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(productName, "vPCR_SW", StringComparison.OrdinalIgnoreCase))
            {
                splashScreenBitmap = "Images/SplashScreen_ASC_Viz.png";
            }
            else
            {
                splashScreenBitmap = "Images/SplashScreen_ASC.png";
            }

            SplashScreen splash = new SplashScreen(splashScreenBitmap);
            // Passing false means the splash does not close by itself when the app starts. The
            // explicit Close below fades it out over five seconds.
            splash.Show(false);

            // Close it after 5 seconds
            splash.Close(TimeSpan.FromMilliseconds(5000));

            // The constructor may set ms_AbortingStartup when another instance is already running.
            // In that case nothing below runs and Main returns.
            App app = new App();

            if (ms_AbortingStartup == false)
            {
                // The Startup handler must be attached before Run, which raises Startup. The
                // window created here stays hidden until Application_Startup has passed every
                // check and calls Show.
                app.Startup += new StartupEventHandler(Application_Startup);

                Window1 mainWindow = new Window1();
                app.MainWindow = mainWindow;

                app.Run();
                // Run returns only after the dispatcher has stopped, so this Shutdown comes after
                // the application loop is already over.
                app.Shutdown(0);
            }
        }

        protected void App_Exit(object sender, ExitEventArgs e)
        {
        }

        protected void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
        }

        protected void App_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Product configuration loaded in Application_Startup. Its ProductID fills the
        /// subscription dialog, or an empty string when the configuration is null.
        /// </summary>
        private static ProductConfig m_ProductConfig;

        /// <summary>
        /// Set to false in the constructor. It picks which registration-dialog branch
        /// Application_Startup takes.
        /// </summary>
        internal bool IsWithinDevelopment;
        internal bool Is3Play;
        private DateTime BuildDate;

        /// <summary>
        /// Builds a display build number from the assembly version. Build is a count of days after
        /// a fixed base date, and Revision is a count of two-second steps into that day. Example:
        /// Revision 1800 adds 3600 seconds, giving hour 01. With month 3 and day 7, the string is
        /// the last two year digits followed by "0307.01". It is stored in
        /// Application.Current.Properties["build_number"].
        /// </summary>
        private void InitBuildNumber()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;

            DateTime baseDate = new DateTime(2000, 1, 1);

            this.BuildDate = baseDate.AddDays(version.Build);
            this.BuildDate = this.BuildDate.AddSeconds(version.Revision * 2);

            string fullYear = BuildDate.Year.ToString();
            string strVersion = fullYear.Substring(fullYear.Length - 2) + string.Format("{0:d2}{1:d2}.{2:d2}", BuildDate.Month, BuildDate.Day, BuildDate.Hour);
            Application.Current.Properties["build_number"] = strVersion;
        }


        /// <summary>
        /// Set by the constructor when another instance already exists, and read by Main to skip
        /// running the application.
        /// </summary>
        private static bool ms_AbortingStartup = false;
        /// <summary>
        /// One splash window per connected screen, created in Application_Startup and closed on
        /// every exit path.
        /// </summary>
        static List<IxtezoSplashWindow> ms_splashWindows;
        static private void Application_Startup(object sender, StartupEventArgs e)
        {
            // isVisible starts false. If it is still false after the registration and registry
            // checks, the EULA and registration dialogs are shown.
            Application.Current.Properties["isVisible"] = false;
            string[] args = System.Environment.GetCommandLineArgs();

            XElement product_node = null;
            // GetCommandLineArgs puts the executable path in args[0], so a product file is
            // normally found at args[1]. Index 0 is tried first anyway. Only existing files whose
            // extension contains "xml" are loaded, and a parse failure just leaves product_node
            // null.
            if (args.Count() > 0)
            {
                string file = args[0];

                if (File.Exists(file) && System.IO.Path.GetExtension(file).ToLower().Contains("xml"))
                {
                    try
                    {
                        product_node = XElement.Load(file);
                    }
                    catch
                    {
                        product_node = null;
                    }
                }
            }

            if (product_node == null && args.Count() > 1)
            {
                string file = args[1];
                //try first element as filename
                if (File.Exists(file) && System.IO.Path.GetExtension(file).ToLower().Contains("xml"))
                {
                    try
                    {
                        product_node = XElement.Load(file);
                    }
                    catch
                    {
                        product_node = null;
                    }
                }

            }

            if (product_node != null)
            {
                XElement product_element = product_node;
                // The file may have a "products" root wrapping a single "product" element, or a
                // bare product element as the root. Either way product_element ends up at the
                // product level.
                if (string.Compare(product_node.Name.LocalName.ToString(), "products") == 0)
                    product_element = product_node.Element("product");

                if (product_element != null &&
                    product_element.Element("version") != null &&
                    product_element.Element("version").Element("user_interface") != null &&
                    product_element.Element("version").Element("user_interface").Attribute("palette") != null)
                {
                    string palette =
                    product_element.Element("version").Element("user_interface").Attribute("palette").Value;
                    // Swaps the default brush dictionary, at index 0 per
                    // EnsureApplicationResources, for the palette folder named by the attribute.
                    // Example: palette "Dark" loads
                    // /Components.UI.Styles;Component/Dark/Brushes-Shared.xaml. An empty palette
                    // keeps the default brushes.
                    if (!string.IsNullOrEmpty(palette))
                    {
                        //Loadup correct color scheme for application
                        var d = Application.Current.Resources.MergedDictionaries[0];
                        Application.Current.Resources.MergedDictionaries.Remove(d);

                        string file = string.Format(@"/Components.UI.Styles;Component/{0}/Brushes-Shared.xaml", palette);
                        Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri(file, UriKind.Relative)) as ResourceDictionary);
                    }
                }
            }

            m_ProductConfig = Framework.UI.Admin.ProductConfigRetriever.GetProductConfig(ProductType.VideoSetEditor);
            RegistrationDialogModel reg_diag_model = new RegistrationDialogModel(ProductCategory.VisualEditor, true); 
            Registration registrationatin = Registration.InitRegistrationObject(ProductCategory.VisualEditor);
            bool EnableRegistry = true;
            // This lookup starts from the root node, not from product_element. Any product file
            // that has version/product@name turns off the unsupported-device shutdown below.
            // Is3Play is set when the name contains "3pxd" or "3p1", ignoring case.
            if (product_node != null && 
                    product_node.Element("version") != null &&
                    product_node.Element("version").Element("product") != null &&
                    product_node.Element("version").Element("product").Attribute("name") != null)
            {
                EnableRegistry = false;
                string product = product_node.Element("version").Element("product").Attribute("name").Value;
                if (!string.IsNullOrEmpty(product) && product.ToLower().Contains("3pxd"))
                {
                    (Application.Current as App).Is3Play = true;
                }
                else if (!string.IsNullOrEmpty(product) && product.ToLower().Contains("3p1"))
                {
                    (Application.Current as App).Is3Play = true;
                }
                else
                {
                    (Application.Current as App).Is3Play = false;
                }
            }

            // Registered users and 3Play products skip the EULA and registration dialogs.
            Application.Current.Properties["isVisible"] = registrationatin.IsRegistered() || (Application.Current as App).Is3Play;
            try
            {
                // If the key or value is missing, the resulting exception is swallowed and
                // isVisible keeps its earlier value. Only one exact integer value forces it to
                // true.
                using (RegistryKey rkSliew = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version\", false))
                {
                    int? slewKey = rkSliew.GetValue("slew_rate_limit") as int?;
                    if (slewKey == 130560)
                    {
                        Application.Current.Properties["isVisible"] = true;

                    }
                }
            }
            catch { }
            // Counts as registered only when the registration belongs to this product type. A
            // registration for another product still takes the unregistered paths.
            bool registered = reg_diag_model.RegistrationObject.IsRegistered() && reg_diag_model.RegistrationObject.ProductType() == ProductType.VideoSetEditor;

            if (registered)
            {
                ZennoNiaLrsError error = ZennoNiaLrsError.None; ;
                string diagnostic = "";
                try
                {
                    // An empty serial number is replaced by the fixed placeholder string before
                    // the lookup. Any exception from the lookup or from the registration calls is
                    // swallowed, so startup goes on with the registration unchanged.
                    int days = ZennoNiaSubscriptionCheck.GetDaysLeft(
                        string.IsNullOrEmpty(reg_diag_model.RegistrationObject.SerialNumber())? "DEADBEEF": reg_diag_model.RegistrationObject.SerialNumber(),
                        reg_diag_model.RegistrationObject.HardwareId(),
                        out error,
                        out diagnostic);

                    
                    if (error == ZennoNiaLrsError.InvalidHardwareId) // if serial and hardware are mismatched, nuke the registration
                    {

                        reg_diag_model.RegistrationObject.NukeRegistration();
                    }
                    else if (error == ZennoNiaLrsError.InvalidProductID) // if serial and product id are mismatched, expire the registration
                    {
                        reg_diag_model.RegistrationObject.SetRegistrationTimeout(0);
                    }

                    else
                    {
                        // The stored timeout is only ever raised, never lowered. Example: a lookup
                        // of 90 days against 1200 hours left (50 days) sets the timeout to 90,
                        // while a lookup of 30 days leaves it alone.
                        if ((days > 0) && (days > reg_diag_model.RegistrationObject.TimeLimitedHoursLeft() / 24))
                        {
                            reg_diag_model.RegistrationObject.SetRegistrationTimeout(days);
                        }

                        // 15 Days period of grace on top of proctection
                        if( (reg_diag_model.RegistrationObject.TimeLimitedHoursLeft() / 24) <= 15)
                        {
                            OpenMsgBox("Please Renew", "Your subscription has run out. Please renew your subscription at https://store.example/");
                        }
                        else
                        {
                            if ((reg_diag_model.RegistrationObject.TimeLimitedHoursLeft() / 24) <= 45)
                            {
                                OpenMsgBox("Please Renew", string.Format("Your subscription only has {0} days left. Please renew your subscription at https://store.example/", reg_diag_model.RegistrationObject.TimeLimitedHoursLeft() / 24 - 15));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Checked again because the subscription check may have removed the registration or
            // set its timeout to zero.
            registered = reg_diag_model.RegistrationObject.IsRegistered() && reg_diag_model.RegistrationObject.ProductType() == ProductType.VideoSetEditor;

            ms_splashWindows = new List<IxtezoSplashWindow>();
            foreach(var screen in System.Windows.Forms.Screen.AllScreens)
            {
                // The constructor argument is true for every screen except the primary one.
                var splashwindow = new IxtezoSplashWindow(!screen.Primary);
                IxtezoSplashWindow.EnableSplashScreen(splashwindow, screen);
                ms_splashWindows.Add(splashwindow);
            }

            #region Check for accelleration before proceeding to EULA

            string unsupportedMessage = Utilities.VideoEffect.Compiler.CLR.PreviewDevice.IsDeviceSupported();
            #endregion

            #region EULA accept
            // An unsupported preview device ends startup only when no product file turned
            // EnableRegistry off. The dialog is centred on the primary display. Example: a
            // 1920-pixel display at Left 0 and a 400-pixel dialog give Left = 0 + 960 - 200 = 760.
            if (EnableRegistry == true && string.IsNullOrEmpty(unsupportedMessage) == false)
            {
                var diag = new OKDialog();
                diag.Dialog_Title.Content = LocalizedString.GetStringResource("UnsupportedVideoCard");
                diag.Dialog_Message.Text = unsupportedMessage;
                diag.WindowStartupLocation = WindowStartupLocation.Manual;
                var screen = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                diag.Left = screen.Left + (screen.Width / 2) - (diag.Width / 2);
                diag.Top = screen.Top + (screen.Height / 2) - (diag.Height / 2);
                diag.ShowDialog();
                if (ms_splashWindows != null)
                {
                    foreach (var splash in ms_splashWindows)
                    {
                        splash.Close();
                    }
                }
                ms_splashWindows.Clear();
                Application.Current.Shutdown();
                return;
            }

            bool accept = true;
            if (!(bool)Application.Current.Properties["isVisible"])
            {
                EULA eula = new EULA(EulaType.LongFormEula, "VirtualSetEditor", false);
                eula.SetMaskEnabled(false);
                // A previously accepted EULA short-circuits the dialog. A dialog closed without a
                // result counts as declined.
                bool result = eula.IsEULAAccepted() || eula.ShowDialog().GetValueOrDefault();
                eula.Close();
                if (!result)
                {
                    if (ms_splashWindows != null)
                    {
                        foreach (var splash in ms_splashWindows)
                        {
                            splash.Close();
                        }
                    }
                    ms_splashWindows.Clear();
                    Application.Current.Shutdown();
                    return;
                }

                // In development the registration dialog's result is ignored and accept stays
                // true. Otherwise a cancelled or unanswered dialog sets accept to false and
                // startup shuts down.
                if ((Application.Current as App).IsWithinDevelopment)
                {
                    if (!registered)
                        DialogModel.OpenDialog(reg_diag_model);
                }
                else if (!(Application.Current as App).IsWithinDevelopment && !registered)
                {
                    if (!registered)
                        accept = DialogModel.OpenDialog(reg_diag_model).DialogResult.GetValueOrDefault();
                }
                else
                {
                    if (!registered)
                        accept = DialogModel.OpenDialog(reg_diag_model).DialogResult.GetValueOrDefault();
                }

                if (!accept)
                {
                    if (ms_splashWindows != null)
                    {
                        foreach (var splash in ms_splashWindows)
                        {
                            splash.Close();
                        }
                    }
                    ms_splashWindows.Clear();
                    Application.Current.Shutdown();
                    return;
                }


                // Once registered, the subscription days are looked up again under a wait cursor
                // and the timeout is raised if they exceed what is stored. Failures are ignored.
                // The cursor is reset either way, because the reset sits after the try/catch.
                if (reg_diag_model.RegistrationObject.IsRegistered())
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {

                        string limit = reg_diag_model.RegistrationObject.RegistrationCode();
                        int remainingHours = reg_diag_model.RegistrationObject.TimeLimitedHoursLeft();
                        ZennoNiaLrsError error = ZennoNiaLrsError.None; string hardware = "";
                        int days = ZennoNiaSubscriptionCheck.GetDaysLeft(
                            string.IsNullOrEmpty(reg_diag_model.RegistrationObject.SerialNumber()) ? "DEADBEEF" : reg_diag_model.RegistrationObject.SerialNumber(),
                            reg_diag_model.RegistrationObject.HardwareId(),
                            out error, out hardware);

                        if ((days > 0) && (days > reg_diag_model.RegistrationObject.TimeLimitedHoursLeft() / 24))
                        {
                            reg_diag_model.RegistrationObject.SetRegistrationTimeout(days);
                        }
                    }
                    catch
                    {

                    }
                    Mouse.OverrideCursor = null;
                }
                else
                {
                    OKDialog message = new OKDialog();
                    message.Dialog_Title.Content = LocalizedString.GetStringResource("VseNotRegistered");
                    message.Dialog_Message.Text = LocalizedString.GetStringResource("UntilRegisteredCommaExportWillBeDisabledPeriod");
                    message.ShowDialog();
                }

                // The running-out dialog appears only for time-limited registrations with between
                // 1 and 1199 hours left. 1200 hours is 50 days, and the dialog gets the remaining
                // whole days.
                if (reg_diag_model.RegistrationObject.IsTimeLimitedSystem() && reg_diag_model.RegistrationObject.TimeLimitedHoursLeft() < 1200 && reg_diag_model.RegistrationObject.TimeLimitedHoursLeft() > 0)
                {
                    SubscriptionRunningOutDialogModel sr = new SubscriptionRunningOutDialogModel(reg_diag_model.RegistrationObject.TimeLimitedHoursLeft() / 24);
                    sr.Serial = reg_diag_model.RegistrationObject.SerialNumber();
                    sr.ProductId = m_ProductConfig == null ? "" : m_ProductConfig.ProductID;
                    DialogModel.OpenDialog(sr);
                }
            }

            (Application.Current as App).MainWindow.Show();

            if (ms_splashWindows != null)
            {
                foreach (var splash in ms_splashWindows)
                {
                    splash.Close();
                }
            }
            ms_splashWindows.Clear();
            #endregion
        }

        /// <summary>
        /// Shows a modal message with an OK button. The result is not used.
        /// </summary>
        private static void OpenMsgBox(string title, string message)
        {
            var w = MessageBox.Show(message, title);
        }

        #region Product Name
        /// <summary>
        /// Reads the product value from the local-machine registry. It returns an empty string if
        /// the key is missing or access fails, and null if the value is missing or not a string.
        /// Main's case-insensitive comparisons treat both as no match.
        /// </summary>
        private static string GetProductNameFromRegistry()
        {
            string product_name = string.Empty;

            try
            {
                RegistryKey userFileKey = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version\");
                if (userFileKey != null)
                    product_name = userFileKey.GetValue("product") as string;
            }
            catch
            {
                return product_name;
            }

            return product_name;
        }

        #endregion

        /// <summary>
        /// Second handler on the UI-thread exception event. It shows the full exception text and
        /// marks it handled, so each unhandled UI exception produces a message box instead of
        /// ending the process.
        /// </summary>
        void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            //// generic error handling for WPF programmers
            MessageBox.Show(e.Exception.ToString());
            e.Handled = true;
        }

        /// <summary>
        /// Creates a manual-reset named event, named after the executable, for single-instance
        /// detection. The handle is never closed here, so the name stays taken for as long as this
        /// process lives. A later launch then gets ERROR_ALREADY_EXISTS and this method returns
        /// false.
        /// </summary>
        bool CheckSingletonProcess()
        {
            // Don't allow more than one instance.
            string assemblyLocation = Assembly.GetEntryAssembly().Location;
            string procName = System.IO.Path.GetFileNameWithoutExtension(assemblyLocation);

            IntPtr _ =
            CreateEvent(IntPtr.Zero, true, false, procName);
            if (Marshal.GetLastWin32Error() == ERROR_ALREADY_EXISTS)
            {
                //// Only one instance of the program allowed at a time
                return false;
            }
            return true;
        }

    }

}
