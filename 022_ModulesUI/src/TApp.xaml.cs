/*
 * Hosts a WPF application on its own STA thread, started by a caller of zennonia_launch. The
 * static constructor sets the process DPI awareness before any window exists. zennonia_launch sets
 * up the display manager, starts StartNewStaThread and then polls until that thread ends.
 * StartNewStaThread builds the app, applies locale and palette, runs the message loop and disposes
 * the session and user handlers afterwards. OnStartup and OnExit turn the Esc keyboard lock on and
 * off, and dispatcher exceptions are filtered, logged and shown as a notification.
 */
namespace Modules.UI
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;

    using Framework.UI.Admin;
    using Framework.UI.Graphics;
    using Framework.UI.UnifiedDisplayManager;

    using FrameWork.Data.CLR;
    using FrameWork.Debug.CLR;
    using FrameWork.Versions.Base.CLR;
    using FrameWork.Versions.CLR;
    using FrameWork.Win32Utilities;
    using System.Runtime;

    public partial class TApp : System.Windows.Application 
    {
        /// <summary>
        /// Runs once, before TApp is first used, so DPI awareness is chosen before any window is
        /// created: per-monitor v2 is tried by reflection on newer systems, with standard awareness
        /// as the fallback.
        /// </summary>
        static TApp()
        {
            AppContext.SetSwitch("Switch.System.Windows.Controls.ItemsControlDoesNotSupportAutomation", true);

            if (Framework.UI.UnifiedDisplayManager.DisplayManager.IsCreatorsUpdateOrLater())
            {
                try
                {
                    System.Reflection.Assembly FrameworkUtilitiesAssembly = System.Reflection.Assembly.LoadFrom("FrameWork.Win10Utilities.CLR.x64.dll");
                    AppDomain.CurrentDomain.Load(FrameworkUtilitiesAssembly.GetName());
                    // The method is looked up by name and invoked statically with no arguments;
                    // its boolean result tells whether the v2 context was applied, so false falls
                    // back below.
                    bool fPerMonitorV2 = (bool)FrameworkUtilitiesAssembly.GetType("FrameWork.Win10Utilities.DpiUtil").GetMethod("_SET_DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Invoke(null, null);

                    if (!fPerMonitorV2)
                    {
                        DpiUtil._SET_DPI_AWARENESS_STD();
                    }
                }
                catch
                {
                    // Any failure here (assembly not found, type or method missing, a null result
                    // failing the cast) falls back to standard awareness.
                    DpiUtil._SET_DPI_AWARENESS_STD();
                }
            }
            else
            {
                DpiUtil._SET_DPI_AWARENESS_STD();
            }
        }

        /// <summary>
        /// Used for both the worker and the I/O completion minimum, so up to 36 threads of each
        /// kind start on demand without the pool's injection delay.
        /// </summary>
        public const int NumOfThreadpoolThreadsToCreateWithoutDelay = 36;

        public static string m_param;

        private static void StartNewStaThread()
        {
            ThreadPool.SetMinThreads(NumOfThreadpoolThreadsToCreateWithoutDelay, NumOfThreadpoolThreadsToCreateWithoutDelay);
            TApp app = new TApp();
            
            // Records JIT profile data in the temp folder so that later starts can compile those
            // methods in the background.
            ProfileOptimization.SetProfileRoot(Path.GetTempPath());
            ProfileOptimization.StartProfile("Startup.Profile");

            // With explicit shutdown, closing the last window does not end Run; only a call to
            // Shutdown does.
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            string RootKeyIgnoringRedirection = @"Software\ZennoNia\Version\";
            // If the key is absent the locale is left as it is; if it exists but has no string
            // value, en-US is used.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RootKeyIgnoringRedirection);
            if (null != key)
            {
                string strLocale = key.GetValue("locale") as string;
                if (string.IsNullOrEmpty(strLocale))
                {
                    strLocale = "en-US";
                }

                Framework.UI.NetUtilities.SetApplicationLocale(strLocale);
            }

            Registration.InitRegistrationObject(ProductCategory.SoftwareSwitcher);

            app.InitializeComponent();

            // A palette setting such as "Dark" swaps the first merged dictionary for
            // /Components.UI.Styles;Component/Dark/Brushes-Shared.xaml, so the app's XAML must
            // declare at least one merged dictionary.
            string strPalette = Access.Setting("/user_interface/palette");
            if (!string.IsNullOrEmpty(strPalette))
            {
                ResourceDictionary rd = app.Resources.MergedDictionaries[ 0 ];
                Application.Current.Resources.MergedDictionaries.Remove(rd);
                Application.Current.Resources.MergedDictionaries.Add(
                   Application.LoadComponent(
                      new Uri(string.Format("/Components.UI.Styles;Component/{0}/Brushes-Shared.xaml", strPalette), UriKind.Relative)
                      ) as ResourceDictionary
                   );
            }

            // Blocks until shutdown; the disposals below then run on this same UI thread.
            app.Run();

            if (null != Components.UI.Config.SessionHandler.GetSessionHandler())
            {
                Components.UI.Config.SessionHandler.GetSessionHandler().Dispose();
            }

            if (null != Components.UI.Config.UserHandler.GetUserHandler())
            {
                Components.UI.Config.UserHandler.GetUserHandler().Dispose();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The setting is read again here rather than remembered from startup.
            if ("true".Equals(Access.Setting("/keyboard/lock_out_esc_with_keyboard_hook"), StringComparison.OrdinalIgnoreCase))
            {
                WindowsLock.LockOutEscOnly(false);
            }

            base.OnExit(e);
        }
        
        protected override void OnStartup(StartupEventArgs e)
        {            
            Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);

            if ("true".Equals(Access.Setting("/keyboard/lock_out_esc_with_keyboard_hook"), StringComparison.OrdinalIgnoreCase))
            {
                WindowsLock.LockOutEscOnly(true);
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// Setting Handled keeps the dispatcher running after any exception; ToolTip null-argument
        /// errors and the COM error below are dropped without logging.
        /// </summary>
        void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;

            if(e.Exception.StackTrace.Contains("ToolTip") && e.Exception.Message.Contains("Value cannot be null"))
            {
                return;
            }

            if (e.Exception.GetType() == typeof(System.Runtime.InteropServices.COMException) && (e.Exception.HResult == -2147221040)) // 0x800401D0) - CO_E_NOTINITIALIZED
            {
                return;
            }

            // Walks the frames until GetFileLineNumber returns above zero, which needs symbol
            // files; if none qualifies, the logged value stays 0.
            var trace = new System.Diagnostics.StackTrace(e.Exception, true);
            int lineNumber = 0;
            for (int i = 0; lineNumber < 1 && i < trace.FrameCount; i++)
            {
                StackFrame frame = trace.GetFrame(i);
                lineNumber = frame.GetFileLineNumber();
            }

            DebugOut.FrameworkDebugOutput("Exception on Line Number: " + lineNumber.ToString(), "WPF");
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(e.Exception.ToString(), "WPF");

            // Shown to the user at high priority, flagged neither as a failure nor as a system
            // message.
            Components.UI.Config.NotificationSystem.Instance.AddMessage("Exception Logged.", Components.UI.Config.PriorityLevel.High, failure: false, system: false);

        }

        [STAThread]
        [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "param")]
        public static void zennonia_launch(string param)
        {
            // A setting of "3" gives three case displays; a missing or unparsable value leaves n
            // at 0, since TryParse writes 0 on failure.
            int n = 0;
            if (!string.IsNullOrEmpty(Access.Setting("/output_panel/connections/num_case_displays")))
            {
                int.TryParse(Access.Setting("/output_panel/connections/num_case_displays"), out n);
            }
            Framework.UI.Graphics.DisplayManager.Initialize(n);

            Thread thread = null;
            
            // If creating or starting the thread throws, the exception is logged the same way as
            // dispatcher exceptions.
            try
            {
                thread = new Thread(StartNewStaThread);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Name = "UI.MainThread";
                thread.Start();               
            }
            catch (Exception ex)
            {
                var trace = new System.Diagnostics.StackTrace(ex, true);
                int lineNumber = 0;
                for (int i = 0; lineNumber < 1 && i < trace.FrameCount; i++)
                {
                    StackFrame frame = trace.GetFrame(i);
                    lineNumber = frame.GetFileLineNumber();
                }

                DebugOut.FrameworkDebugOutput("Exception on Line Number: " + lineNumber.ToString(), "WPF");
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(ex.ToString(), "WPF");

                Components.UI.Config.NotificationSystem.Instance.AddMessage("Exception Logged.", Components.UI.Config.PriorityLevel.High, failure: false, system: false);
            }

            // Only a failure in the Thread constructor leaves this null; if Start failed, IsAlive
            // is false and the wait below ends at once.
            if (thread == null)
            {
                return;
            }

            m_param = param;
            // Polls every half second, so this returns only after the UI thread has left Run and
            // disposed the handlers.
            while (thread.IsAlive)
            {
                Thread.Sleep(500);
            }
        }
    }
}
