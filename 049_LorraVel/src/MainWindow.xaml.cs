/*
 * Builds the main switcher window: the constructor takes an App and copies its settings, hardware
 * flags and product type into fields. It then runs a fixed sequence of initialisation steps, loads
 * the markup and subscribes to events from the app, its sub-settings and shared singletons. NC3
 * products get the extra network-share, KVM, external input/output, recorder and web-page wiring.
 * A bridge button lazily builds one BridgeWindow from the host's dependency-injection services,
 * binds its view models two-way to BridgeSettings and saves those settings whenever they change.
 * Dispose releases the bridge window, the page dictionary and the feedback queue.
 */
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Bridge.UI;
using Application.TORRALIX.Bridge.UI.ViewModels;
using Application.TORRALIX.Bridge.UI.Views;
using Application.TORRALIX.Common;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.RemoteCapture;
using Components.UI.Shortcuts;
using Components.UI.WindowedControls;
using FrameWork.Communication4.CLR;
using FrameWork.Data;
using static FrameWork.Data.WebServer.dictionary;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Video;
using Framework.UI.Video.WebServer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Xml.Linq;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using TextBox = System.Windows.Controls.TextBox;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Window = System.Windows.Window;
using App = LorraVel.App;
using SingleFaderControl = Components.UI.AudioMixer.SingleFaderControl;


namespace LorraVel
{
    public partial class MainWindow : RemoteCaptureWindow
    {
        private readonly List<SingleFaderControl> _faderControls = [];
        private bool m_IsInWindowMode;
        protected bool m_IsSourceManagerOpen = false;
        protected bool m_IsConnectorConfigPanelOpen = false;
        private readonly HashSet<Image> m_ImagesLoaded = new HashSet<Image>();
        private readonly List<card_channel_info> m_CardInputChannelInfoList = [];
        private readonly List<card_channel_info> m_CardOutputChannelInfoList = [];
        private XElement m_shortcut_states_xml;
        /// <summary>
        /// Starts as None.
        /// </summary>
        FormatType SelectedOutputFormatType = FormatType.None;

        private ShortcutStateConfiguration _shortcutStateConfiguration;

        /// <summary>
        /// Page-builder dictionary for all shortcuts
        /// </summary>
        PageDictionary m_shortcut_pgDic = new PageDictionary();

        /// <summary>
        /// Object to lock _ShortcutStatesFc4Queue.
        /// </summary>
        private readonly object _ShortcutStatesFc4Lock = new();

        /// <summary>
        /// Updated shortcut states pushed from Shortcuts instance feedback events
        /// </summary>
        BlockingCollection<FeedbackEventArgs> _ShortcutStatesFc4Queue = [];

        /// <summary>
        /// Genlock starts disabled with a zero offset, which are the defaults in place when
        /// LoadGenlockSettings runs from the constructor.
        /// </summary>
        private bool _GenlockEnabled = false;
        private ulong _GenlockOffset = 0;

        /// <summary>
        /// Stays empty unless the app reports a Deltacast or Matrox card, in which case the
        /// constructor appends a card suffix.
        /// </summary>
        private string _BuildMark = String.Empty;
        /// <summary>
        /// Readonly, so it can only be set in the constructor; it stays empty when no supported
        /// card is present.
        /// </summary>
        private readonly string _CardBrand = String.Empty;

        private string _WindowTitle = null;
        private int _numDeltacastInputs;
        private int _numDeltacastOutputs;

        private string m_ProcessToLaunchOnExit;
        /// <summary>
        /// Arguments default to an empty string rather than null.
        /// </summary>
        private string m_ExitProcessArgs = "";

        /// <summary>
        /// Calls that read named markup elements (AudioRoutingPane, AudioLevelsSubExpander,
        /// VgaContainer, Configuration_panel_popup, InputsContainer) all come after
        /// InitializeComponent, so that order has to be kept when steps are moved.
        /// </summary>
        public MainWindow(App app) : base()
        {
            m_App = app;
            // The shared SynchronizationControl configuration is assigned only if nothing has set
            // it yet, so an existing value is never replaced.
            if (m_App != null && m_App.NetworkOutputConfiguration != null && SynchronizationControl.NetworkOutputConfiguration == null)
                SynchronizationControl.NetworkOutputConfiguration = m_App?.NetworkOutputConfiguration;
            if(m_App != null)
            {
                m_SwitcherDisplaySettings = m_App.SwitcherDisplaySettings;
                if(m_SwitcherDisplaySettings != null)
                {
                    // ClearWindows runs only when the app supplies display settings.
                    ClearWindows();
                }
            }
            _WindowTitle = m_App.VerboseName;
            // With a Deltacast card the mark is " Mark D" and the brand "DELTACAST"; with only a
            // Matrox card they are " Mark M" and "Matrox".
            if (m_App.HasDeltacastOrMatroxCard)
            {
                // card type
                _BuildMark = m_App.HasDeltacastCard ? " Mark D" : " Mark M";
                _CardBrand = m_App.HasDeltacastCard ? "DELTACAST" : "Matrox";
            }
            LoadGenlockSettings();

            // Serialized settings are sized by the app's input count.
            m_SerializedSettings = new SerializedSettings(m_App.NumInputs);
            m_shortcutManager = new ShortcutManager(this);

            // The initialised handler is attached before any setup runs, and IsWindowInitialized
            // is set only at the end of this constructor.
            OnWindowInitializedEvent += OnMainWindowInitialized;

            InitTallyStates();

            SetupExtConfigViewModels();

            m_MachineInfo = new MachineInfo();

            HandlePopupActions();

            if (m_App.LorraVelProductType == LorraVelProductType.NC3)
            { 
                PopulateNetworkSharePaths();
                InitKvm();
            }
            InitializeComponent();
            if (m_App.SupportsAudioRouting)
            {
                ConfigureAudioRouting(AudioRoutingPane);
            }
            else
            {
                // FindResource throws when the key is missing; the empty catch then leaves the
                // expander with its default style instead of failing construction.
                try
                {
                    if (FindResource("HideLevelsSubHeadingStyle") is Style hideLevelsSubHeadingStyle)
                    {
                        AudioLevelsSubExpander.Style = hideLevelsSubHeadingStyle;
                    }
                } 
                catch(System.Exception)
                {
                }
            }

            // The timer fires OnMouseTimerTick on the UI thread every 2 seconds for the window's
            // lifetime, starting immediately.
            m_MouseTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(2)
            };

            m_MouseTimer.Tick += OnMouseTimerTick;
            m_MouseTimer.Start();

            Activated += OnMainWindowActivated;
            Deactivated += OnMainWindowDeactivated;

            // The VGA screen object is created whenever a secondary monitor is supported, but it
            // is placed in the visual tree only outside the designer.
            if (m_App.SupportSecondaryMonitor)
            {
                m_VgaScreen = new VGAScreen(this);

                if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                    VgaContainer.Children.Add(m_VgaScreen);
            }

            m_SetupConfigPopup = Configuration_panel_popup;
            
            InitWorkspaces();
            InitWorkspacesButtons();
            // InputsContainer is the primary container unless the full-frame setup below changes
            // it.
            m_PrimaryInputContainer = InputsContainer;	// set workspace 1 as primary by default then, if full frame,
            if (m_App.SupportsFullFramePreview)
            {
                InitFullFrameWorkspaces();
            }

            DisplayManager.DisplaySettingChanged += OnDisplaySettingsChanged;

            // Window mode is on only when the session attribute "dev_mode" equals "on"; a missing
            // or different value turns it off.
            SetWindowMode(SessionHandler.GetSessionHandler().GetAttribute("dev_mode") == "on");

            SetUpRecordFolders();

            SetMediaControllerMediaAddedEvents();

            // The external source setup and its DataChanged subscriptions are skipped when the
            // corresponding settings object is null.
            if (m_App.LorraVelProductType == LorraVelProductType.NC3)
            {
                if (m_App.ExtInputSettings != null)
                {
                    ConfigureExtInputSources();
                    ((RootViewModel)m_App.ExtInputSettings).DataChanged += OnExtInputSettingsDataChanged;
                }

                if(m_App.ExtOutputSettings != null)
                {
                    ConfigureExtOutputSources();
                    ((RootViewModel)m_App.ExtOutputSettings).DataChanged += OnExtOutputSettingsDataChanged;
                }

                if (CheckForVideoFormatConflicts())
                    NotificationSystem.Instance.AddMessage("One or more outputs have conflicting formats set. All outputs must be NTSC or PAL.", PriorityLevel.Normal4);
            }

            // These three handlers run for every product type, while the output-audio handler
            // below is NC3 only.
            HandleExtInputVideoSourceChanges();
            HandleExtInputAudioSourceChanges();
            HandleExtOutputVideoSourceChanges();

            if (m_App.LorraVelProductType == LorraVelProductType.NC3)
            {
                HandleExtOutputAudioSourceChanges();

                // For each NDI recorder with a model, recording changes are tracked. On a
                // Deltacast 12G card, CanRecord is false when the input controller at the same
                // index has an NDI source, and true otherwise. A recorder whose index is beyond
                // the controller list, or whose controller has no current source, keeps its
                // CanRecord unchanged.
                for (int i = 0; i < m_App.NDIRecorderList.Count; i++)
                {
                    if (m_App.NDIRecorderList[i].NDIRecordModel != null)
                    {
                        m_App.NDIRecorderList[i].NDIRecordModel.IsRecordingChanged += OnNDIRecorder_IsRecordingChanged;
                    }

                    if (m_App.HasDeltacast12GCard)
                    {
                        if (m_App.NDIRecorderList[i].NDIRecordModel != null && i < m_App.ExtInputVideoSourceControllerList.Count  && 
                            m_App.ExtInputVideoSourceControllerList[i].CurrentExternalSource != null)
                        {
                            if ((m_App.ExtInputVideoSourceControllerList[i].CurrentExternalSource as ExternalSourceModel).InputSourceType == InputSourceType.NDI)
                                m_App.NDIRecorderList[i].NDIRecordModel.CanRecord = false;
                            else
                                m_App.NDIRecorderList[i].NDIRecordModel.CanRecord = true;
                        }
                    }
                }

                UpdateNetworkOutputsConfigXMLtoWebPage();

                UpdateAudioMixerConfigXMLtoWebPage();

                // Every network output is watched so that property changes can refresh the
                // configuration sent to the web page.
                for (int i = 0; i < m_App.NetworkOutputConfiguration.Outputs.Count; i++)
                {
                    // when the "Name" field changes in the output full settings, update the config XML on the web
                    m_App.NetworkOutputConfiguration.Outputs[i].PropertyChanged += OnNetworkOutputIdPropertyChanged;
                }

                //Handle times that the user may drag the fader control
                //Handle when the user resets the audio levels to default state
                HandleFaderControlVolumeChanges();
            }
            
            // Shortcut states are pushed to the web page once here; later updates arrive through
            // the UpdateStateWebPage event.
            AddShortcutStatestoWebPage();
		    Shortcuts.GetShortcuts().UpdateStateWebPage += OnUpdateStateWebPage;

            // Added this so a change in sync settings can update the windows tallies
            if (m_App.SwitcherInputSettings != null && m_App.SwitcherInputSettings.SyncSetting != null && m_App.LorraVelProductType == LorraVelProductType.NC3)
                m_App.SwitcherInputSettings.SyncSetting.NDIGenlockFrameLockedChanged += OnNDIGenlockFrameLockedChanged;

            IsWindowInitialized = true;
        }

        private BridgeWindow _bridgePopup;

        /// <summary>
        /// Without bridge service support, the install dialog is shown modally and the
        /// configuration popup is closed. When the bridge window is absent or hidden and another
        /// bridge instance is already running, the method only adds a notification, at most one,
        /// and returns without opening the window.
        /// </summary>
        private void OnBridgeButtonClicked(object sender, RoutedEventArgs e)
        {
            if (!NDIApplication.CanRunExternalBridgeServices)
            {
                new InstallNDIToolsDialog().ShowDialog();
                SystemConfiguration_popup.IsOpen = false;
                return;
            }

            if (_bridgePopup is null || !_bridgePopup.IsVisible)
            {
                IsBridgeInstanceAlreadyRunning = IsNDIToolBridgeRunning(noFocus: false);
                if (IsBridgeInstanceAlreadyRunning)
                {
                    if (IsBridgeNotificationAlreadyCreated())
                    {
                        return;
                    }
                    CreateBridgeNotification(PriorityLevel.Normal6);
                    return;
                }
            }

            // The window is built once and reused on later clicks; services come from the
            // NDIApplication host.
            if (_bridgePopup is null)
            {
                var host = NDIApplication._Host;
                var services = host.Services;
                var logger       = services.GetService<ILogger<BridgeWindow>>();
                var launchService          = services.GetService<LaunchArgumentsService>();
                var bridgeSettings     = services.GetService<BridgeSettings>();
                var discoveryService = services.GetService<DiscoveryService>();

                _bridgePopup = new BridgeWindow(this,logger,launchService, bridgeSettings, discoveryService);

                LoadBridgeSettings(_bridgePopup, bridgeSettings);
                // Changes to the settings object or to its JoinModel both trigger a save.
                bridgeSettings.PropertyChanged += BridgeSettings_PropertyChanged;
                bridgeSettings.JoinModel.PropertyChanged += BridgeSettings_PropertyChanged;

            }

            SystemConfiguration_popup.IsOpen = false;

            // Topmost is set after Show so the reused or new window stays above the main window.
            _bridgePopup.Show();
            _bridgePopup.Topmost = true;
        }

        /// <summary>
        /// Join, Host and Local are handled in the same order: copy the model into the view model,
        /// copy the view model back to the model, bind the two both ways, then call AfterCopy.
        /// </summary>
        private static void LoadBridgeSettings(BridgeWindow window, BridgeSettings settings)
        {
            var viewModel = window.ViewModel;

            // Join
            
            settings.JoinModel.CopyTo(viewModel.JoinViewModel);

            viewModel.JoinViewModel.CopyTo(settings.JoinModel);
            viewModel.JoinViewModel.ReactiveBindTwoWay(settings.JoinModel);

            viewModel.JoinViewModel.AfterCopy();

            // Host
            
            settings.HostModel.CopyTo(viewModel.HostViewModel);

            viewModel.HostViewModel.CopyTo(settings.HostModel);
            viewModel.HostViewModel.ReactiveBindTwoWay(settings.HostModel);

            viewModel.HostViewModel.AfterCopy();

            // Local
            
            settings.LocalModel.CopyTo(viewModel.LocalViewModel);

            viewModel.LocalViewModel.CopyTo(settings.LocalModel);
            viewModel.LocalViewModel.ReactiveBindTwoWay(settings.LocalModel);

            viewModel.LocalViewModel.AfterCopy();
        }

        /// <summary>
        /// Any property change saves the whole BridgeSettings through ApplicationSettingsService;
        /// the sender and event arguments are not read.
        /// </summary>
        private void BridgeSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var host = NDIApplication._Host;
            var services = host.Services;
            var settingsManager = services.GetService<ApplicationSettingsService>();

            settingsManager.Save<BridgeSettings>();
        }

        /// <summary>
        /// Managed members are released only when disposing is true, and each is nulled so a
        /// repeated call skips it; the base Dispose is always called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if (_bridgePopup != null)
                {
                    _bridgePopup.Dispose();
                    _bridgePopup = null;
                }

                if (m_shortcut_pgDic!=null)
                {
                    m_shortcut_pgDic.Dispose();
                    m_shortcut_pgDic = null;
                }

                if (_ShortcutStatesFc4Queue!=null)
                {
                    _ShortcutStatesFc4Queue.Dispose();
                    _ShortcutStatesFc4Queue = null;
                }
            }

            base.Dispose(disposing);
        }

        public App LorraVelApp
        {
            get
            {
                // Returns null when m_App is not an LorraVel.App.
                return m_App as LorraVel.App;
            }
        }
    }
}
