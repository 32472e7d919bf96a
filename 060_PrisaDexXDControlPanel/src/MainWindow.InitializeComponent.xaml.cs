/*
 * Declares the window's named controls as fields and builds them in code. InitializeComponent
 * creates each control, gives it its name and attaches the window's handler methods to its events.
 * It also nests a few controls: each popup gets its menu or grid as Child, and menu items, tabs,
 * section buttons and list items are added in a fixed order. It assigns only Layout_Root to the
 * window's Content. Every field stays null until InitializeComponent runs, so any code that reads
 * these fields must run after it.
 */
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using Microsoft.Win32;
using Components.UI.Controls;
using Components.UI.WindowedControls;
using Framework.Licensing;
using Framework.UI.Admin;
using Framework.UI.Localization;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// The MainWindow.
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, ICancelsStartupEvents
    {
        /// <summary>
        /// InitializeComponent sets this to the window itself before anything else runs, so it
        /// always refers to this same MainWindow.
        /// </summary>
        internal MainWindow Window;
        internal Grid Layout_Root;
        internal Viewbox DPIHandler;
        internal Grid LaunchScreenLayoutRootGrid;
        internal Grid TopBarBackground;
        internal Components.UI.Styles.OnyxToggleButton KvmToggleButton;
        internal StackPanel KvmStatusTextStackPanel;
        internal TextBlock KvmStatusTextBlock;
        /// <summary>
        /// The popup's Child is KvmMenu, and its Opened event runs OnKvmMenuOpened each time the
        /// popup opens.
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup KvmPopup;
        /// <summary>
        /// Holds five items in this order: Off, MonitorOnly, FullControl, Security, then the NDI
        /// output quality item.
        /// </summary>
        internal Menu KvmMenu;
        /// <summary>
        /// Off, MonitorOnly and FullControl all use OnKvmMenuClick, so that handler must tell the
        /// three apart by sender. Security and the NDI item each have their own handler.
        /// </summary>
        internal MenuItem KvmMenuItem_Off;
        internal MenuItem KvmMenuItem_MonitorOnly;
        internal MenuItem KvmMenuItem_FullControl;
        internal MenuItem KvmMenuItem_Security;
        internal MenuItem NDIOutputQualityMenuItem;
        /// <summary>
        /// The popup's Child is Dialog_grid.
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup NDICodecQualityPopup;
        internal Grid Dialog_grid;
        internal Border Bottom_Header_BG;
        /// <summary>
        /// Clicking this button calls NDICodecQualityPopup_Closed, so that handler runs on a button
        /// Click and not on the popup's own Closed event.
        /// </summary>
        internal Components.UI.Styles.OnyxButton Close_Button;
        internal Border Top_Header_BG;
        internal Framework.UI.Admin.NDIOutputQualityUserControl NDIOutCodecQualityCtrl;
        internal Grid ContentRoot;
        internal Rectangle UserBackdropSolidColorRectangle;
        internal Rectangle UserBackdropGradientRectangle;
        /// <summary>
        /// The top and bottom stops are added, in that order, to a single LinearGradientBrush that
        /// fills UserBackdropGradientRectangle. Changing a stop's color recolors the rectangle
        /// without creating a new brush.
        /// </summary>
        internal GradientStop UserBackdropGradientStopTop;
        internal GradientStop UserBackdropGradientStopBottom;
        internal Viewbox UserBackdropImageViewBox;
        internal Image UserBackdropImage;
        /// <summary>
        /// This transform is the backdrop image's RenderTransform, so changing its X or Y shifts
        /// the drawn image without changing its layout size.
        /// </summary>
        internal TranslateTransform UserBackdropImageTranlateXForm;
        internal Grid LeftSideContentGrid;
        internal Grid TCLogoGrid;
        internal Grid LeftSideSectionsGrid;
        /// <summary>
        /// Despite its name, this is a UniformGrid. It holds the six section radio buttons in
        /// order, from NewSession to ExitIxteZo.
        /// </summary>
        internal System.Windows.Controls.Primitives.UniformGrid SectionButtonsStackPanel;
        /// <summary>
        /// All six section buttons use SectionButtons_Click, so that handler must work out from the
        /// sender which section was chosen.
        /// </summary>
        internal RadioButton NewSessionToggleButton;
        internal RadioButton OpenSessionToggleButton;
        internal RadioButton AddOnsToggleButton;
        internal RadioButton ConfigurationToggleButton;
        internal RadioButton HelpToggleButton;
        internal RadioButton ExitIxteZoToggleButton;
        internal Grid RightSideContentGrid;
        internal Rectangle RightSideBackground;
        internal Grid NewSessionOptionsGrid;
        internal StackPanel NewSessionOptionsContentStackPanel;
        internal Grid SessionTitleDividerGrid;
        internal CustomControls.HintTextBox SessionNameTextBox;
        internal ComboBox NewSessionVolumeCombo;
        /// <summary>
        /// Changing the selected template runs TemplateSelectionChanged.
        /// </summary>
        internal ComboBox SessionTemplateComboBox;
        internal Grid SettingsTitleDividerGrid;
        internal Grid NewSessionSettingsGrid;
        internal Grid PresetComboGrid;
        /// <summary>
        /// Changing the selected preset runs PresetComboBox_SelectionChanged.
        /// </summary>
        internal ComboBox PresetComboBox;
        internal Components.UI.Styles.OnyxToggleButton PresetOptionsToggleButton;
        internal System.Windows.Controls.Primitives.Popup PresetsPopup;
        /// <summary>
        /// Holds three menu items: save as, rename and delete. They exist only as locals in
        /// InitializeComponent, so code can reach them only through Items.
        /// </summary>
        internal Menu PresetsMenu;
        /// <summary>
        /// The video standard, format, color space and orientation combo boxes all use
        /// SessionSetting_SelectionChanged.
        /// </summary>
        internal ComboBox VideoStandardComboBox;
        /// <summary>
        /// InitializeComponent adds this item to VideoStandardComboBox as its only item there.
        /// </summary>
        internal ComboBoxItem OtherVideoStandardItem;
        internal ComboBox FormatComboBox;
        internal ComboBox ColorSpaceComboBox;
        internal ComboBox OrientationRatioComboBox;
        internal TimecodeConfig TheTimecodeConfig;
        internal Grid SessionFormatWarningMessage;
        internal Grid NewSessionGrid;
        internal StackPanel StartScreenSessionInfoStackPanel;
        internal Button CreateSessionButton;
        /// <summary>
        /// Its IsVisibleChanged event runs OpenSessionOptionsGrid_IsVisibleChanged, so that handler
        /// fires whenever this section is shown or hidden.
        /// </summary>
        internal Grid OpenSessionOptionsGrid;
        internal Grid OpenSessionOptionsContentGrid;
        internal CustomControls.HintTextBox DriveSearchTextBox;
        internal Button ClearSearchBoxButton;
        internal ScrollViewer DrivesScrollViewer;
        internal StackPanel OpenSessionDrivesStackPanel;
        internal ItemsControl OpenSessionDrivesStackPanelControl;
        internal Grid OpenSessionDetailsGrid;
        internal System.Windows.Controls.Primitives.ToggleButton ManageSessionToggleButton;
        /// <summary>
        /// The popup's Child is ManageSessionMenu, and closing the popup runs
        /// ManageSessionPopup_Closed.
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup ManageSessionPopup;
        /// <summary>
        /// Holds five menu items, kept only as locals: backup, rename, data link keys, browse and
        /// delete, each with its own Click handler.
        /// </summary>
        internal Menu ManageSessionMenu;
        internal Grid SessionDetailsGrid;
        internal TextBlock SessionDetailsName;
        internal Grid StartOpenSessionGrid;
        internal StackPanel StartOpenSessionInfoStackPanel;
        internal Button OpenLiveProductionButton;
        internal Grid AddOnsOptionsGrid;
        internal Grid AddOnsContentGrid;
        internal ListView AddOnsListView;
        /// <summary>
        /// Its IsVisibleChanged event runs ConfigurationOptionsGrid_IsVisibleChanged whenever the
        /// configuration section is shown or hidden.
        /// </summary>
        internal Grid ConfigurationOptionsGrid;
        /// <summary>
        /// Holds two tabs: SettingsTab at index 0 and ConnectorsTab at index 1.
        /// </summary>
        internal TabControl ConfigurationOptionsTabControl;
        internal TabItem SettingsTab;
        internal Grid SettingsTabContentsGrid;
        internal StackPanel SettingsTabContentStackPanel;
        internal Grid AdminTitleDividerGrid;
        internal Grid LivePanelGrid;
        internal CustomControls.HintTextBox LivePanelPasswordTextBox;
        internal CheckBox LivePanelRquiresPasswordCheckbox;
        internal Grid LicensingGrid;
        internal StackPanel LicenseLabels;
        internal TextBlock SerialLabelTextBlock;
        internal TextBlock LicensesLabelTextBlock;
        internal Border LicenseInformation;
        internal TextBlock SerialTextBlock;
        internal TextBlock LicensesTextBlock;
        internal CustomControls.HintTextBox PremiumAccessFeatureKeyTextBox;
        internal Button PremiumAccessFeatureButton;
        internal Border FeatureKeyInformation;
        internal TextBlock FeatureKeyInformationTextBlock;
        internal Button DeactivateProductButton;
        internal Grid DHCPGrid;
        /// <summary>
        /// Both Checked and Unchecked run EnableDHCPCheckbox_Changed, so the handler fires on every
        /// toggle and must read IsChecked to know the new state. In WPF, setting IsChecked from
        /// code also raises these events.
        /// </summary>
        internal CheckBox EnableDHCPCheckbox;
        internal Grid UpdateTitleDividerGrid;
        internal Button UpdateIxtezoButton;
        internal Grid BackdropTitleDividerGrid;
        internal ComboBox BackdropTypeComboBox;
        internal Button BackdropResetButton;
        internal Grid BackdropImageControlsGrid;
        internal CustomControls.HintTextBox ImageNameTextBox;
        internal Button ChooseImageButton;
        internal TextSlider ImageScaleSlider;
        internal TextSlider ImageBlurSlider;
        internal TextSlider ImageOpacitySlider;
        /// <summary>
        /// The red, green and blue text label sliders for the image backdrop all use
        /// ImageTextLabelSlider_ValueChanged.
        /// </summary>
        internal TextSlider ImageTextLabelRedSlider;
        internal TextSlider ImageTextLabelGreenSlider;
        internal TextSlider ImageTextLabelBlueSlider;
        internal Grid SolidColorControlsGrid;
        /// <summary>
        /// The solid color RGB sliders use SolidColorSlider_ValueChanged, and the solid color text
        /// label sliders use SolidColorTextLabelSlider_ValueChanged.
        /// </summary>
        internal TextSlider SolidColorRedSlider;
        internal TextSlider SolidColorGreenSlider;
        internal TextSlider SolidColorBlueSlider;
        internal TextSlider SolidColorTextLabelRedSlider;
        internal TextSlider SolidColorTextLabelGreenSlider;
        internal TextSlider SolidColorTextLabelBlueSlider;
        internal Grid GradientControlsGrid;
        /// <summary>
        /// The gradient sliders form three RGB groups: top, bottom and text label. Each group has
        /// its own ValueChanged handler.
        /// </summary>
        internal TextSlider GradientTopRedSlider;
        internal TextSlider GradientTopGreenSlider;
        internal TextSlider GradientTopBlueSlider;
        internal TextSlider GradientBottomRedSlider;
        internal TextSlider GradientBottomGreenSlider;
        internal TextSlider GradientBottomBlueSlider;
        internal TextSlider GradientTextLabelRedSlider;
        internal TextSlider GradientTextLabelGreenSlider;
        internal TextSlider GradientTextLabelBlueSlider;
        internal TabItem ConnectorsTab;
        internal Grid ConnectorsTabContentsGrid;
        internal StackPanel ConnectorsTabContentStackPanel;
        internal Grid GenlockDividerGrid;
        internal CheckBox UseBlackburstCheckbox;
        internal Grid CardATitleDividerGrid;
        /// <summary>
        /// The card A and card B combo boxes both use ConnectorCardComboBox_SelectionChanged, which
        /// must tell the cards apart by sender.
        /// </summary>
        internal ComboBox ConnectorCardAComboBox;
        /// <summary>
        /// InitializeComponent creates the eight card A connector controls, even numbers first and
        /// then odd, with no events attached. The same holds for card B.
        /// </summary>
        internal SDIConnectorUserControl SdiA2;
        internal SDIConnectorUserControl SdiA4;
        internal SDIConnectorUserControl SdiA6;
        internal SDIConnectorUserControl SdiA8;
        internal SDIConnectorUserControl SdiA1;
        internal SDIConnectorUserControl SdiA3;
        internal SDIConnectorUserControl SdiA5;
        internal SDIConnectorUserControl SdiA7;
        internal Grid CardBTitleDividerGrid;
        internal Grid CardBControlGrid;
        internal ComboBox ConnectorCardBComboBox;
        internal SDIConnectorUserControl SdiB2;
        internal SDIConnectorUserControl SdiB4;
        internal SDIConnectorUserControl SdiB6;
        internal SDIConnectorUserControl SdiB8;
        internal SDIConnectorUserControl SdiB1;
        internal SDIConnectorUserControl SdiB3;
        internal SDIConnectorUserControl SdiB5;
        internal SDIConnectorUserControl SdiB7;
        internal StackPanel ConnectorCardsWarningMessage;
        /// <summary>
        /// The revert and apply buttons each have their own Click handler.
        /// </summary>
        internal Button RevertConnectorChangesButton;
        internal Button ApplyConnectorChangesButton;
        internal Grid HelpOptionsGrid;
        internal Grid HelpContentGrid;
        internal ListView DocumentationListView;
        internal ListView SupportListView;
        internal ListView LicenseAgreementsListView;
        internal Grid ExitIxteZoOptionsGrid;
        internal Grid ExitIxteZoContentGrid;
        internal ListView ExitIxteZoListView;
        /// <summary>
        /// The three exit items are added in the order Exit, Restart, Shutdown, with no event
        /// attached to them in InitializeComponent.
        /// </summary>
        internal ListViewItem ExitTC_Exit;
        internal ListViewItem ExitTC_Restart;
        internal ListViewItem ExitTC_Shutdown;
        internal Border AutoLaunchSessionMessage;
        internal TextBlock CountdownTextBlock;
        /// <summary>
        /// The popup's Child is RenamePopupLayoutRoot.
        /// </summary>
        internal System.Windows.Controls.Primitives.Popup RenamePopup;
        internal Grid RenamePopupLayoutRoot;
        internal TextBlock RenamePopupWindowTitleTextBlock;
        internal TextBlock RenamePopupNewNameLabel;
        /// <summary>
        /// Each key pressed in the new name box runs RenamePopupNewNameTextBox_KeyDown.
        /// </summary>
        internal TextBox RenamePopupNewNameTextBox;
        /// <summary>
        /// Holds the rename button and then the cancel button, each with its own Click handler.
        /// </summary>
        internal StackPanel Lower_Buttons_StackPanel;
        internal Components.UI.Styles.OnyxButton RenamePopupRenameButton;
        internal Components.UI.Styles.OnyxButton RenamePopupCancelButton;

        /// <summary>
        /// Creates the window's controls and wires their events.
        /// </summary>
        private void InitializeComponent()
        {
            Window = this;
            Name = "Window";
            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
            PreviewMouseDown += MainWindowPreviewMouseDown;
            PreviewKeyDown += MainWindowPreviewKeyDown;

            Layout_Root = new Grid { Name = "Layout_Root" };
            Content = Layout_Root;
            DPIHandler = new Viewbox { Name = "DPIHandler" };
            LaunchScreenLayoutRootGrid = new Grid { Name = "LaunchScreenLayoutRootGrid" };
            TopBarBackground = new Grid { Name = "TopBarBackground" };

            // Remote control (KVM) menu
            KvmToggleButton = new Components.UI.Styles.OnyxToggleButton { Name = "KvmToggleButton" };
            KvmStatusTextStackPanel = new StackPanel { Name = "KvmStatusTextStackPanel" };
            KvmStatusTextBlock = new TextBlock { Name = "KvmStatusTextBlock" };
            KvmPopup = new System.Windows.Controls.Primitives.Popup { Name = "KvmPopup" };
            KvmPopup.Opened += OnKvmMenuOpened;
            KvmMenu = new Menu { Name = "KvmMenu" };
            KvmPopup.Child = KvmMenu;
            KvmMenuItem_Off = new MenuItem { Name = "KvmMenuItem_Off" };
            KvmMenuItem_Off.Click += OnKvmMenuClick;
            KvmMenuItem_MonitorOnly = new MenuItem { Name = "KvmMenuItem_MonitorOnly" };
            KvmMenuItem_MonitorOnly.Click += OnKvmMenuClick;
            KvmMenuItem_FullControl = new MenuItem { Name = "KvmMenuItem_FullControl" };
            KvmMenuItem_FullControl.Click += OnKvmMenuClick;
            KvmMenuItem_Security = new MenuItem { Name = "KvmMenuItem_Security" };
            KvmMenuItem_Security.Click += OnKvmSecurityClick;
            NDIOutputQualityMenuItem = new MenuItem { Name = "NDIOutputQualityMenuItem" };
            NDIOutputQualityMenuItem.Click += OnNDIOutputQualityClick;
            KvmMenu.Items.Add(KvmMenuItem_Off);
            KvmMenu.Items.Add(KvmMenuItem_MonitorOnly);
            KvmMenu.Items.Add(KvmMenuItem_FullControl);
            KvmMenu.Items.Add(KvmMenuItem_Security);
            KvmMenu.Items.Add(NDIOutputQualityMenuItem);

            // NDI output quality dialog
            NDICodecQualityPopup = new System.Windows.Controls.Primitives.Popup { Name = "NDICodecQualityPopup" };
            Dialog_grid = new Grid { Name = "Dialog_grid" };
            NDICodecQualityPopup.Child = Dialog_grid;
            Bottom_Header_BG = new Border { Name = "Bottom_Header_BG" };
            Close_Button = new Components.UI.Styles.OnyxButton { Name = "Close_Button" };
            Close_Button.Click += NDICodecQualityPopup_Closed;
            Top_Header_BG = new Border { Name = "Top_Header_BG" };
            NDIOutCodecQualityCtrl = new Framework.UI.Admin.NDIOutputQualityUserControl { Name = "NDIOutCodecQualityCtrl" };

            // User backdrop
            ContentRoot = new Grid { Name = "ContentRoot" };
            UserBackdropSolidColorRectangle = new Rectangle { Name = "UserBackdropSolidColorRectangle" };
            UserBackdropGradientRectangle = new Rectangle { Name = "UserBackdropGradientRectangle" };
            UserBackdropGradientStopTop = new GradientStop();
            UserBackdropGradientStopBottom = new GradientStop();
            var backdropGradientBrush = new LinearGradientBrush();
            backdropGradientBrush.GradientStops.Add(UserBackdropGradientStopTop);
            backdropGradientBrush.GradientStops.Add(UserBackdropGradientStopBottom);
            UserBackdropGradientRectangle.Fill = backdropGradientBrush;
            UserBackdropImageViewBox = new Viewbox { Name = "UserBackdropImageViewBox" };
            UserBackdropImage = new Image { Name = "UserBackdropImage" };
            UserBackdropImageTranlateXForm = new TranslateTransform();
            UserBackdropImage.RenderTransform = UserBackdropImageTranlateXForm;

            // Section buttons
            LeftSideContentGrid = new Grid { Name = "LeftSideContentGrid" };
            TCLogoGrid = new Grid { Name = "TCLogoGrid" };
            LeftSideSectionsGrid = new Grid { Name = "LeftSideSectionsGrid" };
            SectionButtonsStackPanel = new System.Windows.Controls.Primitives.UniformGrid { Name = "SectionButtonsStackPanel" };
            NewSessionToggleButton = new RadioButton { Name = "NewSessionToggleButton" };
            NewSessionToggleButton.Click += SectionButtons_Click;
            OpenSessionToggleButton = new RadioButton { Name = "OpenSessionToggleButton" };
            OpenSessionToggleButton.Click += SectionButtons_Click;
            AddOnsToggleButton = new RadioButton { Name = "AddOnsToggleButton" };
            AddOnsToggleButton.Click += SectionButtons_Click;
            ConfigurationToggleButton = new RadioButton { Name = "ConfigurationToggleButton" };
            ConfigurationToggleButton.Click += SectionButtons_Click;
            HelpToggleButton = new RadioButton { Name = "HelpToggleButton" };
            HelpToggleButton.Click += SectionButtons_Click;
            ExitIxteZoToggleButton = new RadioButton { Name = "ExitIxteZoToggleButton" };
            ExitIxteZoToggleButton.Click += SectionButtons_Click;
            SectionButtonsStackPanel.Children.Add(NewSessionToggleButton);
            SectionButtonsStackPanel.Children.Add(OpenSessionToggleButton);
            SectionButtonsStackPanel.Children.Add(AddOnsToggleButton);
            SectionButtonsStackPanel.Children.Add(ConfigurationToggleButton);
            SectionButtonsStackPanel.Children.Add(HelpToggleButton);
            SectionButtonsStackPanel.Children.Add(ExitIxteZoToggleButton);

            RightSideContentGrid = new Grid { Name = "RightSideContentGrid" };
            RightSideBackground = new Rectangle { Name = "RightSideBackground" };

            // New session
            NewSessionOptionsGrid = new Grid { Name = "NewSessionOptionsGrid" };
            NewSessionOptionsContentStackPanel = new StackPanel { Name = "NewSessionOptionsContentStackPanel" };
            SessionTitleDividerGrid = new Grid { Name = "SessionTitleDividerGrid" };
            SessionNameTextBox = new CustomControls.HintTextBox { Name = "SessionNameTextBox" };
            NewSessionVolumeCombo = new ComboBox { Name = "NewSessionVolumeCombo" };
            SessionTemplateComboBox = new ComboBox { Name = "SessionTemplateComboBox" };
            SessionTemplateComboBox.SelectionChanged += TemplateSelectionChanged;
            SettingsTitleDividerGrid = new Grid { Name = "SettingsTitleDividerGrid" };
            NewSessionSettingsGrid = new Grid { Name = "NewSessionSettingsGrid" };
            PresetComboGrid = new Grid { Name = "PresetComboGrid" };
            PresetComboBox = new ComboBox { Name = "PresetComboBox" };
            PresetComboBox.SelectionChanged += PresetComboBox_SelectionChanged;
            PresetOptionsToggleButton = new Components.UI.Styles.OnyxToggleButton { Name = "PresetOptionsToggleButton" };
            PresetsPopup = new System.Windows.Controls.Primitives.Popup { Name = "PresetsPopup" };
            PresetsMenu = new Menu { Name = "PresetsMenu" };
            PresetsPopup.Child = PresetsMenu;
            var presetSaveAsMenuItem = new MenuItem();
            presetSaveAsMenuItem.Click += PresetMenuOnSaveAsClick;
            var presetRenameMenuItem = new MenuItem();
            presetRenameMenuItem.Click += PresetMenuOnRenameClick;
            var presetDeleteMenuItem = new MenuItem();
            presetDeleteMenuItem.Click += PresetMenuOnDeleteClick;
            PresetsMenu.Items.Add(presetSaveAsMenuItem);
            PresetsMenu.Items.Add(presetRenameMenuItem);
            PresetsMenu.Items.Add(presetDeleteMenuItem);
            VideoStandardComboBox = new ComboBox { Name = "VideoStandardComboBox" };
            VideoStandardComboBox.SelectionChanged += SessionSetting_SelectionChanged;
            OtherVideoStandardItem = new ComboBoxItem { Name = "OtherVideoStandardItem" };
            VideoStandardComboBox.Items.Add(OtherVideoStandardItem);
            FormatComboBox = new ComboBox { Name = "FormatComboBox" };
            FormatComboBox.SelectionChanged += SessionSetting_SelectionChanged;
            ColorSpaceComboBox = new ComboBox { Name = "ColorSpaceComboBox" };
            ColorSpaceComboBox.SelectionChanged += SessionSetting_SelectionChanged;
            OrientationRatioComboBox = new ComboBox { Name = "OrientationRatioComboBox" };
            OrientationRatioComboBox.SelectionChanged += SessionSetting_SelectionChanged;
            TheTimecodeConfig = new TimecodeConfig { Name = "TheTimecodeConfig" };
            SessionFormatWarningMessage = new Grid { Name = "SessionFormatWarningMessage" };
            NewSessionGrid = new Grid { Name = "NewSessionGrid" };
            StartScreenSessionInfoStackPanel = new StackPanel { Name = "StartScreenSessionInfoStackPanel" };
            CreateSessionButton = new Button { Name = "CreateSessionButton" };
            CreateSessionButton.Click += CreateNewSessionClick;

            // Open session
            OpenSessionOptionsGrid = new Grid { Name = "OpenSessionOptionsGrid" };
            OpenSessionOptionsGrid.IsVisibleChanged += OpenSessionOptionsGrid_IsVisibleChanged;
            OpenSessionOptionsContentGrid = new Grid { Name = "OpenSessionOptionsContentGrid" };
            DriveSearchTextBox = new CustomControls.HintTextBox { Name = "DriveSearchTextBox" };
            ClearSearchBoxButton = new Button { Name = "ClearSearchBoxButton" };
            ClearSearchBoxButton.Click += ClearSearchBoxButton_Click;
            DrivesScrollViewer = new ScrollViewer { Name = "DrivesScrollViewer" };
            OpenSessionDrivesStackPanel = new StackPanel { Name = "OpenSessionDrivesStackPanel" };
            OpenSessionDrivesStackPanelControl = new ItemsControl { Name = "OpenSessionDrivesStackPanelControl" };
            OpenSessionDetailsGrid = new Grid { Name = "OpenSessionDetailsGrid" };
            ManageSessionToggleButton = new System.Windows.Controls.Primitives.ToggleButton { Name = "ManageSessionToggleButton" };
            ManageSessionPopup = new System.Windows.Controls.Primitives.Popup { Name = "ManageSessionPopup" };
            ManageSessionPopup.Closed += ManageSessionPopup_Closed;
            ManageSessionMenu = new Menu { Name = "ManageSessionMenu" };
            ManageSessionPopup.Child = ManageSessionMenu;
            var manageBackupMenuItem = new MenuItem();
            manageBackupMenuItem.Click += ManageSessionBackupClick;
            var manageRenameMenuItem = new MenuItem();
            manageRenameMenuItem.Click += ManageSessionRenameClick;
            var manageDataLinkKeysMenuItem = new MenuItem();
            manageDataLinkKeysMenuItem.Click += ManageSessionDataLinkKeysClick;
            var manageBrowseMenuItem = new MenuItem();
            manageBrowseMenuItem.Click += ManageSessionBrowseClick;
            var manageDeleteMenuItem = new MenuItem();
            manageDeleteMenuItem.Click += ManageSessionDeleteClick;
            ManageSessionMenu.Items.Add(manageBackupMenuItem);
            ManageSessionMenu.Items.Add(manageRenameMenuItem);
            ManageSessionMenu.Items.Add(manageDataLinkKeysMenuItem);
            ManageSessionMenu.Items.Add(manageBrowseMenuItem);
            ManageSessionMenu.Items.Add(manageDeleteMenuItem);
            SessionDetailsGrid = new Grid { Name = "SessionDetailsGrid" };
            SessionDetailsName = new TextBlock { Name = "SessionDetailsName" };
            StartOpenSessionGrid = new Grid { Name = "StartOpenSessionGrid" };
            StartOpenSessionInfoStackPanel = new StackPanel { Name = "StartOpenSessionInfoStackPanel" };
            OpenLiveProductionButton = new Button { Name = "OpenLiveProductionButton" };
            OpenLiveProductionButton.Click += OpenExistingSessionClick;

            // Add-ons
            AddOnsOptionsGrid = new Grid { Name = "AddOnsOptionsGrid" };
            AddOnsContentGrid = new Grid { Name = "AddOnsContentGrid" };
            AddOnsListView = new ListView { Name = "AddOnsListView" };

            // Configuration
            ConfigurationOptionsGrid = new Grid { Name = "ConfigurationOptionsGrid" };
            ConfigurationOptionsGrid.IsVisibleChanged += ConfigurationOptionsGrid_IsVisibleChanged;
            ConfigurationOptionsTabControl = new TabControl { Name = "ConfigurationOptionsTabControl" };
            SettingsTab = new TabItem { Name = "SettingsTab" };
            SettingsTabContentsGrid = new Grid { Name = "SettingsTabContentsGrid" };
            SettingsTabContentStackPanel = new StackPanel { Name = "SettingsTabContentStackPanel" };
            AdminTitleDividerGrid = new Grid { Name = "AdminTitleDividerGrid" };
            LivePanelGrid = new Grid { Name = "LivePanelGrid" };
            LivePanelPasswordTextBox = new CustomControls.HintTextBox { Name = "LivePanelPasswordTextBox" };
            LivePanelRquiresPasswordCheckbox = new CheckBox { Name = "LivePanelRquiresPasswordCheckbox" };
            LicensingGrid = new Grid { Name = "LicensingGrid" };
            LicenseLabels = new StackPanel { Name = "LicenseLabels" };
            SerialLabelTextBlock = new TextBlock { Name = "SerialLabelTextBlock" };
            LicensesLabelTextBlock = new TextBlock { Name = "LicensesLabelTextBlock" };
            LicenseInformation = new Border { Name = "LicenseInformation" };
            SerialTextBlock = new TextBlock { Name = "SerialTextBlock" };
            LicensesTextBlock = new TextBlock { Name = "LicensesTextBlock" };
            PremiumAccessFeatureKeyTextBox = new CustomControls.HintTextBox { Name = "PremiumAccessFeatureKeyTextBox" };
            PremiumAccessFeatureButton = new Button { Name = "PremiumAccessFeatureButton" };
            PremiumAccessFeatureButton.Click += PremiumAccessFeatureButton_Click;
            FeatureKeyInformation = new Border { Name = "FeatureKeyInformation" };
            FeatureKeyInformationTextBlock = new TextBlock { Name = "FeatureKeyInformationTextBlock" };
            DeactivateProductButton = new Button { Name = "DeactivateProductButton" };
            DeactivateProductButton.Click += DeactivateProducts;
            DHCPGrid = new Grid { Name = "DHCPGrid" };
            EnableDHCPCheckbox = new CheckBox { Name = "EnableDHCPCheckbox" };
            EnableDHCPCheckbox.Checked += EnableDHCPCheckbox_Changed;
            EnableDHCPCheckbox.Unchecked += EnableDHCPCheckbox_Changed;
            UpdateTitleDividerGrid = new Grid { Name = "UpdateTitleDividerGrid" };
            UpdateIxtezoButton = new Button { Name = "UpdateIxtezoButton" };
            UpdateIxtezoButton.Click += UpdateIxtezoButton_Click;

            // Backdrop settings
            BackdropTitleDividerGrid = new Grid { Name = "BackdropTitleDividerGrid" };
            BackdropTypeComboBox = new ComboBox { Name = "BackdropTypeComboBox" };
            BackdropResetButton = new Button { Name = "BackdropResetButton" };
            BackdropResetButton.Click += BackdropResetButton_Click;
            BackdropImageControlsGrid = new Grid { Name = "BackdropImageControlsGrid" };
            ImageNameTextBox = new CustomControls.HintTextBox { Name = "ImageNameTextBox" };
            ChooseImageButton = new Button { Name = "ChooseImageButton" };
            ChooseImageButton.Click += ChooseImageButton_Click;
            ImageScaleSlider = new TextSlider { Name = "ImageScaleSlider" };
            ImageBlurSlider = new TextSlider { Name = "ImageBlurSlider" };
            ImageOpacitySlider = new TextSlider { Name = "ImageOpacitySlider" };
            ImageTextLabelRedSlider = new TextSlider { Name = "ImageTextLabelRedSlider" };
            ImageTextLabelRedSlider.ValueChanged += ImageTextLabelSlider_ValueChanged;
            ImageTextLabelGreenSlider = new TextSlider { Name = "ImageTextLabelGreenSlider" };
            ImageTextLabelGreenSlider.ValueChanged += ImageTextLabelSlider_ValueChanged;
            ImageTextLabelBlueSlider = new TextSlider { Name = "ImageTextLabelBlueSlider" };
            ImageTextLabelBlueSlider.ValueChanged += ImageTextLabelSlider_ValueChanged;
            SolidColorControlsGrid = new Grid { Name = "SolidColorControlsGrid" };
            SolidColorRedSlider = new TextSlider { Name = "SolidColorRedSlider" };
            SolidColorRedSlider.ValueChanged += SolidColorSlider_ValueChanged;
            SolidColorGreenSlider = new TextSlider { Name = "SolidColorGreenSlider" };
            SolidColorGreenSlider.ValueChanged += SolidColorSlider_ValueChanged;
            SolidColorBlueSlider = new TextSlider { Name = "SolidColorBlueSlider" };
            SolidColorBlueSlider.ValueChanged += SolidColorSlider_ValueChanged;
            SolidColorTextLabelRedSlider = new TextSlider { Name = "SolidColorTextLabelRedSlider" };
            SolidColorTextLabelRedSlider.ValueChanged += SolidColorTextLabelSlider_ValueChanged;
            SolidColorTextLabelGreenSlider = new TextSlider { Name = "SolidColorTextLabelGreenSlider" };
            SolidColorTextLabelGreenSlider.ValueChanged += SolidColorTextLabelSlider_ValueChanged;
            SolidColorTextLabelBlueSlider = new TextSlider { Name = "SolidColorTextLabelBlueSlider" };
            SolidColorTextLabelBlueSlider.ValueChanged += SolidColorTextLabelSlider_ValueChanged;
            GradientControlsGrid = new Grid { Name = "GradientControlsGrid" };
            GradientTopRedSlider = new TextSlider { Name = "GradientTopRedSlider" };
            GradientTopRedSlider.ValueChanged += GradientTopSlider_ValueChanged;
            GradientTopGreenSlider = new TextSlider { Name = "GradientTopGreenSlider" };
            GradientTopGreenSlider.ValueChanged += GradientTopSlider_ValueChanged;
            GradientTopBlueSlider = new TextSlider { Name = "GradientTopBlueSlider" };
            GradientTopBlueSlider.ValueChanged += GradientTopSlider_ValueChanged;
            GradientBottomRedSlider = new TextSlider { Name = "GradientBottomRedSlider" };
            GradientBottomRedSlider.ValueChanged += GradientBottomSlider_ValueChanged;
            GradientBottomGreenSlider = new TextSlider { Name = "GradientBottomGreenSlider" };
            GradientBottomGreenSlider.ValueChanged += GradientBottomSlider_ValueChanged;
            GradientBottomBlueSlider = new TextSlider { Name = "GradientBottomBlueSlider" };
            GradientBottomBlueSlider.ValueChanged += GradientBottomSlider_ValueChanged;
            GradientTextLabelRedSlider = new TextSlider { Name = "GradientTextLabelRedSlider" };
            GradientTextLabelRedSlider.ValueChanged += GradientTextLabelSlider_ValueChanged;
            GradientTextLabelGreenSlider = new TextSlider { Name = "GradientTextLabelGreenSlider" };
            GradientTextLabelGreenSlider.ValueChanged += GradientTextLabelSlider_ValueChanged;
            GradientTextLabelBlueSlider = new TextSlider { Name = "GradientTextLabelBlueSlider" };
            GradientTextLabelBlueSlider.ValueChanged += GradientTextLabelSlider_ValueChanged;

            // Connector cards
            ConnectorsTab = new TabItem { Name = "ConnectorsTab" };
            ConfigurationOptionsTabControl.Items.Add(SettingsTab);
            ConfigurationOptionsTabControl.Items.Add(ConnectorsTab);
            ConnectorsTabContentsGrid = new Grid { Name = "ConnectorsTabContentsGrid" };
            ConnectorsTabContentStackPanel = new StackPanel { Name = "ConnectorsTabContentStackPanel" };
            GenlockDividerGrid = new Grid { Name = "GenlockDividerGrid" };
            UseBlackburstCheckbox = new CheckBox { Name = "UseBlackburstCheckbox" };
            CardATitleDividerGrid = new Grid { Name = "CardATitleDividerGrid" };
            ConnectorCardAComboBox = new ComboBox { Name = "ConnectorCardAComboBox" };
            ConnectorCardAComboBox.SelectionChanged += ConnectorCardComboBox_SelectionChanged;
            SdiA2 = new SDIConnectorUserControl { Name = "SdiA2" };
            SdiA4 = new SDIConnectorUserControl { Name = "SdiA4" };
            SdiA6 = new SDIConnectorUserControl { Name = "SdiA6" };
            SdiA8 = new SDIConnectorUserControl { Name = "SdiA8" };
            SdiA1 = new SDIConnectorUserControl { Name = "SdiA1" };
            SdiA3 = new SDIConnectorUserControl { Name = "SdiA3" };
            SdiA5 = new SDIConnectorUserControl { Name = "SdiA5" };
            SdiA7 = new SDIConnectorUserControl { Name = "SdiA7" };
            CardBTitleDividerGrid = new Grid { Name = "CardBTitleDividerGrid" };
            CardBControlGrid = new Grid { Name = "CardBControlGrid" };
            ConnectorCardBComboBox = new ComboBox { Name = "ConnectorCardBComboBox" };
            ConnectorCardBComboBox.SelectionChanged += ConnectorCardComboBox_SelectionChanged;
            SdiB2 = new SDIConnectorUserControl { Name = "SdiB2" };
            SdiB4 = new SDIConnectorUserControl { Name = "SdiB4" };
            SdiB6 = new SDIConnectorUserControl { Name = "SdiB6" };
            SdiB8 = new SDIConnectorUserControl { Name = "SdiB8" };
            SdiB1 = new SDIConnectorUserControl { Name = "SdiB1" };
            SdiB3 = new SDIConnectorUserControl { Name = "SdiB3" };
            SdiB5 = new SDIConnectorUserControl { Name = "SdiB5" };
            SdiB7 = new SDIConnectorUserControl { Name = "SdiB7" };
            ConnectorCardsWarningMessage = new StackPanel { Name = "ConnectorCardsWarningMessage" };
            RevertConnectorChangesButton = new Button { Name = "RevertConnectorChangesButton" };
            RevertConnectorChangesButton.Click += RevertConnectorChangesButton_Click;
            ApplyConnectorChangesButton = new Button { Name = "ApplyConnectorChangesButton" };
            ApplyConnectorChangesButton.Click += ApplyConnectorChangesButton_Click;

            // Help
            HelpOptionsGrid = new Grid { Name = "HelpOptionsGrid" };
            HelpContentGrid = new Grid { Name = "HelpContentGrid" };
            DocumentationListView = new ListView { Name = "DocumentationListView" };
            SupportListView = new ListView { Name = "SupportListView" };
            LicenseAgreementsListView = new ListView { Name = "LicenseAgreementsListView" };

            // Exit
            ExitIxteZoOptionsGrid = new Grid { Name = "ExitIxteZoOptionsGrid" };
            ExitIxteZoContentGrid = new Grid { Name = "ExitIxteZoContentGrid" };
            ExitIxteZoListView = new ListView { Name = "ExitIxteZoListView" };
            ExitTC_Exit = new ListViewItem { Name = "ExitTC_Exit" };
            ExitTC_Restart = new ListViewItem { Name = "ExitTC_Restart" };
            ExitTC_Shutdown = new ListViewItem { Name = "ExitTC_Shutdown" };
            ExitIxteZoListView.Items.Add(ExitTC_Exit);
            ExitIxteZoListView.Items.Add(ExitTC_Restart);
            ExitIxteZoListView.Items.Add(ExitTC_Shutdown);

            AutoLaunchSessionMessage = new Border { Name = "AutoLaunchSessionMessage" };
            CountdownTextBlock = new TextBlock { Name = "CountdownTextBlock" };

            // Rename popup
            RenamePopup = new System.Windows.Controls.Primitives.Popup { Name = "RenamePopup" };
            RenamePopupLayoutRoot = new Grid { Name = "RenamePopupLayoutRoot" };
            RenamePopup.Child = RenamePopupLayoutRoot;
            RenamePopupWindowTitleTextBlock = new TextBlock { Name = "RenamePopupWindowTitleTextBlock" };
            RenamePopupNewNameLabel = new TextBlock { Name = "RenamePopupNewNameLabel" };
            RenamePopupNewNameTextBox = new TextBox { Name = "RenamePopupNewNameTextBox" };
            RenamePopupNewNameTextBox.KeyDown += RenamePopupNewNameTextBox_KeyDown;
            Lower_Buttons_StackPanel = new StackPanel { Name = "Lower_Buttons_StackPanel" };
            RenamePopupRenameButton = new Components.UI.Styles.OnyxButton { Name = "RenamePopupRenameButton" };
            RenamePopupRenameButton.Click += RenamePopupRenameButton_Click;
            RenamePopupCancelButton = new Components.UI.Styles.OnyxButton { Name = "RenamePopupCancelButton" };
            RenamePopupCancelButton.Click += RenamePopupCancelButton_Click;
            Lower_Buttons_StackPanel.Children.Add(RenamePopupRenameButton);
            Lower_Buttons_StackPanel.Children.Add(RenamePopupCancelButton);
        }
    }
}
