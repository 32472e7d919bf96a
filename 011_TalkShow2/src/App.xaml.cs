/*
 * Starts and runs a WPF desktop application on its own STA thread: the launch entry stores an XML
 * parameter string and waits for the UI thread, and the App it builds reads locale and product
 * data from the registry. On startup the App loads a colour palette and runs registration, EULA,
 * product-type and video-driver checks, any of which can set a shared abort flag. It then parses
 * the parameter string for the caller count and a command input name. Once the launcher reports it
 * is configured, OpenWindow builds shared configuration objects sized from that count, then
 * settings, source controllers, audio, file paths and recorders, and only then shows the main
 * window. Exit and dispose handlers save session data and release the audio objects.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace TalkShow2
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Components.UI.RemoteCapture.RemoteCaptureApp, IDisposable
    {
        /// <summary>
        /// Total of input and output channels, set in OnStartup to twice the caller count and
        /// returned by GetNumTotalIOChannels. It is 0 until then, so any loop sized by it runs no
        /// times if called earlier.
        /// </summary>
        private int m_numTotalIOChannels;

        /// <summary>
        /// Caller audio controller, built once in InitTSAudioController with the caller count and
        /// released in Dispose. It is exposed read-only as TSAudioController.
        /// </summary>
        private TalkShowAudioController m_AudioController;

        /// <summary>
        /// External output device settings created in CreateStateData. Its DataChanged event
        /// re-applies the listen-back destination rule in SetExtOutputListenbackFC3Destination.
        /// </summary>
        private Framework.UI.Video.External.OutputSettings m_ExternalOutputDevices;

        /// <summary>
        /// Single talkback audio source, created once at channel index 8 by
        /// InitExternalSourceControllers and disposed in Dispose.
        /// </summary>
        protected Components.UI.Ext.ExternalInputSourceController m_TalkbackAudioSourceController;

        /// <summary>
        /// Set by Dispose(bool) so that a second Dispose call releases nothing again.
        /// </summary>
        private bool _Disposed;

        /// <summary>
        /// Becomes true only once the palette has been applied to the main window, so
        /// LoadUserPalette keeps doing its work until a window exists.
        /// </summary>
        private bool m_brushesLoaded;

        #region Constructor and Destructor

        #region Instance methods

        /// <summary>
        /// Entry point that blocks the caller until the UI ends. It stores the parameter string for
        /// OnStartup, starts AppLaunch on a new STA thread (WPF requires STA), and polls every 500
        /// ms until that thread exits. If creating or starting the thread throws, the exception is
        /// swallowed. When the thread was never created the method returns at once; when it was
        /// created but never started, IsAlive is false and the wait loop ends immediately.
        /// </summary>
        [STAThread]
        public static void zennonia_launch(string param)
        {
            m_StartupParams = param;
            System.Threading.Thread appThread = null;

            try
            {
                appThread = new System.Threading.Thread(AppLaunch);
                appThread.SetApartmentState(System.Threading.ApartmentState.STA);
                appThread.Name = "UI.MainThread";
                appThread.Start();
            }
            catch
            {
            }
            if (appThread == null)
                return;
            while (appThread.IsAlive)
            {
                System.Threading.Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Runs on the UI thread. It builds the App and sets explicit shutdown, so closing windows
        /// alone does not end Run. It applies the locale before InitializeComponent loads the App's
        /// XAML, and enters the dispatcher loop only if the static abort flag is not already set at
        /// this point.
        /// </summary>
        public static void AppLaunch()
        {
            App app = new App();
            app.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

            SetLocale();

            app.InitializeComponent();

            if (!ms_AbortingStartup)
                app.Run();
        }

        /// <summary>
        /// Chooses the registry registration key by IsProVersion before CheckForKey runs, logs the
        /// build version, and installs the dispatcher handler that logs and absorbs unhandled UI
        /// exceptions.
        /// </summary>
        private App()
        {
            m_window = null;
            m_Controllers = new Components.UI.Ext.Controllers();

            if (IsProVersion)
            {
                RegistrationKey = @"Software\ZennoNia\ZennoNiaInstallInfo\InstallInfo\qffbixd\";      // Talkshow 2 Pro
            }
            else
            {
                RegistrationKey = @"Software\ZennoNia\ZennoNiaInstallInfo\InstallInfo\qvnhfoo\";      // Talkshow 2
            }
            CheckForKey();

            string strVersion = VersionID;
            Microsoft.Win32.RegistryKey AppKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistrationKey);

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Build : " + strVersion, "TCXDINFO");

            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);
        }

        /// <summary>
        /// Reads the locale value from the machine-wide version key and applies it. A missing or
        /// empty value falls back to en-US, while a missing key leaves the locale unchanged.
        /// </summary>
        static private void SetLocale()
        {
            string regPath = "Software\\ZennoNia\\Version\\";
            Microsoft.Win32.RegistryKey VersionKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath);
            if (VersionKey != null)
            {
                string locale = VersionKey.GetValue("locale") as string;
                if (string.IsNullOrEmpty(locale))
                {
                    locale = "en-US";
                }
                Framework.UI.NetUtilities.SetApplicationLocale(locale);
            }
        }

        /// <summary>
        /// Works out the installed product type and compares it with shouldMatch. It starts from
        /// the plain Pro type and switches to SOFT or HARD, by isSWOnly, only when the product-name
        /// setting equals VS4000 (a case-sensitive compare). On a match it returns true, first
        /// deleting three channel subkeys from the current user's hive when the type is plain Pro;
        /// missing keys do not throw. On a mismatch with shouldFix set, it writes the product
        /// number, VS4000 for HARD and VS1000 otherwise. Example: name VS4000, isSWOnly true and
        /// shouldMatch HARD give SOFT, a write of VS4000, and false.
        /// </summary>
        static public bool ValidateProductType(FrameWork.Versions.Base.CLR.ProductType shouldMatch, bool shouldFix, bool isSWOnly)
        {
            FrameWork.Versions.Base.CLR.ProductType productType = FrameWork.Versions.Base.CLR.ProductType.ProductType_Talkshow2Pro;
            string name = FrameWork.Versions.CLR.Access.Setting("/product/name");
            if (!string.IsNullOrEmpty(name))
            {
                if (string.Compare(name, "VS4000") == 0)
                    productType = isSWOnly ? FrameWork.Versions.Base.CLR.ProductType.ProductType_Talkshow2ProSOFT : FrameWork.Versions.Base.CLR.ProductType.ProductType_Talkshow2ProHARD;
            }

            if( productType == shouldMatch )
            {
                // Delete Talkback channels
                if( productType == FrameWork.Versions.Base.CLR.ProductType.ProductType_Talkshow2Pro )
                {
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Microsoft\SkypeTx\ChannelDirectory\Channel2", false);
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Microsoft\SkypeTx\ChannelDirectory\Channel3", false);
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Microsoft\SkypeTx\ChannelDirectory\Channel4", false);
                }
                
                return true;
            }

            if( shouldFix )
            {
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZennoNia\\Version", "product_number_talkshow2", shouldMatch == FrameWork.Versions.Base.CLR.ProductType.ProductType_Talkshow2ProHARD ? "VS4000" : "VS1000", Microsoft.Win32.RegistryValueKind.String);
            }

            return false;
        }

        /// <summary>
        /// Runs the registration and environment checks and records the outcome in the static abort
        /// flag that OnStartup reads. It sets that flag but never clears it. It also sets
        /// m_ProductType and m_ProductConfig, which the product-type validation at the end uses.
        /// </summary>
        static protected void TSHandleStartup()
        {
            string regPath = "Software\\ZennoNia\\Version\\";
            Microsoft.Win32.RegistryKey VersionKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath);
            // A missing key leaves this null, and the value is kept only when it reads back as an
            // int. Greater than 0 selects the NDI EULA below; otherwise the Hx EULA is used.
            int? is_software_only = VersionKey?.GetValue("is_software_only") as int?;

            Framework.UI.Admin.EULA eula = new Framework.UI.Admin.EULA(is_software_only.HasValue && is_software_only.Value > 0 ? Framework.UI.Admin.EulaType.EulaType_Ndi : Framework.UI.Admin.EulaType.EulaType_Hx, null, false);
            eula.SetMaskEnabled(false);

            bool appRunning = false;
            Framework.UI.Admin.RegistrationDialogModel registrationDialogModel = new Framework.UI.Admin.RegistrationDialogModel(FrameWork.Versions.Base.CLR.ProductCategory.ProductCategory_Talkshow, false);

            // Counts as registered only when the registration object says so and a product config
            // exists for its product type.
            bool isRegistered = registrationDialogModel.RegistrationObject.IsRegistered() && Framework.UI.Admin.ProductConfigRetriever.GetProductConfig(registrationDialogModel.RegistrationObject.ProductType()) != null;
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("TalkShow isRegistered == " + isRegistered.ToString());
            m_ProductType = registrationDialogModel.RegistrationObject.ProductType();
            m_ProductConfig = Framework.UI.Admin.ProductConfigRetriever.GetProductConfig(m_ProductType);
            registrationDialogModel.RegistrationObject.ComputerPlatform();
            registrationDialogModel.RegistrationObject.ZennoNiaHardwareType();

            appRunning = isRegistered;

            string name = FrameWork.Versions.CLR.Access.Setting("/product/name");
            // A generic Pro registration on a VS4000 machine is narrowed here. It becomes SOFT
            // when is_software_only is exactly 1, and HARD otherwise, including when the value is
            // absent.
            if (m_ProductType == FrameWork.Versions.Base.CLR.ProductType.ProductType_Talkshow2ProGeneric && !string.IsNullOrEmpty(name) && name.Equals("VS4000", System.StringComparison.OrdinalIgnoreCase))
            {
                m_ProductType = is_software_only != null && is_software_only.GetValueOrDefault() == 1 ? FrameWork.Versions.Base.CLR.ProductType.ProductType_Talkshow2ProSOFT : FrameWork.Versions.Base.CLR.ProductType.ProductType_Talkshow2ProHARD;
            }

            // Retries the config lookup with the possibly narrowed type.
            if (m_ProductConfig == null)
            {
                m_ProductConfig = Framework.UI.Admin.ProductConfigRetriever.GetProductConfig(m_ProductType);
            }
            bool validProductType2 = m_ProductConfig != null;

            // If the type is still generic but a config was found, take the specific type that the
            // config names.
            if (m_ProductType == FrameWork.Versions.Base.CLR.ProductType.ProductType_Talkshow2ProGeneric && validProductType2)
            {
                m_ProductType = m_ProductConfig.ProductType;
            }

            // Unregistered, config-less or still-generic installs must accept the EULA and then
            // complete the registration dialog, and both results must be true for appRunning to
            // stay true. The product type and config are re-read afterwards so that any change
            // made in the dialog is picked up. A non-empty serial number is then stored under the
            // current user's hive.
            if (!isRegistered || !validProductType2 || m_ProductType == FrameWork.Versions.Base.CLR.ProductType.ProductType_Talkshow2ProGeneric)
            {
                appRunning = eula.ShowDialog().Value;
                appRunning = appRunning && (Framework.UI.DialogModel.OpenDialog(registrationDialogModel, null) as Framework.UI.Admin.RegistrationDialogModel).DialogResult.Value;
                m_ProductType = registrationDialogModel.RegistrationObject.ProductType();
                m_ProductConfig = Framework.UI.Admin.ProductConfigRetriever.GetProductConfig(m_ProductType);
                if (appRunning && !string.IsNullOrEmpty(registrationDialogModel.RegistrationObject.SerialNumber()))
                {
                    Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\SkypeTx", "SerialNumber", registrationDialogModel.RegistrationObject.SerialNumber());
                }
            }
            else if (isRegistered && !eula.IsEULAAccepted())
            {
                // Registered installs whose EULA is not yet accepted see only the EULA. Declining
                // aborts, while appRunning stays true from isRegistered.
                if (!eula.ShowDialog().Value)
                {
                    ms_AbortingStartup = true;
                }
            }
            else
            {
                bool bIsRegisteredBool = registrationDialogModel.RegistrationObject.IsRegistered();
            }

            // final checks on the allowed to run
            if (!appRunning)
            {
                // Aborts whenever appRunning ended false, either from an unregistered start or
                // from a declined dialog.
                ms_AbortingStartup = true;
            }
            else if (!ms_AbortingStartup)
            {
                // Product type validation runs only while startup is still allowed. The stored
                // value is rewritten unless the registration is in AV test mode, and a mismatch
                // asks the user to relaunch and aborts.
                if (!ValidateProductType(m_ProductType, !registrationDialogModel.RegistrationObject.IsAvTestMode(), is_software_only != null && is_software_only.Value > 0))
                {
                    System.Windows.Forms.MessageBox.Show("Attempting to fix a corrupted product configuration.  Please try re-launching the application.");
                    ms_AbortingStartup = true;
                }
            }

            // NO DEVICE or old Video Driver Check
            Framework.UI.Admin.VideoDriverCheck driverCheck = new Framework.UI.Admin.VideoDriverCheck(154352, 20150101, 145148, 20200621);
            // The driver check runs even when startup is already aborting, and a failure also sets
            // the abort flag.
            if( !driverCheck.CheckDrivers(true, true) )
            {
                ms_AbortingStartup = true;
            }
        }

        /// <summary>
        /// Startup event handler: palette first, then the checks. If they abort, it signals the
        /// launcher as configured and closing, then returns without parsing parameters or opening a
        /// window. Otherwise it reads the caller count from the launch XML, derives the channel
        /// counts, and opens the window now or when the launcher's Configured event fires.
        /// </summary>
        void OnStartup(object sender, System.Windows.StartupEventArgs e)
        {
            LoadUserPalette();
            TSHandleStartup();

            if (ms_AbortingStartup)
            {
                Controllers.Launcher.TriggerConfigured();
                Controllers.Launcher.Closing();
                return;
            }

            // parse out stuff in launch param first
            System.Xml.Linq.XElement xmlRouter = null;
            try
            {
                // A null or malformed parameter string throws here and is ignored. That leaves
                // xmlRouter null, so m_no_inputs keeps whatever value it already had.
                xmlRouter = System.Xml.Linq.XElement.Parse(m_StartupParams);
            }
            catch (Exception)
            { }

            // continue with the parsing
            if (xmlRouter != null)
            {
                // Only direct children are read, and if an element repeats, the last one wins. For
                // example, <router><input type="command" name="cmd1"/><settings
                // no_inputs="4"/></router> sets the command input name to cmd1 and the caller
                // count to 4.
                foreach (System.Xml.Linq.XElement element in xmlRouter.Elements())
                {
                    if (element.Name.LocalName != null)
                    {
                        if (element.Name.LocalName.Equals("input"))
                        {
                            System.Xml.Linq.XAttribute type = element.Attribute("type");
                            if (type != null && type.Value != null && type.Value.Equals("command"))
                            {
                                System.Xml.Linq.XAttribute port = element.Attribute("name");
                                if (port != null && port.Value != null)
                                {
                                    svr_name_input_command = port.Value;
                                }
                            }
                        }
                        else if (element.Name.LocalName.Equals("settings"))
                        {
                            System.Xml.Linq.XAttribute no_inputs = element.Attribute("no_inputs");
                            if (no_inputs != null && no_inputs.Value != null)
                            {
                                m_no_inputs = System.Convert.ToInt32(no_inputs.Value);
                            }
                        }
                    }
                }
            }

            // Both counts are twice the caller count: with 4 callers there are 8 switcher inputs
            // and 8 I/O channels, and GetNumTotalIOChannels returns 8. They must be set before
            // OpenWindow, whose setup loops are sized by them.
            m_no_switcher_inputs = m_no_inputs * 2;
            m_numTotalIOChannels = m_no_inputs * 2;
            m_TeeConfig = new Components.UI.VideoControls.TeeConfig();

            // configure launcher
            Controllers.Launcher.Configured += new EventHandler(this.OnLauncherConfigured);
            // Subscribing before the check covers both orders: if the launcher is already
            // configured the window opens now, otherwise the event opens it. OpenWindow's own
            // guard makes a second call do nothing.
            if (Controllers.Launcher.IsConfigured == true)
            {
                OpenWindow();
            }
        }

        /// <summary>
        /// Swaps the first merged resource dictionary for the named palette's shared brushes, at
        /// application level and, when it exists, in the main window. It replaces entry 0 by
        /// position, so the brush dictionary is expected first in both lists. The first call runs
        /// before any window exists, so only application resources change and the flag stays false.
        /// The call from OpenWindow swaps the window's dictionary too and sets the flag. With no
        /// palette name, nothing changes.
        /// </summary>
        private void LoadUserPalette()
        {
            if (m_brushesLoaded)
            {
                return;
            }

            if (!string.IsNullOrEmpty(PaletteName))
            {
                //
                // reconfigure drushes for custom palette
                //
                ResourceDictionary dict1 = System.Windows.Application.Current.Resources.MergedDictionaries[0];
                System.Windows.Application.Current.Resources.MergedDictionaries.Remove(dict1);
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(System.Windows.Application.LoadComponent(new Uri($"/Components.UI.Styles;Component/{PaletteName}/Brushes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);

                // if we've got a main window, then modify that
                if (m_window != null)
                {
                    ResourceDictionary dict2 = m_window.Resources.MergedDictionaries[0];
                    m_window.Resources.MergedDictionaries.Remove(dict2);
                    m_window.Resources.MergedDictionaries.Add(System.Windows.Application.LoadComponent(new Uri($"/Components.UI.Styles;Component/{PaletteName}/Brushes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
                    m_brushesLoaded = true;
                }
            }
        }

        /// <summary>
        /// Exit handler: stops shortcuts, then saves session state if the session handler was
        /// initialized, then saves user state. Each step is skipped when its singleton is null.
        /// </summary>
        void OnExiting(object sender, System.Windows.ExitEventArgs e)
        {
            Components.UI.Shortcuts.Shortcuts shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            if (shortcuts != null)
                shortcuts.Shutdown();

            Components.UI.Config.SessionHandler sessionHandler = Components.UI.Config.SessionHandler.GetSessionHandler();
            if (sessionHandler != null && sessionHandler.IsInitialized())
                sessionHandler.TriggerSaveForExit();

            Components.UI.Config.UserHandler userHandler = Components.UI.Config.UserHandler.GetUserHandler();
            if (userHandler != null)
                userHandler.TriggerSaveForExit();
        }

        /// <summary>
        /// Launcher Configured handler; OpenWindow ignores the call if the window is already open.
        /// </summary>
        void OnLauncherConfigured(object sender, EventArgs e)
        {
            OpenWindow();
        }

        /// <summary>
        /// Builds everything the main window needs, once, and the order matters. CreateStateData
        /// creates the shared configurations (network outputs, recorder feedback, VU meters) that
        /// later steps index. CreateSettings initializes the session handler that InitGrabPaths
        /// reads, and InitGrabPaths fills the record path and name lists before InitNDIRecorders
        /// builds record paths. The launcher is signalled before the window is created, and the
        /// palette is applied to the new window last.
        /// </summary>
        private void OpenWindow()
        {
            // Returning when a window exists makes repeated Configured events harmless.
            if( m_window != null )
            {
                return;
            }

            CreateStateData();
            CreateSettings();
            InitExternalSourceControllers();
            InitTSAudioController();
            InitGrabPaths();
            InitNDIRecorders();
            InitTimecodeController();
            InitHardwareOutputResponseServer();
            InitPlaybackControllers();

            // trigger these so the windows can get the media controller correctly
            Controllers.Launcher.TriggerConfigured();

            // TalkShow2
            m_IsoProductType = Components.UI.RemoteCapture.IsoProductType.IsoProductType_Talkshow2;

            m_window = new MainWindow(this);
            m_window.Show();

            LoadUserPalette();
        }

        /// <summary>
        /// Creates one recorder per caller, each with a record path joined from that caller's
        /// folder and file name. A name with no extension gets .mov: folder plus Ch 1 becomes Ch
        /// 1.mov, while take.mp4 is kept. The recorder's channel index is i plus the caller count
        /// whenever i is below the total I/O count. With 4 callers that holds for every i, giving
        /// channels 4 to 7.
        /// </summary>
        private void InitNDIRecorders()
        {
            if (m_NDIRecorderList == null)
            {
                m_NDIRecorderList = new List<Components.UI.Ext.NDIRecorder>();
            }

            for (int i = 0; i < m_no_inputs; ++i)
            {
                string url = System.IO.Path.Combine(RecordFolderList[i], RecordFileNameList[i]);
                if (string.IsNullOrEmpty(System.IO.Path.GetExtension(url)))
                {
                    url = url + ".mov";
                }

                Components.UI.Ext.NDIRecorder ndiRecorder = new Components.UI.Ext.NDIRecorder((i < GetNumTotalIOChannels()) ? (i + m_no_inputs) : i, m_NetworkOutputConfiguration.Outputs[i], m_timecodeController, m_NetworkInputRecordFeedback.Recorders[i], true);
                ndiRecorder.SetRecordPath(url);
                m_NDIRecorderList.Add(ndiRecorder);
            }
        }

        private void InitTSAudioController()
        {
            // Created and loaded only once, sized by the caller count. Its talkback and XLR meters
            // are bound to VU entries 8 and 9, which exist because CreateStateData pads Input to 9
            // entries and Output to 15.
            if (m_AudioController == null)
            {
                m_AudioController = new TalkShowAudioController(m_no_inputs);
                m_AudioController.Load();

                if (VuMeterSettings != null)
                {
                    m_AudioController.TalkbackVM.TalkbackReturnVULevel = VuMeterSettings.Input[8];
                    m_AudioController.TalkbackVM.HeadsetVULevel = VuMeterSettings.Output[8];
                    m_AudioController.XLRAudioOutVM.VULevels = VuMeterSettings.Output[9];
                }
            }
        }

        /// <summary>
        /// Number of callers, the input count parsed from the launch parameters.
        /// </summary>
        public int NumCallers => m_no_inputs;

        /// <summary>
        /// True when exactly one caller is configured.
        /// </summary>
        public bool IsSingleChannel => NumCallers == 1;

        /// <summary>
        /// For each caller i, reads four session attributes whose names end in i and appends one
        /// value to each list, so entry i of every list belongs to caller i. File names fall back
        /// to the network output's Id, for example Ch 1 as named in CreateStateData. Grab folders
        /// fall back to the user's Pictures folder and record folders to Videos. The lists are
        /// created only when the grab list is null, and values are appended, not replaced.
        /// </summary>
        private void InitGrabPaths()
        {
            if( m_GrabPathList == null )
            {
                m_GrabPathList = new List<string>();
                m_RecordPathList = new List<string>();
                m_GrabFileNameList = new List<string>();
                m_RecordFileNameList = new List<string>();
            }

            // start with grabbing settings
            for( int i = 0; i < m_no_inputs; ++i )
            {
                // grab file name
                string attrName = "GrabFileNameInput_" + i.ToString();
                // The session handler must already be initialized here; CreateSettings does that
                // before OpenWindow calls this method.
                string grabFileName = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Name", attrName);
                if( !string.IsNullOrEmpty(grabFileName) )
                {m_GrabFileNameList.Add(grabFileName);}
                else
                {m_GrabFileNameList.Add(NetworkOutputConfiguration.Outputs[i].Id);}

                attrName = "RecordFileNameInput_" + i.ToString();
                string recordFileName = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Name", attrName);
                if( !string.IsNullOrEmpty(recordFileName) )
                {m_RecordFileNameList.Add(recordFileName);}
                else
                {m_RecordFileNameList.Add(NetworkOutputConfiguration.Outputs[i].Id);}

                // grab path
                attrName = "GrabInput_" + i.ToString();
                string grabPath = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Path", attrName);
                if( !string.IsNullOrEmpty(grabPath) )
                {m_GrabPathList.Add(grabPath);}
                else
                {m_GrabPathList.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));}

                // record path
                attrName = "RecordPathInput_" + i.ToString();
                string recordPath = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Path", attrName);
                if( !string.IsNullOrEmpty(recordPath) )
                {m_RecordPathList.Add(recordPath);}
                else
                {m_RecordPathList.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));}
            }
        }

        /// <summary>
        /// Creates four controller lists, each holding one controller per I/O channel index from 0
        /// to GetNumTotalIOChannels() - 1, which is 0 to 7 with 4 callers. The four kinds are
        /// switcher video inputs, VU-meter audio inputs, NDI video outputs and program audio
        /// outputs. Each pair of lists is allocated only when both of its lists are null. The
        /// talkback controller is created once, at index 8.
        /// </summary>
        private void InitExternalSourceControllers()
        {
            //
            // Deal with Video and Audio input Source Controllers
            // 
            if( m_ExtInputVideoSourceControllerList == null && m_ExtInputAudioSourceControllerList == null )
            {
                m_ExtInputVideoSourceControllerList = new List<Components.UI.Ext.ExternalInputSourceController>();
                m_ExtInputAudioSourceControllerList = new List<Components.UI.Ext.ExternalInputSourceController>();
            }

            if( m_ExtOutputVideoSourceControllerList == null && m_ExtOutputAudioSourceControllerList == null )
            {
                m_ExtOutputVideoSourceControllerList = new List<Components.UI.Ext.ExternalOutputSourceController>();
                m_ExtOutputAudioSourceControllerList = new List<Components.UI.Ext.ExternalOutputSourceController>();
            }

            for( int i = 0; i < GetNumTotalIOChannels(); ++i )
            {
                m_ExtInputVideoSourceControllerList.Add
                    (new Components.UI.Ext.ExternalInputSourceController
                        (this, i,"Video", Components.UI.Ext.ExternalInputSourceController.ExtInModelType.ExtInModelType_Switcher, true, false, false, null, false, false));
            }

            for (int i = 0; i < GetNumTotalIOChannels(); ++i)
            {
                m_ExtInputAudioSourceControllerList.Add
                    (new Components.UI.Ext.ExternalInputSourceController
                        (this, i, "Audio", Components.UI.Ext.ExternalInputSourceController.ExtInModelType.ExtInModelType_AudioVuMeters, true, false, false, null, false, false));
            }

            for( int i = 0; i < GetNumTotalIOChannels(); ++i )
            {
                m_ExtOutputVideoSourceControllerList.Add
                    (new Components.UI.Ext.ExternalOutputSourceController
                        (this, i, "Video", Components.UI.Ext.ExternalOutputSourceController.ExtOutModelType.ExtOutModelType_NDIOut, true, true, true, ""));
            }

            for( int i = 0; i < GetNumTotalIOChannels(); ++i )
            {
                m_ExtOutputAudioSourceControllerList.Add
                    (new Components.UI.Ext.ExternalOutputSourceController
                        (this, i, "Audio", Components.UI.Ext.ExternalOutputSourceController.ExtOutModelType.ExtOutModelType_AudioProgram, false, false, false, ""));
            }

            if( m_TalkbackAudioSourceController == null )
            {
                m_TalkbackAudioSourceController = new Components.UI.Ext.ExternalInputSourceController(this, 8, "Audio", Components.UI.Ext.ExternalInputSourceController.ExtInModelType.ExtInModelType_AudioVuMeters, false, true, false, null, false, false);
            }
        }

        /// <summary>
        /// Copies the launcher's video and audio settings into the switcher and audio property
        /// stores. It publishes the session name and tag as application properties, registers
        /// directories, and starts the session and user handlers before InitConfigFiles.
        /// CreateStateData must run first, since every value here is read from the launcher
        /// configuration it creates.
        /// </summary>
        private void CreateSettings()
        {
            int rate_num = Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.VideoSettings.FrameRate.N;
            int rate_den = Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.VideoSettings.FrameRate.D;
            int width = Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.VideoSettings.XRes;
            int height = Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.VideoSettings.YRes;
            bool interlaced = Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.VideoSettings.Fielded;
            int ratio_x;
            int ratio_y;
            bool preserve_aspect = false;
            bool preserve_color = false;
            bool interpolate = false;

            // Aspect ratios within 0.001 of 16:9 or 4:3 become exact integer pairs. Anything else
            // is quantized to hundredths over 100: 1.85 gives (int)(185 + 0.5) = 185, so 185:100.
            if ((Math.Abs(Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.VideoSettings.AspectRatio - (16.0f / 9.0f)) <= 0.001f))
            {
                ratio_x = 16;
                ratio_y = 9;
            }
            else if( Math.Abs(Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.VideoSettings.AspectRatio - (4.0f / 3.0f)) <= 0.001f )
            {
                ratio_x = 04;
                ratio_y = 03;
            }
            else
            {
                // quantize
                ratio_x = (int)((Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.VideoSettings.AspectRatio * 100.0f) + 0.5f);
                ratio_y = 100;
            }

            // Sets defaults for colorspace in the switcher settings
            FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding ze_color_coding = Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.VideoSettings.ColorCoding;
            // Rec709 turns on interpolation and aspect preservation, while sRGB turns on colour
            // preservation only. Any other coding leaves all three flags false.
            switch (ze_color_coding)
            {
                case FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding.eColor_Rec709:
                    {
                        preserve_color = false;
                        interpolate = true;
                        preserve_aspect = true;
                        break;
                    } // end case: eColor_Rec709
                case FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding.eColor_sRGB:
                    {
                        preserve_color = true;
                        interpolate = false;
                        preserve_aspect = false;
                        break;
                    } // end case: eColor_sRGB
            } // end switch: ze_color_coding

            int rate_audio = Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.AudioSettings.SampleRate;
            // The channel count is also stored in m_no_channels.
            int channels_audio = m_no_channels = Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.AudioSettings.NumChannels;

            System.Windows.Application.Current.Properties["Session"] = Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.SessionName;
            System.Windows.Application.Current.Properties["SessionTag"] = Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.SessionTag;

            foreach (Framework.UI.Video.Launcher.DirectoryPair item in Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.Directories)
            {
                // Each directory entry maps its tag to a shortcut type. Launcher entries are
                // skipped, and every path of the other entries is registered under its type.
                Components.UI.Config.DirectoryProperties.ShortcutType shortcut = Components.UI.Config.DirectoryProperties.GetShortcutType(item.Tag);
                if (shortcut == Components.UI.Config.DirectoryProperties.ShortcutType.ShortcutType_Launcher)
                {
                    continue;
                }
                foreach (string path in item.Paths)
                {
                    Components.UI.Config.DirectoryProperties.SetProperties(shortcut, path, "");
                }
            }

            // The session handler is started with the first session-type directory, so directory
            // registration has to come before it.
            Components.UI.Config.DirectoryProperties.InvokeDirectoriesSet(this);

            // Initialize SessionHandler
            Components.UI.Config.SessionHandler.GetSessionHandler().InitSessionHandler(Components.UI.Config.DirectoryProperties.GetFirstDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.ShortcutType_Session));
            // Initialize UserHandler
            Components.UI.Config.UserHandler.GetUserHandler().InitUserHandler();

            // Switcher settings
            Components.UI.Config.SwitcherProperties.SetProperties(rate_num, rate_den, width, height,
                            interlaced, ratio_x, ratio_y, 0, preserve_color, interpolate, preserve_aspect);    // sdiSpecificDisplayMode deprecated, use 0

            // Audio properties take the launcher's sample rate and channel count.
            Components.UI.Config.AudioProperties.SetProperties(rate_audio, channels_audio);

            InitConfigFiles();
        }

        /// <summary>
        /// Creates each shared configuration object that is still null and pads its lists to the
        /// sizes this app uses. Each padding step runs inside a change block and repeats while
        /// ChangedAndSync reports false. Most lists are sized by the switcher input count (twice
        /// the callers), network outputs and recorder feedback by the total I/O count, and combine
        /// inputs and players by the caller count. VU meters use fixed sizes. It also links
        /// colour-picking events for each caller and sets up the external output devices.
        /// </summary>
        private void CreateStateData()
        {
            // init launcher settings
            if (Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration == null)
            {
                // The launcher configuration is created first, because the VU meter padding in
                // this method and all of CreateSettings read from it.
                Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration = new Framework.UI.Video.Launcher.Configuration("Launcher.configuration");
            }

            // init display settings
            if (Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherDisplaySettings == null)
            {
                Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherDisplaySettings = new Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings("Switcher.display_settings", "Switcher.display_settings.UI");
            }

            // init output configuraiton
            if( Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkOutputConfiguration == null )
            {
                Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkOutputConfiguration = new Framework.UI.Video.Network.Output.Configuration("Network.Output.configuration");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkOutputConfiguration))
                {
                    do
                    {
                        // With 4 callers there are 8 outputs. Only the first 4 get a default Id
                        // (Ch 1 to Ch 4) when theirs is empty, and those 4 are enabled.
                        while (Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkOutputConfiguration.Outputs.Count < GetNumTotalIOChannels())
                        {
                            Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkOutputConfiguration.AddDefaultItemToList("Outputs", null);
                        }

                        for (int i = 0; i < m_no_inputs; ++i)
                        {
                            Framework.UI.Video.Network.Output.Output output = Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkOutputConfiguration.Outputs[i];
                            if (string.IsNullOrEmpty(output.Id))
                            {
                                output.Id = string.Format("Ch {0}", i + 1);
                            }
                            output.IsEnabled = true;
                        }
                    } while (!Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkOutputConfiguration.Owner.ChangedAndSync(change));
                }
            }

            if( Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkInputRecordFeedback == null )
            {
                Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkInputRecordFeedback = new Framework.UI.Video.Network.Input.Record();
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkInputRecordFeedback))
                {
                    do
                    {
                        while (Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkInputRecordFeedback.Recorders.Count < GetNumTotalIOChannels())
                        {
                            Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkInputRecordFeedback.AddDefaultItemToList("Recorders", null);
                        }
                    } while (!Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkInputRecordFeedback.Owner.ChangedAndSync(change));
                }
            }

            // init vu meter settings
            if( Components.UI.RemoteCapture.RemoteCaptureApp.m_VUMeterSettings == null )
            {
                Components.UI.RemoteCapture.RemoteCaptureApp.m_VUMeterSettings = new Framework.UI.Video.AudioMixer.VuMeters("AudioMixer.vu_meters_raw");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(Components.UI.RemoteCapture.RemoteCaptureApp.m_VUMeterSettings))
                {
                    do
                    {
                        // Pads to at least 9 input and 15 output meter entries. Each input's level
                        // list is padded to the launcher's channel count, or to 8 if there is no
                        // launcher configuration.
                        while (Components.UI.RemoteCapture.RemoteCaptureApp.m_VUMeterSettings.Input.Count < 9)
                        {
                            Components.UI.RemoteCapture.RemoteCaptureApp.m_VUMeterSettings.AddDefaultItemToList("Input", null);
                        }

                        foreach (Framework.UI.Video.AudioMixer.VuLevel vuLevel in Components.UI.RemoteCapture.RemoteCaptureApp.m_VUMeterSettings.Input)
                        {
                            while (vuLevel.Level.Count < (Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration != null ? Components.UI.RemoteCapture.RemoteCaptureApp.m_LauncherConfiguration.AudioSettings.NumChannels : 8))
                            {
                                vuLevel.Level.Add(0.0f);
                            }
                        }

                        int CHANNELS_AUDIO_OUT = 15;
                        while (Components.UI.RemoteCapture.RemoteCaptureApp.m_VUMeterSettings.Output.Count < CHANNELS_AUDIO_OUT)
                        {
                            Components.UI.RemoteCapture.RemoteCaptureApp.m_VUMeterSettings.AddDefaultItemToList("Output", null);
                        }
                    } while (!Components.UI.RemoteCapture.RemoteCaptureApp.m_VUMeterSettings.Owner.ChangedAndSync(change));
                }
            }

            // init audio settings
            if( Components.UI.RemoteCapture.RemoteCaptureApp.m_AudioControlConfiguration == null )
            {
                Components.UI.RemoteCapture.RemoteCaptureApp.m_AudioControlConfiguration = new Framework.UI.Video.AudioControl.Configuration("AudioControl.configuration");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(Components.UI.RemoteCapture.RemoteCaptureApp.m_AudioControlConfiguration))
                {
                    do
                    {
                        while (Components.UI.RemoteCapture.RemoteCaptureApp.m_AudioControlConfiguration.Input.Count < m_no_switcher_inputs)
                        {
                            Components.UI.RemoteCapture.RemoteCaptureApp.m_AudioControlConfiguration.AddDefaultItemToList("Input", null);
                        }
                    } while (!Components.UI.RemoteCapture.RemoteCaptureApp.m_AudioControlConfiguration.Owner.ChangedAndSync(change));
                }
            }

            // init combine settings
            if( Components.UI.RemoteCapture.RemoteCaptureApp.m_CombineVideoConfiguration == null )
            {
                Components.UI.RemoteCapture.RemoteCaptureApp.m_CombineVideoConfiguration = new Framework.UI.Video.CombineVideo.Configuration("CombineVideo.configuration");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(Components.UI.RemoteCapture.RemoteCaptureApp.m_CombineVideoConfiguration))
                {
                    do
                    {
                        while (Components.UI.RemoteCapture.RemoteCaptureApp.m_CombineVideoConfiguration.Inputs.Count < m_no_inputs)
                        {
                            Components.UI.RemoteCapture.RemoteCaptureApp.m_CombineVideoConfiguration.AddDefaultItemToList("Inputs", null);
                        }
                    } while (!Components.UI.RemoteCapture.RemoteCaptureApp.m_CombineVideoConfiguration.Owner.ChangedAndSync(change));
                }
            }

            if( Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherInputSettings == null )
            {
                Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherInputSettings = new Framework.UI.Video.CombInputSettings("Switcher.input_settings", "Switcher.input_settings.UI");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherInputSettings))
                {
                    do
                    {
                        while (Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherInputSettings.PhysicalInputs.Count < m_no_switcher_inputs)
                        {
                            SwitcherInputSettings.AddDefaultItemToList("PhysicalInputs", null);
                        }
                    } while (!Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherInputSettings.Owner.ChangedAndSync(change));
                }
            }

            if( Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherInputPriority == null )
            {
                Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherInputPriority = new Framework.UI.Video.Switcher.InputPriority.InputPriority("Switcher.input_priority");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherInputPriority))
                {
                    do
                    {
                        while( Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherInputPriority.Inputs.Count < m_no_switcher_inputs )
                        {
                            Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherInputPriority.AddDefaultItemToList("Inputs", null);
                        }
                    } while (!Components.UI.RemoteCapture.RemoteCaptureApp.m_SwitcherInputPriority.Owner.ChangedAndSync(change));
                }
            }

            if (Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkSnapshotSettings == null)
            {
                Components.UI.RemoteCapture.RemoteCaptureApp.m_NetworkSnapshotSettings = new Framework.UI.Video.Network.SnapshotSettings();
            }

            if ( Components.UI.RemoteCapture.RemoteCaptureApp.m_AutoColorSettings == null)
            {
                Components.UI.RemoteCapture.RemoteCaptureApp.m_AutoColorSettings = new Framework.UI.Video.AutoColor.Configuration("AutoColor.configuration");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(Components.UI.RemoteCapture.RemoteCaptureApp.m_AutoColorSettings))
                {
                    do
                    {
                        while (AutoColorSettings.InputTypes.Count < m_no_switcher_inputs)
                        {
                            AutoColorSettings.AddDefaultItemToList("InputTypes", null);
                        }

                        while (AutoColorSettings.InputConfigs.Count < m_no_switcher_inputs)
                        {
                            AutoColorSettings.AddDefaultItemToList("InputConfigs", null);
                        }
                    } while (!Components.UI.RemoteCapture.RemoteCaptureApp.m_AutoColorSettings.Owner.ChangedAndSync(change));
                }
            }

            // For each caller, the physical input's procamp and the matching auto-colour config
            // are linked both ways through the two handlers below, so picking colour on one sets
            // it on the other.
            for (int index = 0; index < m_no_inputs; ++index)
            {
                SwitcherInputSettings.PhysicalInputs[index].Procamp.IsColorPickingChanged += OnProcampIsColorPickingChanged;
                AutoColorSettings.InputConfigs[index].IsColorPickingChanged += OnAutoColorIsColorPickingChanged;
            }

            if( Components.UI.RemoteCapture.RemoteCaptureApp.m_PlaybackSettings == null)
            {
                Components.UI.RemoteCapture.RemoteCaptureApp.m_PlaybackSettings = new Framework.UI.Video.Playback.Configuration("Playback.configuration");
                using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(Components.UI.RemoteCapture.RemoteCaptureApp.m_PlaybackSettings))
                {
                    do 
                    { 
                        while( Components.UI.RemoteCapture.RemoteCaptureApp.m_PlaybackSettings.Players.Count < m_no_inputs )
                        {
                            Components.UI.RemoteCapture.RemoteCaptureApp.m_PlaybackSettings.AddDefaultItemToList("Players", null);
                        }
                    } while (!Components.UI.RemoteCapture.RemoteCaptureApp.m_PlaybackSettings.Owner.ChangedAndSync(change));
                }
            }

            // External output devices are created once. Subscribing first and then calling the
            // handler directly applies the listen-back rule to the initial device list as well as
            // to later changes.
            if (m_ExternalOutputDevices == null)
            {
                m_ExternalOutputDevices = new Framework.UI.Video.External.OutputSettings("ext.output");
                m_ExternalOutputDevices.DataChanged += OnExternalOutputDevicesFC4Changed;
                OnExternalOutputDevicesFC4Changed(m_ExternalOutputDevices, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Copies an auto-colour config's picking state to the procamp of the physical input at the
        /// same index, but only if that index exists in the physical input list.
        /// </summary>
        private void OnAutoColorIsColorPickingChanged(object sender, EventArgs e)
        {
            if (sender is Framework.UI.Video.AutoColor.InputAutoColorConfig senderConfig)
            {
                // find corresponding procamp object
                foreach (Framework.UI.Video.AutoColor.InputAutoColorConfig object1 in AutoColorSettings.InputConfigs)
                {
                    if (object1 == senderConfig)
                    {
                        int index = AutoColorSettings.InputConfigs.IndexOf(object1);
                        if ((index > -1) && (index < SwitcherInputSettings.PhysicalInputs.Count))
                        {
                            SwitcherInputSettings.PhysicalInputs[index].Procamp.IsColorPicking = object1.IsColorPicking;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the handler above: copies a procamp's picking state to the auto-colour config
        /// at the same index.
        /// </summary>
        private void OnProcampIsColorPickingChanged(object sender, EventArgs e)
        {
            if (sender is Framework.UI.Video.Procamp senderProcamp)
            {
                // find corresponding input configuration
                foreach (Framework.UI.Video.PhysicalInput object1 in SwitcherInputSettings.PhysicalInputs)
                {
                    if (object1.Procamp == senderProcamp)
                    {
                        int index = SwitcherInputSettings.PhysicalInputs.IndexOf(object1);
                        if ((index > -1) && (index < AutoColorSettings.InputConfigs.Count))
                        {
                            AutoColorSettings.InputConfigs[index].IsColorPicking = object1.Procamp.IsColorPicking;
                        }
                    }
                }
            }
        }

        private void OnExternalOutputDevicesFC4Changed(object sender, EventArgs e)
        {
            // Queues the destination update on the dispatcher instead of running it inline, and
            // skips it once dispatcher shutdown has begun. A TaskCanceledException raised while
            // queuing is ignored.
            if (Dispatcher != null && !Dispatcher.HasShutdownStarted)
            {
                try
                {
                    Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            SetExtOutputListenbackFC3Destination();
                        }));
                }
                catch (System.Threading.Tasks.TaskCanceledException)
                {
                    // task has been cancelled, do nothing.
                }
            }
        }

        /// <summary>
        /// The audio output whose name contains (Default) is given the listen-back destination, and
        /// it is cleared from every other output that has it. The pass repeats while ChangedAndSync
        /// reports false. Outputs already in the right state are not reassigned.
        /// </summary>
        private void SetExtOutputListenbackFC3Destination()
        {
            const string FC3DST = "extout|default|audio:frame";
            using (Framework.UI.Video.RootViewModel.ChangeBlock change = new Framework.UI.Video.RootViewModel.ChangeBlock(m_ExternalOutputDevices))
            {
                do
                {
                    foreach (Framework.UI.Video.External.AudioOutput item in m_ExternalOutputDevices.AudioOutputs)
                    {
                        if (item.Name.Contains("(Default)"))
                        {
                            // if we're the default audio device, we want to listen back on this
                            if (!item.Fc3Destination.Contains(FC3DST))
                            {
                                item.Fc3Destination = FC3DST;
                            }
                        }
                        else
                        {
                            // if we're not the default audio device, we want to make sure we don't have this destination set
                            if (item.Fc3Destination.Contains(FC3DST))
                            {
                                item.Fc3Destination = string.Empty;
                            }
                        }
                    }
                } while (!m_ExternalOutputDevices.Owner.ChangedAndSync(change));
            }
        }

        void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Logs the exception, its stack trace, its message and any inner message, then marks
            // it handled so WPF does not end the application.
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Unhandled Exception: " + e.Exception.ToString());
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Stack Trace: " + e.Exception.StackTrace);
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Message: " + e.Exception.Message);
            if (e.Exception.InnerException != null && e.Exception.InnerException.Message != null)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Inner Exception Message: " + e.Exception.InnerException.Message);
            }

            e.Handled = true;
        }

        //
        // IExtApp interface
        //
        public override int GetNumTotalIOChannels()
        {
            // Returns twice the caller count once OnStartup has run, and 0 before that.
            return m_numTotalIOChannels;
        }

        #endregion // Instance methods

        public TalkShowAudioController TSAudioController
        {
            // Null before InitTSAudioController runs and after Dispose.
            get { return m_AudioController; }
        }

        public Framework.UI.Video.External.OutputSettings TSExternalOutputDevices
        {
            // Null until CreateStateData creates it.
            get { return m_ExternalOutputDevices; }
        }

        public Components.UI.Ext.ExternalInputSourceController TalkbackAudioSourceController
        {
            // Null until InitExternalSourceControllers runs and after Dispose.
            get { return m_TalkbackAudioSourceController; }
        }
        #endregion // Constructor

        #region IDisposable

        public void Dispose()
        {
            // Releases managed members, then skips finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases only the talkback controller and the audio controller, setting each to null so
        /// that later access sees null. The flag turns repeat calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    if (m_TalkbackAudioSourceController != null)
                    {
                        m_TalkbackAudioSourceController.Dispose();
                        m_TalkbackAudioSourceController = null;
                    }

                    if (m_AudioController != null)
                    {
                        m_AudioController.Dispose();
                        m_AudioController = null;
                    }
                }

                _Disposed = true;
            }
        }
        #endregion // IDisposable
    }
}
