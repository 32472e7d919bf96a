/*
 * Starts the admin tool: OnStartup checks for the video hardware and the screen resolution, hooks
 * an exception logger, creates a job object, reads command-line switches and a registry launch
 * counter, and may show the EULA and a driver-update prompt. It then takes one of two paths.
 * LaunchHlc shows a splash, starts the HLC launcher inside the job, and shuts the admin down once
 * the launcher exits or signals a named event. The other path probes serial ports for a surface,
 * offers a firmware update, and opens MainWindow once every surface connection has closed. The app
 * ends only through explicit Shutdown calls.
 */
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Security.Permissions;
using System.Runtime.InteropServices;

using Components.UI.Config;
using Framework.UI;
using FrameWork.Win32Utilities;
using FrameWork.Versions.Base.CLR;
using System.Linq;
using System;
using Microsoft.Win32;
using Framework.UI.Graphics;
using Framework.UI.Admin;

namespace PrisaDex.HlcAdmin
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Resolution thresholds handed to DisplayManager.CheckResolutionAndShowWarning in
        /// OnStartup.
        /// </summary>
        public const int WARNING_RESOLUTION_X = 3840;
        public const int WARNING_RESOLUTION_Y = 2160;
        public const int MIN_RESOLUTION_X = 1600;
        public const int MIN_RESOLUTION_Y = 900;

        // number of times HLC Admin needs to be launched before warning not to
        public const int NUM_LAUNCHES_TO_SHOW_HLC_ADMIN = 8;

        /// <summary>
        /// MEDIA_PATH sets the default snapshot folder, C:\Media\Stills, in the constructor.
        /// </summary>
        public const string SESSIONS_PATH = @"C:\Sessions";
        public const string MEDIA_PATH = @"C:\Media";

        /// <summary>
        /// Compared with UsbSurface.VersionInt and passed to UpdateFirmware; the prompt shows
        /// levels divided by ten, so 22 reads as 2.2.
        /// </summary>
        public const int CURRENT_HLC_FIRMWARE_VERSION = 22;
        public const string HLC_FIRMWARE_PATH = "pack://application:,,,/Application.HlcAdmin;component/Firmware/HlcSurfaceFirmware.txt";

        /// <summary>
        /// Identifier given to every UsbSurface created during the port scan.
        /// </summary>
        public const string HLC_ID = "~013";


        // property to determine if the app was launched from the av test shortcut
        static private bool _IsAvTest = false;
        /// <summary>
        /// Set by the -av_test switch in OnStartup; when true, LaunchHlc leaves the num_launches
        /// counter alone and the EULA prompt is skipped.
        /// </summary>
        static public bool IsAvTest
        {
            get { return _IsAvTest; }
            set { _IsAvTest = value; }
        }

        /// <summary>
        /// _SplashScreen is non-null only from the moment LaunchHlc shows it until
        /// CloseSplashAndExit clears it.
        /// </summary>
        private SplashScreen _SplashScreen;
        private Process _HlcLauncherProcess;
        /// <summary>
        /// Created in OnStartup, so LaunchHlc may run only after OnStartup has reached that point,
        /// or AddProcess meets a null field.
        /// </summary>
        protected Job _hlcJob;

        /// <summary>
        /// Native calls LaunchHlc uses to wait on a named event; CreateEvent returns a handle to
        /// the existing event when that name already exists.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateEvent")]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32", EntryPoint = "WaitForSingleObject", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        /// <summary>
        /// Merges the style dictionaries in a fixed order; when two dictionaries define the same
        /// key, WPF uses the one added later, so a 3play file placed after its Shared counterpart
        /// can override it.
        /// </summary>
        public App()
            : base()
        {
            // load 3play styles
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(
                    new System.Uri(@"/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml",
                        UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(
                    new System.Uri(@"/Components.UI.Styles;Component/Onyx/Defaults-Shared.xaml",
                        UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(
                    new System.Uri(@"/Components.UI.Styles;Component/Onyx/Defaults-3play.xaml",
                        UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(
                    new System.Uri(@"/Components.UI.Styles;Component/Onyx/Buttons-Shared.xaml",
                        UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(
                    new System.Uri(@"/Components.UI.Styles;Component/Onyx/Buttons-3play.xaml",
                        UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(
                    new System.Uri(@"/Components.UI.Styles;Component/Onyx/Tabs-Shared.xaml",
                        UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(
                    new System.Uri(@"/Components.UI.Styles;Component/Onyx/Textboxes-Shared.xaml",
                        UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(
                    new System.Uri(@"/Components.UI.Styles;Component/Onyx/AnalogSwitcherButtons-Shared.xaml",
                        UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new System.Uri(@"/Components.UI.Styles;component/Onyx/AudioMixers-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new System.Uri(@"/Components.UI.Styles;component/Onyx/Ddrs-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new System.Uri(@"/Components.UI.Styles;component/Onyx/ScrollBars-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new System.Uri(@"/Components.UI.Styles;component/Onyx/Sliders-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new System.Uri(@"/Components.UI.Styles;component/Onyx/Menus-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new System.Uri(@"/Components.UI.Styles;component/Onyx/Misc-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new System.Uri(@"/Components.UI.Styles;component/Onyx/Misc-3play.xaml",
                    UriKind.Relative)) as ResourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(
                Application.LoadComponent(new System.Uri(@"/Components.UI.Styles;component/Onyx/TimeCode-Shared.xaml",
                    UriKind.Relative)) as ResourceDictionary);

            // User settings are rooted in an HLC folder under the per-user local application data
            // directory.
            Components.UI.Config.UserHandler.GetUserHandler().InitUserHandler(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\HLC\");

            // the default save still location should correspond to the same directory used by the HLC product
            DirectoryProperties.SetProperties(DirectoryProperties.ShortcutType.SNAPSHOT, MEDIA_PATH + @"\Stills");
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        public void LaunchHlc()
        {
            // Show(false) turns off automatic closing, so the splash stays up until
            // CloseSplashAndExit closes it.
            _SplashScreen = new SplashScreen("hcl100_splash.bmp");
            _SplashScreen.Show(false);

            if (MainWindow != null)
                MainWindow.Hide();

            // figure out if hlc admin should stay open after startup or not
            if (IsAvTest == false)
            {
                RegistryKey key = HlcRegistry.GetRegistryKey();
                if (key != null)
                {
                    int numLaunches = 0;
                    object numLaunchesObj = key.GetValue("num_launches");
                    if (numLaunchesObj is int)
                    {
                        // A missing or non-integer value counts as 0, and a stored value is capped
                        // at NUM_LAUNCHES_TO_SHOW_HLC_ADMIN before the increment, so the counter
                        // never exceeds 9: 3 becomes 4, while 8 or 20 both become 9.
                        numLaunches = Math.Min((int)numLaunchesObj, NUM_LAUNCHES_TO_SHOW_HLC_ADMIN);
                    }

                    numLaunches++;

                    // The key may have been opened read-only by the HlcRegistry fallback; the
                    // write then throws and is only logged.
                    try
                    {
                        key.SetValue("num_launches", numLaunches, RegistryValueKind.DWord);
                    }
                    catch
                    {
                        Utilities.FrameworkDebugOutput("Failed to write num_launches to registry.");
                    }
                }
            }

            string pathToLauncher = @"C:\Program Files\ZennoNia\HLC\Bin64\Application.Launcher.x64.exe";
            // The config path carries its own quotes, so it reaches the launcher as one argument.
            string pathToConfig = "\"C:\\HLC\\qkt44h.xml\"";

            Registration.KillRegistrationObject();

            _HlcLauncherProcess = new Process();
            _HlcLauncherProcess.StartInfo.FileName = pathToLauncher;
            _HlcLauncherProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(pathToLauncher);
            _HlcLauncherProcess.StartInfo.Arguments = pathToConfig;
            _HlcLauncherProcess.StartInfo.CreateNoWindow = false;
            // Exited fires only with EnableRaisingEvents set; the handler runs off the UI thread,
            // so shutdown is marshalled through InvokeIfNecessary.
            _HlcLauncherProcess.EnableRaisingEvents = true;
            _HlcLauncherProcess.Exited += (sender, args) =>
            {
                NetUtilities.InvokeIfNecessary(() =>
                {
                    CloseSplashAndExit();
                });
            };
            _HlcLauncherProcess.Start();
            // Adds the launcher to the job built in OnStartup, which ties it to the admin process.
            _hlcJob.AddProcess(_HlcLauncherProcess.Handle);

            // Second exit path: a pool thread waits up to 60000 ms on the manual-reset named
            // event, then shuts down whether the event was signalled or the wait timed out.
            // Whichever of this path and the Exited handler comes first ends the app; a later call
            // finds the splash already null and only calls Shutdown again.
            System.Threading.Tasks.Task.Run(() =>
            {
                WaitForSingleObject(CreateEvent(IntPtr.Zero, true, false, "NTK_UI_CONFIGURED"), 60000);

                NetUtilities.InvokeIfNecessary(() =>
                {
                    CloseSplashAndExit();
                });
            });
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        public void CloseSplashAndExit()
        {
            // Fades the splash out over one second; a failure there is ignored so that Shutdown
            // still runs.
            if (_SplashScreen != null)
            {
                try
                {
                    _SplashScreen.Close(new TimeSpan(0, 0, 1));
                }

                catch
                {
                }

                _SplashScreen = null;
            }

            // Needed because ShutdownMode is OnExplicitShutdown, so closing windows never ends the
            // app by itself.
            Shutdown();
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        protected void AppDispatcherUnhandledException(object sender,
            DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the dispatcher running instead of ending the
            // app; the error is only logged.
            e.Handled = true;

            StackTrace st = new StackTrace(e.Exception, true);
            int lineNumber = 0;
            // Stops at the first frame with a non-zero line number; GetFileLineNumber gives 0 when
            // no symbol information exists, so 0 is logged if no frame has one.
            for (int i = 0; i < st.FrameCount && lineNumber < 1; i++)
            {
                //Note that high up the call stack, there is only
                //one stack frame.
                StackFrame sf = st.GetFrame(i);
                lineNumber = sf.GetFileLineNumber();
            }

            Utilities.FrameworkDebugOutput("Exception on Line Number: " + lineNumber.ToString(), "WPF");
            Utilities.FrameworkDebugOutput(e.Exception.ToString(), "WPF");
        }

        protected override void OnStartup(StartupEventArgs args)
        {
            bool hasZennoNiaHardware = Utilities.HasZennoNiaHardware();
            Utilities.FrameworkDebugOutput("ZennoNia Hardware Detected: " + hasZennoNiaHardware.ToString(), "WPF");

            // Without the hardware the app shuts down before any other setup, and base.OnStartup
            // is not called.
            if (!hasZennoNiaHardware)
            {
                MessageBox.Show("Video hardware not detected. Please contact customer support.");
                Shutdown();
                return;
            }

            System.Windows.Window tempWindow = null;
            // Passes a null owner, since no window exists yet at this point.
            DisplayManager.CheckResolutionAndShowWarning(tempWindow, MIN_RESOLUTION_X, MIN_RESOLUTION_Y, WARNING_RESOLUTION_X, WARNING_RESOLUTION_Y);

            this.DispatcherUnhandledException +=
                new DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);

            // we'll kill HLC if HLC Admin gets killed
            uint jobObjectLimit = 0x0C00;
            _hlcJob = new Job(jobObjectLimit);


            bool launchHlcOnStartup = false;
            RegistryKey key = HlcRegistry.GetRegistryKey();
            // Switches match case-insensitively. -auto_launch takes effect only when the key
            // opened and its counter is above 0, meaning LaunchHlc has recorded an earlier launch.
            for (int i = 0; i < args.Args.Length; i++)
            {
                string arg = args.Args[i];
                if (String.Equals("-auto_launch", arg, StringComparison.OrdinalIgnoreCase))
                {
                    if (key != null)
                    {
                        object numLaunchesObj = key.GetValue("num_launches");
                        if (numLaunchesObj is int && (int)numLaunchesObj > 0)
                            launchHlcOnStartup = true;

                    }
                }

                if (String.Equals("-av_test", arg, StringComparison.OrdinalIgnoreCase))
                {
                    IsAvTest = true;
                }
            }

            // Use on-demand Shutdown Mode to send admin to the back instead of immediate shutdown
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            bool eulaQuit = false;
            EULA eula = new EULA(EulaType.HLC, null, false);
            // The EULA appears unless this is an AV test run or the accepted count has reached 10;
            // a false dialog result sets eulaQuit.
            if (!IsAvTest && eula.EULAAcceptedCount() < 10)
            {
                // let them break out if they don't want to finish loading admin
                // we already took the splash away.
                eula.SetMaskEnabled(false);
                if (eula.ShowDialog() == false)
                    eulaQuit = true;
            }

            // Runs before eulaQuit is acted on, so the driver check happens even when the EULA was
            // declined.
            IntelDriverDownloader.OpenDownloadDialogIfNecessary();

            if (eulaQuit == true)
            {
                Shutdown();
                return;
            }
            else
            {
                if (launchHlcOnStartup == true)
                {
                    // Auto-launch never opens MainWindow; the admin exits once HLC is up or has
                    // exited.
                    LaunchHlc();
                }

                else
                {
                    // see if we have a surface connected
                    IntPtr surfaceProbe = SurfaceInterop3.SurfaceComProbeCreate();
                    // Probe index 0 gives a port hint, and a negative value means there is none;
                    // the probe is destroyed right after the query.
                    int comPort = SurfaceInterop3.SurfaceComProbeGetComPort(surfaceProbe, 0);
                    SurfaceInterop3.SurfaceComProbeDestroy(surfaceProbe);

                    string[] portsToCheck;
                    if (comPort >= 0)
                    {
                        // A hint of 3, for example, limits the scan to "COM3".
                        portsToCheck = new string[] { $"COM{comPort}" };
                    }
                    else
                    {
                        // no hint - check all ports
                        portsToCheck = SerialPort.GetPortNames();
                    }

                    List<UsbSurface> surfacesToCheckFirmware = new List<UsbSurface>();

                    foreach (string port in portsToCheck)
                    {
                        Utilities.FrameworkDebugOutput(Job.IsCurrentProcessInAJob().ToString(), "JOB");
                        // One UsbSurface per port, kept in the list so the wait below can poll all
                        // of them.
                        UsbSurface surf = new UsbSurface(port, HLC_ID);
                        surfacesToCheckFirmware.Add(surf);
                        // Only a surface that answered the version request with a level from 0 to
                        // 21 gets the prompt. Every surface then has its connection closed here,
                        // and that is what lets the wait loop below finish.
                        surf.ScanComplete += (object s, System.EventArgs scanArgs) =>
                        {
                            if (surf.Mode == UsbSurface.UsbSurfaceMode.GotVerResp
                                && surf.VersionInt >= 0
                                && surf.VersionInt < CURRENT_HLC_FIRMWARE_VERSION)
                            {
                                MessageBoxButton buttons = MessageBoxButton.YesNo;
                                MessageBoxImage icon = MessageBoxImage.Warning;
                                // Shows the installed level with one decimal, so VersionInt 18
                                // reads as 1.8; the available level is the fixed 2.2.
                                var result = MessageBox.Show(string.Format("Surface firmware is out of date.\nUpdating takes about 45 seconds. \n\nInstalled: {0:0.0}\nAvailable: {1:0.0}", surf.VersionInt / 10.0, 2.2), "Update Firmware", buttons, icon);

                                if (result == MessageBoxResult.Yes || result == MessageBoxResult.OK)
                                {
                                    Uri firmwareResourcePath = new Uri(HLC_FIRMWARE_PATH, UriKind.RelativeOrAbsolute);
                                    surf.UpdateFirmware(firmwareResourcePath, CURRENT_HLC_FIRMWARE_VERSION);
                                }
                            }

                            surf.CloseConnection();
                        };
                    }


                    // Spins on a pool thread until no surface has an open connection, then creates
                    // MainWindow on the UI thread. With no ports to scan, Any is false at once and
                    // the window opens immediately.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        while (surfacesToCheckFirmware.Any(s => s.IsConnectionOpen)) ;

                        NetUtilities.InvokeIfNecessary(() =>
                        {
                            MainWindow mainWindow = new MainWindow();
                            mainWindow.Show();
                        });
                    });
                }
            }

            // Reached on both the launch and MainWindow paths; the early returns for missing
            // hardware or a declined EULA skip it.
            base.OnStartup(args);
        }

    }
}
