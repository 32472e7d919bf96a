/*
 * The App class starts a WPF capture application on its own STA thread and builds everything its
 * main window needs. A static entry point stores an XML parameter string, runs the application on
 * a new UI thread, and blocks until that thread ends. OnStartup checks licensing and EULA state,
 * which can abort startup or switch to a watermark, and then reads input and output counts from
 * the parameter string. When the launcher reports it is configured, OpenWindow creates the
 * state-data models, applies the launcher's video and audio settings, fills the per-input path
 * lists and controllers, and then shows MainWindow. The per-input collections are sized from
 * m_no_inputs, or from m_no_switcher_inputs, which adds one when HasPgmReturn is true, so the
 * parameter string must be parsed before OpenWindow runs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Threading;
using System.Windows;
using System.IO;
using System.Windows.Resources;
using System.Diagnostics;
using System.Xml.Linq;

using FrameWork.Versions.Base.CLR;
using Framework.UI.Admin;
using Framework.UI;
using Framework.UI.Localization;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities;
using Components.UI.Config;
using System.Windows.Threading;
using Components.UI.Ext;
using Components.UI.RemoteCapture;
using Components.UI.VideoControls;
using Components.UI.Shortcuts;
using Microsoft.Win32;
using Application.TORRALIX.Common;
using VizLicCntlr = Framework.UI.Admin.GalvavikLicCntlr;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace ZalroZa
{
    using Utilities = FrameWork.Win32Utilities.Utilities;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : RemoteCaptureApp
    {
        #region Member Variables:

        bool m_useVerboseLog = false;
        bool m_showLoggingWindow = false;

        /// <summary>
        /// Filled from the num_ndi_outputs and num_ext_outputs attributes of the settings element
        /// in the startup XML. They stay 0 when an attribute is absent or when the XML fails to
        /// parse.
        /// </summary>
        int _num_ndi_outputs = 0;
        int _num_ext_outputs = 0;

        /// <summary>
        /// Set only in OnStartup, when the license lease fails but the product config allows
        /// running with a watermark. OpenWindow reads it to switch WatermarkEnabled on in the
        /// combine-video configuration.
        /// </summary>
        bool _enable_watermark = false;


        /// <summary>
        /// Entry point that blocks the caller for the application's whole lifetime. It starts the
        /// UI thread and then polls every 500 ms until that thread ends. If creating or starting
        /// the thread throws, the exception is swallowed. A thread that was built but never started
        /// reports IsAlive as false, so the wait loop then exits at once.
        /// </summary>
        [STAThread]
        public static void zennonia_launch(string param)
        {
            // Must be stored before the UI thread starts, because OnStartup on that thread parses
            // this string.
            m_StartupParams = param;

            Thread LauncherProcessThread = null;

            try
            {
                //.. create thread
                LauncherProcessThread = new Thread(new ThreadStart(App.AppLaunch));
                // WPF objects require a single-threaded apartment, so the apartment state has to
                // be set before Start.
                LauncherProcessThread.SetApartmentState(ApartmentState.STA);
                LauncherProcessThread.Name = "UI.MainThread";
                LauncherProcessThread.Start();
            }
            catch
            {
            }

            // The variable is still null here only when the Thread constructor itself threw.
            if (LauncherProcessThread != null)
            {
                while (LauncherProcessThread.IsAlive)
                    Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Runs on the UI thread. Because ShutdownMode is OnExplicitShutdown, closing windows does
        /// not end Run; only an explicit Shutdown does, and that ends this thread and releases the
        /// polling loop in zennonia_launch. If ms_AbortingStartup is already set after construction
        /// and InitializeComponent, Run is skipped and the thread returns immediately.
        /// </summary>
        public static void AppLaunch()
        {
            App app = new App();
            app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            app.InitializeComponent();

            if (!ms_AbortingStartup)
                app.Run();
        }

        /// <summary>
        /// CreateStateData uses this count to split the default network output ids into an "IN"
        /// range followed by an "OUT" range.
        /// </summary>
        public int NumNdiOutputs
        {
            get { return _num_ndi_outputs; }
        }

        public int NumExtOutputs
        {
            get { return _num_ext_outputs; }
        }


        #endregion //Member Variables


        #region Private Constructors

        /// <summary>
        /// The constructor runs before InitializeComponent. The WPF Application base constructor
        /// has already made this instance Application.Current, so the exception handler attached at
        /// the end is attached to this app's dispatcher.
        /// </summary>
        private App() // private ctor ensures no other owners of this class
        {
            m_window = null;

            m_Controllers = new Controllers();
            // The key path is assigned before CheckForKey is called, which is the order the
            // constructor keeps.
            RegistrationKey = @"Software\ZennoNia\ZennoNiaInstallInfo\InstallInfo\qufhh01\";
            CheckForKey();
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(RegistrationKey);

            Utilities.FrameworkDebugOutput("Build : " + VersionID, "TCXDINFO");

            // Attaching the handler here means UI-thread exceptions from startup onward are logged
            // and marked handled instead of ending the process.
            System.Windows.Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(AppDispatcherUnhandledException);
        }

        #endregion //Private Constructors


        /// <summary>
        /// Reads is_software_only under HKLM. The result is null when the key is missing, the value
        /// is missing, or the value is not a DWORD, because the "as int?" cast yields null for
        /// strings and other types. A DWORD of 0 comes back as 0, which the caller treats the same
        /// as null.
        /// </summary>
        private static int? GetProductAndSoftwareOnly()
        {
            int? result = null;
            string localMachineSubkey = @"Software\ZennoNia\Version\";
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey(localMachineSubkey);
            if (subkey != null)
            {
                result = subkey.GetValue("is_software_only") as int?;
            }
            return result;
        }

        /// <summary>
        /// Async void: code after the await on LeaseAsync runs in a continuation on the UI thread
        /// once the lease completes. The licensing block is skipped entirely when either the
        /// watermark check or the registration check already returns true. Both abort checks and
        /// the parameter parsing run after the licensing decision, so a failed lease stops startup
        /// before any input counts are read.
        /// </summary>
        private async void OnStartup(object sender, StartupEventArgs e)
        {
            LoadUserPalette();

            bool skipGenericEULA = false;
            if (!Framework.Licensing.LicensingCommunicationServer.CheckWatermarkEvent() && !Framework.Licensing.LicensingCommunicationServer.CheckRegistrationCheckEvent())
            {
                // The product config is loaded only on the first need and then cached in
                // m_ProductConfig.
                if (m_ProductConfig == null)
                    m_ProductConfig = ProductConfigRetriever.GetProductConfig(Access.ProductType());

                // Products without SelrotoLicensing only set up a registration object by category.
                // They leave skipGenericEULA false, so the card EULA handling below can still show
                // the generic EULA.
                if (m_ProductConfig.SelrotoLicensing == false)
                {
                    Registration.InitRegistrationObject(m_ProductConfig.Category);
                }
                else
                {
                    skipGenericEULA = true;
                    // Selection example: is_software_only = 1 with one of the two TForm trial
                    // types gives eViaTrialSoftware, and with any other type gives eViaSoftware.
                    // When the value is missing or 0, the five listed card trial and card-only
                    // types get eDeltacastTrial and every other type gets eVizClientSoftware.
                    int? psw = GetProductAndSoftwareOnly();
                    EULA eula;
                    if (psw != null && psw > 0)
                    {
                        if (m_ProductConfig.ProductType == ProductType.eProductTypeZennoNiaTFormTrial ||
                            m_ProductConfig.ProductType == ProductType.eProductTypeZennoNiaTFormUHDTrial)
                            eula = new EULA(EulaType.eViaTrialSoftware, null, false);
                        else
                            eula = new EULA(EulaType.eViaSoftware, null, false);
                    }
                    else
                    if (m_ProductConfig.ProductType == ProductType.eProductTypeDeltacastTrial ||
                        m_ProductConfig.ProductType == ProductType.eProductTypeDeltacast12GTrial ||
                        m_ProductConfig.ProductType == ProductType.eProductTypeMatroxLE5Only ||
                        m_ProductConfig.ProductType == ProductType.eProductTypeDeltacastOnly ||
                        m_ProductConfig.ProductType == ProductType.eProductTypeDeltacast12GOnly)
                        eula = new EULA(EulaType.eDeltacastTrial, null, false);
                    else
                        eula = new EULA(EulaType.eVizClientSoftware, null, false);

                    eula.SetMaskEnabled(false);

                    // The URI of the chosen EULA is handed to the license controller before
                    // leasing, so the lease request carries the EULA that matches the product
                    // type.
                    var vizLicenseCntlr = new VizLicCntlr(m_ProductConfig.ProductType, false, true, ProductCategory.eProductCategoryCapture);
                    vizLicenseCntlr.EULAUri = eula.GetUri();
                    var clientleaseresult = await vizLicenseCntlr.LeaseAsync(false);
                    // A failed lease ends startup unless the product config allows a watermark
                    // when unregistered and the controller also reports
                    // SkipLicenseAndShowWatermark. In that case the shared watermark event is set
                    // and the local flag turns the watermark on later in OpenWindow.
                    if (!clientleaseresult)
                    {
                        if (m_ProductConfig.ShowWatermarkWhenUnregistered && vizLicenseCntlr.SkipLicenseAndShowWatermark)
                        {
                            Framework.Licensing.LicensingCommunicationServer.SetWatermarkEvent();
                            _enable_watermark = true;
                        }
                        else
                        {
                            RemoteCaptureApp.ms_AbortingStartup = true;
                        }
                    }
                }
            }

            // On abort, the launcher is first marked configured and then told to close, and the
            // method returns before the parameter string is parsed or any window is opened.
            if (RemoteCaptureApp.ms_AbortingStartup)
            {
                m_Controllers.Launcher.TriggerConfigured();
                m_Controllers.Launcher.Closing();
                return;
            }

            // The product type used for the card EULA is chosen in priority order: the 12G card
            // type first, then the LE5 card type, otherwise the generic card-only type.
            if (HasDeltacastOrMatroxCard)
            {
                ProductType pt = (HasDeltacast12GCard) ? FrameWork.Versions.Base.CLR.ProductType.eProductTypeDeltacast12GOnly :
                    (HasMatroxLE5Card) ? FrameWork.Versions.Base.CLR.ProductType.eProductTypeMatroxLE5Only : FrameWork.Versions.Base.CLR.ProductType.eProductTypeDeltacastOnly;

                HandleEULAsOnStartup(ProductCategory.eProductCategoryCapture, pt, skipGenericEULA);

                if (ProductName == "SELROTO_CONNECT_TETRA")
                    m_LorraVelProductType = LorraVelProductType.eVizTetra;
            }

            // Checked a second time after the card EULA handling, so an abort flag set at any
            // point before this line still stops startup before the parameters are parsed.
            if (RemoteCaptureApp.ms_AbortingStartup)
            {
                m_Controllers.Launcher.TriggerConfigured();
                m_Controllers.Launcher.Closing();
                return;
            }

            // Any parse failure leaves root null and keeps the default counts. This includes a
            // null m_StartupParams, for which XElement.Parse throws ArgumentNullException.
            XElement root = null;
            try
            {
                root = XElement.Parse(m_StartupParams);
            }
            catch (System.Exception)
            {
            }

            // random parameters capture app currently expects:
            if (root != null)
            {
                // Only direct children of the root element are examined. Example: <p><settings
                // no_inputs="4" num_ndi_outputs="2"/></p> sets m_no_inputs to 4, the NDI output
                // count to 2, and leaves the external output count at 0. A non-numeric attribute
                // value makes Convert.ToInt32 throw here, which is outside the try block around
                // Parse.
                foreach (XElement child in root.Elements())
                {
                    if (child.Name.LocalName != null)
                    {
                        if (child.Name.LocalName.Equals("input"))
                        {
                            XAttribute xType = child.Attribute("type");
                            if (xType != null && xType.Value != null && xType.Value.Equals("command"))
                            {
                                XAttribute xName = child.Attribute("name");
                                if (xName != null && xName.Value != null)
                                {
                                    // Only an input element whose type attribute is "command"
                                    // supplies svr_name_input_command; input elements of any other
                                    // type are ignored.
                                    svr_name_input_command = xName.Value;
                                }
                            }
                        }
                        else if (child.Name.LocalName.Equals("settings"))
                        {
                            XAttribute xInputs = child.Attribute("no_inputs");
                            if (xInputs != null && xInputs.Value != null)
                            {
                                m_no_inputs = System.Convert.ToInt32(xInputs.Value);
                            }
                            xInputs = child.Attribute("num_ndi_outputs");
                            if (xInputs != null && xInputs.Value != null)
                            {
                                _num_ndi_outputs = System.Convert.ToInt32(xInputs.Value);
                            }
                            xInputs = child.Attribute("num_ext_outputs");
                            if (xInputs != null && xInputs.Value != null)
                            {
                                _num_ext_outputs = System.Convert.ToInt32(xInputs.Value);
                            }
                        }
                    }
                }
            }
            // Example: 4 inputs with a program return gives 5 switcher inputs. With 4 inputs and
            // no program return, the count stays 4.
            m_no_switcher_inputs = m_no_inputs + (HasPgmReturn ? 1 : 0);

            m_TeeConfig = new TeeConfig();

            // The handler is subscribed first and IsConfigured is checked afterwards, so the
            // window opens whether configuration has already happened or happens later. OpenWindow
            // returns early once a window exists, so both paths reaching it is harmless.
            Controllers.Launcher.Configured += OnLauncherConfigured;
            if (Controllers.Launcher.IsConfigured)
                OpenWindow();
        }

        /// <summary>
        /// Sends the exception to the ILogger&lt;App&gt; resolved from NDIApplication._Host at
        /// Critical level, with the exception message included in the text.
        /// </summary>
        private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            NDIApplication._Host.Services.GetRequiredService<ILogger<App>>().LogCritical(e.Exception, $"An unhandled exception occurred: {e.Exception.Message}");
        }

        public string VizProduct()
        {
            return ProductName;
        }


        /// <summary>
        /// Swaps the brush palette by replacing the first merged resource dictionary. This assumes
        /// index 0 holds the current palette; an empty MergedDictionaries collection would throw
        /// here. Example: palette "Dark" loads
        /// /Components.UI.Styles;Component/Dark/Brushes-Shared.xaml. An empty or null name keeps
        /// the palette from App.xaml.
        /// </summary>
        private void LoadUserPalette()
        {
            var paletteName = PaletteName;
            if (string.IsNullOrEmpty(paletteName) == false)
            {
                ResourceDictionary oldPalette = System.Windows.Application.Current.Resources.MergedDictionaries[0];

                System.Windows.Application.Current.Resources.MergedDictionaries.Remove(oldPalette);
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(
                    System.Windows.Application.LoadComponent(new System.Uri(String.Format("/Components.UI.Styles;Component/{0}/Brushes-Shared.xaml", paletteName), UriKind.Relative)) as ResourceDictionary);
            }
        }

        /// <summary>
        /// When the Version key exists, a missing or empty locale value falls back to en-US. When
        /// the key is missing, the application locale is left unchanged.
        /// </summary>
        private static void SetLocale()
        {
            string localMachineSubkey = @"Software\ZennoNia\Version\";
            RegistryKey subkey = Registry.LocalMachine.OpenSubKey(localMachineSubkey);
            if (subkey != null)
            {
                string locale = subkey.GetValue("locale") as string;
                if (string.IsNullOrEmpty(locale))
                    locale = "en-US";
                NetUtilities.SetApplicationLocale(locale);
            }
        }

        /// <summary>
        /// On exit, shortcuts are shut down first and then session and user state are saved. The
        /// session is saved only if its handler finished initialization, which happens in
        /// CreateSettings, so an exit after an aborted startup skips the session save.
        /// </summary>
        private void OnExiting(object sender, ExitEventArgs e)
        {
            var shortcuts = Shortcuts.GetShortcuts();
            if (shortcuts != null)
            {
                shortcuts.Shutdown();
            }

            SessionHandler sessionHandler = SessionHandler.GetSessionHandler();
            if (sessionHandler != null && sessionHandler.IsInitialized())
            {
                sessionHandler.TriggerSaveForExit();
            }

            UserHandler userHandler = UserHandler.GetUserHandler();
            if (userHandler != null)
            {
                userHandler.TriggerSaveForExit();
            }
        }

        private void OnLauncherConfigured(object sender, System.EventArgs e)
        {
            OpenWindow();
        }

        /// <summary>
        /// The order of steps matters here. CreateStateData creates m_LauncherConfiguration and the
        /// per-input models, and CreateSettings reads that configuration and initializes the
        /// session handler. InitGrabPaths then reads session attributes and output ids, and
        /// InitNDIRecorders needs the timecode controller created just before it. The window is
        /// built last, after every controller exists.
        /// </summary>
        private void OpenWindow()
        {
            if (m_window != null)
            {
                //already opened
                return;
            }

            // CreateStateData must come first, because CreateSettings dereferences
            // m_LauncherConfiguration, which CreateStateData creates when it is null.
            CreateStateData();
            CreateSettings();

            InitPlaybackControllers();
            InitGrabPaths();

            m_timecodeController = new TimecodeController("");

            // The launcher is marked configured here as well, which covers the path where the
            // window opened because IsConfigured was already true.
            Controllers.Launcher.TriggerConfigured();

            InitHtmlResponseServer(false);

            InitExternalSourceControllers();
            InitNDIRecorders();
            InitAlphaMatteSources();

            m_IsoProductType = IsoProductType.eIsoTetra;

            // The assignment is repeated inside the change block until ChangedAndSync reports
            // success. The same retry pattern is used for every model set up in CreateStateData.
            if (_enable_watermark && m_CombineVideoConfiguration != null)
            {
                using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_CombineVideoConfiguration))
                {
                    do
                    {
                        m_CombineVideoConfiguration.WatermarkEnabled = true;
                    }
                    while (!m_CombineVideoConfiguration.Owner.ChangedAndSync(changeBlock));
                }
            }

            // Assigning Application.MainWindow makes this the window that WPF treats as the
            // application's main window.
            m_window = new MainWindow(this);
            m_window.Show();
            System.Windows.Application.Current.MainWindow = m_window;
        }

        /// <summary>
        /// Creates one recorder per input, binding output i, recorder feedback i and the shared
        /// timecode controller. The record lists and the network model lists must each hold at
        /// least m_no_inputs entries. The list is appended to, not cleared, so every call adds
        /// m_no_inputs more recorders.
        /// </summary>
        void InitNDIRecorders()
        {
            if (m_NDIRecorderList == null)
            {
                m_NDIRecorderList = new List<NDIRecorder>();
            }
            for (int i = 0; i < m_no_inputs; ++i)
            {
                string fullPath = System.IO.Path.Combine(RecordFolderList[i], RecordFileNameList[i]);
                // A default extension is added only when the combined path has none. Example:
                // "D:\Rec" with "Chan 1" becomes "D:\Rec\Chan 1.mov", while "clip.mp4" is kept as
                // it is.
                if (String.IsNullOrEmpty(System.IO.Path.GetExtension(fullPath)))
                {
                    fullPath += ".mov";
                }
                NDIRecorder ndiRecorder = new NDIRecorder(i,
                                                          m_NetworkOutputConfiguration.Outputs[i],
                                                          m_timecodeController,
                                                          m_NetworkInputRecordFeedback.Recorders[i],
                                                          false);

                ndiRecorder.SetRecordPath(fullPath);
                m_NDIRecorderList.Add(ndiRecorder);
            }
        }

        /// <summary>
        /// Builds four parallel lists, where entry i belongs to input i: grab file name, record
        /// file name, grab folder and record folder. Each value comes from a session attribute
        /// keyed by the input index. Missing or empty names fall back to the output id, and missing
        /// folders fall back to the user's Pictures or Videos folder. All four lists are created
        /// together only when m_GrabPathList is null.
        /// </summary>
        void InitGrabPaths()
        {
            if (m_GrabPathList == null)
            {
                m_GrabPathList = new List<string>();
                m_RecordPathList = new List<string>();
                m_GrabFileNameList = new List<string>();
                m_RecordFileNameList = new List<string>();
            }

            for (int i = 0; i < m_no_inputs; ++i)
            {
                string id = "GrabFileNameInput_" + i.ToString();
                string filepath = SessionHandler.GetSessionHandler().GetAttribute("Name", id);
                if (!String.IsNullOrEmpty(filepath))
                {
                    m_GrabFileNameList.Add(filepath);
                }
                else
                {
                    // Outputs[i] exists because CreateStateData pads the network output list to at
                    // least m_no_inputs entries before this runs.
                    m_GrabFileNameList.Add(NetworkOutputConfiguration.Outputs[i].Id);
                }
                id = "RecordFileNameInput_" + i.ToString();
                filepath = SessionHandler.GetSessionHandler().GetAttribute("Name", id);
                if (!String.IsNullOrEmpty(filepath))
                {
                    m_RecordFileNameList.Add(filepath);
                }
                else
                {
                    m_RecordFileNameList.Add(NetworkOutputConfiguration.Outputs[i].Id);
                }
                id = "GrabInput_" + i.ToString();
                filepath = SessionHandler.GetSessionHandler().GetAttribute("Path", id);
                if (!String.IsNullOrEmpty(filepath))
                {
                    m_GrabPathList.Add(filepath);
                }
                else
                {
                    m_GrabPathList.Add(System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                }
                id = "RecordPathInput_" + i.ToString();
                filepath = SessionHandler.GetSessionHandler().GetAttribute("Path", id);
                if (!String.IsNullOrEmpty(filepath))
                {
                    m_RecordPathList.Add(filepath);
                }
                else
                {
                    m_RecordPathList.Add(System.Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
                }
            }
        }

        /// <summary>
        /// Creates each controller list only if it does not exist yet, so a second call adds
        /// nothing. Video and audio input controllers differ in their model type, and only the
        /// video ones receive SupportsHtmlSources. Output controllers for video and audio are built
        /// with identical flags.
        /// </summary>
        void InitExternalSourceControllers()
        {
            if (m_ExtInputVideoSourceControllerList == null)
            {
                m_ExtInputVideoSourceControllerList = new List<ExternalInputSourceController>();
                for (int i = 0; i < m_no_inputs; ++i)
                {
                    m_ExtInputVideoSourceControllerList.Add(new ExternalInputSourceController(this,
                                                                                              i,
                                                                                              "Video",
                                                                                              ExternalInputSourceController.ExtInModelType.eVideo,
                                                                                              true,
                                                                                              false,
                                                                                              false,
                                                                                              null,
                                                                                              false,
                                                                                              this.SupportsHtmlSources));
                }
            }
            if (m_ExtInputAudioSourceControllerList == null)
            {
                m_ExtInputAudioSourceControllerList = new List<ExternalInputSourceController>();
                for (int i = 0; i < m_no_inputs; ++i)
                {
                    m_ExtInputAudioSourceControllerList.Add(new ExternalInputSourceController(this,
                                                                                              i,
                                                                                              "Audio",
                                                                                              ExternalInputSourceController.ExtInModelType.eAudio,
                                                                                              true,
                                                                                              false,
                                                                                              false,
                                                                                              null,
                                                                                              false,
                                                                                              false));
                }
            }

            if (m_ExtOutputVideoSourceControllerList == null)
            {
                m_ExtOutputVideoSourceControllerList = new List<ExternalOutputSourceController>();
                for (int i = 0; i < m_no_inputs; ++i)
                {
                    m_ExtOutputVideoSourceControllerList.Add(new ExternalOutputSourceController(this,
                                                                                                i,
                                                                                                "Video",
                                                                                                ExternalOutputSourceController.ExtOutModelType.eVideo,
                                                                                                true,
                                                                                                true,
                                                                                                true,
                                                                                                ""));
                }
            }
            if (m_ExtOutputAudioSourceControllerList == null)
            {
                m_ExtOutputAudioSourceControllerList = new List<ExternalOutputSourceController>();
                for (int i = 0; i < m_no_inputs; ++i)
                {
                    m_ExtOutputAudioSourceControllerList.Add(new ExternalOutputSourceController(this,
                                                                                                i,
                                                                                                "Audio",
                                                                                                ExternalOutputSourceController.ExtOutModelType.eAudio,
                                                                                                true,
                                                                                                true,
                                                                                                true,
                                                                                                ""));
                }
            }

            if (m_ExternalOutputPhoneController == null)
            {
                m_ExternalOutputPhoneController = new ExternalOutputPhoneController(null);
            }

            if (m_ExternalInputAudioTimecodeController == null)
            {
                // The timecode audio input takes index m_no_switcher_inputs, which is one past the
                // last switcher input. Example: with 5 switcher inputs numbered 0 to 4, it gets
                // index 5.
                m_ExternalInputAudioTimecodeController = new ExternalInputSourceController(this, m_no_switcher_inputs, "Audio", ExternalInputSourceController.ExtInModelType.eAudio, false, false, false, null, false, false);
            }
        }

        /// <summary>
        /// Every alpha-matte source shares a single InputSettings instance named "ext.input"
        /// together with the combine-video configuration. The list is created only when it is null
        /// but is always appended to.
        /// </summary>
        void InitAlphaMatteSources()
        {
            if (m_AlphaMatteSourceInputList == null)
            {
                m_AlphaMatteSourceInputList = new List<AlphaMatteSourceInput>();
            }

            Framework.UI.Video.External.InputSettings settings = new Framework.UI.Video.External.InputSettings("ext.input");
            for (int i = 0; i < m_no_inputs; ++i)
            {
                m_AlphaMatteSourceInputList.Add(new AlphaMatteSourceInput(this, i, settings, m_CombineVideoConfiguration));
            }
        }

        /// <summary>
        /// Turns the launcher's video and audio settings into switcher and audio properties,
        /// registers directories, and initializes session and user state. The session handler has
        /// to be initialized here because InitGrabPaths, which runs later, reads session
        /// attributes.
        /// </summary>
        private void CreateSettings()
        {
            int fpsn = m_LauncherConfiguration.VideoSettings.FrameRate.N;
            int fpsd = m_LauncherConfiguration.VideoSettings.FrameRate.D;
            int xres = m_LauncherConfiguration.VideoSettings.XRes;
            int yres = m_LauncherConfiguration.VideoSettings.YRes;
            bool fields = m_LauncherConfiguration.VideoSettings.Fielded;

            bool colorCodingSMPTE = false;
            bool colorCodingREC709 = false;
            bool colorCodingREC2020 = false;

            int aspectX, aspectY;
            // Matrox is using 1.7777778 exactly, but DeckLink calculates 1.7777777, and then it fails.
            if (Math.Abs(m_LauncherConfiguration.VideoSettings.AspectRatio - 1.7777778f) <= 0.001f)
            {
                aspectX = 16;
                aspectY = 9;
            }
            else if (Math.Abs(m_LauncherConfiguration.VideoSettings.AspectRatio - 1.3333334f) <= 0.001f)
            {
                aspectX = 4;
                aspectY = 3;
            }
            else
            {
                aspectX = (int)(m_LauncherConfiguration.VideoSettings.AspectRatio * 100.0f + 0.5f);
                aspectY = 100;
            }

            // Any color coding other than the two handled cases leaves all three flags false.
            switch (m_LauncherConfiguration.VideoSettings.ColorCoding)
            {
                case Framework.UI.Video.Launcher.VideoSettings.eColorRec709:
                    colorCodingSMPTE = false;
                    colorCodingREC709 = true;
                    colorCodingREC2020 = true;
                    break;
                case Framework.UI.Video.Launcher.VideoSettings.eColorSMPTE:
                    colorCodingSMPTE = true;
                    colorCodingREC709 = false;
                    colorCodingREC2020 = false;
                    break;
            }

            int sampleRate = m_LauncherConfiguration.AudioSettings.SampleRate;
            // The channel count is also stored in m_no_channels as part of this assignment.
            int channels = m_no_channels = m_LauncherConfiguration.AudioSettings.NumChannels;

            Current.Properties["Session"] = m_LauncherConfiguration.SessionName;
            Current.Properties["SessionTag"] = m_LauncherConfiguration.SessionTag;

            // Directories whose tag maps to a virtual shortcut type are skipped. Every path under
            // any other tag is registered for that tag's type.
            foreach (Framework.UI.Video.Launcher.DirectoryPair dir in m_LauncherConfiguration.Directories)
            {
                DirectoryProperties.ShortcutType type = DirectoryProperties.GetShortcutType(dir.Tag);
                if (type == DirectoryProperties.ShortcutType.eShortcutVirtual)
                    continue;
                foreach (string path in dir.Paths)
                {
                    DirectoryProperties.SetProperties(type, path, "");
                }
            }

            // The user's Videos, Pictures and Music folders are always registered after the
            // launcher's directories, together with the pipe-separated name lists shown.
            DirectoryProperties.SetProperties(DirectoryProperties.ShortcutType.eShortcutVideo,
                                              Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                                              "Videos|Downloads");

            DirectoryProperties.SetProperties(DirectoryProperties.ShortcutType.eShortcutPictures,
                                              Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                                              "Pictures|Downloads");

            DirectoryProperties.SetProperties(DirectoryProperties.ShortcutType.eShortcutMusic,
                                              Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
                                              "Music|Downloads");

            DirectoryProperties.InvokeDirectoriesSet(this);

            // The session file lives in the first registered metadata directory, so the directory
            // registration above must finish first.
            SessionHandler.GetSessionHandler().InitSessionHandler(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.eShortcutMetadata));

            // The message appears only when default-session messages are enabled, the session-file
            // flags include eDefault, and they also include eUnrecoverable or eReInitialized.
            if ((EnableDefaultSessionMessage) && ((SessionHandler.SessionFileInfo & Components.UI.Config.SessionHandler.SessionFileInfoState.eDefault) == Components.UI.Config.SessionHandler.SessionFileInfoState.eDefault))
            {
                if (((SessionHandler.SessionFileInfo & Components.UI.Config.SessionHandler.SessionFileInfoState.eUnrecoverable) == Components.UI.Config.SessionHandler.SessionFileInfoState.eUnrecoverable) ||
                    ((SessionHandler.SessionFileInfo & Components.UI.Config.SessionHandler.SessionFileInfoState.eReInitialized) == Components.UI.Config.SessionHandler.SessionFileInfoState.eReInitialized))
                {
                    NotificationSystem.Instance.AddMessage("Unrecoverable session; a new default session has been created.", PriorityLevel.eLevelKeepAlwaysOpen, false, false);
                }
            }

            UserHandler.GetUserHandler().InitUserHandler();

            SwitcherProperties.SetProperties(fpsn, fpsd, xres, yres, fields, aspectX, aspectY, 0, colorCodingSMPTE, colorCodingREC709, colorCodingREC2020);
            AudioProperties.SetProperties(sampleRate, channels);

            InitConfigFiles();
        }

        /// <summary>
        /// Creates each state-data model only when it is null, then pads its lists inside a change
        /// block until ChangedAndSync succeeds. Lists only grow and are never trimmed. Network
        /// outputs, recorders, alpha compose and playback are sized to m_no_inputs. VU meters,
        /// audio control, switcher input settings, input priority and auto color are sized to
        /// m_no_switcher_inputs, and combine video to m_no_inputs + 8.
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
                using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_NetworkOutputConfiguration))
                {
                    do
                    {
                        while (m_NetworkOutputConfiguration.Outputs.Count < m_no_inputs)
                        {
                            m_NetworkOutputConfiguration.AddDefaultItemToList("Outputs");
                        }
                        for (int i = 0; i < m_NetworkOutputConfiguration.Outputs.Count; ++i)
                        {
                            Framework.UI.Video.Network.Output.Output o = m_NetworkOutputConfiguration.Outputs[i];
                            // Only empty ids are filled, and ids already present are kept. Without
                            // SMPTE 2110 support, outputs get "Chan 1", "Chan 2", and so on. With
                            // it, the first NumNdiOutputs entries get "IN" numbers and the rest
                            // restart at "OUT 1". Example: 4 outputs with 2 NDI outputs gives IN
                            // 1, IN 2, OUT 1, OUT 2.
                            if (string.IsNullOrEmpty(o.Id) && !this.SupportsSmpte2110)
                            {
                                o.Id = String.Format("Chan {0}", i + 1);
                            }
                            else if (string.IsNullOrEmpty(o.Id))
                            {
                                o.Id = (i < NumNdiOutputs) ? String.Format("IN {0}", i + 1) : String.Format("OUT {0}", i - NumNdiOutputs + 1);
                            }
                        }
                    }
                    while (!m_NetworkOutputConfiguration.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_NetworkInputRecordFeedback == null)
            {
                m_NetworkInputRecordFeedback = new Framework.UI.Video.Network.Input.Record();
                using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_NetworkInputRecordFeedback))
                {
                    do
                    {
                        while (m_NetworkInputRecordFeedback.Recorders.Count < m_no_inputs)
                        {
                            m_NetworkInputRecordFeedback.AddDefaultItemToList("Recorders");
                        }
                    }
                    while (!m_NetworkInputRecordFeedback.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_VUMeterSettings == null)
            {
                m_VUMeterSettings = new Framework.UI.Video.AudioMixer.VuMeters("AudioMixer.vu_meters_raw");
                using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_VUMeterSettings))
                {
                    do
                    {
                        while (m_VUMeterSettings.Input.Count < m_no_switcher_inputs)
                        {
                            m_VUMeterSettings.AddDefaultItemToList("Input");
                        }
                        foreach (Framework.UI.Video.AudioMixer.VuLevel vulevel in m_VUMeterSettings.Input)
                        {
                            // Each input's level list is padded with 0.0 up to the launcher's
                            // channel count, or up to 8 if there is no launcher configuration.
                            while (vulevel.Level.Count < (m_LauncherConfiguration != null ? m_LauncherConfiguration.AudioSettings.NumChannels : 8))
                            {
                                vulevel.Level.Add(0.0f);
                            }
                        }
                    }
                    while (!m_VUMeterSettings.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_AudioControlConfiguration == null)
            {
                m_AudioControlConfiguration = new Framework.UI.Video.AudioControl.Configuration("AudioControl.configuration");
                using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_AudioControlConfiguration))
                {
                    do
                    {
                        while (m_AudioControlConfiguration.Input.Count < m_no_switcher_inputs)
                        {
                            m_AudioControlConfiguration.AddDefaultItemToList("Input");
                        }
                    }
                    while (!m_AudioControlConfiguration.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_CombineVideoConfiguration == null)
            {
                m_CombineVideoConfiguration = new Framework.UI.Video.CombineVideo.Configuration("CombineVideo.configuration");
                using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_CombineVideoConfiguration))
                {
                    do
                    {
                        // Combine video holds eight more input entries than there are physical
                        // inputs.
                        while (m_CombineVideoConfiguration.Inputs.Count < m_no_inputs + 8)
                        {
                            m_CombineVideoConfiguration.AddDefaultItemToList("Inputs");
                        }
                    }
                    while (!m_CombineVideoConfiguration.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_AlphaComposeConfiguration == null)
            {
                m_AlphaComposeConfiguration = new Framework.UI.Video.AlphaCompose.Configuration("AlphaCompose.configuration");
                using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_AlphaComposeConfiguration))
                {
                    do
                    {
                        while (m_AlphaComposeConfiguration.Inputs.Count < m_no_inputs)
                        {
                            m_AlphaComposeConfiguration.AddDefaultItemToList("Inputs");
                            // Each newly added alpha-compose input gets its own list index as its
                            // buffer index. Example: the third entry added gets BufferInd 2.
                            Framework.UI.Video.AlphaCompose.Input lastAlphaInput = m_AlphaComposeConfiguration.Inputs[m_AlphaComposeConfiguration.Inputs.Count - 1];
                            if (lastAlphaInput != null)
                            {
                                lastAlphaInput.BufferInd = m_AlphaComposeConfiguration.Inputs.Count - 1;
                            }
                        }
                    }
                    while (!m_AlphaComposeConfiguration.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_SwitcherInputSettings == null)
            {
                m_SwitcherInputSettings = new Framework.UI.Video.CombInputSettings("Switcher.input_settings", "Switcher.input_settings.UI");
                using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_SwitcherInputSettings))
                {
                    do
                    {
                        while (m_SwitcherInputSettings.PhysicalInputs.Count < m_no_switcher_inputs)
                        {
                            this.SwitcherInputSettings.AddDefaultItemToList("PhysicalInputs");
                        }
                    }
                    while (!m_SwitcherInputSettings.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_SwitcherInputPriority == null)
            {
                m_SwitcherInputPriority = new Framework.UI.Video.Switcher.InputPriority.InputPriority("Switcher.input_priority");
                using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_SwitcherInputPriority))
                {
                    do
                    {
                        while (m_SwitcherInputPriority.Inputs.Count < m_no_switcher_inputs)
                        {
                            m_SwitcherInputPriority.AddDefaultItemToList("Inputs");
                        }
                    }
                    while (!m_SwitcherInputPriority.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_NetworkSnapshotSettings == null)
            {
                m_NetworkSnapshotSettings = new Framework.UI.Video.Network.SnapshotSettings();
            }
            if (m_AutoColorSettings == null)
            {
                m_AutoColorSettings = new Framework.UI.Video.AutoColor.Configuration("AutoColor.configuration");
                using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_AutoColorSettings))
                {
                    do
                    {
                        while (this.AutoColorSettings.InputTypes.Count < m_no_switcher_inputs)
                        {
                            this.AutoColorSettings.AddDefaultItemToList("InputTypes");
                        }

                        while (this.AutoColorSettings.InputConfigs.Count < m_no_switcher_inputs)
                        {
                            this.AutoColorSettings.AddDefaultItemToList("InputConfigs");
                        }
                    }
                    while (!m_AutoColorSettings.Owner.ChangedAndSync(changeBlock));
                }
            }
            // This loop indexes PhysicalInputs and InputConfigs by channel, so both lists must
            // already hold at least m_no_inputs entries, which the blocks above ensure when they
            // create them.
            for (int i = 0; i < m_no_inputs; ++i)
            {
                // These subscriptions are added on every call, including calls where the models
                // already existed.
                this.SwitcherInputSettings.PhysicalInputs[i].Procamp.IsColorPickingChanged += OnProcampIsColorPickingChanged;
                this.AutoColorSettings.InputConfigs[i].IsColorPickingChanged += OnAutoColorIsColorPickingChanged;
            }
            if (m_PlaybackSettings == null)
            {
                m_PlaybackSettings = new Framework.UI.Video.Playback.Configuration("Playback.configuration");
                using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_PlaybackSettings))
                {
                    do
                    {
                        while (m_PlaybackSettings.Players.Count < m_no_inputs)
                        {
                            m_PlaybackSettings.AddDefaultItemToList("Players");
                        }
                    }
                    while (!m_PlaybackSettings.Owner.ChangedAndSync(changeBlock));
                }
            }
            if (m_ExtInputSettings == null)
            {
                m_ExtInputSettings = new Framework.UI.Video.External.InputSettings("ext.input");
            }
            if (m_ExtOutputSettings == null)
            {
                m_ExtOutputSettings = new Framework.UI.Video.External.OutputSettings("ext.output");
            }
        }
        /// <summary>
        /// Copies an auto-color config's color-picking flag to the procamp of the switcher input at
        /// the same index. The bounds check skips configs that have no matching physical input.
        /// </summary>
        void OnAutoColorIsColorPickingChanged(object sender, EventArgs e)
        {
            Framework.UI.Video.AutoColor.InputAutoColorConfig inputAutoColorConfig = sender as Framework.UI.Video.AutoColor.InputAutoColorConfig;
            if (inputAutoColorConfig != null)
            {
                foreach (Framework.UI.Video.AutoColor.InputAutoColorConfig input in this.AutoColorSettings.InputConfigs)
                {
                    if (input == inputAutoColorConfig)
                    {
                        // found it - update switcher input
                        int autoColorInputIndex = this.AutoColorSettings.InputConfigs.IndexOf(input);
                        if (autoColorInputIndex >= 0 && autoColorInputIndex < this.SwitcherInputSettings.PhysicalInputs.Count)
                        {
                            this.SwitcherInputSettings.PhysicalInputs[autoColorInputIndex].Procamp.IsColorPicking = input.IsColorPicking;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirror of the handler above: copies a switcher procamp's color-picking flag to the
        /// auto-color config at the same index, which keeps both sides in step whichever one the
        /// user changes.
        /// </summary>
        void OnProcampIsColorPickingChanged(object sender, EventArgs e)
        {
            Framework.UI.Video.Procamp procamp = sender as Framework.UI.Video.Procamp;
            if (procamp != null)
            {
                foreach (Framework.UI.Video.PhysicalInput input in this.SwitcherInputSettings.PhysicalInputs)
                {
                    if (input.Procamp == procamp)
                    {
                        int switcherInputIndex = this.SwitcherInputSettings.PhysicalInputs.IndexOf(input);
                        if (switcherInputIndex >= 0 && switcherInputIndex < this.AutoColorSettings.InputConfigs.Count)
                        {
                            this.AutoColorSettings.InputConfigs[switcherInputIndex].IsColorPicking = input.Procamp.IsColorPicking;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Logs the exception text, stack trace, message and any inner message through the
        /// framework debug output. It then sets Handled to true, so the dispatcher keeps running
        /// and a UI-thread exception does not end the application.
        /// </summary>
        private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Utilities.FrameworkDebugOutput("Unhandled Exception: " + e.Exception.ToString());
            Utilities.FrameworkDebugOutput("Stack Trace: " + e.Exception.StackTrace);
            Utilities.FrameworkDebugOutput("Message: " + e.Exception.Message);
            if (e.Exception.InnerException != null && e.Exception.InnerException.Message != null)
            {
                Utilities.FrameworkDebugOutput("Inner Exception Message: " + e.Exception.InnerException.Message);
            }
            e.Handled = true;
        }
    }
}
