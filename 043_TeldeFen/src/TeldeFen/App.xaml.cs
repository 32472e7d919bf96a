/*
 * Starts a WPF application on its own STA thread for a host process and blocks the caller until
 * that thread ends, then builds all per-input configuration before showing the main window.
 * zennonia_launch stores the startup string and waits on AppLaunch, which creates the App, applies
 * the registry locale and runs the dispatcher unless startup was aborted. OnStartup handles EULAs,
 * reads the input count and command name from the startup XML, builds and starts the logging host,
 * and opens the window once the launcher reports it is configured. OpenWindow must run after
 * m_no_inputs and m_no_switcher_inputs are set, because every list and controller is sized from
 * them. OnExiting shuts down shortcuts and saves session and user data.
 */
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Common;
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.RemoteCapture;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using FrameWork.Data.CLR;
using static FrameWork.Data.Launcher.configuration.Types;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.AlphaCompose;
using Framework.UI.Video.AudioControl;
using Framework.UI.Video.AudioMixer;
using Framework.UI.Video.AutoColor;
using Framework.UI.Video.CombineVideo;
using Framework.UI.Video.External;
using Framework.UI.Video.Launcher;
using Framework.UI.Video.Network;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video.Playback;
using Framework.UI.Video.Switcher.DisplaySettings;
using Framework.UI.Video.Switcher.InputPriority;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.EventLog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;

namespace TeldeFen
{
    using Utilities = FrameWork.Win32Utilities.Utilities;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : RemoteCaptureApp
    {
        /// <summary>
        /// Set in InitBridge when any launch argument contains "/verbose"; the event-log filter
        /// reads this field on each log call, so it lets every level through.
        /// </summary>
        private bool m_useVerboseLog = false;
        /// <summary>
        /// Set in InitBridge when any launch argument contains "/log".
        /// </summary>
        private bool m_showLoggingWindow = false;

      [STAThread]
      static public void zennonia_launch(String param) {
         // Kept in a static field because the App instance does not exist yet; OnStartup later
         // parses this string as XML.
         m_StartupParams = param;
         
         // Stays null if creating or starting the thread throws, in which case the wait below is
         // skipped and the call returns at once.
         Thread mainThread = null;
         try
         {
            // Run the actual app in its own thread
            // so it can never deadlock the host app.
            mainThread = new Thread(new ThreadStart(AppLaunch));

            // Set it to run as ApartmentState.STA (single-threaded
            // apartment). This is required to be able to create
            // system dialogs (like the OpenfileDialog).
            mainThread.SetApartmentState(ApartmentState.STA);

            // Give it a name so it can be debugged
            mainThread.Name = "UI.MainThread";

            // Start the thread running
            mainThread.Start();
         }
         catch
         { 
            // ignore
         }

         // Wait around for the thread to start and finish.
         // This is important because zennonia_launch() must not return
         // directly to the caller - it must block until the app is
         // actually up and running, otherwise our entire calling
         // process will die.
         if (mainThread != null)
         {
            // Polls every 500 ms, and the loop ends only when AppLaunch returns. With explicit
            // shutdown mode that happens after Shutdown is called or when startup is aborted
            // before Run.
            while (mainThread.IsAlive) {
               Thread.Sleep(500);
            }
         }
      }

       /// <summary>
       /// Initialize and run the app
       /// </summary>
      static public void AppLaunch() {         
         // The private constructor runs here, choosing the registration key and calling
         // CheckForKey before any XAML is loaded.
         App app = new App();
         // Closing windows does not end Run in this mode, so the dispatcher keeps running until
         // Shutdown is called explicitly.
         app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
         // Runs before InitializeComponent, so any culture it applies is already in place when the
         // XAML is loaded.
         SetLocale();
         app.InitializeComponent();
         // If the abort flag is already set at this point, Run is skipped and the thread ends,
         // which releases the waiting loop in zennonia_launch.
         if (!ms_AbortingStartup) {
                app.Run();
         }
      }

        /// <summary>
        /// Private, so AppLaunch is the only place an App is created.
        /// </summary>
        private App() : base()
        {
            m_window = null;
            m_Controllers = new Controllers();


            // RegistrationKey must be set before CheckForKey on the next step, which runs in the
            // base class and works with this key.
            if (IsProVersion)
            {
                RegistrationKey = @"Software\ZennoNia\ZennoNiaInstallInfo\InstallInfo\qffbixd\";
            }
            else
            {
                RegistrationKey = @"Software\ZennoNia\ZennoNiaInstallInfo\InstallInfo\qvnhfoo\";
            }

            base.CheckForKey();

            Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistrationKey);

            // Marks every unhandled dispatcher exception as handled after writing it to debug
            // output, so the UI thread keeps running.
            System.Windows.Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);

        }

        /// <summary>
        /// Takes the startup event arguments; their command-line values reach InitBridge and the
        /// launch-arguments service.
        /// </summary>
        private void OnStartup(object sender, StartupEventArgs e)
        {

            // Check if EULAs need to be signed before starting up
            HandleEULAsOnStartup(ProductCategory.VIDEO, ProductType.TELDEFEN, false);
            // EULA handling can set the abort flag; the launcher is then told it is configured and
            // closing, and no window or host is created.
            if (ms_AbortingStartup)
            {
                m_Controllers.Launcher.TriggerConfigured();
                m_Controllers.Launcher.Closing();
                return;
            }

            // parse the REMOTE config 
            XElement root = null;
            // A null or malformed startup string makes Parse throw; the exception is swallowed,
            // root stays null, and the existing input count and command name are kept.
            try
            {
                root = XElement.Parse(m_StartupParams);
            }
            catch (Exception)
            {
            }

            if(root != null)
            {
                // For example, a root holding an input element with type "command" and name "cam"
                // and a settings element with no_inputs "4" sets the command name to "cam" and
                // m_no_inputs to 4.
                foreach (var element in root.Elements())
                {
                    if (element.Name.LocalName != null)
                    {
                        if (element.Name.LocalName.Equals("input"))
                        {
                            XAttribute attributeType = element.Attribute("type");
                            if (attributeType != null && attributeType.Value != null && attributeType.Value.Equals("command"))
                            {
                                XAttribute attributeName = element.Attribute("name");
                                if (attributeName != null && attributeName.Value != null)
                                {
                                    svr_name_input_command = attributeName.Value;
                                }
                            }
                        }
                        if (element.Name.LocalName.Equals("settings"))
                        {
                            XAttribute attributeValue = element.Attribute("no_inputs");
                            if (attributeValue != null && attributeValue.Value != null)
                            {
                                // A value that is not an integer makes Convert.ToInt32 throw
                                // FormatException, which is not caught in this method.
                                m_no_inputs = Convert.ToInt32(attributeValue.Value);
                            }
                        }
                    }
                }
            }

            // Adds one extra switcher slot when HasFourInputs is true: 4 inputs give 5 switcher
            // inputs, and InitExternalSourceControllers uses index 4 for the program-return
            // source.
            m_no_switcher_inputs = m_no_inputs + (HasFourInputs ? 1 : 0);
            m_TeeConfig = new TeeConfig();

            // The host and logging are built here, before any window opens, so later code that
            // asks the host for services finds them registered.
            InitBridge(sender, e);

            // Subscribing before the IsConfigured check means the window opens now if the launcher
            // is ready, or later on the event; the null check in OpenWindow stops a second window.
            m_Controllers.Launcher.Configured += new EventHandler(OnLauncherConfigured);
            if (m_Controllers.Launcher.IsConfigured)
                OpenWindow();

        }

        /// <summary>
        /// Resolves the logger from the built host each time and logs at Critical level; it does
        /// not set Handled, that is left to AppDispatcherUnhandledException.
        /// </summary>
        private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var logger = NDIApplication._Host.Services.GetRequiredService<ILogger<App>>();
            logger.LogCritical(e.Exception, $"An unhandled exception occurred: {e.Exception.Message}");
        }

        private void InitBridge(object sender, StartupEventArgs e)
        {
            // Arguments are lower-cased, so "/VERBOSE" matches; Contains also matches longer
            // forms, so "/logfile" turns the logging window flag on.
            var arguments = e.Args.Select(x => x.ToLowerInvariant());

            m_useVerboseLog = arguments.Any(x => x.Contains("/verbose"));
            m_showLoggingWindow = arguments.Any(x => x.Contains("/log"));

            // bridge
            NDIApplication._HostBuilder.ConfigureServices((context, services) =>
            {
            });

            // logging
            NDIApplication._HostBuilder.ConfigureLogging(context =>
            {
                context.AddEventLog(config =>
                {
                    config.SourceName = "NDI Bridge";
                    // Without verbose mode only Warning, Error and Critical entries reach the
                    // event log; Information, Debug and Trace are dropped.
                    config.Filter = (key, level) => m_useVerboseLog
                    || level == LogLevel.Error
                    || level == LogLevel.Critical
                    || level == LogLevel.Warning;
                });
                // A second provider, so log entries also go to the log sink beside the event log.
                context.AddProvider(new LogSinkProvider())
                .Configure(config =>
                {
                });
            });

            // launch help
            NDIApplication.AddHelpLauncherService("/NDIBridgeLearnButton");
            // Registers the shared LogSink instance and the raw launch arguments as singletons for
            // services resolved from the host.
            NDIApplication._HostBuilder.ConfigureServices((context, services) =>
            {
                services.AddSingleton(LogSink._Instance);
                services.AddSingleton(new LaunchArgumentsService(e.Args));
            });
            // Build has to follow every Configure call above; after it, _Host is set and
            // GetRequiredService in the exception handler can resolve the logger.
            NDIApplication.Build();

            // Registered only after Build, so this handler always finds a built host when it runs.
            System.Windows.Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;

            // The task is not awaited, so hosted services start in the background while startup
            // goes on to open the window.
            NDIApplication._Host.StartAsync();
        }

        /// <summary>
        /// Reads the locale from the registry under the local machine hive and hands it to
        /// NetUtilities.
        /// </summary>
        private static void SetLocale()
        {
            const string S_RootKey = @"Software\ZennoNia\Version\";

            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(S_RootKey);

            // When the key is missing no locale is applied at all; the "en-US" default only covers
            // a present key whose locale value is absent, empty or not a string.
            if (key != null)
            {
                string value = key.GetValue("locale") as string;
                if(string.IsNullOrEmpty(value))
                {
                    value = "en-US";
                }

                NetUtilities.SetApplicationLocale(value);
            }
        }

        /// <summary>
        /// Shuts down shortcuts, then asks the session handler and the user handler to save before
        /// the process ends.
        /// </summary>
        private void OnExiting(object sender, ExitEventArgs e)
        {
            var shortcuts = Shortcuts.GetShortcuts();
            if(shortcuts != null)
            {
                shortcuts.Shutdown();
            }

            SessionHandler sh = SessionHandler.GetSessionHandler();
            // The session handler is initialized in CreateSettings, so if the app exits before the
            // window opens the session save is skipped.
            if (sh != null && sh.IsInitialized())
            {
                sh.TriggerSaveForExit();
            }

            var uh = UserHandler.GetUserHandler();
            if(uh != null)
            {
                uh.TriggerSaveForExit();
            }
        }

        void OnLauncherConfigured(object sender, EventArgs e)
        {
            OpenWindow();
        }

        void OpenWindow()
        {
            // Makes OpenWindow run only once, because both the direct call in OnStartup and the
            // Configured event can reach it.
            if (m_window != null)
            {
                // We've already created a main window
                return;
            }

            // Order matters: state data is sized from the input counts, CreateSettings initializes
            // the session handler that InitGrabPaths reads, and InitAlphaMatteSources needs the
            // combine-video configuration made here.
            CreateStateData();            
            CreateSettings();

            InitPlaybackControllers();
            InitGrabPaths();
            m_timecodeController = new Components.UI.Ext.TimecodeController("");
            m_Controllers.Launcher.TriggerConfigured();
            InitHtmlResponseServer(false);
            InitExternalSourceControllers();
            InitAlphaMatteSources();

            m_IsoProductType = IsoProductType.None;
            // The window is created only after all controllers and settings exist, since it
            // receives the App itself.
            m_window = new MainWindow(this);
            m_window.Show();

            // Registers the new window as the application's main window.
            System.Windows.Application.Current.MainWindow = m_window;
                
        }

        /// <summary>
        /// Appends one grab folder per input, taken from the "Path" attribute of session entry
        /// "GrabInput_i", or the user's Pictures folder if that is empty. For 2 inputs where only
        /// GrabInput_0 has a path, the list gets that path and then the Pictures folder.
        /// </summary>
        private void InitGrabPaths()
        {
            if (m_GrabPathList == null)
                m_GrabPathList = new List<string>();

            for (int i = 0; i < m_no_inputs; i++)
            {
                string name = "GrabInput_" + i.ToString();
                string path = SessionHandler.GetSessionHandler().GetAttribute("Path", name);

                if (!string.IsNullOrEmpty(path))
                {
                    m_GrabPathList.Add(path);
                }
                else
                    m_GrabPathList.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            }
        }

        /// <summary>
        /// Builds input controllers for every switcher slot, output controllers for the physical
        /// inputs only, a phone output controller and one timecode audio controller.
        /// </summary>
        private void InitExternalSourceControllers()
        {
            // The video and audio lists are created together only when both are null, so each pair
            // stays in step.
            if (m_ExtInputVideoSourceControllerList == null && m_ExtInputAudioSourceControllerList == null)
            {
                m_ExtInputVideoSourceControllerList = new List<ExternalInputSourceController>();
                m_ExtInputAudioSourceControllerList = new List<ExternalInputSourceController>();
            }

            if (m_ExtOutputVideoSourceControllerList == null && m_ExtOutputAudioSourceControllerList == null)
            {
                m_ExtOutputVideoSourceControllerList = new List<ExternalOutputSourceController>();
                m_ExtOutputAudioSourceControllerList = new List<ExternalOutputSourceController>();
            }

            // With HasPgmReturn, the slot at index m_no_inputs gets the program-return flag and no
            // HTML source support; every other slot uses SupportsHtmlSources. For 4 inputs plus
            // one extra, indices 0 to 3 are normal and index 4 is the return.
            for (int i = 0; i < m_no_switcher_inputs; i++)
            {
                if (i == m_no_inputs && HasPgmReturn)
                {
                    m_ExtInputVideoSourceControllerList.Add(new ExternalInputSourceController(this, m_no_inputs, "Video", ExternalInputSourceController.ExtInModelType.e_Video, true, false, true, null, false, false));
                }
                else
                {
                    m_ExtInputVideoSourceControllerList.Add(new ExternalInputSourceController(this, i, "Video", ExternalInputSourceController.ExtInModelType.e_Video, true, false, false, null, false, SupportsHtmlSources));
                }
            }

            for (int i = 0; i < m_no_switcher_inputs; i++)
            {
                if (i == m_no_inputs && HasPgmReturn)
                {
                    m_ExtInputAudioSourceControllerList.Add(new ExternalInputSourceController(this, i, "Audio", ExternalInputSourceController.ExtInModelType.e_Audio, true, false, true, null, false, false));
                }
                else
                {
                    m_ExtInputAudioSourceControllerList.Add(new ExternalInputSourceController(this, i, "Audio", ExternalInputSourceController.ExtInModelType.e_Audio, true, false, false, null, false, false));
                }
            }

            // Output controllers cover only m_no_inputs, so the extra switcher slot has no
            // external output.
            for (int i = 0; i < m_no_inputs; i++)
            {
                m_ExtOutputVideoSourceControllerList.Add(new ExternalOutputSourceController(this, i, "Video", ExternalOutputSourceController.ExtOutModelType.e_Video, true, true, true, ""));
            }

            for (int i = 0; i < m_no_inputs; i++)
            {
                m_ExtOutputAudioSourceControllerList.Add(new ExternalOutputSourceController(this, i, "Audio", ExternalOutputSourceController.ExtOutModelType.e_Audio, true, true, true, ""));
            }

            m_ExternalOutputPhoneController = new ExternalOutputPhoneController(null);

            // Created once, with index m_no_switcher_inputs, one past the last switcher input, so
            // it does not share an index with any input controller.
            if (m_ExternalInputAudioTimecodeController == null)
            {
                m_ExternalInputAudioTimecodeController = new ExternalInputSourceController(this, m_no_switcher_inputs, "Audio", ExternalInputSourceController.ExtInModelType.e_Audio, false, false, false, null, false, false);
            }
        }

        /// <summary>
        /// Adds one alpha-matte source per physical input; all of them share one InputSettings
        /// object and the combine-video configuration from CreateStateData.
        /// </summary>
        private void InitAlphaMatteSources()
        {
            if (m_AlphaMatteSourceInputList == null)
            {
                m_AlphaMatteSourceInputList = new List<AlphaMatteSourceInput>();
            }

            Framework.UI.Video.External.InputSettings inputSettings = new Framework.UI.Video.External.InputSettings("ext.input");

            //create a alphamatesources for each of the no_insources...
            for (int i = 0; i < m_no_inputs; i++)
            {
                m_AlphaMatteSourceInputList.Add(new AlphaMatteSourceInput(this, i, inputSettings, m_CombineVideoConfiguration));
            }
        }

        /// <summary>
        /// Turns the launcher video and audio settings into switcher and audio properties and sets
        /// up directories, the session handler and the user handler.
        /// </summary>
        private void CreateSettings()
        {
            int frameRateN = m_LauncherConfiguration.VideoSettings.FrameRate.N;
            int frameRateD = m_LauncherConfiguration.VideoSettings.FrameRate.D;
            int resX = m_LauncherConfiguration.VideoSettings.XRes;
            int resY = m_LauncherConfiguration.VideoSettings.YRes;
            bool interlaced = m_LauncherConfiguration.VideoSettings.Fielded;

            bool isRec709 = false;
            bool rec601 = false;
            bool cbcr = false;

            int aspectNum, aspectDen;
            // Ratios within 0.001 of 16:9 or 4:3 are snapped to those fractions; any other ratio
            // is rounded to hundredths, so 1.85 gives 185/100.
            if (Math.Abs(m_LauncherConfiguration.VideoSettings.AspectRatio - 16.0f / 9.0f) <= 1e-3f)
            {
                aspectNum = 16;
                aspectDen = 9;
            }
            else if (Math.Abs(m_LauncherConfiguration.VideoSettings.AspectRatio - 4.0f / 3.0f) <= 1e-3f)
            {
                aspectNum = 4;
                aspectDen = 3;
            }
            else
            {
                aspectNum = (int)((m_LauncherConfiguration.VideoSettings.AspectRatio * 100.0f) + 0.5f);
                aspectDen = 100;
            }

            // YCbCr selects Rec. 601 with CbCr, sRGB selects Rec. 709; any other coding leaves all
            // three flags false.
            switch (m_LauncherConfiguration.VideoSettings.ColorCoding)
            {
                case FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding.e_ColorCoding_YCbCr:
                    {
                        isRec709 = false;
                        rec601 = true;
                        cbcr = true;
                        break;
                    }

                case FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding.e_ColorCoding_sRGB:
                    {
                        isRec709 = true;
                        rec601 = false;
                        cbcr = false;
                        break;
                    }
            }

            var sampleRate = m_LauncherConfiguration.AudioSettings.SampleRate;
            m_no_channels = m_LauncherConfiguration.AudioSettings.NumChannels;

            // The session name and tag are kept in the application's shared Properties dictionary
            // under "Session" and "SessionTag".
            System.Windows.Application.Current.Properties["Session"] = m_LauncherConfiguration.SessionName;
            System.Windows.Application.Current.Properties["SessionTag"] = m_LauncherConfiguration.SessionTag;

            // Store the path settings
            foreach (DirectoryPair dirPair in m_LauncherConfiguration.Directories)
            {
                // Tags that do not map to a known shortcut type are skipped; every path of a known
                // tag is stored.
                DirectoryProperties.ShortcutType shortcut = DirectoryProperties.GetShortcutType(dirPair.Tag);
                if (shortcut != DirectoryProperties.ShortcutType.UnknownShortcut)
                {
                    foreach (string path in dirPair.Paths)
                    {
                        DirectoryProperties.SetProperties(shortcut, path, "");
                    }
                }
            }

            // Send out the event that the directories have been set
            DirectoryProperties.InvokeDirectoriesSet(this);

            // Create the session handler...
            SessionHandler.GetSessionHandler().InitSessionHandler(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.SessionShortcut));
            // Both handlers take the first session directory, so the directory properties must be
            // stored before these calls.
            UserHandler.GetUserHandler().InitUserHandler(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.SessionShortcut), m_LauncherConfiguration.SessionName);

            // Must follow the colour and aspect choices above, since all of them are passed in one
            // call.
            SwitcherProperties.SetProperties(frameRateN, frameRateD, resX, resY, interlaced, aspectNum, aspectDen, 0, isRec709, rec601, cbcr);

            AudioProperties.SetProperties(sampleRate, m_no_channels);

            // Init configuration files
            InitConfigFiles();

        }

        /// <summary>
        /// Creates each configuration object once, then pads its lists up to the needed count
        /// inside a change block. Physical-input lists use m_no_inputs, switcher lists use
        /// m_no_switcher_inputs, and combine video uses m_no_inputs plus 4. Lists are only grown
        /// here, never cut down. Each padding pass repeats while ChangedAndSync on the owner
        /// returns false.
        /// </summary>
        private void CreateStateData()
        {
            // The launcher configuration is created first because the VU meter padding below reads
            // its channel count.
            if (m_LauncherConfiguration == null)
            {
                m_LauncherConfiguration = new Framework.UI.Video.Launcher.Configuration("Launcher.configuration");
            }
            if (m_SwitcherDisplaySettings == null)
            {
                m_SwitcherDisplaySettings = new DisplaySettings("Switcher.display_settings", "Switcher.display_settings.UI");
            }
            if (m_NetworkOutputConfiguration == null)
            {
                m_NetworkOutputConfiguration = new Framework.UI.Video.Network.Output.Configuration("Network.Output.configuration");
                using (var changeBlock = new RootViewModel.ChangeBlock(m_NetworkOutputConfiguration))
                {
                    do
                    {
                        while (m_NetworkOutputConfiguration.Outputs.Count < m_no_inputs)
                        {
                            m_NetworkOutputConfiguration.AddDefaultItemToList(nameof(m_NetworkOutputConfiguration.Outputs));
                        }

                        for (int i = 0; i < m_NetworkOutputConfiguration.Outputs.Count; i++)
                        {
                            Framework.UI.Video.Network.Output.Output output = m_NetworkOutputConfiguration.Outputs[i];
                            // Outputs without an id get the localized "OutAllCaps" text plus a
                            // 1-based number, so index 0 is named with "1".
                            if (string.IsNullOrEmpty(output.Id))
                            {
                                output.Id = string.Format(LocalizedString.GetStringResource("OutAllCaps") + " {0}", i + 1);
                            }
                        }
                    }
                    while (!m_NetworkOutputConfiguration.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_RecordConfiguration == null)
            {
                m_RecordConfiguration = new Record("Network.Output.Record.configuration");
                using (var changeBlock = new RootViewModel.ChangeBlock(m_RecordConfiguration))
                {
                    do
                    {
                        while (m_RecordConfiguration.Recorders.Count < m_no_inputs)
                        {
                            m_RecordConfiguration.AddDefaultItemToList(nameof(m_RecordConfiguration.Recorders));
                        }

                        for (int i = 0; i < m_RecordConfiguration.Recorders.Count; i++)
                        {
                            _ = m_RecordConfiguration.Recorders[i];
                        }
                    }
                    while (!m_RecordConfiguration.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_VUMeterSettings == null)
            {
                m_VUMeterSettings = new VuMeters("AudioMixer.vu_meters_raw");
                using (var changeBlock = new RootViewModel.ChangeBlock(m_VUMeterSettings))
                {
                    do
                    {
                        while (m_VUMeterSettings.Input.Count < m_no_switcher_inputs)
                        {
                            m_VUMeterSettings.AddDefaultItemToList(nameof(m_VUMeterSettings.Input));
                        }

                        foreach (VuLevel vu in m_VUMeterSettings.Input)
                        {
                            // Each VU input gets zero levels up to the launcher channel count, or
                            // 8 if there is no launcher configuration; with 2 channels that gives
                            // two zeros.
                            while (vu.Level.Count < (m_LauncherConfiguration != null ? m_LauncherConfiguration.AudioSettings.NumChannels : 8))
                            {
                                vu.Level.Add(0.0f);
                            }
                        }
                    }
                    while (!m_VUMeterSettings.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_AudioControlConfiguration == null)
            {
                m_AudioControlConfiguration = new Framework.UI.Video.AudioControl.Configuration("AudioControl.configuration");
                using (var changeBlock = new RootViewModel.ChangeBlock(m_AudioControlConfiguration))
                {
                    do
                    {
                        while (m_AudioControlConfiguration.Input.Count < m_no_switcher_inputs)
                        {
                            m_AudioControlConfiguration.AddDefaultItemToList(nameof(m_AudioControlConfiguration.Input));
                        }
                    }
                    while (!m_AudioControlConfiguration.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_CombineVideoConfiguration == null)
            {
                m_CombineVideoConfiguration = new Framework.UI.Video.CombineVideo.Configuration("CombineVideo.configuration");
                using (var changeBlock = new RootViewModel.ChangeBlock(m_CombineVideoConfiguration))
                {
                    do
                    {
                        // Four entries beyond the physical inputs, so 4 inputs give 8
                        // combine-video inputs.
                        while (m_CombineVideoConfiguration.Inputs.Count < m_no_inputs + 4)
                        {
                            m_CombineVideoConfiguration.AddDefaultItemToList(nameof(m_CombineVideoConfiguration.Inputs));
                        }
                    }
                    while (!m_CombineVideoConfiguration.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_AlphaComposeConfiguration == null)
            {
                m_AlphaComposeConfiguration = new Framework.UI.Video.AlphaCompose.Configuration("AlphaCompose.configuration");
                using (var changeBlock = new RootViewModel.ChangeBlock(m_AlphaComposeConfiguration))
                {
                    do
                    {
                        while (m_AlphaComposeConfiguration.Inputs.Count < m_no_inputs)
                        {
                            m_AlphaComposeConfiguration.AddDefaultItemToList(nameof(m_AlphaComposeConfiguration.Inputs));
                            // Each new input gets its list position as its buffer index, so the
                            // third one added gets 2.
                            Framework.UI.Video.AlphaCompose.Input input = m_AlphaComposeConfiguration.Inputs[m_AlphaComposeConfiguration.Inputs.Count - 1];
                            if (input != null)
                            {
                                input.BufferInd = m_AlphaComposeConfiguration.Inputs.Count - 1;
                            }
                        }
                    }
                    while (!m_AlphaComposeConfiguration.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_SwitcherInputSettings == null)
            {
                m_SwitcherInputSettings = new CombInputSettings("Switcher.input_settings", "Switcher.input_settings.UI");
                using (var changeBlock = new RootViewModel.ChangeBlock(m_SwitcherInputSettings))
                {
                    do
                    {
                        while (m_SwitcherInputSettings.PhysicalInputs.Count < m_no_switcher_inputs)
                        {
                            SwitcherInputSettings.AddDefaultItemToList(nameof(m_SwitcherInputSettings.PhysicalInputs));
                        }
                    }
                    while (!m_SwitcherInputSettings.Owner.ChangedAndSync(changeBlock));
                }
            }
            
            if (m_SwitcherInputPriority == null)
            {
                m_SwitcherInputPriority = new InputPriority("Switcher.input_priority");
                using (var changeBlock = new RootViewModel.ChangeBlock(m_SwitcherInputPriority))
                {
                    do
                    {
                        while (m_SwitcherInputPriority.Inputs.Count < m_no_switcher_inputs)
                        {
                            m_SwitcherInputPriority.AddDefaultItemToList(nameof(m_SwitcherInputPriority.Inputs));
                        }
                    }
                    while (!m_SwitcherInputPriority.Owner.ChangedAndSync(changeBlock));
                }
            }
            
            if (m_NetworkSnapshotSettings == null)
            {
                m_NetworkSnapshotSettings = new SnapshotSettings();
            }

            if (m_AutoColorSettings == null)
            {
                m_AutoColorSettings = new Framework.UI.Video.AutoColor.Configuration("AutoColor.configuration");
                using (var changeBlock = new RootViewModel.ChangeBlock(m_AutoColorSettings))
                {
                    do
                    {
                        while (AutoColorSettings.InputTypes.Count < m_no_switcher_inputs)
                        {
                            AutoColorSettings.AddDefaultItemToList(nameof(m_AutoColorSettings.InputTypes));
                        }

                        while (AutoColorSettings.InputConfigs.Count < m_no_switcher_inputs)
                        {
                            AutoColorSettings.AddDefaultItemToList(nameof(m_AutoColorSettings.InputConfigs));
                        }
                    }
                    while (!m_AutoColorSettings.Owner.ChangedAndSync(changeBlock));
                }
            }

            // Hooks colour-picking events for each physical input so the procamp and auto-color
            // flags at the same index stay in step. When the settings are created here, both lists
            // hold at least m_no_switcher_inputs entries, which is never less than m_no_inputs.
            for (int index = 0; index < m_no_inputs; index++)
            {
                SwitcherInputSettings.PhysicalInputs[index].Procamp.IsColorPickingChanged += OnProcampIsColorPickingChanged;
                AutoColorSettings.InputConfigs[index].IsColorPickingChanged += OnAutoColorIsColorPickingChanged;
            }

            if (m_PlaybackSettings == null)
            {
                m_PlaybackSettings = new Framework.UI.Video.Playback.Configuration("Playback.configuration");
                using (var changeBlock = new RootViewModel.ChangeBlock(m_PlaybackSettings))
                {
                    do
                    {
                        while (m_PlaybackSettings.Players.Count < m_no_inputs)
                        {
                            m_PlaybackSettings.AddDefaultItemToList(nameof(m_PlaybackSettings.Players));
                        }
                    }
                    while (!m_PlaybackSettings.Owner.ChangedAndSync(changeBlock));
                }
            }

        }

        /// <summary>
        /// Copies the auto-color picking flag to the procamp at the same index, finding the sender
        /// by reference in InputConfigs and skipping indexes past the end of PhysicalInputs.
        /// </summary>
        private void OnAutoColorIsColorPickingChanged(object sender, EventArgs e)
        {
            if (sender is Framework.UI.Video.AutoColor.InputAutoColorConfig inputConfig)
            {
                foreach (Framework.UI.Video.AutoColor.InputAutoColorConfig config in AutoColorSettings.InputConfigs)
                {
                    if (config == inputConfig)
                    {
                        int index = AutoColorSettings.InputConfigs.IndexOf(config);
                        if (index >= 0 && index < SwitcherInputSettings.PhysicalInputs.Count)
                            SwitcherInputSettings.PhysicalInputs[index].Procamp.IsColorPicking = config.IsColorPicking;
                    }
                }
            }
        }

        /// <summary>
        /// The reverse of OnAutoColorIsColorPickingChanged: copies the procamp picking flag to the
        /// auto-color config at the same index.
        /// </summary>
        private void OnProcampIsColorPickingChanged(object sender, EventArgs e)
        {
            if (sender is Framework.UI.Video.Procamp procamp)
            {
                foreach (Framework.UI.Video.PhysicalInput physicalInput in SwitcherInputSettings.PhysicalInputs)
                {
                    if (physicalInput.Procamp == procamp)
                    {
                        int index = SwitcherInputSettings.PhysicalInputs.IndexOf(physicalInput);
                        if (index >= 0 && index < AutoColorSettings.InputConfigs.Count)
                            AutoColorSettings.InputConfigs[index].IsColorPicking = physicalInput.Procamp.IsColorPicking;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the exception text, stack trace, message and any inner message to debug output,
        /// then sets Handled so the dispatcher goes on instead of ending the application.
        /// </summary>
        private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Utilities.FrameworkDebugOutput("Unhandled Exception: " + e.Exception.ToString());
            Utilities.FrameworkDebugOutput("Stack Trace: " + e.Exception.StackTrace);
            Utilities.FrameworkDebugOutput("Message: " + e.Exception.Message);

            if (e.Exception.InnerException != null && e.Exception.InnerException.Message != null)
                Utilities.FrameworkDebugOutput("Inner Exception Message: " + e.Exception.InnerException.Message);
            e.Handled = true;
        }

    }
}
