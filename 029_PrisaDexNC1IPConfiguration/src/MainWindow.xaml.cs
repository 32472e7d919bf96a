/*
 * Runs a WPF window that sets up a video card's I/O before the live application starts, in one of
 * two modes chosen by the sdiOnly flag. The constructor only stores the app and layout. Init must
 * run next: it resolves the product configuration, builds the format lists and connector settings,
 * calls InitializeComponent, and in SDI mode builds the board configurations from the XAML radio
 * buttons. On launch, IP mode writes a parameters XML and starts the live panel. SDI mode writes a
 * parameters XML, runs an external connector configurator in the background, and then reboots,
 * reshows the window or starts the live panel. GenerateLauncherScript edits the cached launcher
 * XML tree with the chosen video format and saves it before each launch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Components.UI.Config;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.Licensing;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Framework.UI.Video;
using Application = System.Windows.Application;
using Button = Components.UI.Styles.OnyxButton;
using Expander = Components.UI.Styles.AdvancedExpander;
using TabControl = Components.UI.Controls.NormalizedTabControl;
using TabItem = Components.UI.Styles.OnyxTabItem;
using Utilities = FrameWork.Win32Utilities.Utilities;
using System.Threading.Tasks;

namespace PrisaDex.NC1IPConfiguration
{
	public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Variable declarations.

        /// <summary>
        /// Created in ConfigureAdminScreen, which clears its serial number when no product
        /// configuration can be resolved.
        /// </summary>
        private Registration _RegistrationObject;
        /// <summary>
        /// Resolved once in ConfigureAdminScreen. Every later step, including the launcher XML
        /// lookup, the header title and the configurator and manual paths, reads it without a null
        /// check, so those steps depend on that method having returned true.
        /// </summary>
        private ProductConfig _nc1ProductConfig = null;
        public const string VERSION_REGISTRY_PATH = @"Software\ZennoNia\Version\";
        /// <summary>
        /// Cached launcher tree loaded by RetrieveLauncherXML. GenerateLauncherScript asks for it
        /// without reload and edits the same instance, so repeated runs build on edits already
        /// made.
        /// </summary>
        XElement m_Launcher = null;
        private NewSessionVideoFormat _VideoFormat;
        /// <summary>
        /// Preset name that DeserializeVideoFormat matches, ignoring case, against the presets of
        /// the new format.
        /// </summary>
        private const string SESSION_FORMAT_NAME = "1080p60_j";
        private bool _HasSdiOnly;
        private bool _Is4Pin;
        /// <summary>
        /// Set by the background task in SetSdiBoardConfiguration while the configurator process
        /// runs. A second launch that sees it set returns without starting another process.
        /// </summary>
        private bool _UpdateRunning;
        private App _NC1ConfigApp;
        private GenlockSettings _GenlockSettings;
        /// <summary>
        /// Writable key opened or created by InitRegistryData, which runs only in SDI mode.
        /// SaveConfigDataToRegistry closes it, so it serves a single save.
        /// </summary>
        private Microsoft.Win32.RegistryKey _ConfigKey;
        /// <summary>
        /// Filled by PopulateSdiVideoFormats. IsNTSC decides which of this list and _PalFormats
        /// supplies the current format in each place it is read.
        /// </summary>
        private MyCustomCollection<VideoSettings> _NtscFormats;
        private MyCustomCollection<VideoSettings> _PalFormats;
        private bool _SdiGenlock;
        /// <summary>
        /// Executable path and arguments rebuilt by SetProcessToLaunchOnIOConfig on every connector
        /// selection and consumed by SetSdiBoardConfiguration. An empty path means no configurator
        /// file was found.
        /// </summary>
        private string _ProcessToLaunchOnIOConfig;
        private string _ProcessArgs;
        /// <summary>
        /// Session directory, filled lazily from DirectoryProperties by InitSession or
        /// GenerateLauncherScript when still empty, then reused by both.
        /// </summary>
        public string _sessions_path = string.Empty;

        /// <summary>
        /// Two SFP port entries and, in the lists below, four input and four output connector
        /// entries per media type are created by LoadIPCardDefaultSettings. The reset handlers
        /// address them by position.
        /// </summary>
        private List<SFPPortSettings> _SPFPortSettingsList = new List<SFPPortSettings>();
        private List<VideoInputConnectorSettings> _VideoInputConnectorSettingsList = new List<VideoInputConnectorSettings>();
        private List<AudioInputConnectorSettings> _AudioInputConnectorSettingsList = new List<AudioInputConnectorSettings>();
        private List<VideoOutputConnectorSettings> _VideoOutputConnectorSettingsList = new List<VideoOutputConnectorSettings>();
        private List<AudioOutputConnectorSettings> _AudioOutputConnectorSettingsList = new List<AudioOutputConnectorSettings>();
        private List<Smpte2059SfpSettings> _Smpte2059SfpSettingsList = new List<Smpte2059SfpSettings>();
        /// <summary>
        /// One entry per connector radio button, in the order the panels are scanned.
        /// _ConfigButtons is filled in step with it, so an index means the same layout in both
        /// lists, in the registry and in CurrentConnectorIndex.
        /// </summary>
        private List<BoardConfig> _BoardConfigList = new List<BoardConfig>();
        private List<RadioButton> _ConfigButtons = new List<RadioButton>();
        /// <summary>
        /// Total SDI channels shared between inputs and outputs, with the default button index used
        /// when no valid stored index exists. The constructor lowers them to 4 and 2 for the 4-pin
        /// layout.
        /// </summary>
        private int _NumChannels = 8;
        private int _Default_Config_Index = 4;
        /// <summary>
        /// Subkey under the current user hive that holds the stored connector index as the value
        /// "Index".
        /// </summary>
        private string _RegPath = @"SOFTWARE\ZennoNia\Matrox\Connector";
        /// <summary>
        /// Starts as NTSC. LoadSdiCardDefaultSettings replaces it with the stored value, or with
        /// true when nothing is stored.
        /// </summary>
        private bool _IsNTSC = true;
        #endregion

        /// <summary>
        /// Stores only the app and layout flags. The UI is not built here, so Init must be called
        /// before the window is used. For example, a 4-pin app gives 4 channels and default index
        /// 2.
        /// </summary>
        public MainWindow(App app, bool sdiOnly)
        {
            _NC1ConfigApp = app;
            _HasSdiOnly = sdiOnly;
            _Is4Pin = app.Is4PinLayout;
            if (_Is4Pin)
            {
                _NumChannels = 4;
                _Default_Config_Index = 2;
            }
        }

        #region Public data members.
        public NewSessionVideoFormat VideoFormat
        {
            get { return _VideoFormat; }
            set
            {
                // Returning on an equal value keeps bindings from receiving change notifications
                // that carry no new value.
                if (_VideoFormat == value)
                {
                    return;
                }

                _VideoFormat = value;

                NotifyPropertyChanged("VideoFormat");
            }
        }

        public MyCustomCollection<VideoSettings> NtscFormats
        {
            get { return _NtscFormats; }
        }

        public MyCustomCollection<VideoSettings> PalFormats
        {
            get { return _PalFormats; }
        }

        public bool SdiGenlock
        {
            get { return _SdiGenlock; }
            set
            {
                if (_SdiGenlock == value)
                {
                    return;
                }
                _SdiGenlock = value;
                NotifyPropertyChanged("SdiGenlock");

                // Every real change is written straight to the user handler. The load in
                // LoadSdiCardDefaultSettings also passes through here and writes back any value
                // that differs from the field.
                UserHandler.GetUserHandler().SetAttribute("SdiGenlock", _SdiGenlock.ToString(), "GenlockSettings", true);
            }
        }

        public bool IsNTSC
        {
            get { return _IsNTSC; }
            set
            {
                if (_IsNTSC == value)
                {
                    return;
                }
                _IsNTSC = value;
                NotifyPropertyChanged("IsNTSC");

                // Persisted the same way as SdiGenlock. Both the video standard combo handler and
                // the startup load set it through this setter.
                UserHandler.GetUserHandler().SetAttribute("IsNTSC", _IsNTSC.ToString(), "VideoSettings", true);
            }
        }

        public App NC1ConfigApp
        {
            get { return _NC1ConfigApp; }
        }

        public bool HasSdiOnly
        {
            get { return _HasSdiOnly; }
            set
            {
                if (_HasSdiOnly == value)
                {
                    return;
                }

                _HasSdiOnly = value;

                NotifyPropertyChanged("HasSdiOnly");
            }
        }

        public bool Is4PinLayout
        {
            get { return _Is4Pin; }
            set
            {
                if (_Is4Pin == value)
                {
                    return;
                }

                _Is4Pin = value;

                NotifyPropertyChanged("Is4PinLayout");
            }
        }

        /// <summary>
        /// Set to -1 by InitRegistryData and replaced by the registry value when one parses. The
        /// value is written back to the registry when the window closes.
        /// </summary>
        public int SerializedConnectorIndex { get; set; }
        /// <summary>
        /// Position in _BoardConfigList of the selected connector layout. CreateSDIXmlDocument and
        /// SetProcessToLaunchOnIOConfig read it.
        /// </summary>
        public int CurrentConnectorIndex { get; set; }

        public List<SFPPortSettings> SPFPortSettingsList
        {
            get { return _SPFPortSettingsList; }
        }

        public List<VideoInputConnectorSettings> VideoInputConnectorSettingsList
        {
            get { return _VideoInputConnectorSettingsList; }
        }

        public List<AudioInputConnectorSettings> AudioInputConnectorSettingsList
        {
            get { return _AudioInputConnectorSettingsList; }
        }

        public List<VideoOutputConnectorSettings> VideoOutputConnectorSettingsList
        {
            get { return _VideoOutputConnectorSettingsList; }
        }

        public List<AudioOutputConnectorSettings> AudioOutputConnectorSettingsList
        {
            get { return _AudioOutputConnectorSettingsList; }
        }

        public GenlockSettings GenlockSettings
        {
            get { return _GenlockSettings; }
        }

        public List<Smpte2059SfpSettings> Smpte2059SfpSettingsList
        {
            get { return _Smpte2059SfpSettingsList; }
        }
        #endregion

        /// <summary>
        /// Order matters: the formats are populated before the stored format is looked up, and the
        /// board configurations are built only after InitializeComponent, because they read buttons
        /// created from the XAML.
        /// </summary>
        public void Init()
        {
            // When this returns false the app shutdown has already been requested, and the window
            // is never initialized.
            if (ConfigureAdminScreen())
            {
                DeserializeVideoFormat();
                // The registry is read only in SDI mode. In IP mode SerializedConnectorIndex keeps
                // its default of 0 and is never used.
                if (_HasSdiOnly)
                {
                    InitRegistryData();
                }
                PopulateSdiVideoFormats();
                LoadSdiCardDefaultSettings();
                // The IP settings lists are built in both modes, so the IP bindings always have
                // objects to bind to.
                LoadIPCardDefaultSettings();
                if(_nc1ProductConfig.ProductType == ProductType.ZennoNiaConnect1_E || _nc1ProductConfig.ProductType == ProductType.SelrotoConnect1 || _nc1ProductConfig.ProductType==ProductType.ZennoNiaConnect1_E_Studio || _nc1ProductConfig.ProductType==ProductType.LorraVel1_E_Studio)
                {
                    // The icon is chosen by product type before InitializeComponent. Types with
                    // neither branch keep the icon given in XAML.
                    Icon = new BitmapImage(new Uri("pack://application:,,,/Application.NC1IPConfiguration;component/Images/Selroto.ico", UriKind.Absolute));
                }
                else if(_nc1ProductConfig.ProductType==ProductType.LorraVelTetra)
                {
                    Icon = new BitmapImage(new Uri("pack://application:,,,/Application.NC1IPConfiguration;component/Images/LorraVel.ico", UriKind.Absolute));
                }
                
                // Named controls such as HeaderTitle and VideoStandardCombo exist only after this
                // call, so nothing above it may touch them.
                InitializeComponent();

                if (_nc1ProductConfig != null)
                {

                    // The header text is chosen per product type. Types with no matching branch
                    // keep the header from XAML.
                    if (_nc1ProductConfig.ProductType == ProductType.ZennoNiaConnect1)
                    {
                        HeaderTitle.Content = Strings.ConfigureNcOneISlashOConnectors;
                    }
                    else if (_nc1ProductConfig.ProductType == ProductType.ZennoNiaConnect2)
                    {
                        HeaderTitle.Content = Strings.ConfigureNcTwoISlashOConnectors;
                    }
                    else if (_nc1ProductConfig.ProductType == ProductType.ZennoNiaConnect1Studio)
                    {
                        HeaderTitle.Content = Strings.NCOneStudioISlashOIPAdministration;
                    }
                    else if(_nc1ProductConfig.ProductType == ProductType.ZennoNiaConnect1_E || 
                            _nc1ProductConfig.ProductType == ProductType.SelrotoConnect1 ||
                            _nc1ProductConfig.ProductType == ProductType.LorraVelTetra)
                    {
                        HeaderTitle.Content = Strings.ConfigureSelrotoSDIISlashOConnectors;
                    }
                    else if(_nc1ProductConfig.ProductType == ProductType.ZennoNiaConnect1_E_Studio || _nc1ProductConfig.ProductType == ProductType.LorraVel1_E_Studio)
                    {
                        HeaderTitle.Content = Strings.Selroto2110ISlashOIPAdministration; 
                    }
                }

                if (_HasSdiOnly)
                {
                    // Index 0 is picked for NTSC and 1 otherwise. Any resulting selection change
                    // runs OnVideoStandardComboSelectionChanged, which reads the item text back
                    // into IsNTSC.
                    VideoStandardCombo.SelectedIndex = !IsNTSC ? 1 : 0;
                    
                    if (Is4PinLayout)
                    {
                        InitializeSDI4PortBoardConfigs();
                    }
                    else
                    {
                        InitializeSdiBoardConfigs();
                    }
                }
            }
        }

        #region Initialization of configuration script.

        /// <summary>
        /// Resolves the product configuration in two steps. First the app's product type is used,
        /// unless it is one of the two types that are skipped. If that yields nothing, the product
        /// number under the version registry path is used. With a configuration found, the method
        /// loads and parses the launcher XML, publishes the about strings, and starts the user and
        /// session handlers.
        /// </summary>
        private bool ConfigureAdminScreen()
        {
            _RegistrationObject = Registration.InitRegistrationObject(ProductCategory.NcOneIOMatrox);
            // LorraVel and ZennoNiaConnect have no direct config. They, and any type that returns
            // none, fall through to the product number stored in the registry.
            if (_NC1ConfigApp != null && _NC1ConfigApp.ProductType != ProductType.LorraVel && _NC1ConfigApp.ProductType != ProductType.ZennoNiaConnect)
                _nc1ProductConfig = ProductConfigRetriever.GetProductConfig(_NC1ConfigApp.ProductType);
            // This step is reached when the app is null, when its type is skipped, or when the
            // lookup by type returned null.
            if (_nc1ProductConfig == null)
            {
                var productNumberKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version\");
                if (productNumberKey != null)
                {
                    string productNumber = productNumberKey.GetValue("product_number_zennonia_connect1") as string;
                    _nc1ProductConfig = ProductConfigRetriever.GetProductConfig(productNumber);
                }

            }
            // No configuration from either source: the serial number is cleared, a message is
            // shown and the app shuts down. Init then stops because of the false result.
            if (_nc1ProductConfig == null)
            {
                _RegistrationObject.SetSerialNumber("");
                MessageBox.Show(Application.Current.MainWindow, "Invalid Serial Number for this Product.");
                Application.Current.Shutdown();
                return false;
            }
            Utilities.FrameworkDebugOutput("Launching Product : " + _nc1ProductConfig.Name);
            // The launcher tree is loaded and cached here, so the later launcher script generation
            // starts from this tree.
            m_Launcher = RetrieveLauncherXML();

            ConfigParser parser = new ConfigParser(_nc1ProductConfig.Name, _nc1ProductConfig.GenericName, null);
            parser.Parse(m_Launcher, false);

            Application.Current.Properties["about01"] = _nc1ProductConfig.VerboseName;
            // These application properties are read again by GenerateLauncherScript. They are
            // written to the debug output and into each config element's product_info lines.
            Application.Current.Properties["about02"] = "Build Number: " + parser.BuildNumber;
            Application.Current.Properties["product_name"] = _nc1ProductConfig.VerboseName;
            // The generic name is used as the session name, and the product name as the per-user
            // folder under local application data.
            InitSession(_nc1ProductConfig.GenericName, _nc1ProductConfig.Name);
            return true;
        }

        public void InitSession(string sessionName, string userDirName)
        {
            // For example, a Name of "X" gives the LocalApplicationData path followed by \X\.
            var userData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + userDirName + @"\";

            //
            // Read in the User handler
            //
            UserHandler.GetUserHandler().InitUserHandler(userData);

            Application.Current.Properties["Session"] = sessionName;

            //
            // Read in the session handler
            //
            if (string.IsNullOrEmpty(_sessions_path))
            {
                _sessions_path = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.SessionFiles);
            }
            SessionHandler.GetSessionHandler().InitSessionHandler(_sessions_path);
        }
        /// <summary>
        /// Splits the global format table by standard. A format with neither flag is dropped, and
        /// one with both flags goes only to the NTSC list because the NTSC test comes first.
        /// </summary>
        private void PopulateSdiVideoFormats()
        {
            var ntscFormats = new System.Collections.ObjectModel.ObservableCollection<VideoSettings>();
            var palFormats = new System.Collections.ObjectModel.ObservableCollection<VideoSettings>();
            foreach (var format in VideoFormats.Formats)
            {
                if (format.IsNTSC)
                {
                    ntscFormats.Add(format);
                }
                else if (format.IsPal)
                {
                    palFormats.Add(format);
                }
            }
            _NtscFormats = new MyCustomCollection<VideoSettings>(ntscFormats);
            _PalFormats = new MyCustomCollection<VideoSettings>(palFormats);
        }

        /// <summary>
        /// Restores the genlock flag, the video standard and the chosen format from the user
        /// handler. Both flags go through their setters and are written back. bool.Parse throws on
        /// stored text other than true or false in any letter case, and Init does not catch it.
        /// </summary>
        private void LoadSdiCardDefaultSettings()
        {
            var sdiGenlock = UserHandler.GetUserHandler().GetAttribute("SdiGenlock", "GenlockSettings");
            SdiGenlock = !string.IsNullOrEmpty(sdiGenlock) ? bool.Parse(sdiGenlock) : false;

            sdiGenlock = UserHandler.GetUserHandler().GetAttribute("IsNTSC", "VideoSettings");
            IsNTSC = !string.IsNullOrEmpty(sdiGenlock) ? bool.Parse(sdiGenlock) : true;

            var formatRes = UserHandler.GetUserHandler().GetAttribute("FormatResolution", "VideoSettings");
            // When no resolution has been stored, this name is the one searched for in the list of
            // the current standard.
            string formatResolution = !string.IsNullOrEmpty(formatRes) ? formatRes : "1080/59.94p";

            // Only the list for the current standard gets a format restored from storage. The
            // other list keeps no current entry until the combo handler fills it.
            MyCustomCollection<VideoSettings> formatList = IsNTSC ? _NtscFormats : _PalFormats; 

            for (var i = 0; i < formatList.Count; i++)
            {
                if (formatList[i].FormatName == formatResolution)
                {
                    formatList.CurrentVideoSettings = formatList[i];
                    break;
                }
            }

            // A name that matches no entry leaves CurrentVideoSettings null, so the first entry of
            // the active list becomes current. For example, a stored name that exists only in the
            // PAL list, read while NTSC is active, selects NTSC entry 0.
            if(_NtscFormats != null && _PalFormats != null)
            {
                if(formatList.CurrentVideoSettings == null)
                {
                    formatList.CurrentVideoSettings = IsNTSC ? _NtscFormats[0] : _PalFormats[0]; 
                }
            }

        }

        /// <summary>
        /// Creates the fixed IP defaults. SFP ports get indexes 0 and 1, the Smpte2059 entries get
        /// labels "A" and "B", and each of the four channels gets a video and an audio entry for
        /// input and for output, with labels "1" to "4" and indexes 0 to 3. The XML writer matches
        /// on these labels, and the reset handlers use the positions.
        /// </summary>
        private void LoadIPCardDefaultSettings()
        {
            var labels = new[] { "spfA", "spfB" };
            for (int i = 0; i < labels.Length; i++)
            {
                SFPPortSettings settings = new SFPPortSettings(i);
                _SPFPortSettingsList.Add(settings);
            }

            // The genlock settings get the SDI-only flag. CreateIPXmlDocument writes nothing while
            // this object is null.
            _GenlockSettings = new GenlockSettings(_HasSdiOnly);

            var sdiLabels = new[]{"A", "B"};
            foreach (string sdiLabel in sdiLabels)
            {
                Smpte2059SfpSettings settings = new Smpte2059SfpSettings(sdiLabel);
                _Smpte2059SfpSettingsList.Add(settings);
            }

            {
                var inputLabels = new[] {"1", "2", "3", "4"};
                for (int i = 0; i < inputLabels.Length; i++)
                {
                    VideoInputConnectorSettings settings = new VideoInputConnectorSettings(inputLabels[i], i);
                    _VideoInputConnectorSettingsList.Add(settings);

                    AudioInputConnectorSettings audioInputSettings = new AudioInputConnectorSettings(inputLabels[i], i);
                    _AudioInputConnectorSettingsList.Add(audioInputSettings);
                }

                {
                    var outputLabels = new[] {"1", "2", "3", "4"};
                    for (int i = 0; i < outputLabels.Length; i++)
                    {
                        VideoOutputConnectorSettings settings = new VideoOutputConnectorSettings(inputLabels[i], i);
                        _VideoOutputConnectorSettingsList.Add(settings);

                        AudioOutputConnectorSettings audioOutputSettings = new AudioOutputConnectorSettings(inputLabels[i], i);
                        _AudioOutputConnectorSettingsList.Add(audioOutputSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the IP parameters document in fixed order: genlock type, resolution, the
        /// best-master setting, one Smpte2059 element per SFP, one sfp element per port, then four
        /// inputChannel and four outputChannel elements. Any exception is swallowed without a
        /// message. Only WriteToXmlFile reports its own errors.
        /// </summary>
        private void CreateIPXmlDocument()
        {

            try
            {
                if (_GenlockSettings != null)
                {
                    XElement xml = new XElement("parameters");

                    XElement xmlGenlockelem = new XElement("Genlock_type", _GenlockSettings.GenlockType);
                    xml.Add(xmlGenlockelem);

                    XElement videoFormatElem = new XElement("Resolution");

                    videoFormatElem.Add(new XElement("Width", _GenlockSettings.Width));
                    videoFormatElem.Add(new XElement("Height", _GenlockSettings.Height));
                    videoFormatElem.Add(new XElement("Frame_rate", _GenlockSettings.Framerate));
                    videoFormatElem.Add(new XElement("Frame_type", _GenlockSettings.Frametype));
                    xml.Add(videoFormatElem);

                    XElement xmlSmpte2059BMSA = new XElement("Smpte2059Settings", new XElement("BestMasterSelectionAlgorithm", _GenlockSettings.BestMasterSA));
                    xml.Add(xmlSmpte2059BMSA);

                    // Each Smpte2059 SFP becomes one element tagged with its SfpLabel attribute,
                    // in list order.
                    for (int i = 0; i < _Smpte2059SfpSettingsList.Count; i++)
                    {
                        XElement xmlSmpte2059SFPConfig = new XElement("Smpte2059SfpSetting", new XAttribute("SfpLabel", _Smpte2059SfpSettingsList[i].SfpLabel));
                        xmlSmpte2059SFPConfig.Add(new XElement("IpMode", _Smpte2059SfpSettingsList[i].IpMode),
                                                new XElement("MasterClockDomainNumber", _Smpte2059SfpSettingsList[i].MasterClockDomainNumber),
                                                new XElement("JoinType", _Smpte2059SfpSettingsList[i].JoinType));
                        xml.Add(xmlSmpte2059SFPConfig);
                    }
                    XElement xmlSFPConfig = null;

                    for (int i = 0; i < _SPFPortSettingsList.Count; ++i)
                    {
                        xmlSFPConfig = new XElement("sfp", new XAttribute("SfpLabel", _SPFPortSettingsList[i].SfpLabel));
                        xmlSFPConfig.Add(new XElement("Ipv4Address", _SPFPortSettingsList[i].Ipv4Address), 
                                         new XElement("IPv4Gateway", _SPFPortSettingsList[i].IPv4Gateway), 
                                         new XElement("IPv4Netmask" , _SPFPortSettingsList[i].IPv4Netmask),
                                         new XElement("EnableVirtualLAN", _SPFPortSettingsList[i].EnableVirtualLAN.ToString()),
                                         new XElement("VirtualLANTagPCP", _SPFPortSettingsList[i].VirtualLANTagPCP.ToString()),
                                         new XElement("EnableVirtualLANTagDEI", _SPFPortSettingsList[i].EnableVirtualLANTagDEI.ToString()),
                                         new XElement("VirtualLANTagVID", _SPFPortSettingsList[i].VirtualLANTagVID.ToString())
                            );

                        // The element was just constructed and is never null here, so every port
                        // in the list is written.
                        if(xmlSFPConfig != null)
                        {
                            xml.Add(xmlSFPConfig);
                        }
                    }

                    var inputLabels = new[] { "1", "2", "3", "4" };
                    for (int j = 0; j < inputLabels.Length; j++)
                    {
                        // One inputChannel is written for each label "1" to "4", even when none of
                        // its connectors is enabled. An IP file therefore always holds four
                        // inputChannel elements.
                        XElement xmlElement = new XElement("inputChannel", new XAttribute("ChannelLabel", inputLabels[j]));
                        
                        for(int i=0 ;i<_VideoInputConnectorSettingsList.Count;i++)
                        {
                            string cl=_VideoInputConnectorSettingsList[i].ConnectorLabel;
                            // Connectors are matched to the channel by label text, not by list
                            // position.
                            if (inputLabels[j] == cl)
                            {
                                XElement xmlConfig = new XElement("videoInputConnector", new XAttribute("ConnectorLabel", cl));
                                xmlConfig.Add(new XElement("EnableFlow", _VideoInputConnectorSettingsList[i].EnableFlow.ToString()), 
                                              new XElement("DstIPv4Address", _VideoInputConnectorSettingsList[i].DstIPv4Address), 
                                              new XElement("DstUDPPort" , _VideoInputConnectorSettingsList[i].DstUDPport.ToString()),
                                              new XElement("MulticastJoinType", _VideoInputConnectorSettingsList[i].MulticastJoinType)
                                );

                                // A disabled flow is built but left out. For example, label "2"
                                // with video enabled and audio disabled gives an inputChannel "2"
                                // holding only a videoInputConnector.
                                if (_VideoInputConnectorSettingsList[i].EnableFlow)
                                {
                                    xmlElement.Add(xmlConfig);
                                }
                            }
                        }

                        for(int i=0 ;i<_AudioInputConnectorSettingsList.Count;i++)
                        {
                            string cl = _AudioInputConnectorSettingsList[i].ConnectorLabel;
                            if (inputLabels[j] == cl)
                            {
                                XElement xmlConfig = new XElement("audioInputConnector", new XAttribute("ConnectorLabel", cl));
                                xmlConfig.Add(new XElement("EnableFlow", _AudioInputConnectorSettingsList[i].EnableFlow.ToString()),
                                              new XElement("DstIPv4Address", _AudioInputConnectorSettingsList[i].DstIPv4Address),
                                              new XElement("DstUDPPort", _AudioInputConnectorSettingsList[i].DstUDPport.ToString()),
                                              new XElement("MulticastJoinType", _AudioInputConnectorSettingsList[i].MulticastJoinType),
                                              new XElement("AudioPacketDuration", _AudioInputConnectorSettingsList[i].AudioPacketDuration),
                                              new XElement("UseTrackCount", _AudioInputConnectorSettingsList[i].UseTrackCount.ToString()),
                                              new XElement("TrackCount", _AudioInputConnectorSettingsList[i].TrackCount)
                                );

                                if (_AudioInputConnectorSettingsList[i].EnableFlow)
                                {
                                    xmlElement.Add(xmlConfig);
                                }
                            }
                        }
                        if(xmlElement!=null)
                        {
                            xml.Add(xmlElement);
                        }
                    }

                    var outputLabels = new[] { "1", "2", "3", "4" };
                    for (int j = 0; j < outputLabels.Length; j++)
                    {
                        // Output channels follow the same pattern: one element per label, holding
                        // only the connectors whose EnableFlow is true.
                        XElement xmlElement = new XElement("outputChannel", new XAttribute("ChannelLabel", inputLabels[j]));   
                        for(int i=0;i<_VideoOutputConnectorSettingsList.Count;i++)
                        {
                            string cl=_VideoOutputConnectorSettingsList[i].ConnectorLabel;
                            if (outputLabels[j] == cl)
                            {
                                XElement xmlConfig = new XElement("videoOutputConnector", new XAttribute("ConnectorLabel", cl));
                                xmlConfig.Add(new XElement("EnableFlow", _VideoOutputConnectorSettingsList[i].EnableFlow.ToString()), 
                                                new XElement("RTPSyncSourceIdentifier",_VideoOutputConnectorSettingsList[i].RTPSyncSourceIdentifier.ToString()), 
                                                new XElement("TypeOfServiceDSCP",_VideoOutputConnectorSettingsList[i].TypeOfServiceDSCP.ToString()), 
                                                new XElement("TypeOfServiceECN",_VideoOutputConnectorSettingsList[i].TypeOfServiceECN.ToString()), 
                                                new XElement("TimeToLiveInSeconds", _VideoOutputConnectorSettingsList[i].TimeToLiveInSeconds.ToString()),
                                                new XElement("SrcUDPPort",_VideoOutputConnectorSettingsList[i].SrcUDPPort.ToString()),
                                                new XElement("DstIPv4Address",_VideoOutputConnectorSettingsList[i].DstIPv4Address),
                                                new XElement("DstUDPport",_VideoOutputConnectorSettingsList[i].DstUDPport.ToString()),
                                                new XElement("RTPPayloadID",_VideoOutputConnectorSettingsList[i].RTPPayloadID.ToString())
                                );

                                // Disabled output connectors are dropped just as on the input
                                // side, so an output channel with no enabled connector is written
                                // as an empty element.
                                if (_VideoOutputConnectorSettingsList[i].EnableFlow)
                                {
                                    xmlElement.Add(xmlConfig);
                                }
                            }
                        }
                        
                        for(int i=0;i<_AudioOutputConnectorSettingsList.Count;i++)
                        {
                            string cl=_AudioOutputConnectorSettingsList[i].ConnectorLabel;
                            if (outputLabels[j] == cl)
                            {
                                XElement xmlConfig = new XElement("audioOutputConnector", new XAttribute("ConnectorLabel", cl));
                                xmlConfig.Add(new XElement("EnableFlow", _AudioOutputConnectorSettingsList[i].EnableFlow.ToString()), 
                                                new XElement("RTPSyncSourceIdentifier",_AudioOutputConnectorSettingsList[i].RTPSyncSourceIdentifier.ToString()), 
                                                new XElement("TypeOfServiceDSCP",_AudioOutputConnectorSettingsList[i].TypeOfServiceDSCP.ToString()), 
                                                new XElement("TypeOfServiceECN",_AudioOutputConnectorSettingsList[i].TypeOfServiceECN.ToString()), 
                                                new XElement("TimeToLiveInSeconds", _AudioOutputConnectorSettingsList[i].TimeToLiveInSeconds.ToString()),
                                                new XElement("SrcUDPPort",_AudioOutputConnectorSettingsList[i].SrcUDPPort.ToString()),
                                                new XElement("DstIPv4Address",_AudioOutputConnectorSettingsList[i].DstIPv4Address),
                                                new XElement("DstUDPport",_AudioOutputConnectorSettingsList[i].DstUDPport.ToString()),
                                                new XElement("RTPPayloadID",_AudioOutputConnectorSettingsList[i].RTPPayloadID.ToString()),
                                                new XElement("AudioPacketDuration", _AudioOutputConnectorSettingsList[i].AudioPacketDuration),
                                                new XElement("UseTrackCount", _AudioOutputConnectorSettingsList[i].UseTrackCount.ToString()),
                                                new XElement("TrackCount", _AudioOutputConnectorSettingsList[i].TrackCount.ToString())
                                );
                                if (_AudioOutputConnectorSettingsList[i].EnableFlow)
                                {
                                    xmlElement.Add(xmlConfig);
                                }
                            }
                        }
                        if(xmlElement!=null)
                        {
                            xml.Add(xmlElement);
                        }
                    }

                    WriteToXmlFile(xml);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the SDI parameters document. The genlock type is Blackburst when SdiGenlock is
        /// set and Internal otherwise. The resolution comes from the current format of the active
        /// standard. One inputChannel is written per input and one outputChannel per output of the
        /// selected board layout. Exceptions, including an empty board list, are swallowed, and
        /// then no file is written.
        /// </summary>
        private void CreateSDIXmlDocument()
        {
            try
            {
                XElement xml = new XElement("parameters");

                XElement xmlGenlockelem = new XElement("Genlock_type", SdiGenlock ? "Blackburst" : "Internal");
                xml.Add(xmlGenlockelem);

                MyCustomCollection<VideoSettings> formatList = IsNTSC ? _NtscFormats : _PalFormats; 
                VideoSettings videoSettings = formatList != null ? formatList.CurrentVideoSettings : null;

                XElement videoFormatElem = new XElement("Resolution");

                // Without a current format, the fixed values 1920, 1080, 29.97 and the field-order
                // text are written instead.
                videoFormatElem.Add(new XElement("Width", videoSettings != null ? videoSettings.XRes : "1920"));
                videoFormatElem.Add(new XElement("Height", videoSettings != null ? videoSettings.YRes : "1080"));
                videoFormatElem.Add(new XElement("Frame_rate", videoSettings != null ? videoSettings.Framerate : "29.97"));
                videoFormatElem.Add(new XElement("Frame_type", videoSettings != null ? videoSettings.Frametype : "First field top line"));

                xml.Add(videoFormatElem);

                var inputLabels = new[] { "1", "2", "3", "4", "5", "6", "7", "8"};
                var boardConfig = _BoardConfigList[CurrentConnectorIndex];
                // Channel labels count up from "1" for both directions. For example, 8 channels
                // with a 3-input layout give inputChannel 1 to 3 and outputChannel 1 to 5.
                // ReadIOConfigurationFromXmlFile later counts only the inputChannel elements.
                for (int i = 0; i < boardConfig.NumInputChannels; i++)
                {
                    XElement xmlElement = new XElement("inputChannel", new XAttribute("ChannelLabel", inputLabels[i]));
                    xml.Add(xmlElement);
                }

                for (int i = 0; i < boardConfig.NumOutputChannels; i++)
                {
                    XElement xmlElement = new XElement("outputChannel", new XAttribute("ChannelLabel", inputLabels[i]));
                    xml.Add(xmlElement);
                }

                WriteToXmlFile(xml);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the document to a fixed file in a folder under the common application data
        /// directory, creating the folder first. Any failure is shown in an error box with the
        /// window title.
        /// </summary>
        private void WriteToXmlFile(XElement xml)
        {
            try
            {
                var dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ZennoNia", @"NC1IP");
                if (!Directory.Exists(dataPath))
                {
                    Directory.CreateDirectory(dataPath);
                }
                string filename = Path.Combine(dataPath, @"matrox_config.xml");
                File.WriteAllText(filename, xml.ToString());

                // The XmlWriter pass rewrites the same file with indentation, so the indented form
                // is what remains on disk.
                XmlWriterSettings windowsFriendlySettings = new XmlWriterSettings();
                windowsFriendlySettings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(filename, windowsFriendlySettings))
                {
                    xml.WriteTo(writer);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not write the I/O configuration file: " + ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Recovers a board layout index from the saved parameters file. It returns the first entry
        /// in _BoardConfigList whose input count equals the number of inputChannel elements. Output
        /// counts are not compared. The result is -1 when the folder is missing, the file fails to
        /// load, or no entry matches. For example, 3 inputChannel elements with input counts
        /// [8,7,6,5,4,3,…] in the list give index 5.
        /// </summary>
        private int ReadIOConfigurationFromXmlFile()
        {
            int retval = -1;
            try
            {
                var dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ZennoNia", @"NC1IP");
                if (!Directory.Exists(dataPath))
                {
                    return retval;
                }
                string filename = Path.Combine(dataPath, @"matrox_config.xml");

                XmlDocument doc = new XmlDocument();
                doc.Load(filename);

                XmlElement root = doc.DocumentElement;
                if (root == null) return retval;

                var inputElemList = root.GetElementsByTagName("inputChannel");
                var ouputElemList = root.GetElementsByTagName("outputChannel");

                for (int i = 0; i < _BoardConfigList.Count; i++)
                {
                    if (inputElemList.Count == _BoardConfigList[i].NumInputChannels)
                    {
                        retval = i;
                        break;
                    }
                }
            }
            catch
            {
                return retval;
            }
            return retval;
        }
        #endregion

        #region general initialization routines
        /// <summary>
        /// Builds the default video format from the HD and Video flags, excluding NDI. It searches
        /// the presets first under broadcast type Zero and then under Broadcast, and the first name
        /// match returns at once. With no match, no preset is selected and BroadcastFormat is left
        /// at Broadcast.
        /// </summary>
        private void DeserializeVideoFormat()
        {
            var flags = FormatFlags.HD | FormatFlags.Video;
            var flagsExcluded = FormatFlags.NDI;

            VideoFormat = new NewSessionVideoFormat(flags, flagsExcluded, 0, false);

            foreach (bool isRetailFormat in new[] { false, true })
            {
                VideoFormat.BroadcastFormat =
                    isRetailFormat ? BroadcastFormatType.Broadcast : BroadcastFormatType.Zero;

                foreach (var format in VideoFormat.FormatPresets)
                {
                    if (string.Equals(SESSION_FORMAT_NAME, format.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        VideoFormat.SelectedFormatPreset = format;
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Rewrites the cached launcher tree for the chosen video format and saves it under the
        /// app's launcher config path. The format values come from the current SDI format when
        /// there is one, otherwise from VideoFormat. The method then stamps product info, sets
        /// version flags, rebuilds the session directory, adjusts the switcher outputs, adjusts the
        /// network output defines for large formats, removes the HD output module for non-normal
        /// formats, and sets the audio mixer latency.
        /// </summary>
        public void GenerateLauncherScript()
        {
            Registration regObj = Registration.GetRegistrationObject();
            string formatName = @"Format Not Available";
            string xres = @"1920";
            string yres = @"1080";
            string interlaced = @"true";
            string aspectRatio = @"16:9";
            string numerator = @"30000";
            string denominator = @"1001";
            string encoding_system = "ntsc";
            string color_space = "ccir_709";
            string audioLatency = "0";
            string isPsf = @"false";

            // This is "true" or "false" from the test-mode check, or empty when no registration
            // object exists. It is written as the av_test attribute on every version element.
            var generateDevSettings = regObj != null ? regObj.IsAvTestMode().ToString().ToLower() : string.Empty;

            var formatList = IsNTSC ? _NtscFormats : _PalFormats; 
            var settings = formatList != null ? formatList.CurrentVideoSettings : null;
            if (settings != null)
            {
                audioLatency = settings.AudioLatency.ToString();
                formatName = settings.SessionTag;
                xres = settings.XRes;
                yres = settings.YRes;
                interlaced = settings.IsInterlaced.ToString().ToLowerInvariant();
                aspectRatio = settings.AspectRatioString;
                numerator = settings.FrameRateN;
                denominator = settings.FrameRateD;
                encoding_system = settings.IsNTSC ? @"ntsc" : @"pal";
                color_space = settings.ColorSpace;
                isPsf = settings.IsPsf.ToString().ToLower();
            }
            else
            {
                audioLatency = VideoFormat.AudioLatency.ToString();
                formatName = VideoFormat.ShortTag;
                xres = VideoFormat.XRes.ToString();
                yres = VideoFormat.YRes.ToString();
                interlaced = VideoFormat.IsInterlaced.ToString().ToLowerInvariant();
                aspectRatio = VideoFormat.AspectRatioString;
                numerator = VideoFormat.Framerate.Numerator.ToString();
                denominator = VideoFormat.Framerate.Denominator.ToString();
                encoding_system = VideoFormat.BroadcastFormat.ToString().ToLowerInvariant();
                color_space = VideoFormat.ColorSpace;
                isPsf = VideoFormat.IsPsf.ToString().ToLower();
            }

            // These conversions keep no result. They throw when either side of the ratio, or
            // either resolution, is not an integer, which stops the method before the tree is
            // touched.
            if (aspectRatio.Contains(":"))
            {
                Convert.ToInt32(aspectRatio.Split(':')[0]);
                Convert.ToInt32(aspectRatio.Split(':')[1]);
            }

            int.Parse(xres);
            int.Parse(yres);
            // In the fallback branch, encoding_system is the lowercased broadcast type name, so
            // the PAL test depends on that name beginning with "pal".
            var isPal = encoding_system.StartsWith("pal");

            // The cached instance is returned and edited in place. The product_info removal below
            // keeps repeated runs from stacking duplicate lines.
            XElement Launcher = RetrieveLauncherXML();
            IEnumerable<XElement> configElementList = Launcher.Descendants("config");

            List<XElement> videoFormatList = new List<XElement>();
            if (Application.Current.Properties["about01"] != null && Application.Current.Properties["about01"] is string)
            {
                Utilities.FrameworkDebugOutput((string)Application.Current.Properties["about01"], "TCXDINFO");
            }
            if (Application.Current.Properties["about02"] != null && Application.Current.Properties["about02"] is string)
            {
                Utilities.FrameworkDebugOutput((string)Application.Current.Properties["about02"], "TCXDINFO");
            }
            if (Application.Current.Properties["product_name"] != null && Application.Current.Properties["product_name"] is string)
            {
                Utilities.FrameworkDebugOutput((string)Application.Current.Properties["product_name"], "TCXDINFO");
            }
            if (!string.IsNullOrEmpty(Framework.UI.Video.ZennoNiaProductInfo.VersionInfo))
            {
                Utilities.FrameworkDebugOutput(Framework.UI.Video.ZennoNiaProductInfo.VersionInfo, "TCXDINFO");
            }
            if (regObj != null && regObj.IsAvTestMode())
            {
                Utilities.FrameworkDebugOutput("AV Test Mode.", "TCXDINFO");
            }
            if (regObj != null) 
            {
                string serial = string.Empty + regObj.SerialNumber();
                // Only the last four characters are logged. For example, a 10-character serial
                // logs six asterisks and then its last four characters, while a serial of four
                // characters or fewer is logged unchanged.
                Utilities.FrameworkDebugOutput("Serial: " + (serial.Length > 4 ? new string('*', serial.Length - 4) + serial.Substring(serial.Length - 4) : serial), "TCXDINFO");
                Utilities.FrameworkDebugOutput("HardwareId: " + regObj.HardwareId(), "TCXDINFO");
            }
            foreach (XElement element in configElementList)
            {
                element.Elements("product_info").Remove();
                element.Add(new XElement("product_info",
                    new XElement("line", (string)Application.Current.Properties["about01"]),
                    new XElement("line", (string)Application.Current.Properties["about02"]),
                    new XElement("line", (string)Application.Current.Properties["product_name"]),
                    new XElement("line", ZennoNiaProductInfo.VersionInfo)));

                // Attribute(...).Value throws when the attribute is absent, so every config
                // element must already carry session_tag and session_name.
                element.Attribute("session_tag").Value = formatName;
                element.Attribute("session_name").Value = _nc1ProductConfig.GenericName;

                // Settings elements are collected here and patched after the version pass, so
                // those edits reach only formats under config elements.
                foreach (XElement videoFormatsElement in element.Descendants("output_format"))
                {
                    foreach (XElement format in videoFormatsElement.Descendants("settings"))
                    {
                        videoFormatList.Add(format);
                    }
                }
            }

            //Launcher Scripts are configured with "use_psf" at false by default. 
            //Products that do NOT use PsF output will already use this default,
            //regardless of the option selected in the UI.
            bool advancedAspectConfiguration = false;
            // Every version element gets dev_only set to false and the test-mode flag. Its
            // surfaces are marked as managing supported surfaces, and its output hardware is
            // enabled only for a normal video format.
            foreach (XElement element in Launcher.Descendants("version"))
            {
                element.SetAttributeValue("dev_only", false);
                element.SetAttributeValue("av_test", generateDevSettings);

                foreach (XElement surface in element.Elements("surface"))
                {
                    surface.SetAttributeValue("manage_supported_surfaces", true);
                }

                foreach (XElement hardware in element.Elements("output_hw"))
                {
                    hardware.SetAttributeValue("is_enabled",
                                               VideoFormat.IsNormalVideoFormat);
                }

                // A single features element with advanced_aspect_configuration set to "true", in
                // any letter case, disables the large-format buffer changes further down.
                foreach (XElement feature in element.Elements("features"))
                {
                    string adv = (string)feature.Attribute("advanced_aspect_configuration");
                    if (string.Equals(adv, "true", StringComparison.OrdinalIgnoreCase))
                    {
                        advancedAspectConfiguration = true;
                    }
                }
            }

            // Each collected settings element must already have all eight attributes set here, or
            // Value throws. use_psf alone is added when missing, through SetAttributeValue.
            foreach (XElement formatElement in videoFormatList)
            {
                formatElement.Attribute("xres").Value = xres;
                formatElement.Attribute("yres").Value = yres;
                formatElement.Attribute("interlaced").Value = interlaced;
                formatElement.Attribute("aspect_ratio").Value = aspectRatio;
                formatElement.Attribute("frame_rate_numerator").Value = numerator;
                formatElement.Attribute("frame_rate_denominator").Value = denominator;
                formatElement.Attribute("encoding_system").Value = encoding_system;
                formatElement.Attribute("color_space").Value = color_space;
                formatElement.SetAttributeValue("use_psf", isPsf);
            }

            #region Session Path Configuration

            // Each directories element drops its dev_only directories and any existing sessions
            // entry, then gets one sessions entry inserted first. The HashSet keeps an element
            // that matches both tests from being removed twice, and removing after the scan avoids
            // changing the list while it is being read.
            foreach (XElement configElement in Launcher.Descendants("directories"))
            {
                HashSet<XElement> elementsToRemove = new HashSet<XElement>();

                foreach (var dirElement in configElement.Elements("dir"))
                {
                    if (string.Equals("true", (string)dirElement.Attribute("dev_only"), StringComparison.OrdinalIgnoreCase))
                    {
                        elementsToRemove.Add(dirElement);
                    }
                    if (string.Equals("sessions", (string)dirElement.Attribute("tag"), StringComparison.OrdinalIgnoreCase))
                    {
                        elementsToRemove.Add(dirElement);
                    }
                }
                elementsToRemove.Remove();

                if (string.IsNullOrEmpty(_sessions_path))
                {
                    _sessions_path = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.SessionFiles);
                }

                configElement.AddFirst(new XElement("dir", new XAttribute("tag", "sessions"), new XAttribute("path", _sessions_path)));
            }
            #endregion

            #region Modify Cards
            // When several modules match, the last one wins. Every module must have a filename
            // attribute, or the lookup throws.
            XElement switcherElement = null;
            foreach (XElement moduleElement in Launcher.Descendants("module"))
            {
                if ((moduleElement.Attribute("filename").Value.ToLower() == "module.switcher.x64.dll") ||
                    (moduleElement.Attribute("filename").Value.ToLower() == "module.switcher.x86.dll"))
                {
                    switcherElement = moduleElement;
                }
            }
            if (switcherElement != null)
            {
                foreach (XElement element in switcherElement.Descendants("output"))
                {
                    //Switcher Scripts are configured to output in NTSC mode in a default install.
                    //Take care of this situation if PAL card
                    if ((element.Attribute("yres") != null) && (element.Attribute("yres").Value == "480") && isPal)
                    {
                        element.Attribute("yres").Value = "576";
                    }
                    if ((element.Attribute("yres") != null) && (element.Attribute("yres").Value == "576") && !isPal)
                    {
                        element.Attribute("yres").Value = "480";
                    }
                    //Aspect ratio needs to same as VideoFormat
                    if (element.Attribute("aspect_ratio") != null)
                    {
                        element.Attribute("aspect_ratio").Value = aspectRatio;
                    }
                    //Set the genlock behavior
                    foreach (XElement el in element.Descendants("destination"))
                    {
                        // Destinations stay clocked unless the format is not a normal video
                        // format, in which case clocked is set to false.
                        if (!VideoFormat.IsNormalVideoFormat)
                        {
                            el.SetAttributeValue("clocked", "false");
                        }
                    }
                }
            }
            #endregion

            #region NETOUT Max Buffer
            // The pixel rate comes from VideoFormat, not from the SDI selection, and is compared
            // against a fixed limit. For example, 1920×1080×50 gives 103,680,000, below the limit,
            // while 3840×2160×50 gives 414,720,000, above it. Advanced aspect configuration turns
            // the change off in either case.
            Boolean maxBuffer = VideoFormat.XRes * VideoFormat.YRes * VideoFormat.Framerate.DecimalValue > 124416000 &
                                !advancedAspectConfiguration;

            if (maxBuffer)
            {
                string[] defineTags = { "define", "netout", "destination" }; //Have to go in this order because we are destroying what is read from a list.

                #region NETOUT_OUTCLONE
                // Every element whose text contains an OUTCLONE name other than the 01 clone is
                // removed. NETOUT_ defines, except TOTAL and the high-priority count, are
                // renumbered from 0 in document order, and non-BFR ones are also counted. For
                // example, defines A, BFR1, B, TOTAL and COUNT_HIGH_PRIORITY get 0, 1, 2, then 3
                // and 2. TOTAL receives the count reached where it appears in the document.
                int buffCountId = 0;
                int faLowCount = 0;
                foreach (string netDef in defineTags)
                {
                    // ToList takes a snapshot, so removing elements does not disturb the loop.
                    // Removing a netout element also removes its nested destinations before the
                    // destination pass.
                    foreach (XElement netDestination in Launcher.Descendants(netDef).ToList())
                    {
                        string str = netDestination.ToString();
                        if (str.Contains("NETOUT_OUTCLONE") && (!str.Contains("NETOUT_OUTCLONE01")))
                        {
                            netDestination.Remove();
                        }
                        else if (string.Equals(netDestination.Name.LocalName, "define", StringComparison.OrdinalIgnoreCase))
                        {
                            if (str.Contains("NETOUT_") && (!str.Contains("NETOUT_TOTAL")) &&
                                (!str.Contains("NETOUT_COUNT_HIGH_PRIORITY")))
                            {
                                netDestination.SetAttributeValue("value", buffCountId++);
                                if (!str.Contains("NETOUT_BFR")) //count it for the start priority index
                                    faLowCount++;
                            }
                            else if (str.Contains("NETOUT_TOTAL"))
                            {
                                netDestination.SetAttributeValue("value", buffCountId);
                            }
                            else if (str.Contains("NETOUT_COUNT_HIGH_PRIORITY"))
                            {
                                netDestination.SetAttributeValue("value", faLowCount);
                            }
                        }
                    }
                }
                #endregion
            }

            if (maxBuffer)
            {
                foreach (XElement netOut in Launcher.Descendants("connections"))
                {
                    // For large formats, every connections element is limited to one video
                    // interface.
                    netOut.SetAttributeValue("max_num_video_interfaces", 1);
                }
            }

            #endregion

            #region HDOutput Deactivation

            // For a non-normal video format, the HD output module, the last matching one if there
            // are several, is removed. So is every destination whose text contains the hd_output|
            // prefix.
            if (VideoFormat.IsNormalVideoFormat == false)
            {
                XElement hdOutputModule = null;

                foreach (XElement moduleElement in Launcher.Descendants("module"))
                {
                    if ((moduleElement.Attribute("filename").Value.ToLower() == "module.hardware.hd.output.x64.dll") ||
                        (moduleElement.Attribute("filename").Value.ToLower() == "module.hardware.hd.output.x86.dll"))
                    {
                        hdOutputModule = moduleElement;
                    }
                }

                if (hdOutputModule != null)
                {
                    hdOutputModule.Remove();
                }

                foreach (XElement element in Launcher.Descendants("destination").ToList())
                {
                    if (element.ToString().Contains("hd_output|"))
                        element.Remove();
                }
            }

            #endregion

            #region Enable Audio
            // The audio mixer's parameters get the latency taken from the chosen format, or from
            // VideoFormat when no SDI format is current.
            XElement audioMixerModule = null;
            foreach (XElement moduleElement in Launcher.Descendants("module"))
            {
                if ((moduleElement.Attribute("filename").Value.ToLower() == "module.audiomixer.x64.dll") ||
                    (moduleElement.Attribute("filename").Value.ToLower() == "module.audiomixer.x86.dll"))
                {
                    audioMixerModule = moduleElement;
                }
            }

            if (audioMixerModule != null)
            {
                foreach (XElement element in audioMixerModule.Descendants("parameters"))
                {
                    element.SetAttributeValue("latency", audioLatency);
                }
            }
            #endregion

            #region Replace DirectoryProperty Tags in Path Values

            // Only the first directories element is processed here, and First throws when there is
            // none. %AppDir% becomes the application base directory. For a dir with no path,
            // setting a null value leaves it without the attribute.
            foreach (XElement element in Launcher.Descendants("directories").First().Descendants("dir"))
            {
                string path = (string)element.Attribute("path");

                if (path != null && path.Contains("%AppDir%"))
                {
                    path = path.Replace("%AppDir%", AppDomain.CurrentDomain.BaseDirectory);
                }

                element.SetAttributeValue("path", path);
            }
            #endregion

            // The launcher config path from the app is joined directly with the fixed file name,
            // so that path must end with a separator.
            string startPath = _NC1ConfigApp.GetLauncherConfigPath() + "qkt44h.xml";
            SaveWithoutXMLHeader(Launcher, startPath);
        }
        
        /// <summary>
        /// Saves the element indented and without an XML declaration. The directory is created
        /// first. The root may be renamed for the write and is renamed back afterwards. Less than
        /// one megabyte free on the target drive skips the write, shows a message and returns
        /// false.
        /// </summary>
        private bool SaveWithoutXMLHeader(XElement element, string path, string topElementName = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            string toRestore = element.Name.LocalName;

            if (!string.IsNullOrEmpty(topElementName))
            {
                element.Name = topElementName;
            }
            bool isSaveSuccess = true;
            if (Components.UI.Config.DiskSpaceChecker.MegabytesOnDriveForPath(path) < 1)
            {
                App.OpenMsgBox("XML Could Not Be Saved, Out of Disk Space.", "XML Save Failed");
                isSaveSuccess = false;
            }
            else
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(path, settings))
                {
                    element.Save(writer);
                }
            }
            
            element.Name = toRestore;

            return isSaveSuccess;
        }
        #endregion

        #region retrieve configuartion script.
        /// <summary>
        /// Loads the launcher script from an embedded resource, resolved by combining the admin
        /// assembly's component URI with the product's script path. A products root is searched for
        /// the product element whose name equals the configuration name, and its children are
        /// wrapped in a new product element, the last match winning. Any other root is used whole.
        /// The watermark setting is applied after each fresh load.
        /// </summary>
        private XElement RetrieveLauncherXML(bool reload = false)
        {
            if ((m_Launcher == null) || reload)
            {
                
                var resource = Application.GetResourceStream(
                new Uri(Path.Combine(@"pack://application:,,,/Framework.UI.Admin;component/",
                                     _nc1ProductConfig.LauncherScriptPath)))?.Stream;
                
                var reader = new StreamReader(resource); 
                 
                try
                {
                    // Reset before parsing, so a parse failure shows the message and returns null
                    // rather than a tree from an earlier load.
                    m_Launcher = null;

                    XElement productList = XElement.Parse(reader.ReadToEnd());
                    if (productList.Name == "products")
                    {
                        foreach (XElement element in productList.Elements())
                        {
                            if ((element != null) && (element.Name == "product"))
                            {
                                XAttribute productNameAttribute = element.Attribute("name");
                                if (productNameAttribute != null && productNameAttribute.Value == _nc1ProductConfig.Name)
                                {
                                    m_Launcher = new XElement("product");
                                    m_Launcher.Add(element.Elements());
                                }
                            }
                        }
                    }
                    if (m_Launcher == null)
                    {
                        m_Launcher = productList;
                    }
                }
                catch
                {
                    App.OpenMsgBox("Load from Boilerplate failed.  Please create a new session or call customer support.", "Config Creation Failed");
                    return m_Launcher;
                }
               reader.Close();
               FixWatermarkSetting();
            }

            return m_Launcher;
        }

        /// <summary>
        /// Applies the forced watermark flag. When it is set, the licensing watermark event is
        /// signalled. Every parameters element under modules whose filename starts with the
        /// CombineVideo prefix gets watermark set to the flag, true or false. Each module must
        /// carry a filename attribute.
        /// </summary>
        private void FixWatermarkSetting()
        {
            Utilities.FrameworkDebugOutput("Fixing watermark setting Force="+App._Force_WaterMark, "VIZ_LIC");
            if(App._Force_WaterMark)
            {
                LicensingCommunicationServer.SetWatermarkEvent();
            }

            foreach (XElement element in m_Launcher.Descendants("module"))
            {
                if (element.Attribute("filename").Value.StartsWith("Module.CombineVideo."))
                {
                    foreach (XElement op in element.Descendants("parameters"))
                    {
                        op.SetAttributeValue("watermark",App._Force_WaterMark);
                    }
                }
            }
        }
        #endregion

        #region General Card settings
        /// <summary>
        /// Reads the stored connector layout index for the SDI mode. It starts at -1. The key is
        /// opened writable when present, or created when missing. A value that fails Int32.Parse is
        /// swallowed by the catch, leaving -1, and the board setup then uses the default index.
        /// </summary>
        private void InitRegistryData()
        {
            SerializedConnectorIndex = -1;
            try
            {
                _ConfigKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@_RegPath, true);
                if (_ConfigKey != null)
                {
                    object connctorIndex = _ConfigKey.GetValue("Index");

                    if (connctorIndex != null)
                    {
                        SerializedConnectorIndex = Int32.Parse(connctorIndex.ToString());
                    }
                }
                else
                {
                    _ConfigKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@_RegPath);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces the Index value with SerializedConnectorIndex and closes the key. When
        /// _ConfigKey is null, because the mode is IP or the key could not be opened, the exception
        /// is swallowed and nothing is saved.
        /// </summary>
        private void SaveConfigDataToRegistry()
        {
            try
            {
                var valueName = "Index";
                // only overwrite existing keys if we need to
                if (_ConfigKey.GetValue(valueName) != null)
                {
                    _ConfigKey.DeleteValue(valueName);
                }
                _ConfigKey.SetValue(valueName, SerializedConnectorIndex);
                _ConfigKey.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds one layout per radio button, scanning column 1, then column 3, then column 2, so
        /// list positions follow that order and not the visual order. Each Tag holds the input
        /// count, and outputs are the remainder of _NumChannels. For example, Tag "3" with 8
        /// channels gives 3 in and 5 out. A stored index in range is selected, otherwise
        /// _Default_Config_Index.
        /// </summary>
        private void InitializeSdiBoardConfigs()
        {
            foreach (var item in ConnectorColumn1.Children)
            {
                var button = item as RadioButton;
                if (button != null)
                {
                    var numInputChanels = Int32.Parse(button.Tag.ToString());
                    var numOutputChannels = _NumChannels - numInputChanels;
                    _BoardConfigList.Add(new BoardConfig() { NumInputChannels = numInputChanels, NumOutputChannels = numOutputChannels});
                    _ConfigButtons.Add(button);
                }
            }
            foreach (var item in ConnectorColumn3.Children)
            {
                var button = item as RadioButton;
                if (button != null)
                {
                    var numInputChanels = Int32.Parse(button.Tag.ToString());
                    var numOutputChannels = _NumChannels - numInputChanels;
                    _BoardConfigList.Add(new BoardConfig() { NumInputChannels = numInputChanels, NumOutputChannels = numOutputChannels});
                    _ConfigButtons.Add(button);
                }
            }
            foreach (var item in ConnectorColumn2.Children)
            {
                var button = item as RadioButton;
                if (button != null)
                {
                    var numInputChanels = Int32.Parse(button.Tag.ToString());
                    var numOutputChannels = _NumChannels - numInputChanels;
                    _BoardConfigList.Add(new BoardConfig() { NumInputChannels = numInputChanels, NumOutputChannels = numOutputChannels});
                    _ConfigButtons.Add(button);
                }
            }

            if (_ConfigButtons.Count > 0)
            {
                int serializedIndex = SerializedConnectorIndex;
                // The default index must be below the button count, or the indexer throws when the
                // stored index is invalid.
                int buttonIndex = (serializedIndex >= 0) && (serializedIndex < _ConfigButtons.Count) ? serializedIndex : _Default_Config_Index;
                OnConnecterConfigClicked(_ConfigButtons[buttonIndex], null);
            }
        }

        /// <summary>
        /// Same as the 8-channel setup but over the single 4-port panel. For example, Tag "1" gives
        /// 1 in and 3 out, and the default index is 2.
        /// </summary>
        private void InitializeSDI4PortBoardConfigs()
        {
            foreach (var item in Matrox4PortConfig.Children)
            {
                var button = item as RadioButton;
                if (button != null)
                {
                    var numInputChanels = Int32.Parse(button.Tag.ToString());
                    var numOutputChannels = _NumChannels - numInputChanels;
                    _BoardConfigList.Add(new BoardConfig() { NumInputChannels = numInputChanels, NumOutputChannels = numOutputChannels});
                    _ConfigButtons.Add(button);
                }
            }
            if (_ConfigButtons.Count > 0)
            {
                int serializedIndex = SerializedConnectorIndex;
                int buttonIndex = (serializedIndex >= 0) && (serializedIndex < _ConfigButtons.Count) ? serializedIndex : _Default_Config_Index;
                OnConnecterConfigClicked(_ConfigButtons[buttonIndex], null);
            }
        }

        /// <summary>
        /// Rebuilds the configurator arguments for the current layout. For the Le5 card flag, the
        /// card info is parsed when missing, and a pin file under the configurator folder is named
        /// from the counts, so 1 in and 3 out ends in _4_01i03o.pin, with the card serial passed.
        /// Other cards get flags such as "-3in5out" followed by the silent and FPGA options.
        /// </summary>
        private void SetProcessToLaunchOnIOConfig()
        {
            var currentBoardConfig = _BoardConfigList[CurrentConnectorIndex];
            string configExePath = GetConnecterConfigExePath();
            string processArgs;
            if (_NC1ConfigApp.IsMatroxLe5)
            {
                if (String.IsNullOrEmpty(NC1ConfigApp._CardModel) || String.IsNullOrEmpty(NC1ConfigApp._CardSerial))
                {
                    NC1ConfigApp.ParseMatroxCardInfo();
                }

                var connectorFile = String.Format(@"Xmio5Le5ConnectorMapping\Dsxle5lp\dsxle5lp_4_0{0}i0{1}o.pin", currentBoardConfig.NumInputChannels, currentBoardConfig.NumOutputChannels);

                processArgs = String.Format(@"load -f=""{0}\{1}"" -Silent -ForceFpgaUpdateIfNeeded -sn={2}", Path.GetDirectoryName(configExePath), connectorFile, NC1ConfigApp._CardSerial);
                _ProcessToLaunchOnIOConfig = configExePath;
                _ProcessArgs = processArgs;
            }
            else
            {
                processArgs = String.Format(@"-{0}in{1}out -Silent -ForceFpgaUpdateIfNeeded", currentBoardConfig.NumInputChannels, currentBoardConfig.NumOutputChannels);
                _ProcessToLaunchOnIOConfig = configExePath;
                _ProcessArgs = processArgs;
            }
        }

        /// <summary>
        /// Builds the configurator path under Program Files: a vendor folder picked by a substring
        /// of the product name, then a product-specific relative path. Only an existing file is
        /// returned. Types without a case, or with the empty case, leave a folder path, for which
        /// File.Exists is false, so the result is empty.
        /// </summary>
        private string GetConnecterConfigExePath()
        {
            //Now build the path 
            string exeName = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\";

            exeName = exeName + (_nc1ProductConfig.Name.ToLower().Contains("selroto") ? "selroto" : "ZennoNia") + "\\";
            
            switch (_nc1ProductConfig.ProductType)
				{
				case ProductType.ZennoNiaConnect1:
					exeName = exeName + "ZennoNia NC1 IO\\AddOns\\NC1 IO Configurator\\mvConnectorConfig.exe";
					break;
				case ProductType.SelrotoConnect1:
				case ProductType.ZennoNiaConnect1_E:
					exeName = exeName + "Selroto IO Module\\AddOns\\Selroto IO Configurator\\mvConnectorConfig.exe";
					break;
                case ProductType.LorraVelTetra:
                    exeName = exeName + "LorraVel Tetra\\AddOns\\Selroto IO Configurator\\mvConnectorConfig.exe";  
                    break;
				case ProductType.ZennoNiaConnect1_E_Studio:
				case ProductType.LorraVel1_E_Studio:
					break;
		     }

             
            try
            {
                if ((!string.IsNullOrEmpty(exeName)) && File.Exists(exeName))
                {
                    return exeName;
                }
                else
                {
                    return string.Empty;
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs the configurator on a thread-pool task so the UI stays responsive. It polls every
        /// 100 ms until the process exits, then switches to the UI thread. Exit code 1 asks for a
        /// reboot, 0 starts the live panel, and a negative code shows a hardware message and then
        /// starts the panel. Exceptions are only logged.
        /// </summary>
        private void SetSdiBoardConfiguration()
        {
            Process connectorConfig = null;
           
            Task.Run(new Action(() =>
            {
                try
                {
                    if (_UpdateRunning)
                    {
                        return;
                    }
                    // With no configurator found, the hidden window is shown again on the UI
                    // thread and nothing is launched.
                    if (string.IsNullOrEmpty(_ProcessToLaunchOnIOConfig))
                    {
                        NetUtilities.InvokeIfNecessary(() => Show());
                        return;
                    }

                    Utilities.FrameworkDebugOutput("Setting up the SDI board IO configuration : " + _ProcessToLaunchOnIOConfig, "MatroxConfig");
                    connectorConfig = new Process();
                    connectorConfig.StartInfo.FileName = _ProcessToLaunchOnIOConfig;
                    connectorConfig.StartInfo.Arguments = _ProcessArgs;
                    connectorConfig.StartInfo.UseShellExecute = false;
                    connectorConfig.StartInfo.CreateNoWindow = true;
                    connectorConfig.Start();
                    if (connectorConfig == null)
                    {
                        return;
                    }
                    _UpdateRunning = true;
                    if (connectorConfig != null)
                    {
                        while (!connectorConfig.HasExited)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        _UpdateRunning = false;
                        NetUtilities.InvokeIfNecessary(() =>
                        {
                            // The layout that was just applied becomes the serialized index,
                            // although OnClosed later replaces it with the value read back from
                            // the parameters file.
                            SerializedConnectorIndex = CurrentConnectorIndex;
                            
                            if (connectorConfig.ExitCode == 1)
                            {
                                // reboot
                                bool? bReboot = ShowRebootWarningDialog();

                                // A dialog closed without a result counts as agreeing. The app
                                // shuts down and a system restart is scheduled 15 seconds later.
                                if (bReboot.GetValueOrDefault(true))
                                {
                                    _NC1ConfigApp.Shutdown();
                                    Process.Start("shutdown.exe", "-r -t 15");
                                }
                                else
                                {
                                    Show();
                                }
                            }
                            else if (connectorConfig.ExitCode == 0)
                            {
                                // nothing to do. proceed as usual

                                LaunchNC1LivePanel();
                            }
                            else if (connectorConfig.ExitCode < 0)
                            {
                                // Hardware Not Detected
                                MessageBox.Show("Proper Hardware Not Detected. Please contact the technical support.",
                                                               "Hardware Not Detected");
                                LaunchNC1LivePanel();
                            }


                        });
                    }

                }
                catch (Exception ex)
                {
                    Utilities.FrameworkDebugOutput(string.Format("Exception occured {0}", ex.ToString()), "WPF");
                    Utilities.FrameworkDebugOutput("Couldn't resolve the path for the Configurator app", "WPF");
                }
            }));
        }

        /// <summary>
        /// Shows the modal reboot warning owned by this window and returns its result: true, false,
        /// or null when closed without a choice.
        /// </summary>
        protected bool? ShowRebootWarningDialog()
        {
            var warning = DialogModel.OpenDialog(new WarningDialogModel("Warning", "Please restart the system for the new IO configuration to be in effect" , "Reboot" , System.Windows.Visibility.Collapsed), this);
            return warning.DialogResult;
        }
        #endregion

        #region Control Event Handlers
        /// <summary>
        /// Used to launch the configuration utility for the SDI card and get the loaded connector
        /// based on the connector ID, if 4 pin, then it just loads, if 8 pin a dialog to a the config may need to change 
        /// will be prompted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnLoaded(object sender, EventArgs e)
        {
            // The launch runs without user input only in SDI mode, on either of the two card
            // flags, when the app reports zero inputs and zero outputs for the card.
            if (_HasSdiOnly)
            {
                if (_NC1ConfigApp.IsMatroxLe4 || _NC1ConfigApp.IsMatroxLe5)
                {
                    if (_NC1ConfigApp._CardIn == 0 && _NC1ConfigApp._CardOut == 0)
                    { 
                        OnLaunchClick(this, new RoutedEventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// The launcher script is regenerated from the current selection before the app is asked to
        /// start the live application, so the saved script matches what the user chose.
        /// </summary>
        private void LaunchNC1LivePanel()
        {
            GenerateLauncherScript();
            if (Application.Current != null)
            {
                (Application.Current as App).LaunchNC1Application();
            }
        }

        /// <summary>
        /// Marks the input handled, which blocks it, when the typed text contains any non-digit.
        /// For example, "7" passes and "7a" is rejected whole.
        /// </summary>
        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = Regex.IsMatch(e.Text, "[^0-9]+");
        }

        /// <summary>
        /// The about dialog's flag is true by default and false for the five product types listed.
        /// NaN width and height let the dialog size itself to its content.
        /// </summary>
        private void OnAboutClicked(object sender, RoutedEventArgs args)
        {
            var isNtek = true;
            if (_nc1ProductConfig.ProductType == ProductType.SelrotoConnect1 || 
                _nc1ProductConfig.ProductType == ProductType.ZennoNiaConnect1_E || 
                _nc1ProductConfig.ProductType == ProductType.LorraVel1_E_Studio || 
                _nc1ProductConfig.ProductType == ProductType.ZennoNiaConnect1_E_Studio ||
                _nc1ProductConfig.ProductType == ProductType.LorraVelTetra )
            {
                isNtek = false;
            }

            About_Dialog about = new About_Dialog(_HasSdiOnly, isNtek);
            about.Owner = this;
            about.Width = double.NaN;
            about.Height = double.NaN;
            about.ShowDialog();
        }
        /// <summary>
        /// Opens the product manual PDF when it exists. A missing file, or a type with no case,
        /// which leaves only the folder path, does nothing. Any exception is swallowed.
        /// </summary>
        private void OnManualClicked(object sender, RoutedEventArgs args)
        {
            try
            {
                string exeName = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\";    
                // The folder choice here tests for "viz" in the name, while the configurator path
                // tests for "selroto".
                exeName = exeName + (_nc1ProductConfig.Name.ToLower().Contains("viz") ? "selroto" : "ZennoNia") + "\\";
                switch (_nc1ProductConfig.ProductType) 
				{
				case ProductType.ZennoNiaConnect1:
					exeName = exeName + @"ZennoNia NC1 IO\Documentation\NC1 IO.pdf";
					break;
				case ProductType.ZennoNiaConnect1Studio:
					exeName = exeName + @"NC1IO Studio IP\Documentation\NC1 IO IP.pdf";
					break;
				case ProductType.SelrotoConnect1:
				case ProductType.ZennoNiaConnect1_E:
					exeName = exeName + @"Selroto IO Module\Documentation\Selroto_SDI_IO.pdf";
					break;
				case ProductType.LorraVel1_E_Studio:
				case ProductType.ZennoNiaConnect1_E_Studio:
					exeName = exeName + @"Selroto IO Module\Documentation\Selroto_2110_IO.pdf";
					break;
                case ProductType.LorraVelTetra: 
                    exeName = exeName + @"LorraVel Tetra\Documentation\LorraVel Tetra.pdf";
                    break;
				}
                if (File.Exists(exeName))
                {
                    Framework.UI.Admin.SystemUtilities.OpenPDFWindow(exeName);
                }
            }
            catch 
            { 
            }
        }
        private void OnLaunchClick(object sender, RoutedEventArgs e)
        {
            // We will launch Matrox's I/O configurator
            if (!_HasSdiOnly)
            {
                // IP mode needs no configurator run: the parameters file is written, then the
                // launcher script is generated and the live panel started.
                CreateIPXmlDocument();
                LaunchNC1LivePanel();
            }
            else
            {
                // The window is hidden before the modal change dialog and the configurator run. It
                // comes back through Show after a declined reboot or when there is no configurator.
                Hide();
                // Only the 8-channel layout shows the change dialog before the SDI parameters file
                // is written and the configurator is started in the background.
                if (!Is4PinLayout)
                {
                    ConfigChangeDialog dialog = new ConfigChangeDialog();
                    dialog.Owner = this;
                    dialog.ShowDialog();
                }
                CreateSDIXmlDocument();
                SetSdiBoardConfiguration();
            }
        }
        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only the first expanded port is reset, with A checked before B. The Grid's DataContext
        /// must be the port's settings object for the reset to take effect.
        /// </summary>
        private void OnSPFPortsResetButtonClicked(object sender, RoutedEventArgs e)
        {
            if (SFPA_Expander.IsExpanded)
            {
                ResetSPFSettings(SFPA_Expander);
            }
            else if (SFPB_Expander.IsExpanded)
            {
                ResetSPFSettings(SFPB_Expander);
            }
        }

        private void ResetSPFSettings(Expander expander)
        {
            var grid = expander.Content as Grid;
            if (grid != null)
            {
                var settings = grid.DataContext as SFPPortSettings;
                if (settings != null)
                {
                    settings.ResetSettings();
                }
            }
        }

        /// <summary>
        /// Expander n resets list entry n−1. This relies on LoadIPCardDefaultSettings creating
        /// channels "1" to "4" in order, and only the first expanded channel is reset.
        /// </summary>
        private void OnInputChannelsResetButtonClicked(object sender, RoutedEventArgs e)
        {
            if (Channel_1_Expander.IsExpanded)
            {
                _VideoInputConnectorSettingsList[0].ResetSettings();
                _AudioInputConnectorSettingsList[0].ResetSettings();

            }
            else if (Channel_2_Expander.IsExpanded)
            {
                _VideoInputConnectorSettingsList[1].ResetSettings();
                _AudioInputConnectorSettingsList[1].ResetSettings();
            }
            else if (Channel_3_Expander.IsExpanded)
            {
                _VideoInputConnectorSettingsList[2].ResetSettings();
                _AudioInputConnectorSettingsList[2].ResetSettings();
            }
            else if (Channel_4_Expander.IsExpanded)
            {
                _VideoInputConnectorSettingsList[3].ResetSettings();
                _AudioInputConnectorSettingsList[3].ResetSettings();
            }
        }

        /// <summary>
        /// Output resets follow the same position-to-channel rule as the inputs.
        /// </summary>
        private void OnOutputChannelsResetButtonClicked(object sender, RoutedEventArgs e)
        {
            if (Channel_1_Expander1.IsExpanded)
            {
                _VideoOutputConnectorSettingsList[0].ResetSettings();
                _AudioOutputConnectorSettingsList[0].ResetSettings();

            }
            else if (Channel_2_Expander1.IsExpanded)
            {
                _VideoOutputConnectorSettingsList[1].ResetSettings();
                _AudioOutputConnectorSettingsList[1].ResetSettings();
            }
            else if (Channel_3_Expander1.IsExpanded)
            {
                _VideoOutputConnectorSettingsList[2].ResetSettings();
                _AudioOutputConnectorSettingsList[2].ResetSettings();
            }
            else if (Channel_4_Expander1.IsExpanded)
            {
                _VideoOutputConnectorSettingsList[3].ResetSettings();
                _AudioOutputConnectorSettingsList[3].ResetSettings();
            }
        }

        /// <summary>
        /// The genlock video reset is independent of the SFP resets. Of the two Smpte2059
        /// expanders, only the first expanded one is reset.
        /// </summary>
        private void OnGenlockSettingsResetClicked(object sender, RoutedEventArgs e)
        {
            if (VideoSettings_Expander.IsExpanded)
            {
                _GenlockSettings.ResetSettings();
            }
            if (Genlock_SFPA_Expander.IsExpanded)
            {
                ResetSPF2059Settings(Genlock_SFPA_Expander);
            }
            else if (Genlock_SFPB_Expander.IsExpanded)
            {
                ResetSPF2059Settings(Genlock_SFPB_Expander);
            }
        }

        /// <summary>
        /// The Grid's DataContext must be a Smpte2059SfpSettings object. Any other content makes
        /// the reset do nothing.
        /// </summary>
        private void ResetSPF2059Settings(Expander expander)
        {
            var grid = expander.Content as Grid;
            if (grid != null)
            {
                var settings = grid.DataContext as Smpte2059SfpSettings;
                if (settings != null)
                {
                    settings.ResetSettings();
                }
            }
        }

        /// <summary>
        /// In SDI mode, the layout index recovered from the parameters file is stored in the
        /// registry. A result of -1 is stored as is, and InitRegistryData treats it as out of range
        /// on the next start, so the default layout is selected. The whole app shuts down when this
        /// window closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (_HasSdiOnly)
            {
                int serializedConnectorIndex = ReadIOConfigurationFromXmlFile();
                Utilities.FrameworkDebugOutput("On Exit, the connector index read from the sdi config file is : " + serializedConnectorIndex, "WPF");
                int connectorIndex = (serializedConnectorIndex >= 0) && (serializedConnectorIndex < _BoardConfigList.Count) ? serializedConnectorIndex : _Default_Config_Index;
                SerializedConnectorIndex = serializedConnectorIndex;

                // This is so that we don't loop back through the configurator
                SaveConfigDataToRegistry();
            }
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Selects the first layout whose input count equals the button's Tag and rebuilds the
        /// configurator arguments for it. Init calls it directly with a null event argument. A Tag
        /// that matches no layout changes nothing, and Int32.Parse throws on a non-numeric Tag.
        /// </summary>
        private void OnConnecterConfigClicked(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            if (radioButton == null)
            {
                return;
            }
            int currentChannel = Int32.Parse(radioButton.Tag.ToString());
            for (int i = 0; i < _BoardConfigList.Count; i++)
            {
                if (currentChannel == _BoardConfigList[i].NumInputChannels)
                {
                    CurrentConnectorIndex = i;
                    SetProcessToLaunchOnIOConfig();
                    radioButton.IsChecked = true;
                    break;
                }
            }
        }

        /// <summary>
        /// The standard comes from the selected item's text, where only "NTSC" counts as NTSC. The
        /// newly active list gets its first entry as current when it has none, which requires a
        /// non-empty list.
        /// </summary>
        private void OnVideoStandardComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo == null)
            {
                return;
            }
            var item = combo.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                IsNTSC = item.Content.ToString() == "NTSC";
                if (IsNTSC)
                {
                    if(_NtscFormats.CurrentVideoSettings == null)
                    {
                        _NtscFormats.CurrentVideoSettings = NtscFormats[0];
                    }
                }
                else
                {
                    if (_PalFormats.CurrentVideoSettings == null)
                    {
                        _PalFormats.CurrentVideoSettings = _PalFormats[0];
                    }
                }
            }
        }

        /// <summary>
        /// The chosen format's name is stored so that LoadSdiCardDefaultSettings can find the same
        /// entry by name on the next start.
        /// </summary>
        private void FormatResolutionCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo == null || combo.SelectedItem == null)
            {
                return;
            }

            var item = combo.SelectedItem as VideoSettings;
            if (item != null)
            {
                UserHandler.GetUserHandler().SetAttribute("FormatResolution", item.FormatName, "VideoSettings", true);
            }
        }
        private void ConnectorsPresetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        #endregion

        #region Interface Implementation
        // Raises the PropertyChanged event for the given property name.
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}
