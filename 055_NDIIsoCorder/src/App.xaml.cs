using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.RemoteCapture;
using FrameWork.Versions.Base.CLR;
using Framework.UI.Video;

namespace NDIIsoCorder
{
    /// <summary>
    /// The IsoCorder application: records each NDI input to its own file. It starts from the
    /// launcher's parameters (&lt;parameters&gt;&lt;input type="command" name=.../&gt;&lt;settings
    /// no_inputs="16"/&gt;&lt;/parameters&gt;, 16 or 2 inputs), shows the licence agreements, and
    /// opens the main window once the launcher has configured the session.
    /// </summary>
    public partial class App : RemoteCaptureApp
    {
        /// <summary>
        /// The program's start on Windows: the command line holds the launcher's parameters.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            m_StartupParams = string.Join(" ", args);
            AppLaunch();
        }

        /// <summary>
        /// The start through the application launcher (063's DLL launcher): runs the application on
        /// its own STA thread and returns when it ends.
        /// </summary>
        public static void zennonia_launch(string param)
        {
            m_StartupParams = param;
            Thread thread_main = new Thread(AppLaunch);
            thread_main.SetApartmentState(ApartmentState.STA);
            thread_main.Name = "UI.MainThread";
            thread_main.Start();
            thread_main.Join();
        }

        public static void AppLaunch()
        {
            App app = new App();
            // The main window opens only once the launcher has configured the session, so the
            // application must not end while no window is open.
            app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            app.InitializeComponent();

            if (!ms_AbortingStartup)
            {
                app.Run();
            }
        }

        private App()
        {
            m_window = null;
            m_Controllers = new Controllers();
        }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            if (!CheckSingletonProcess())
            {
                ms_AbortingStartup = true;
            }

            HandleEULAsOnStartup(ProductCategory.NDI, FrameWork.Versions.Base.CLR.ProductType.NDIRec);

            if (ms_AbortingStartup)
            {
                Controllers.Launcher.TriggerConfigured();
                Controllers.Launcher.Closing();
                Shutdown();
                return;
            }

            ReadStartupParams();
            m_no_switcher_inputs = m_no_inputs;
            m_TeeConfig = new Components.UI.VideoControls.TeeConfig();

            Controllers.Launcher.Configured += OnLauncherConfigured;
            if (Controllers.Launcher.IsConfigured)
            {
                OpenWindow();
            }
        }

        /// <summary>
        /// The command server's name and the number of inputs; unreadable parameters keep the
        /// defaults.
        /// </summary>
        private void ReadStartupParams()
        {
            XElement parameters;
            try
            {
                parameters = XElement.Parse(m_StartupParams);
            }
            catch (Exception)
            {
                return;
            }

            foreach (XElement element in parameters.Elements())
            {
                if (element.Name.LocalName == "input" && (string)element.Attribute("type") == "command" && element.Attribute("name") != null)
                {
                    svr_name_input_command = (string)element.Attribute("name");
                }
                else if (element.Name.LocalName == "settings" && element.Attribute("no_inputs") != null)
                {
                    m_no_inputs = Convert.ToInt32((string)element.Attribute("no_inputs"));
                }
            }
        }

        private void OnExiting(object sender, ExitEventArgs e)
        {
            Components.UI.Shortcuts.Shortcuts.GetShortcuts()?.Shutdown();

            if (SessionHandler.GetSessionHandler().IsInitialized())
            {
                SessionHandler.GetSessionHandler().TriggerSaveForExit();
            }
            UserHandler.GetUserHandler().TriggerSaveForExit();
        }

        private void OnLauncherConfigured(object sender, EventArgs e)
        {
            OpenWindow();
        }

        private void OpenWindow()
        {
            if (m_window != null)
            {
                return;
            }

            CreateStateData();
            CreateSettings();
            InitExternalSourceControllers();
            InitGrabPaths();
            InitTimecodeController();
            InitHardwareOutputResponseServer();
            InitHtmlResponseServer(false);
            InitPlaybackControllers();

            Controllers.Launcher.TriggerConfigured();

            m_IsoProductType = IsoProductType.IsoCorder;

            m_window = new MainWindow(this);
            m_window.Closed += (s, args) => Shutdown();
            m_window.Show();
        }

        /// <summary>
        /// The session's format, folders, session and user stores, and the configuration files that
        /// the launcher names.
        /// </summary>
        private void CreateSettings()
        {
            Framework.UI.Video.Launcher.Configuration launcher = m_LauncherConfiguration;

            Current.Properties["Session"] = launcher.SessionName;
            Current.Properties["SessionTag"] = launcher.SessionTag;

            var directories = new XElement("directories");
            foreach (Framework.UI.Video.Launcher.DirectoryPair pair in launcher.Directories)
            {
                foreach (string path in pair.Paths)
                {
                    directories.Add(new XElement("dir", new XAttribute("tag", pair.Tag ?? string.Empty), new XAttribute("path", path)));
                }
            }
            new ConfigParser(ProductName, launcher.SessionName, DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Sessions)).Parse(directories, false);

            SessionHandler.GetSessionHandler().InitSessionHandler(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Sessions));
            UserHandler.GetUserHandler().InitUserHandler();

            SwitcherProperties.XRes = launcher.VideoSettings.XRes;
            SwitcherProperties.YRes = launcher.VideoSettings.YRes;
            SwitcherProperties.FramerateNumerator = launcher.VideoSettings.FrameRate.N;
            SwitcherProperties.FramerateDenominator = launcher.VideoSettings.FrameRate.D;
            SwitcherProperties.Interlaced = launcher.VideoSettings.Fielded;
            SwitcherProperties.AspectRatioX = (int)Math.Round(launcher.VideoSettings.AspectRatio * 1000);
            SwitcherProperties.AspectRatioY = 1000;
            SwitcherProperties.PropertiesSet = true;

            m_no_channels = launcher.AudioSettings.NumChannels;
            AudioProperties.SetProperties(launcher.AudioSettings.SampleRate, m_no_channels);

            InitConfigFiles();
        }

        /// <summary>
        /// The engine's shared settings, each sized to the inputs; the lists are only ever padded.
        /// </summary>
        private void CreateStateData()
        {
            if (m_LauncherConfiguration == null)
                m_LauncherConfiguration = new Framework.UI.Video.Launcher.Configuration("Launcher.configuration");
            if (m_SwitcherDisplaySettings == null)
                m_SwitcherDisplaySettings = new Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings("Switcher.display_settings", "Switcher.display_settings.UI");

            if (m_NetworkOutputConfiguration == null)
            {
                m_NetworkOutputConfiguration = new Framework.UI.Video.Network.Output.Configuration("Network.Output.configuration");
                Pad(m_NetworkOutputConfiguration, "Outputs", () => m_NetworkOutputConfiguration.Outputs.Count, m_no_inputs, () =>
                {
                    for (int i = 0; i < m_no_inputs; ++i)
                    {
                        if (string.IsNullOrEmpty(m_NetworkOutputConfiguration.Outputs[i].Id))
                        {
                            m_NetworkOutputConfiguration.Outputs[i].Id = string.Format("Input {0}", i + 1);
                        }
                    }
                });
            }
            if (m_RecordConfiguration == null)
            {
                m_RecordConfiguration = new Framework.UI.Video.Network.Output.Record("Network.Output.record");
                Pad(m_RecordConfiguration, "Recorders", () => m_RecordConfiguration.Recorders.Count, m_no_inputs, null);
            }
            if (m_VUMeterSettings == null)
            {
                m_VUMeterSettings = new Framework.UI.Video.AudioMixer.VuMeters("AudioMixer.vu_meters_raw");
                Pad(m_VUMeterSettings, "Input", () => m_VUMeterSettings.Input.Count, m_no_inputs, null);
            }
            if (m_AudioControlConfiguration == null)
            {
                m_AudioControlConfiguration = new Framework.UI.Video.AudioControl.Configuration("AudioControl.configuration");
                Pad(m_AudioControlConfiguration, "Input", () => m_AudioControlConfiguration.Input.Count, m_no_inputs, null);
            }
            if (m_CombineVideoConfiguration == null)
            {
                m_CombineVideoConfiguration = new Framework.UI.Video.CombineVideo.Configuration("CombineVideo.configuration");
                Pad(m_CombineVideoConfiguration, "Inputs", () => m_CombineVideoConfiguration.Inputs.Count, m_no_inputs, null);
            }
            if (m_SwitcherInputSettings == null)
            {
                m_SwitcherInputSettings = new Framework.UI.Video.CombInputSettings("Switcher.input_settings", "Switcher.input_settings.UI");
                Pad(m_SwitcherInputSettings, "PhysicalInputs", () => m_SwitcherInputSettings.PhysicalInputs.Count, m_no_inputs, null);
            }
            if (m_SwitcherInputPriority == null)
            {
                m_SwitcherInputPriority = new Framework.UI.Video.Switcher.InputPriority.InputPriority("Switcher.input_priority");
                Pad(m_SwitcherInputPriority, "Inputs", () => m_SwitcherInputPriority.Inputs.Count, m_no_inputs, null);
            }
            if (m_NetworkSnapshotSettings == null)
                m_NetworkSnapshotSettings = new Framework.UI.Video.Network.SnapshotSettings();
            if (m_AutoColorSettings == null)
            {
                m_AutoColorSettings = new Framework.UI.Video.AutoColor.Configuration("AutoColor.configuration");
                Pad(m_AutoColorSettings, "InputTypes", () => m_AutoColorSettings.InputTypes.Count, m_no_inputs, null);
            }
            if (m_PlaybackSettings == null)
            {
                m_PlaybackSettings = new Framework.UI.Video.Playback.Configuration("Playback.configuration");
                Pad(m_PlaybackSettings, "Players", () => m_PlaybackSettings.Players.Count, m_no_inputs, null);
            }
        }

        /// <summary>
        /// Pads a settings list to the count (then runs the extra edit) inside a change block,
        /// repeated until the engine takes the change.
        /// </summary>
        private static void Pad(RootViewModel settings, string listName, Func<int> count, int wanted, Action edit)
        {
            using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(settings))
            {
                do
                {
                    while (count() < wanted)
                    {
                        settings.AddDefaultItemToList(listName, null);
                    }
                    edit?.Invoke();
                }
                while (!settings.Owner.ChangedAndSync(change));
            }
        }

        /// <summary>
        /// One video and one audio source controller per input, and the output controllers that
        /// the input view models take.
        /// </summary>
        private void InitExternalSourceControllers()
        {
            m_ExtInputVideoSourceControllerList = new List<ExternalInputSourceController>();
            m_ExtInputAudioSourceControllerList = new List<ExternalInputSourceController>();
            m_ExtOutputVideoSourceControllerList = new List<ExternalOutputSourceController>();
            m_ExtOutputAudioSourceControllerList = new List<ExternalOutputSourceController>();

            for (int i = 0; i < m_no_inputs; ++i)
            {
                m_ExtInputVideoSourceControllerList.Add(new ExternalInputSourceController(this, i, "Video", ExternalInputSourceController.ExtInModelType.Video, true, false, false, null, false, false));
                m_ExtInputAudioSourceControllerList.Add(new ExternalInputSourceController(this, i, "Audio", ExternalInputSourceController.ExtInModelType.Audio, true, false, false, null, false, false));
                m_ExtOutputVideoSourceControllerList.Add(new ExternalOutputSourceController(this, i, "Video", ExternalOutputSourceController.ExtOutModelType.Video, true, true, true, ""));
                m_ExtOutputAudioSourceControllerList.Add(new ExternalOutputSourceController(this, i, "Audio", ExternalOutputSourceController.ExtOutModelType.Audio, false, false, false, ""));
            }
        }

        /// <summary>
        /// Each input's grab and record folder and file name, as the main window saved them in the
        /// session on exit; the pictures and videos folders and the input's name otherwise.
        /// </summary>
        private void InitGrabPaths()
        {
            m_GrabPathList = new List<string>();
            m_RecordPathList = new List<string>();
            m_GrabFileNameList = new List<string>();
            m_RecordFileNameList = new List<string>();

            SessionHandler session = SessionHandler.GetSessionHandler();
            for (int i = 0; i < m_no_inputs; ++i)
            {
                string name = NetworkOutputConfiguration.Outputs[i].Id;
                m_GrabFileNameList.Add(ValueOr(session.GetAttribute("Name", "GrabFileNameInput_" + i), name));
                m_RecordFileNameList.Add(ValueOr(session.GetAttribute("Name", "RecordFileNameInput_" + i), name));
                m_GrabPathList.Add(ValueOr(session.GetAttribute("Path", "GrabInput_" + i), Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)));
                m_RecordPathList.Add(ValueOr(session.GetAttribute("Path", "RecordPathInput_" + i), Environment.GetFolderPath(Environment.SpecialFolder.MyVideos)));
            }
        }

        private static string ValueOr(string value, string fallback)
        {
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
