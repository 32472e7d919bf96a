/*
 * Starts and runs a WPF desktop application on its own STA thread and blocks the caller until that
 * thread ends, with a startup parameter string kept in a static for later parsing. The constructor
 * picks a product type and registry key; OnStartup then handles EULAs, reads input and output
 * counts from the XML startup parameter, and starts a hosted logging and service layer. Once the
 * launcher reports it is configured, OpenWindow builds the configuration models, controllers,
 * recorders and main window, in that order. Every list size comes from m_no_inputs and
 * m_no_switcher_inputs, so OnStartup must parse them before OpenWindow runs.
 */
using System;
using System.IO;
using System.Configuration;
using System.Data;
using System.Windows;
using Components.UI.RemoteCapture;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using FrameWork.Win32Utilities;
using FrameWork.Versions.Base.CLR;
using Framework.UI.Video;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Linq;
using Components.UI.Ext;
using Components.UI.VideoControls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Application.TORRALIX.Common;

namespace LorraVel
{
    using Utilities = FrameWork.Win32Utilities.Utilities;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : RemoteCaptureApp
    {
        /// <summary>
        /// Set by InitBridge when any command-line argument contains "/verbose". The event log
        /// filter lambda reads it each time it runs, not when the filter is created.
        /// </summary>
        private bool m_useVerboseLog = false;
        /// <summary>
        /// Set by InitBridge when any command-line argument contains "/log", matched
        /// case-insensitively because the arguments are lowercased first.
        /// </summary>
        private bool m_showLoggingWindow = false;


        /// <summary>
        /// Filled from the "settings" element of the startup XML in OnStartup. Each keeps 0 when
        /// the attribute or the whole XML is absent.
        /// </summary>
        private int _num_ndi_outputs = 0;
        private int _num_ext_outputs = 0;

        /// <summary>
        /// The attribute only affects the thread that calls this method; the thread that runs the
        /// UI gets its STA apartment set explicitly below.
        /// </summary>
        [STAThread]
        public static void zennonia_launch(string param)
        {
            // Kept in a static so that OnStartup, which runs later on the UI thread, can parse it
            // as XML.
            RemoteCaptureApp.m_StartupParams = param;
            Thread thread_main = null;
            // Any exception from creating or starting the thread is swallowed. If Start throws,
            // the thread is not alive, so the wait loop below exits at once.
            try
            {
                thread_main = new Thread(App.AppLaunch);
                // WPF requires an STA thread for its UI, and the apartment state can only be set
                // before Start.
                thread_main.SetApartmentState(ApartmentState.STA);
                thread_main.Name = "UI.MainThread";
                thread_main.Start();
            }
            catch
            {
            }

            if (thread_main != null)
            {
                // Polls every 500 ms, so the caller stays blocked until the UI thread finishes,
                // which means until AppLaunch returns from Run or skips it.
                while (thread_main.IsAlive)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public static void AppLaunch()
        {
            App app = new App();
            // With OnExplicitShutdown, closing windows never ends Run. The application, and
            // therefore the waiting loop in zennonia_launch, only ends when Shutdown is called
            // explicitly.
            app.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

            // The locale is set before InitializeComponent loads the XAML, so localized resources
            // resolved from then on use the chosen culture.
            App.SetLocale();
            app.InitializeComponent();

            // If startup was aborted during construction or InitializeComponent, Run is skipped.
            // AppLaunch then returns, the thread ends, and the caller's wait loop is released.
            if (!ms_AbortingStartup)
            {
                app.Run();
            }
        }

        /// <summary>
        /// Number of NDI outputs from the startup XML. It reads 0 until OnStartup has parsed a
        /// "num_ndi_outputs" attribute.
        /// </summary>
        public int NumNdiOutputs
        {
            get { return _num_ndi_outputs; }
        }

        /// <summary>
        /// Number of external outputs from the "num_ext_outputs" startup attribute, 0 when absent.
        /// </summary>
        public int NumExtOutputs
        {
            get { return _num_ext_outputs; }
        }

        /// <summary>
        /// Private, so instances only come from AppLaunch. A Pro build whose product name contains
        /// "nc2io" in any letter case becomes NC2IO, any other Pro build becomes PRO, and
        /// everything else becomes FREE. Each case gets its own registry key. The constructor also
        /// attaches AppDispatcherUnhandledException to the dispatcher before any startup work runs.
        /// </summary>
        private App()
        {
            this.m_window = null;
            this.m_Controllers = new Components.UI.Ext.Controllers();

            if (IsProVersion == true)
            {
                // See if this is the special channelBox app.
                if (ProductName.ToLower().Contains("nc2io"))
                {
                    RegistrationKey = "Software\\ZennoNia\\ZennoNiaInstallInfo\\InstallInfo\\qufhh01\\";
                    m_LorraVelProductType = LorraVelProductType.LORRAVEL_NC2IO;
                }
                else
                {
                    // full lorravel pro version
                    RegistrationKey = "Software\\ZennoNia\\ZennoNiaInstallInfo\\InstallInfo\\qffbixd\\";
                    m_LorraVelProductType = LorraVelProductType.LORRAVEL_PRO;
                }
            }
            else
            {
                RegistrationKey = "Software\\ZennoNia\\ZennoNiaInstallInfo\\InstallInfo\\qvnhfoo\\";
                m_LorraVelProductType = LorraVelProductType.LORRAVEL_FREE;
            }

            // Runs only after every branch above has assigned RegistrationKey, so the key in use
            // always matches the chosen product type.
            CheckForKey();

            Microsoft.Win32.RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistrationKey);

            // Writes the build identifier to the framework debug output under a fixed tag.
            Utilities.FrameworkDebugOutput("Build : " + this.VersionID, "TCXDINFO");

            // Handle all other Exceptions - but at a general place
            System.Windows.Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);
        }

        /// <summary>
        /// This is where `the application starts
        /// </summary>
        private void OnStartup(object sender, StartupEventArgs e)
        {
            // The palette is swapped first, so brushes are already replaced before any window is
            // created.
            this.LoadUserPalette();

            // if this is the special ChannelBox version, handle its EULAs accordingly
            if (this.LorraVelProductType == LorraVelProductType.LORRAVEL_NC2IO)
            {
                // we MUST have call this at startup before launcher control starts to initialize
                HandleEULAsOnStartup(ProductCategory.HIGH_END_PRODUCTION_CLIENT, ProductType.ZENNONIA_LORRAVEL_PRO_NC2IO, false);

            }
            else
            {
                // PRO and FREE both take this branch and pass the same category and product pair;
                // only NC2IO differs.
                HandleEULAsOnStartup(ProductCategory.LORRAVEL_PRO, ProductType.ZENNONIA_LORRAVEL_CLIENT_VIZCLIENTINST, false);
            }

            // When startup is aborted, the launcher is marked configured and closed. The method
            // then returns before the parameters are parsed, before the bridge starts and before
            // any window opens.
            if (ms_AbortingStartup == true)
            {
                this.m_Controllers.Launcher.TriggerConfigured();
                this.m_Controllers.Launcher.Closing();              // shut down FileManager for closing
                return;
            }

            // A parse failure, including a null parameter string, is swallowed here. xml_root then
            // stays null and every count keeps its previous value.
            XElement xml_root = null;
            try
            {
                xml_root = XElement.Parse(m_StartupParams);
            }
            catch (Exception) { }
            if (xml_root != null)
            {
                // Only direct children of the root are examined, and names match case-sensitively.
                // For example, <root><input type="command" name="x"/><settings no_inputs="4"
                // num_ndi_outputs="2"/></root> sets svr_name_input_command to "x", m_no_inputs to
                // 4 and _num_ndi_outputs to 2, and leaves _num_ext_outputs at 0.
                foreach (XElement node in xml_root.Elements())
                {
                    if (node.Name.LocalName != null)
                    {
                        if (node.Name.LocalName.Equals("input"))
                        {
                            XAttribute node_attribute = node.Attribute("type");
                            if (node_attribute != null && node_attribute.Value != null)
                            {
                                if (node_attribute.Value.Equals("command"))
                                {
                                    node_attribute = node.Attribute("name");
                                    if (node_attribute != null && node_attribute.Value != null)
                                    {
                                        svr_name_input_command = node_attribute.Value;
                                    }
                                }
                            }
                        }
                        else if (node.Name.LocalName.Equals("settings"))
                        {
                            XAttribute node_attribute = node.Attribute("no_inputs");
                            if (node_attribute != null && node_attribute.Value != null)
                            {
                                // Convert.ToInt32 throws FormatException for non-numeric text and
                                // OverflowException for values out of int range. Neither is caught
                                // here, so either one leaves OnStartup.
                                m_no_inputs = Convert.ToInt32(node_attribute.Value);
                            }
                            node_attribute = node.Attribute("num_ndi_outputs");
                            if (node_attribute != null && node_attribute.Value != null)
                            {
                                _num_ndi_outputs = Convert.ToInt32(node_attribute.Value);
                            }
                            node_attribute = node.Attribute("num_ext_outputs");
                            if (node_attribute != null && node_attribute.Value != null)
                            {
                                _num_ext_outputs = Convert.ToInt32(node_attribute.Value);
                            }
                        }
                    }
                }
            }
            // The switcher input count adds one slot when there is a program return: 4 inputs with
            // a return give 5, without one 4. The extra slot is index m_no_inputs in the
            // controller lists.
            m_no_switcher_inputs = m_no_inputs + (HasPgmReturn && HasPgmReturn ? 1 : 0);

            m_TeeConfig = new TeeConfig();

            // Receives the startup event arguments so the command line can drive the logging
            // options and the launch-arguments service.
            this.InitBridge(sender, e);

            // automatically open launcher window
            base.Controllers.Launcher.Configured += OnLauncherConfigured;

            // The Configured handler is attached before this check, so the window opens either
            // now, when the launcher is already configured, or later when the event fires.
            // OpenWindow's null check on m_window stops a second window from opening.
            if (base.Controllers.Launcher.IsConfigured)
            {
                this.OpenWindow();
            }
        }

        /// <summary>
        /// Attached only after the host is built, so _Host exists when this runs. It logs at
        /// Critical level but leaves Handled alone; the handler attached in the constructor sets
        /// it.
        /// </summary>
        private static void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            NDIApplication._Host.Services.GetRequiredService<ILogger<App>>().LogCritical(e.Exception, "An unhandled exception occurred: {msg}", e.Exception.Message);
        }

        /// <summary>
        /// Initialize the Bridge.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Startup event arguments.</param>
        private void InitBridge(object sender, StartupEventArgs e)
        {

            // Arguments are lowercased and matched as substrings. "/VERBOSE" therefore counts, and
            // so does any argument that merely contains "/log", such as "/logging".
            var arguments = e.Args.Select(x => x.ToLowerInvariant()).ToList();
            m_useVerboseLog = arguments.Any(x => x.Contains("/verbose"));
            m_showLoggingWindow = arguments.Any(x => x.Contains("/log"));


            NDIApplication._HostBuilder.ConfigureServices((context, services) =>
            {
            });

            NDIApplication._HostBuilder.ConfigureLogging(context =>
            {
                // With verbose logging every entry passes this filter; otherwise only Warning,
                // Error and Critical do. An Information entry is written to the event log only
                // when "/verbose" was given.
                context.AddEventLog(config =>
                {
                    config.SourceName = "NDI Bridge";
                    config.Filter = (key, level) =>
                    {
                        if (m_useVerboseLog)
                        {
                            return true;
                        }
                        return level is Microsoft.Extensions.Logging.LogLevel.Error or Microsoft.Extensions.Logging.LogLevel.Critical or Microsoft.Extensions.Logging.LogLevel.Warning;
                    };
                });
                // A second provider sends log output to the shared log sink. No filter is set for
                // it here.
                context.AddProvider(new Application.TORRALIX.Bridge.Common.Data.LogSinkProvider())
                .Configure(config =>
                {
                });
            });

            NDIApplication.AddHelpLauncherService("/NDIBridgeLearnButton");

            NDIApplication._HostBuilder.ConfigureServices((context, services) =>
            {
                // Registers the same static LogSink instance and the raw, un-lowercased
                // command-line arguments as singletons for the host's services.
                services.AddSingleton(Application.TORRALIX.Bridge.Common.Data.LogSink._Instance);
                services.AddSingleton(new Application.TORRALIX.Bridge.Common.Services.LaunchArgumentsService(e.Args));
            });

            // All ConfigureServices and ConfigureLogging callbacks above must be registered before
            // Build, because the host is created from them at this point.
            NDIApplication.Build();
            // Attached after Build so that the handler's GetRequiredService call has a built host
            // to resolve from.
            System.Windows.Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            // StartAsync is not awaited. Startup continues on the UI thread while the host starts,
            // and this method does not observe the returned task.
            NDIApplication._Host.StartAsync();
        }

        /// <summary>
        /// Use the UserPalette entry in the Launcher.xml configuration file (set by vcZennoNia) to load a resource dictionary.
        /// </summary>
        private void LoadUserPalette()
        {
            // The palette name comes from the base class. When it is null or empty, the current
            // resources stay untouched.
            string palette_name = this.PaletteName;

            if (!string.IsNullOrEmpty(palette_name))
            {
                // The first merged dictionary is assumed to hold the brushes to replace; with no
                // merged dictionaries, indexing 0 throws. The replacement is appended last, and in
                // WPF a later merged dictionary wins over earlier ones on duplicate keys.
                ResourceDictionary dict_old = System.Windows.Application.Current.Resources.MergedDictionaries[0];
                System.Windows.Application.Current.Resources.MergedDictionaries.Remove(dict_old);

                // For a palette named "Dark", this loads
                // "/Components.UI.Styles;Component/Dark/Brushes-Shared.xaml" from the styles
                // assembly.
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(System.Windows.Application.LoadComponent(new System.Uri(string.Format("/Components.UI.Styles;Component/{0}/Brushes-Shared.xaml", palette_name), UriKind.Relative)) as ResourceDictionary);
            }
        }

        /// <summary>
        /// Use the version key in the registry to determine the application's locale and use that to
        /// initialize Thread.CurrentThread.CurrentUICulture.
        /// </summary>
        private static void SetLocale()
        {
            // HKLM\Software\ZennoNia\Version\locale
            string regKey = "Software\\ZennoNia\\Version\\";
            // If the registry key is missing, no locale is set and the thread keeps its current
            // culture.
            Microsoft.Win32.RegistryKey key = Registry.LocalMachine.OpenSubKey(regKey);
            if (key != null)
            {
                // A missing value, an empty string or a value that is not a string all fall back
                // to "en-US".
                string locale = key.GetValue("locale") as string;
                if (string.IsNullOrEmpty(locale))
                {
                    // use en-US momentarily until localization is completed
                    locale = "en-US";
                }

                // * localization step, setting the locale immediately determines which set of *.resx files to use for localization!
                Framework.UI.NetUtilities.SetApplicationLocale(locale);
            }
        }

        /// <summary>
        /// On exit, shortcuts are shut down first and then session and user state are saved. Each
        /// singleton may be null and is then skipped; the session is saved only once it has been
        /// initialized.
        /// </summary>
        private void OnExiting(object sender, ExitEventArgs e)
        {
            Components.UI.Shortcuts.Shortcuts shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            if (shortcuts != null)
            {
                shortcuts.Shutdown();
            }

            Components.UI.Config.SessionHandler sessionHandler = Components.UI.Config.SessionHandler.GetSessionHandler();
            if (sessionHandler != null && sessionHandler.IsInitialized())
            {
                sessionHandler.TriggerSaveForExit();
            }

            Components.UI.Config.UserHandler userHandler = Components.UI.Config.UserHandler.GetUserHandler();
            if (userHandler != null)
            {
                userHandler.TriggerSaveForExit();
            }
        }

        /// <summary>
        /// Runs when the launcher raises Configured, which covers the case where it was not yet
        /// configured during OnStartup.
        /// </summary>
        private void OnLauncherConfigured(object sender, EventArgs e)
        {
            this.OpenWindow();
        }

        /// <summary>
        /// The order below matters. The models built by CreateStateData are read by CreateSettings
        /// and every later step, and CreateSettings initializes the session handler that
        /// InitGrabPaths reads from.
        /// </summary>
        private void OpenWindow()
        {
            if (this.m_window != null)
            {
                return;
            }

            // Creates the configuration models and pads their lists to the current input counts.
            this.CreateStateData();
            this.CreateSettings();

            base.InitPlaybackControllers();

            // Must run before InitNDIRecorders, which builds each recorder's path from the folder
            // and file name lists.
            this.InitGrabPaths();

            // Created before InitNDIRecorders, which hands this controller to every recorder.
            this.m_timecodeController = new TimecodeController("");

            base.Controllers.Launcher.TriggerConfigured();

            base.InitHtmlResponseServer(false);

            this.InitExternalSourceControllers();

            this.InitNDIRecorders();

            this.InitAlphaMatteSources();

            // NC2IO maps to IsBangPro and every other product type to IsLorraVel. The value is set
            // before MainWindow is constructed.
            this.m_IsoProductType = (this.m_LorraVelProductType == LorraVelProductType.LORRAVEL_NC2IO ? IsoProductType.IsBangPro : IsoProductType.IsLorraVel);

            this.m_window = new MainWindow(this);

            this.m_window.Show();
            // Assigned after Show, making this window the application's MainWindow.
            App.Current.MainWindow = this.m_window;
        }


        /// <summary>
        /// Does nothing unless NDI recording is in use. The list is created once and then appended
        /// to. Every index up to m_no_inputs must exist in the record folder and file name lists,
        /// in Outputs and in Recorders.
        /// </summary>
        private void InitNDIRecorders()
        {
            if (!this.UsingNDIRecorder)
            {
                return;
            }
            if (m_NDIRecorderList == null)
            {
                m_NDIRecorderList = new System.Collections.Generic.List<Components.UI.Ext.NDIRecorder>();
            }
            for (int i = 0; i < m_no_inputs; i++)
            {
                string path = Path.Combine(RecordFolderList[i], RecordFileNameList[i]);
                // A missing extension defaults to ".mov": folder "C:\Rec" with file name "Out 1"
                // gives "C:\Rec\Out 1.mov", while "clip.mp4" stays unchanged.
                if (string.IsNullOrEmpty((Path.GetExtension(path))))
                {
                    path = path + ".mov";
                }

                Components.UI.Ext.NDIRecorder recorder = new NDIRecorder(i, m_NetworkOutputConfiguration.Outputs[i],
                    this.m_timecodeController, m_NetworkInputRecordFeedback.Recorders[i], false);
                recorder.SetRecordPath(path);
                m_NDIRecorderList.Add(recorder);
            }
        }

        /// <summary>
        /// Only m_GrabPathList is checked for null; the other three lists are created with it. Each
        /// call appends one entry per input to all four lists, so index i of each list belongs to
        /// input i.
        /// </summary>
        private void InitGrabPaths()
        {
            if (m_GrabPathList == null)
            {
                m_GrabPathList = new System.Collections.Generic.List<string>();
                m_RecordPathList = new System.Collections.Generic.List<string>();
                m_GrabFileNameList = new System.Collections.Generic.List<string>();
                m_RecordFileNameList = new System.Collections.Generic.List<string>();
            }

            for (int i = 0; i < m_no_inputs; i++)
            {
                string attr_name = "GrabFileNameInput_" + i.ToString();
                // An empty or missing session attribute falls back to the output Id. For an NC2IO
                // input at index 1 with a generated Id, the file name becomes "Chan 2".
                string path_name = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Name", attr_name);
                if (!string.IsNullOrEmpty(path_name))
                {
                    m_GrabFileNameList.Add(path_name);
                }
                else
                {
                    m_GrabFileNameList.Add(NetworkOutputConfiguration.Outputs[i].Id);
                }

                attr_name = "RecordFileNameInput_" + i.ToString();
                path_name = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Name", attr_name);
                if (!string.IsNullOrEmpty(path_name))
                {
                    m_RecordFileNameList.Add(path_name);
                }
                else
                {
                    m_RecordFileNameList.Add(NetworkOutputConfiguration.Outputs[i].Id);
                }

                attr_name = "GrabInput_" + i.ToString();
                path_name = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Path", attr_name);
                if (!string.IsNullOrEmpty(path_name))
                {
                    m_GrabPathList.Add(path_name);
                }
                else
                {
                    // With no stored grab path, the user's Pictures folder is used; record paths
                    // fall back to Videos below.
                    m_GrabPathList.Add(System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                }

                attr_name = "RecordPathInput_" + i.ToString();
                path_name = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Path", attr_name);
                if (!string.IsNullOrEmpty(path_name))
                {
                    m_RecordPathList.Add(path_name);
                }
                else
                {
                    m_RecordPathList.Add(System.Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
                }
            }
        }

        /// <summary>
        /// Each list is built only while it is null. The video and audio input lists get one
        /// controller per input plus, with a program return, one more at index m_no_inputs that
        /// differs only in its sixth argument. The output lists get one controller per input and no
        /// extra entry.
        /// </summary>
        private void InitExternalSourceControllers()
        {
            if (this.m_ExtInputVideoSourceControllerList == null)
            {
                m_ExtInputVideoSourceControllerList = new System.Collections.Generic.List<ExternalInputSourceController>();
                for (int i = 0; i < m_no_inputs; i++)
                {
                    string broadcast_id = null;
                    bool is_local = false;
                    m_ExtInputVideoSourceControllerList.Add(new ExternalInputSourceController(this, i,
                        "Video",
                        ExternalInputSourceController.ExtInModelType.Video,
                        true,
                        false,
                        false,
                        broadcast_id,
                        is_local, this.SupportsHtmlSources));
                }
                if (this.HasPgmReturn)
                {
                    string broadcast_id = null;
                    bool is_local = false;
                    m_ExtInputVideoSourceControllerList.Add(new ExternalInputSourceController(this, m_no_inputs,
                        "Video",
                        ExternalInputSourceController.ExtInModelType.Video,
                        true,
                        false,
                        true,
                        broadcast_id,
                        is_local, this.SupportsHtmlSources));
                }
            }
            if (this.m_ExtInputAudioSourceControllerList == null)
            {
                m_ExtInputAudioSourceControllerList = new System.Collections.Generic.List<ExternalInputSourceController>();
                for (int i = 0; i < m_no_inputs; i++)
                {
                    string broadcast_id = null;
                    bool is_local = false;
                    // Unlike the video controllers, the audio controllers always pass false for
                    // the last argument instead of SupportsHtmlSources.
                    m_ExtInputAudioSourceControllerList.Add(new ExternalInputSourceController(this, i,
                        "Audio",
                        ExternalInputSourceController.ExtInModelType.Audio,
                        true,
                        false,
                        false,
                        broadcast_id,
                        is_local,
                        false));
                }
                if (this.HasPgmReturn)
                {
                    string broadcast_id = null;
                    bool is_local = false;
                    m_ExtInputAudioSourceControllerList.Add(new ExternalInputSourceController(this, m_no_inputs,
                        "Audio",
                        ExternalInputSourceController.ExtInModelType.Audio,
                        true,
                        false,
                        true,
                        broadcast_id,
                        is_local,
                        false));
                }
            }
            if (this.m_ExtOutputVideoSourceControllerList == null)
            {
                m_ExtOutputVideoSourceControllerList = new System.Collections.Generic.List<ExternalOutputSourceController>();
                for (int i = 0; i < m_no_inputs; i++)
                {
                    m_ExtOutputVideoSourceControllerList.Add(new ExternalOutputSourceController(this, i,
                        "Video",
                        ExternalOutputSourceController.ExtOutModelType.Video,
                        true,
                        true,
                        true,
                        ""));
                }
            }
            if (this.m_ExtOutputAudioSourceControllerList == null)
            {
                m_ExtOutputAudioSourceControllerList = new System.Collections.Generic.List<ExternalOutputSourceController>();
                for (int i = 0; i < m_no_inputs; i++)
                {
                    m_ExtOutputAudioSourceControllerList.Add(new ExternalOutputSourceController(this, i,
                        "Audio",
                        ExternalOutputSourceController.ExtOutModelType.Audio,
                        true,
                        true,
                        true,
                        ""));
                }
            }

            // Replaced on every call, unlike the null-guarded controllers around it.
            this.m_ExternalOutputPhoneController = new ExternalOutputPhoneController(null);

            if (this.m_ExternalInputAudioTimecodeController == null)
            {
                string broadcast_id = null;
                bool is_local = false;
                // Uses index m_no_switcher_inputs, one past the last switcher input: 5 with 4
                // inputs and a return, 4 without one.
                m_ExternalInputAudioTimecodeController = new ExternalInputSourceController(this, m_no_switcher_inputs,
                    "Audio",
                    ExternalInputSourceController.ExtInModelType.Audio,
                    false,
                    false,
                    false,
                    broadcast_id,
                    is_local,
                    false);
            }
        }

        /// <summary>
        /// One external input settings object is shared by every input's source. The list is
        /// created once and appended to on each call.
        /// </summary>
        private void InitAlphaMatteSources()
        {
            if (this.m_AlphaMatteSourceInputList == null)
            {
                m_AlphaMatteSourceInputList = new System.Collections.Generic.List<AlphaMatteSourceInput>();
            }

            Framework.UI.Video.External.InputSettings inputExternalSettings = new Framework.UI.Video.External.InputSettings("ext.input");

            for (int i = 0; i < m_no_inputs; i++)
            {
                m_AlphaMatteSourceInputList.Add(new AlphaMatteSourceInput(this, i, inputExternalSettings, m_CombineVideoConfiguration));
            }
        }

        /// <summary>
        /// this routine initializes models prior to activation
        /// </summary>
        private void CreateSettings()
        {
            // Reads the launcher configuration, so CreateStateData must already have created it.
            int frame_rate_num = m_LauncherConfiguration.VideoSettings.FrameRate.N;
            int frame_rate_den = m_LauncherConfiguration.VideoSettings.FrameRate.D;
            int xres = m_LauncherConfiguration.VideoSettings.XRes;
            int yres = m_LauncherConfiguration.VideoSettings.YRes;
            bool isFieldedSignal = m_LauncherConfiguration.VideoSettings.Fielded;
            bool y601 = false;
            bool value709 = false;
            bool fullrange = false;

            int aspect_num;
            int aspect_den;
            // The ratio 1 + 7/9 is about 1.7778, matched within 0.001 to 16:9; 1 + 1/3 is about
            // 1.3333, matched to 4:3. Any other ratio is rounded to hundredths and not reduced, so
            // 2.35 gives 235/100.
            if (Math.Abs(m_LauncherConfiguration.VideoSettings.AspectRatio - (1.0f + (7.0f / 9.0f))) <= 0.001f)
            {
                aspect_num = 16;
                aspect_den = 9;
            }
            else if (Math.Abs(m_LauncherConfiguration.VideoSettings.AspectRatio - (1.0f + (1.0f / 3.0f))) <= 0.001f)
            {
                aspect_num = 4;
                aspect_den = 3;
            }
            else
            {
                aspect_num = (int)((m_LauncherConfiguration.VideoSettings.AspectRatio * 100.0f) + 0.5f);
                aspect_den = 100;
            }

            // c709 sets value709 and fullrange, c601 sets y601 with limited range, and any other
            // coding leaves all three flags false.
            switch (m_LauncherConfiguration.VideoSettings.ColorCoding)
            {
                case FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding.clr_c709:
                    {
                        y601 = false;
                        value709 = true;
                        fullrange = true;
                        break;
                    }
                case FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding.clr_c601:
                    {
                        y601 = true;
                        value709 = false;
                        fullrange = false;
                        break;
                    }
                default:
                    break;
            }

            int sample_rate = m_LauncherConfiguration.AudioSettings.SampleRate;
            // The chained assignment also stores the channel count in m_no_channels.
            int num_channels = m_no_channels = m_LauncherConfiguration.AudioSettings.NumChannels;

            // Session name and tag are placed in the application-wide Properties dictionary under
            // the keys "Session" and "SessionTag".
            System.Windows.Application.Current.Properties["Session"] = m_LauncherConfiguration.SessionName;
            System.Windows.Application.Current.Properties["SessionTag"] = m_LauncherConfiguration.SessionTag;

            // Only directory tags that map to a shortcut type other than NONE are registered. Each
            // of their paths is added with an empty third argument.
            foreach (Framework.UI.Video.Launcher.DirectoryPair directory_pair in m_LauncherConfiguration.Directories)
            {
                Components.UI.Config.DirectoryProperties.ShortcutType shortcutType = Components.UI.Config.DirectoryProperties.GetShortcutType(directory_pair.Tag);
                if (shortcutType != Components.UI.Config.DirectoryProperties.ShortcutType.NONE)
                {
                    foreach (string path in directory_pair.Paths)
                    {
                        Components.UI.Config.DirectoryProperties.SetProperties(shortcutType, path, "");
                    }
                }
            }

            // After the configured directories, the user's Videos, Pictures and Music folders are
            // registered as SHARED, USER and LOCAL with fixed pipe-separated strings.
            Components.UI.Config.DirectoryProperties.SetProperties(Components.UI.Config.DirectoryProperties.ShortcutType.SHARED, System.Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "Videos|Downloads");
            Components.UI.Config.DirectoryProperties.SetProperties(Components.UI.Config.DirectoryProperties.ShortcutType.USER, System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Pictures|Downloads");
            Components.UI.Config.DirectoryProperties.SetProperties(Components.UI.Config.DirectoryProperties.ShortcutType.LOCAL, System.Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "Music|Downloads");

            // Raised only after every directory above is set, so listeners see the complete set.
            Components.UI.Config.DirectoryProperties.InvokeDirectoriesSet(this);


            // Session and user handlers both start from the first GLOBAL directory. OnExiting's
            // save depends on the session handler having been initialized here.
            Components.UI.Config.SessionHandler.GetSessionHandler().InitSessionHandler(Components.UI.Config.DirectoryProperties.GetFirstDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.GLOBAL));
            Components.UI.Config.UserHandler.GetUserHandler().InitUserHandler(Components.UI.Config.DirectoryProperties.GetFirstDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.GLOBAL), m_LauncherConfiguration.SessionName);

            Components.UI.Config.SwitcherProperties.SetProperties(frame_rate_num, frame_rate_den, xres, yres, isFieldedSignal, aspect_num, aspect_den, 0, y601, value709, fullrange);
            Components.UI.Config.AudioProperties.SetProperties(sample_rate, num_channels);


            // Runs last, after the switcher and audio properties are in place.
            this.InitConfigFiles();
        }


        /// <summary>
        /// Each model is created only while null. List models are padded inside a ChangeBlock, and
        /// the whole block is retried until ChangedAndSync returns true. Padding only adds entries:
        /// a stored list of 6 outputs with m_no_inputs at 4 keeps all 6.
        /// </summary>
        private void CreateStateData()
        {
            if (m_LauncherConfiguration == null)
            {
                m_LauncherConfiguration = new Framework.UI.Video.Launcher.Configuration("Launcher.configuration");
            }

            if (m_SwitcherDisplaySettings == null)
            {
                m_SwitcherDisplaySettings = new Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings("Switcher.display_settings", "Switcher.display_settings.UI");
            }

            if (m_NetworkOutputConfiguration == null)
            {
                m_NetworkOutputConfiguration = new Framework.UI.Video.Network.Output.Configuration("Network.Output.configuration");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(m_NetworkOutputConfiguration))
                {
                    // Adds default outputs up to m_no_inputs, then names any output whose Id is
                    // empty. Index 0 becomes "Chan 1" for NC2IO; for other products it becomes the
                    // localized "OutAllCaps" string followed by " 1". Existing Ids are kept.
                    do
                    {
                        while (m_NetworkOutputConfiguration.Outputs.Count < m_no_inputs)
                        {
                            m_NetworkOutputConfiguration.AddDefaultItemToList("Outputs");
                        }

                        for (int index = 0; index < m_NetworkOutputConfiguration.Outputs.Count; index++)
                        {
                            Framework.UI.Video.Network.Output.Output output = m_NetworkOutputConfiguration.Outputs[index];
                            if (string.IsNullOrEmpty(output.Id))
                            {
                                if (m_LorraVelProductType == LorraVelProductType.LORRAVEL_NC2IO)
                                {
                                    output.Id = string.Format("Chan {0}", index + 1);
                                }
                                else
                                {
                                    output.Id = string.Format(Framework.UI.Localization.LocalizedString.GetStringResource("OutAllCaps") + " {0}", index + 1);
                                }
                            }
                        }
                    } while (!m_NetworkOutputConfiguration.Owner.ChangedAndSync(change));
                }
            }

            if (m_NetworkInputRecordFeedback == null)
            {
                m_NetworkInputRecordFeedback = new Framework.UI.Video.Network.Input.Record();
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(m_NetworkInputRecordFeedback))
                {
                    do
                    {
                        while (m_NetworkInputRecordFeedback.Recorders.Count < m_no_inputs)
                        {
                            m_NetworkInputRecordFeedback.AddDefaultItemToList("Recorders");
                        }
                    } while (!m_NetworkInputRecordFeedback.Owner.ChangedAndSync(change));
                }
            }

            if (m_VUMeterSettings == null)
            {
                m_VUMeterSettings = new Framework.UI.Video.AudioMixer.VuMeters("AudioMixer.vu_meters_raw");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(m_VUMeterSettings))
                {
                    do
                    {
                        while (m_VUMeterSettings.Input.Count < this.m_no_switcher_inputs)
                        {
                            m_VUMeterSettings.AddDefaultItemToList("Input");
                        }

                        foreach (Framework.UI.Video.AudioMixer.VuLevel input in m_VUMeterSettings.Input)
                        {
                            // Each VU input is padded with zero levels up to the launcher's
                            // channel count, or to 8 when there is no launcher configuration.
                            while (input.Level.Count < (m_LauncherConfiguration != null ? m_LauncherConfiguration.AudioSettings.NumChannels : 8))
                            {
                                input.Level.Add(0.0f);
                            }
                        }
                    } while (!m_VUMeterSettings.Owner.ChangedAndSync(change));
                }
            }

            if (m_AudioControlConfiguration == null)
            {
                m_AudioControlConfiguration = new Framework.UI.Video.AudioControl.Configuration("AudioControl.configuration");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(m_AudioControlConfiguration))
                {
                    do
                    {
                        while (m_AudioControlConfiguration.Input.Count < this.m_no_switcher_inputs)
                        {
                            m_AudioControlConfiguration.AddDefaultItemToList("Input");
                        }
                    } while (!m_AudioControlConfiguration.Owner.ChangedAndSync(change));
                }
            }

            if (m_CombineVideoConfiguration == null)
            {
                m_CombineVideoConfiguration = new Framework.UI.Video.CombineVideo.Configuration("CombineVideo.configuration");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(m_CombineVideoConfiguration))
                {
                    do
                    {
                        // Padded to 8 more entries than inputs: 4 inputs give 12.
                        while (m_CombineVideoConfiguration.Inputs.Count < m_no_inputs + 8)
                        {
                            m_CombineVideoConfiguration.AddDefaultItemToList("Inputs");
                        }
                    } while (!m_CombineVideoConfiguration.Owner.ChangedAndSync(change));
                }
            }

            if (m_SwitcherInputSettings == null)
            {
                m_SwitcherInputSettings = new Framework.UI.Video.CombInputSettings("Switcher.input_settings", "Switcher.input_settings.UI");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(m_SwitcherInputSettings))
                {
                    do
                    {
                        while (m_SwitcherInputSettings.PhysicalInputs.Count < this.m_no_switcher_inputs)
                        {
                            this.SwitcherInputSettings.AddDefaultItemToList("PhysicalInputs");
                        }
                    } while (!m_SwitcherInputSettings.Owner.ChangedAndSync(change));
                }
            }

            if (m_SwitcherInputPriority == null)
            {
                m_SwitcherInputPriority = new Framework.UI.Video.Switcher.InputPriority.InputPriority("Switcher.input_priority");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(m_SwitcherInputPriority))
                {
                    do
                    {
                        while (m_SwitcherInputPriority.Inputs.Count < m_no_switcher_inputs)
                        {
                            m_SwitcherInputPriority.AddDefaultItemToList("Inputs");
                        }
                    } while (!m_SwitcherInputPriority.Owner.ChangedAndSync(change));
                }
            }
            // Created without any list padding.
            if (m_NetworkSnapshotSettings == null)
            {
                m_NetworkSnapshotSettings = new Framework.UI.Video.Network.SnapshotSettings();
            }

            if (m_AutoColorSettings == null)
            {
                m_AutoColorSettings = new Framework.UI.Video.AutoColor.Configuration("AutoColor.configuration");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(m_AutoColorSettings))
                {
                    do
                    {
                        // Both auto-color lists are padded to the switcher input count, so index i
                        // in each list matches the same switcher input.
                        while (this.AutoColorSettings.InputTypes.Count < m_no_switcher_inputs)
                        {
                            this.AutoColorSettings.AddDefaultItemToList("InputTypes");
                        }

                        while (this.AutoColorSettings.InputConfigs.Count < m_no_switcher_inputs)
                        {
                            this.AutoColorSettings.AddDefaultItemToList("InputConfigs");
                        }
                    } while (!m_AutoColorSettings.Owner.ChangedAndSync(change));
                }
            }

            // These handlers index PhysicalInputs and InputConfigs up to m_no_inputs, so both
            // lists must already be padded.
            for (int i = 0; i < m_no_inputs; i++)
            {
                // Links each input's procamp with its auto-color config, so that changing the
                // color-picking flag on either one mirrors it to the other.
                this.SwitcherInputSettings.PhysicalInputs[i].Procamp.IsColorPickingChanged += OnProcampIsColorPickingChanged;
                this.AutoColorSettings.InputConfigs[i].IsColorPickingChanged += OnAutoColorIsColorPickingChanged;
            }

            if (m_PlaybackSettings == null)
            {
                m_PlaybackSettings = new Framework.UI.Video.Playback.Configuration("Playback.configuration");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(m_PlaybackSettings))
                {
                    do
                    {
                        while (m_PlaybackSettings.Players.Count < m_no_inputs)
                        {
                            m_PlaybackSettings.AddDefaultItemToList("Players");
                        }
                    } while (!m_PlaybackSettings.Owner.ChangedAndSync(change));
                }
            }

            // External input and output settings are created only for the NC2IO product.
            if (m_LorraVelProductType == LorraVelProductType.LORRAVEL_NC2IO)
            {
                if (m_ExtInputSettings == null)
                {
                    m_ExtInputSettings = new Framework.UI.Video.External.InputSettings("ext.input");
                }
                if (m_ExtOutputSettings == null)
                {
                    m_ExtOutputSettings = new Framework.UI.Video.External.OutputSettings("ext.output");
                }
            }
        }

        /// <summary>
        /// Finds the sender in InputConfigs by reference and copies its color-picking flag to the
        /// procamp at the same index. The range check skips an index that has no matching physical
        /// input.
        /// </summary>
        void OnAutoColorIsColorPickingChanged(object sender, EventArgs e)
        {
            Framework.UI.Video.AutoColor.InputAutoColorConfig inputAutoColorConfig = sender as Framework.UI.Video.AutoColor.InputAutoColorConfig;
            if (inputAutoColorConfig != null)
            {
                foreach (Framework.UI.Video.AutoColor.InputAutoColorConfig item in this.AutoColorSettings.InputConfigs)
                {
                    if (item == inputAutoColorConfig)
                    {
                        int index = this.AutoColorSettings.InputConfigs.IndexOf(item);
                        if (index >= 0 && index < SwitcherInputSettings.PhysicalInputs.Count)
                        {
                            this.SwitcherInputSettings.PhysicalInputs[index].Procamp.IsColorPicking = item.IsColorPicking;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The mirror of the auto-color handler: finds the sending procamp's physical input and
        /// copies its flag to the auto-color config at the same index, if one exists there.
        /// </summary>
        void OnProcampIsColorPickingChanged(object sender, EventArgs e)
        {
            Framework.UI.Video.Procamp procamp = sender as Framework.UI.Video.Procamp;
            if (procamp != null)
            {
                foreach (Framework.UI.Video.PhysicalInput item in this.SwitcherInputSettings.PhysicalInputs)
                {
                    if (item.Procamp == procamp)
                    {
                        int index = this.SwitcherInputSettings.PhysicalInputs.IndexOf(item);
                        if (index >= 0 && index < this.AutoColorSettings.InputConfigs.Count)
                        {
                            this.AutoColorSettings.InputConfigs[index].IsColorPicking = item.Procamp.IsColorPicking;
                        }
                    }
                }
            }
        }

        // Global exception handling
        private void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Writes the full exception text, its stack trace and its message to the framework
            // debug output.
            Utilities.FrameworkDebugOutput("Unhandled Exception: " + e.Exception.ToString());
            Utilities.FrameworkDebugOutput("Stack Trace: " + e.Exception.StackTrace);
            Utilities.FrameworkDebugOutput("Message: " + e.Exception.Message);

            // Only the first level of inner exception is logged.
            if (e.Exception.InnerException != null)
            {
                if (e.Exception.InnerException.Message != null)
                {
                    Utilities.FrameworkDebugOutput("Inner Exception Message: " + e.Exception.InnerException.Message);
                }
            }

            // Marking the exception handled keeps the dispatcher running instead of ending the
            // application. Current_DispatcherUnhandledException is a separate subscriber and still
            // runs.
            e.Handled = true;
        }
    }
}
