/*
 * Builds and wires up the main switcher window. The constructor reads configuration from the App
 * object and picks a second monitor for the app desktop. It then creates the XAML tree, starts
 * timers and subscribes to settings, recorder, network output, overlay, genlock and shortcut
 * events. Most handlers marshal their work onto the UI dispatcher, where they reconfigure external
 * sources, push configuration XML to the web page or update the reference clock icon. Shortcut
 * feedback goes into a FIFO blocking queue that ShortcutStatesProcessor drains, and card-A genlock
 * changes are reapplied until ChangedAndSync reports success.
 */
using Framework.UI;
using Framework.UI.Graphics;
using Components.UI.Config;
using Components.UI.RemoteCapture;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.WebBrowser;
using Framework.UI.Video;
using Framework.UI.Video.Network;
using Framework.UI.Localization;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video.AlphaCompose;
using Framework.UI.Video.External;
using Framework.UI.Video.WebServer;
using FrameWork.Data.CLR;
using FrameWork.Versions.CLR;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Forms;
using Application = System.Windows.Application;
using System.Collections.Concurrent;
using Components.UI.Controls;
using Microsoft.Win32;
using Framework.Licensing;

using DpEventArgs = Components.UI.AudioMixer.DpEventArgs;
using SingleFaderControl = Components.UI.AudioMixer.SingleFaderControl;

namespace ZalroZa
{
    public partial class MainWindow
    {
        public bool DisplayAppReturnControls
        {
            // string.Compare is case-sensitive and a null setting compares below "true", so only
            // the exact text "true" enables the return controls; "True" or a missing setting gives
            // false.
            get { return string.Compare(Access.Setting("/features/enable_app_return"), "true") == 0; }
        }
        public bool IsZoomMeetingOpened
        {
            get => _isZoomMeetingOpened;
            set {
                // Skips the assignment when the value is unchanged; the setter raises no change
                // notification either way.
                if (_isZoomMeetingOpened == value) return;
                _isZoomMeetingOpened = value;
            }
        }

        /// <summary>
        /// Order matters: non-visual helpers and fields are set up before InitializeComponent, and
        /// anything that touches named XAML elements (AudioRoutingPane, VgaContainer,
        /// Configuration_panel_popup, InputsContainer) comes after it. Can_notify is held false
        /// from creation of the notification server until the very last line.
        /// </summary>
        public MainWindow(App app)
        {            
            m_App = app;
            // Copies the network output configuration only when the shared slot is still empty, so
            // a value set earlier is not replaced.
            if (m_App != null && m_App.NetworkOutputConfiguration != null && SynchronizationControl.NetworkOutputConfiguration == null)
            {
                SynchronizationControl.NetworkOutputConfiguration = m_App?.NetworkOutputConfiguration;
            }

            if (m_App != null)
            {
                m_SwitcherDisplaySettings = m_App.SwitcherDisplaySettings;
                if (m_SwitcherDisplaySettings != null)
                {
                    ClearWindows();
                }
            }

            _WindowTitle = m_App.VerboseName;
            
            // A bit of a hack here, set the build mark depending on the card being used.
            if (!m_App.SupportsSmpte2110)
            {
                // Build mark and card brand stay empty when SMPTE 2110 is supported or neither
                // card type is present; if both card checks could match, the first branch takes
                // precedence.
                if (m_App.HasDeltacastCard)
                {
                    _BuildMark = " Mark D";
                    _CardBrand = "DELTACAST";
                }
                else if (m_App.HasMatroxLE4Card || m_App.HasMatroxLE5Card)
                {
                    _BuildMark = " Mark M";
                    _CardBrand = "Matrox";
                }
            }
            
            LoadGenlockSettings();
            
            m_ExtIONotificationServer = new ExtIONotificationServer();
            // Kept off while the window is being built and switched on at the end of the
            // constructor.
            m_ExtIONotificationServer.Can_notify = false;
            m_ExtIONotificationServer.ExtIOGenlockFrameLockedChanged += OnExtIOGenlockChanged;
            // Sized from the app's input count.
            m_SerializedSettings = new SerializedSettings(m_App.NumInputs);

            m_shortcutManager = new ShortcutManager(this);
            OnWindowInitializedEvent += OnMainWindowInitialized;

            InitTallyStates();
            SetupExtConfigViewModels();
            m_MachineInfo = new MachineInfo();
            HandlePopupActions();
            
            PopulateNetworkSharePaths();
            InitKvm();
            
            if (m_App.EnableAppDesktop)
            {
                // Screen.AllScreens comes from Windows Forms. The second monitor must sit edge to
                // edge with the primary. A screen whose left X equals the primary width
                // (right-hand side) wins and stops the search. A screen whose |X| equals that
                // width (left-hand side) is taken only if nothing was chosen yet. Example: primary
                // 1920 wide, others at X=-1920 and X=1920, so X=1920 wins in either order. With no
                // match, _secondMonitor is not assigned.
                if (Screen.AllScreens.Count() > 1)
                {
                    List<Screen> allMonitors = new List<Screen>();
                    int primaryMonitorWidth = 0;
                    foreach (Screen screen in Screen.AllScreens)
                    {
                        if (screen.Primary)
                        {
                            _primaryMonitor = screen;
                            primaryMonitorWidth = screen.Bounds.Width;
                        }

                        allMonitors.Add(screen);
                    }

                    foreach (Screen screen in allMonitors)
                    {
                        if (!screen.Primary)
                        {
                            if (screen.Bounds.X == primaryMonitorWidth)
                            {
                                _secondMonitor = screen;
                                break;
                            }
                            else if (Math.Abs(screen.Bounds.X) == primaryMonitorWidth && _secondMonitor == null)
                            {
                                _secondMonitor = screen;
                            }
                        }
                    }
                }
                else
                {
                    // With a single monitor no monitor fields are set; the user only gets a
                    // notification.
                    NotificationSystem.Instance.AddMessage(Strings.AppDesktopRequiresSecondMonitor);
                }
            }     

            // Named XAML elements used below exist only after this call.
            InitializeComponent();

            if (m_App.SupportsAudioRouting)
            {
                ConfigureAudioRouting(AudioRoutingPane);
            }
            else
            {
                // FindResource throws if the style key is missing, so this resource must be
                // defined for non-routing builds.
                AudioLevelsSubExpander.Style = (Style)FindResource("HideLevelsSubHeadingStyle");
            }

            // The mouse timer runs every 2 s from construction onward.
            m_MouseTimer = new DispatcherTimer();
            m_MouseTimer.Interval = TimeSpan.FromSeconds(2);
            m_MouseTimer.Tick += OnMouseTimerTick;
            m_MouseTimer.Start();

            // Created but not started here; the overlay resolution handler starts it after
            // recording a pending resolution.
            m_OverlayResDebouceTimer = new DispatcherTimer();
            m_OverlayResDebouceTimer.Interval = TimeSpan.FromMilliseconds(200);
            m_OverlayResDebouceTimer.Tick += OnOverlayResDebounceTimerTick;

            Activated += OnMainWindowActivated;
            Deactivated += OnMainWindowDeactivated;

            if (m_App.SupportSecondaryMonitor)
            {
                m_VgaScreen = new VGAScreen(this);
                // In design mode the VGA screen is still created but kept out of the visual tree.
                if (DesignerProperties.GetIsInDesignMode(this) == false)
                {
                    VgaContainer.Children.Add(m_VgaScreen);
                }
            }

            m_SetupConfigPopup = Configuration_panel_popup;

            InitWorkspaces();
            InitWorkspacesButtons();

            m_PrimaryInputContainer = InputsContainer;

            if (m_App.SupportsFullFramePreview)
            {
                InitFullFrameWorkspaces();
            }

            DisplayManager.DisplaySettingChanged += OnDisplaySettingsChanged;

            // Developer mode is on only when the session attribute is exactly "on".
            SetWindowMode(SessionHandler.GetSessionHandler().GetAttribute("dev_mode") == "on");

            SetUpRecordFolders();
            SetMediaControllerMediaAddedEvents();

            if (m_App.ExtInputSettings != null)
            {
                ConfigureExtInputSources();
                m_App.ExtInputSettings.DataChanged += OnExtInputSettingsDataChanged;
            }

            if (m_App.ExtOutputSettings != null)
            {
                ConfigureExtOutputSources();
                m_App.ExtOutputSettings.DataChanged += OnExtOutputSettingsDataChanged;
            }
            
            // A format conflict only raises a notification; construction continues.
            if(CheckForVideoFormatConflicts())
            {
                NotificationSystem.Instance.AddMessage("One or more outputs have conflicting formats set. All outputs must be NTSC or PAL.", PriorityLevel.NORMAL);
            }

            HandleExtInputVideoSourceChanges();
            HandleExtInputAudioSourceChanges();
            HandleExtOutputVideoSourceChanges();
            HandleExtOutputAudioSourceChanges();

                        
            // For each NDI recorder, the controller at the same index in
            // ExtInputVideoSourceControllerList decides whether recording is allowed. The index is
            // bounds-checked, and CanRecord is only touched on 12G-card systems when that
            // controller has a current source.
            for (int i = 0; i < m_App.NDIRecorderList.Count; i++)
            {
                if (m_App.NDIRecorderList[i].NDIRecordModel != null)
                {
                    m_App.NDIRecorderList[i].NDIRecordModel.IsRecordingChanged += OnNDIRecorder_IsRecordingChanged;
                }

                // Turn off recording for NDI|HX3 source inputs - they are not supported.
                if (m_App.HasDeltacast12GCard && m_App.NDIRecorderList[i].NDIRecordModel != null && i < m_App.ExtInputVideoSourceControllerList.Count
                    && m_App.ExtInputVideoSourceControllerList[i].CurrentExternalSource != null)
                {
                    if ((m_App.ExtInputVideoSourceControllerList[i].CurrentExternalSource as ExternalSourceModel).InputSourceType == InputSourceType.NdiHx3)
                    {
                        m_App.NDIRecorderList[i].NDIRecordModel.CanRecord = false;
                    }
                    else
                    {
                        m_App.NDIRecorderList[i].NDIRecordModel.CanRecord = true;
                    }
                }
            }

            UpdateNetworkOutputsConfigXMLtoWebPage();
            UpdateAudioMixerConfigXMLtoWebPage();
            
            // The handler ignores every property except "Id".
            for (int i = 0; i < m_App.NetworkOutputConfiguration.Outputs.Count; i++)
            {
                m_App.NetworkOutputConfiguration.Outputs[i].PropertyChanged += OnNetworkOutputIdPropertyChanged;
            }

            // Each overlay input reports XRes/YRes changes to the debounce handler.
            for (int i = 0; i < AlphaComposeConfiguration.Inputs.Count; i++)
            {
                AlphaComposeConfiguration.Inputs[i].PropertyChanged += OnOverlayBackgroundResolutionPropertyChanged;
            }

            SetNetworkOutputCheckBoxes();
            SetNDIRecorderListData();

            HandleFaderControlVolumeChanges();

            AddShortcutStatestoWebPage();
            // Shortcut state feedback is only enqueued here; ShortcutStatesProcessor consumes it.
            Shortcuts.GetShortcuts().UpdateStateWebPage += OnUpdateStateWebPage;


            if (m_App.SwitcherInputSettings?.SyncSetting != null)
            {
                m_App.SwitcherInputSettings.SyncSetting.NDIGenlockFrameLockedChanged += OnNDIGenlockFrameLockedChanged;
            }

            if (SupportsFlowics)
            {
                ExtVideoSourceMenu.AddFlowicsSelected += ExtVideoSourceMenu_AddFlowicsSelected;
            }

            ndiVersionChecker.IsNdiToolsInstalledChanged += NdiVersionChecker_HasNdiToolsInstalledChanged;

            SetOutputAudioDestination();

            // Set last so the output settings handler's SDI check only runs for changes after
            // setup finished.
            IsWindowInitialized = true;
            m_ExtIONotificationServer.Can_notify = true;
        }

        /// <summary>
        /// Gives an audio destination to outputs whose video is explicitly NoneSourceModel and
        /// whose audio has no source. For such an output it takes the first source that is an
        /// external input and not a video source. If none matches, the audio source stays null. The
        /// video controller list is indexed with the audio list's index, so it must be at least as
        /// long.
        /// </summary>
        private void SetOutputAudioDestination()
        {
            for (int index = 0; index < m_App.ExtOutputAudioSourceControllerList.Count; index++)
            {
                if (m_App.ExtOutputAudioSourceControllerList[index].CurrentExternalSource == null &&
                    m_App.ExtOutputVideoSourceControllerList[index].CurrentExternalSource != null && 
                    m_App.ExtOutputVideoSourceControllerList[index].CurrentExternalSource is NoneSourceModel &&
                    m_App.ExtOutputAudioSourceControllerList[index].ExternalOutSources != null)
                {
                    ExternalSourceModel input =  m_App.ExtOutputAudioSourceControllerList[index].ExternalOutSources.Where(x => x.InputSourceType == InputSourceType.ExtInput && !x.IsVideoSource).FirstOrDefault();
                    if (input != null)
                    {
                        m_App.ExtOutputAudioSourceControllerList[index].CurrentExternalSource = input;
                    }
                }
            }
        }
        /// <summary>
        /// Updates the bridge button text and the NDI tools flag together so both reflect the same
        /// check result.
        /// </summary>
        private void NdiVersionChecker_HasNdiToolsInstalledChanged(object sender, bool hasNdiTools)
        {
            BridgeButtonText = hasNdiTools ? Strings.JoinNDIBridge : Strings.BridgeRequiresNdiTools;

            HasNdiToolsInstalled = hasNdiTools;
        }

        /// <summary>
        /// Opens a browser instance on the app's default URL, passing the maximum-resolution flag
        /// with a 3840x2160 size. The returned instance id is then registered as an HTML source on
        /// the chosen controller. A null args or controller does nothing.
        /// </summary>
        private void ExtVideoSourceMenu_AddFlowicsSelected(object sender, ExternalInputSourceControllerArgs args)
        {
            ExternalInputSourceController controller = args?.ExternalInputSourceController;

            if (controller == null)
            {
                return;
            }

            string flowicsUrl = m_App.FlowicsDefaultUrl;

            string instanceId = Controller.OpenWebBrowser(this, -1, flowicsUrl, 0, 0, false, true, true, m_App.FlowicsHasMaxResolution, 3840, 2160, false, false, false);

            controller.AddOrUpdateHtmlSource(instanceId, true, 0);
        }

        /// <summary>
        /// Four-input models get a 0* row, which collapses the record widget; all others get a 16*
        /// share of the grid.
        /// </summary>
        public GridLength RecordWidgetRowHeight
        {
            get
            {
                if (m_App.NumInputs == 4)
                {
                    return new GridLength(0, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(16, GridUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Releases the page dictionary and the shortcut feedback queue; nulling the fields makes a
        /// repeated call skip them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_shortcut_pgDic != null)
                {
                    m_shortcut_pgDic.Dispose();
                    m_shortcut_pgDic = null;
                }
                if (_ShortcutStatesFc4Queue != null)
                {
                    _ShortcutStatesFc4Queue.Dispose();
                    _ShortcutStatesFc4Queue = null;
                }
            }

            base.Dispose(disposing);
        }

        public App ZalroZaApp
        {
            get
            {
                // Returns null if m_App is not an App.
                return m_App as App;
            }
        }

        public bool SupportsFlowics
        {
            get
            {
                return m_App.SupportsFlowics;
            }
        }

        public bool SupportsFlowicsAsOverlay
        {
            get
            {
                return m_App.SupportsFlowicsAsOverlay;
            }
        }

        public Framework.UI.Video.AlphaCompose.Configuration AlphaComposeConfiguration
        {
            get
            {
                return m_App.AlphaComposeConfiguration;
            }
        }

        /// <summary>
        /// Debounces overlay resolution changes. Only buffers past the physical inputs count, the
        /// input must be enabled, the change must be XRes or YRes, and both sides must exceed 16.
        /// The newest size and a Unix-millisecond timestamp overwrite any pending entry for that
        /// buffer, then the 200 ms timer is started. Example: two resizes of buffer 5 in quick
        /// succession leave only the second size in the dictionary for the tick handler.
        /// </summary>
        private void OnOverlayBackgroundResolutionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is Framework.UI.Video.AlphaCompose.Input overlayInput))
            {
                return;
            }

            if (overlayInput.BufferInd >= m_App.SwitcherInputSettings.PhysicalInputs.Count)
            {
                if (overlayInput.Enabled)
                {
                    if (e.PropertyName.Equals("XRes") || e.PropertyName.Equals("YRes"))
                    {
                        if (overlayInput.XRes > 16 && overlayInput.YRes > 16)
                        {
                            m_OverlayDebounceDict[overlayInput.BufferInd] = new ResolutionDebounceInfo()
                            {
                                Time = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                                Xres = overlayInput.XRes,
                                Yres = overlayInput.YRes
                            };

                            m_OverlayResDebouceTimer.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the page regeneration on the UI thread. It regenerates once for each external input
        /// view model bound to this output, and never when the new Id is null or empty. Any
        /// exception is swallowed, so a failure leaves the web page XML as it was.
        /// </summary>
        private void OnNetworkOutputIdPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (!(sender is Framework.UI.Video.Network.Output.Output networkOutput) || e.PropertyName != "Id")
                {
                    return;
                }

                NetUtilities.InvokeIfNecessary(() =>
                {
                    for (var i = 0; i < m_ExternalInputViewModels.Count; i++)
                    {
                        // only update for this channel
                        if (!string.IsNullOrEmpty(networkOutput.Id) && networkOutput == m_ExternalInputViewModels[i].NetworkOutput)
                        {
                            UpdateNetworkOutputsConfigXMLtoWebPage();
                            UpdateAudioMixerConfigXMLtoWebPage();
                        }
                    }
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Wrapper around a dependency property; the value lives in the property system, not in a
        /// field.
        /// </summary>
        public double VerticalPositionCardA
        {
            get { return (double)GetValue(VerticalPositionCardAProperty); }
            set { SetValue(VerticalPositionCardAProperty, value); }
        }

        public double HorizontalPositionCardA
        {
            get { return (double)GetValue(HorizontalPositionCardAProperty); }
            set { SetValue(HorizontalPositionCardAProperty, value); }
        }

        /// <summary>
        /// Zeroes both positions, then writes genlock enabled, offset 0 and the delays to the
        /// output settings. The whole block is reapplied on each pass until ChangedAndSync(null)
        /// returns true.
        /// </summary>
        private void OnResetCardAPosition(object sender, RoutedEventArgs e)
        {
            VerticalPositionCardA = 0;
            HorizontalPositionCardA = 0;
            do
            {
                m_App.ExtOutputSettings.GenlockType.GenlockEnabled = true;
                m_App.ExtOutputSettings.GenlockType.GenlockOffset = 0;
                m_App.ExtOutputSettings.GenlockType.VerticalFrameDelay = VerticalPositionCardA;
                m_App.ExtOutputSettings.GenlockType.HorizontalFrameDelay = HorizontalPositionCardA;
            } while (!m_App.ExtOutputSettings.ChangedAndSync(null));
        }

        /// <summary>
        /// Static handler, so it reaches output settings through the static m_ExtOutputSettings
        /// rather than an instance. Values are rounded to two decimals (1.2345 becomes 1.23).
        /// Rounding an already-rounded value changes nothing, so reassigning settles. Positions are
        /// stored in the session XML with current-culture ToString, then pushed to the output
        /// settings with the same retry loop as the reset handler.
        /// </summary>
        private static void UpdateCardAPosition(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is MainWindow mainWindow))
            {
                return;
            }
            mainWindow.VerticalPositionCardA = Math.Round(mainWindow.VerticalPositionCardA, 2);
            mainWindow.HorizontalPositionCardA = Math.Round(mainWindow.HorizontalPositionCardA, 2);

            // do not set the GenlockEnabled and GenlockOffset
            XElement cardAGenlock = new XElement("card_a_genlock",
                new XAttribute("vert_pos", mainWindow.VerticalPositionCardA.ToString()),
                new XAttribute("horz_pos", mainWindow.HorizontalPositionCardA.ToString())
            );

            SessionHandler.GetSessionHandler().SetXmlElement(cardAGenlock, false);

            do
            {
                m_ExtOutputSettings.GenlockType.GenlockEnabled = true;
                m_ExtOutputSettings.GenlockType.GenlockOffset = 0;
                m_ExtOutputSettings.GenlockType.VerticalFrameDelay = mainWindow.VerticalPositionCardA;
                m_ExtOutputSettings.GenlockType.HorizontalFrameDelay = mainWindow.HorizontalPositionCardA;
            } while (!m_ExtOutputSettings.ChangedAndSync(null));
        }

        /// <summary>
        /// Read by the fader volume handler, where each list index becomes the "_gain_" suffix.
        /// </summary>
        private List<SingleFaderControl> _faderControls = new List<SingleFaderControl>();

        /// <summary>
        /// Runs asynchronously on the UI thread inside a change block on the switcher input
        /// settings. It repeats until the owner accepts the change with ChangedAndSync.
        /// FindResource throws if "TheClockUpdater" is absent; the type test only filters a
        /// resource of another type.
        /// </summary>
        private void OnNDIGenlockFrameLockedChanged(object sender, EventArgs e)
        {
            NetUtilities.BeginInvokeIfNecessary(() =>
            {
                using (var cb = new RootViewModel.ChangeBlock(m_App.SwitcherInputSettings))
                {
                    do
                    {
                        if (FindResource("TheClockUpdater") is TimeClient ntpEngine)
                        {
                            // Show NDI genlock detection in Reference Clock icon
                            ntpEngine.IsGenlockFrameLocked = m_App.SwitcherInputSettings.SyncSetting.NdiGenlockLocked;
                        }
                    } while (!m_App.SwitcherInputSettings.Owner.ChangedAndSync(cb));
                }
            });
        }

        /// <summary>
        /// Same clock icon update as the NDI path but without a change block or retry, reading lock
        /// state from the notification server.
        /// </summary>
        private void OnExtIOGenlockChanged(object sender, EventArgs e)
        {
            NetUtilities.BeginInvokeIfNecessary(() =>
            {
                if (FindResource("TheClockUpdater") is TimeClient ntpEngine)
                {
                    // Show genlock detection in Reference Clock icon
                    ntpEngine.IsGenlockFrameLocked = m_ExtIONotificationServer.IsGenlockFrameLocked;
                }
            });
        }

        private HashSet<Image> m_ImagesLoaded = new HashSet<Image>();

        private List<card_channel_info> m_CardInputChannelInfoList = new List<card_channel_info>();
        private List<card_channel_info> m_CardOutputChannelInfoList = new List<card_channel_info>();

        /// <summary>
        /// Disposed in Dispose; receives the "shortcut_states" page text.
        /// </summary>
        private PageDictionary m_shortcut_pgDic = new PageDictionary();

        private object _ShortcutStatesFc4Lock = new object();
        /// <summary>
        /// ConcurrentQueue backing keeps feedback in FIFO order. Producers may add from any thread,
        /// and the single consumer blocks on Take.
        /// </summary>
        private BlockingCollection<FeedbackEventArgs> _ShortcutStatesFc4Queue = new BlockingCollection<FeedbackEventArgs>(new ConcurrentQueue<FeedbackEventArgs>());

        private void OnUpdateStateWebPage(object sender, FeedbackEventArgs fargs)
        {
            _ShortcutStatesFc4Queue.Add(fargs);
        }

        /// <summary>
        /// True only when the product name equals SELROTO_CONNECT_TETRA.
        /// </summary>
        public bool IsLorraVelTetra => m_App.ProductName == SELROTO_CONNECT_TETRA;

        public bool SupportsSmpte2110_IsLorraVelTetra => theApp.SupportsSmpte2110 || IsLorraVelTetra;

        /// <summary>
        /// Updates the first element whose "name" attribute equals the shortcut name, using an
        /// ordinal comparison. Unnamed elements are skipped, and on duplicate names only the first
        /// is changed. The whole XML is republished as the "shortcut_states" page, and only when a
        /// value was set.
        /// </summary>
        private void OnShortcutStateChanged(object sender, FeedbackEventArgs e)
        {
            if (m_shortcut_states_xml == null)
                return;

            if (m_shortcut_pgDic == null)
                return;

            bool updated = false;

            foreach (var element in m_shortcut_states_xml.Elements())
            {
                string name = element.Attribute("name")?.Value;

                if (!string.IsNullOrEmpty(name))
                {
                    if (e.ShortcutName == name)
                    {
                        element.SetAttributeValue("value", e.Value);
                        updated = true;
                        break;
                    }
                }
            }

            if (updated)
            {
                m_shortcut_pgDic.UpdatePage("shortcut_states", m_shortcut_states_xml.ToString());
            }
        }

        /// <summary>
        /// Returns quietly when there is no application, no dispatcher or shutdown has begun.
        /// Otherwise the reconfiguration is queued asynchronously. On the Tetra product, once the
        /// window is initialized, the SDI check also runs for the controller at ChannelNum.
        /// </summary>
        private void OnExtOutputSettingsDataChanged(object sender, EventArgs e)
        {
            if (System.Windows.Application.Current == null)
                return;
            if (System.Windows.Application.Current.Dispatcher == null)
                return;
            if (System.Windows.Application.Current.Dispatcher.HasShutdownStarted)
                return;

            try
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ConfigureExtOutputSources();
                    if (m_IsWindowInitialized && m_App.ProductName == SELROTO_CONNECT_TETRA)
                    {
                        CheckOutputSDIViolations(m_App.ExtOutputVideoSourceControllerList[ChannelNum]);
                    }
                }));
            }
            catch(TaskCanceledException e1)
            {
                //catch when exists.
            }
        }

        /// <summary>
        /// Two passes. First, if this controller's source name contains "SDI Out", the number after
        /// "Alpha Ch" in its format names a 1-based output, which is set to None. Then every other
        /// output whose source contains "SDI Out ch" and whose alpha channel equals this output's
        /// 1-based number is set to None. Example: InputNum 0 with "Alpha Ch 3" clears index 2;
        /// another output showing "Alpha Ch 1" is also cleared, because 1 == 0 + 1.
        /// </summary>
        private void CheckOutputSDIViolations(ExternalOutputSourceController controller)
        {
            string strToFind = "SDI Out";
            int alphaChIndex = -1;
            int outNum = (controller == null) ? -1 : controller.InputNum;

            if (controller != null)
            {
                if (!controller.SelectedSourceDisplayName.Contains(strToFind, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                VideoOutput videoOutput = (VideoOutput)(controller.CurrentExternalSource as ExternalInputModel).CurrentVideoInput;
                string videoFormat = videoOutput.FormatNamesList[videoOutput.FormatNo];

                strToFind = "Alpha Ch";
                alphaChIndex = videoFormat.IndexOf(strToFind, StringComparison.OrdinalIgnoreCase);
                // A format without "Alpha Ch" yields -1 and skips the clearing below.
                int chNum = (alphaChIndex >= 0) ? ParseInt(videoFormat.Substring(alphaChIndex + strToFind.Length), 5) : -1;

                if (chNum > -1)
                {
                    m_App.ExtOutputVideoSourceControllerList[chNum-1].SetExtSourceToNone();
                }
            }

            strToFind = "SDI Out ch";

            foreach (var videoController in m_App.ExtOutputVideoSourceControllerList.Where(x =>  x.InputNum != outNum && (x.CurrentExternalSource as ExternalSourceModel).Name!= "None" && (x.CurrentExternalSource as ExternalSourceModel).Name.Contains(strToFind, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                VideoOutput videoOutput = (VideoOutput)(videoController.CurrentExternalSource as ExternalInputModel).CurrentVideoInput;
                string videoFormat = videoOutput.FormatNamesList[videoOutput.FormatNo];

                strToFind = "Alpha Ch";
                alphaChIndex = videoFormat.IndexOf(strToFind, StringComparison.OrdinalIgnoreCase);
                int chNum = (alphaChIndex >= 0) ? ParseInt(videoFormat.Substring(alphaChIndex + strToFind.Length), 5) : -1;

                if (chNum == outNum + 1)
                {
                    videoController.SetExtSourceToNone();
                }
            }
        }

        /// <summary>
        /// Same guards and asynchronous dispatch as the output handler, but without an SDI check.
        /// </summary>
        private void OnExtInputSettingsDataChanged(object sender, EventArgs e)
        {
            if (System.Windows.Application.Current == null)
                return;
            if (System.Windows.Application.Current.Dispatcher == null)
                return;
            if (System.Windows.Application.Current.Dispatcher.HasShutdownStarted)
                return;

            try
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ConfigureExtInputSources();
                }));
            }
            catch (TaskCanceledException e1)
            {
                //catch when exists.
            }
        }

        /// <summary>
        /// Input counterpart of the output check. The first test matches any source name containing
        /// "SDI", which is broader than the output's "SDI Out". The alpha channel from the format
        /// (1-based) forces that input to black. Then every other input whose "SDI In ch" source
        /// carries an alpha channel equal to this switcher input + 1 is forced to black as well.
        /// </summary>
        private void CheckInputSDIViolations(ExternalInputSourceController controller)
        {
            string strToFind = "SDI";
            int alphaChIndex = -1;
            int switcherIn = (controller == null) ? -1 : controller.SwitcherIn;
            int chNum = -1;

            if (controller != null)
            {
                if (!controller.SelectedSourceDisplayName.Contains(strToFind, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                Framework.UI.Video.External.Input videoInput = (Framework.UI.Video.External.Input)(controller.CurrentExternalSource as ExternalInputModel).CurrentVideoInput;
                string videoFormat = videoInput.FormatNamesList[videoInput.FormatNo];

                strToFind = "Alpha Ch";
                alphaChIndex = videoFormat.IndexOf(strToFind, StringComparison.OrdinalIgnoreCase);
                chNum = (alphaChIndex >= 0) ? ParseInt(videoFormat.Substring(alphaChIndex + strToFind.Length), 5) : -1;

                if (chNum > -1)
                {
                    m_App.ExtInputVideoSourceControllerList[chNum-1].ForceSetToBlack();
                }
            }

            strToFind = "SDI In ch";

            foreach (var videoController in m_App.ExtInputVideoSourceControllerList.Where(x => x.SwitcherIn != switcherIn && (x.CurrentExternalSource as ExternalSourceModel).Name!= "None" && (x.CurrentExternalSource as ExternalSourceModel).Name.Contains(strToFind, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                Framework.UI.Video.External.Input videoInput = (Framework.UI.Video.External.Input)(videoController.CurrentExternalSource as ExternalInputModel).CurrentVideoInput;
                string videoFormat = videoInput.FormatNamesList[videoInput.FormatNo];

                strToFind = "Alpha Ch";
                alphaChIndex = videoFormat.IndexOf(strToFind, StringComparison.OrdinalIgnoreCase);
                chNum = (alphaChIndex >= 0) ? ParseInt(videoFormat.Substring(alphaChIndex + strToFind.Length), 5) : -1;


                if (chNum == (switcherIn+1))
                {
                    videoController.ForceSetToBlack();
                }
            }
        }

        /// <summary>
        /// Needs a SingleFaderControl whose DataContext is an ExtInputConfigViewModel with an audio
        /// stream. The prefix uses the 1-based input number, so InputNum 2 formats with 3. Every
        /// fader in _faderControls is published, not just the sender: index 0 goes out as prefix +
        /// "_gain_0", and so on.
        /// </summary>
        private void OnFaderControlVolumeChanged(object sender, DpEventArgs e)
        {      
            if (!(sender is SingleFaderControl faderControl))
            {
                return;
            }

            if (!(((FrameworkElement)faderControl).DataContext is ExtInputConfigViewModel dataContext) || dataContext.AudioStream == null)
            {
                return;
            }

            string inputPrefix = string.Format(ShortcutManager.InputPrefixFormat, dataContext.InputNum + 1);

            for (int index = 0; index < _faderControls.Count; index++)
            {
                //raising the shortcut state events            
                Shortcuts.GetShortcuts().SetState(inputPrefix + "_gain_" + index, _faderControls[index].Value);
            }
        }

        /// <summary>
        /// Set only in the constructor for non-2110 builds with a recognised card; otherwise empty.
        /// </summary>
        private string _BuildMark = string.Empty;
        private string _CardBrand = string.Empty;

        /// <summary>
        /// Consumer loop for the feedback queue. The shutdown check runs only before each Take, so
        /// while the queue is empty the loop waits for the next item before it can notice shutdown.
        /// </summary>
        private void ShortcutStatesProcessor()
        {
            while(!System.Windows.Application.Current.Dispatcher.HasShutdownStarted)
            {
                FeedbackEventArgs fargs = _ShortcutStatesFc4Queue.Take();
                ProcessUpdateStateWebPage(fargs);
            }
        }

        private string _allowedOverlayURL = ".flowics.com";

        private object _appDesktopLock = new object();
    }
}
