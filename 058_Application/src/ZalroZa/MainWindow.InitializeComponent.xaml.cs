/*
 * Builds the main window's control tree in code: InitializeComponent creates every named element,
 * stores each in an internal field declared below, subscribes handlers to their events and nests
 * some of them into parents, popups, menus and the tab control. Four small factories create
 * buttons, toggles, workspace radio buttons and name text boxes with a handler already attached,
 * so each one is wired the moment it is built. Many controls share one handler, so that handler
 * has to tell its callers apart by sender. Every field stays null until InitializeComponent runs,
 * so it must run before any member reads them.
 */
using System;
using System.Collections.Concurrent;
using System.IO.MemoryMappedFiles;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Components.UI.Controls;
using Framework.UI.Commands;
using ReactiveUI;
using Application = System.Windows.Application;
using ProgressBar = System.Windows.Controls.ProgressBar;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Components.UI.Styles;
using Framework.UI.Video;
using System.Windows.Automation.Peers;
using System.Drawing.Text;
using System.Runtime;
using System.Runtime.CompilerServices;
using Components.UI.RemoteCapture;
using Components.UI.RemoteCapture.Controls;
using Components.UI.Ext.Controls;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.UI.Localization;
using System.Windows.Controls.Primitives;
using System.CodeDom.Compiler;

using SingleFaderControl = Components.UI.AudioMixer.SingleFaderControl;

namespace ZalroZa
{
    public partial class MainWindow : RemoteCaptureWindow
    {
        /// <summary>
        /// Each region creates its elements and then attaches handlers and children, so a child
        /// always exists before the line that adds it. Window-level handlers come first, so Loaded,
        /// Closing and the tunnelling key and mouse previews reach the window from the start.
        /// Binding SystemCommands.CloseWindowCommand on the window lets an element inside that
        /// raises the command reach OnExecutedCloseCommand, gated by OnCanExecuteSystemCommand.
        /// Content is set to LayoutRoot straight after it is created, making it the window's root.
        /// </summary>
        private void InitializeComponent()
        {
            //
            // Window
            //

            ZalroZaWindow = this;
            Loaded += OnLoaded;
            Closing += OnClosing;
            SizeChanged += OnSizeChanged;
            PreviewKeyDown += OnPreviewKeyDown;
            PreviewMouseMove += OnPreviewMouseMove;

            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnExecutedCloseCommand, OnCanExecuteSystemCommand));

            LayoutRoot = new Grid();
            Content = LayoutRoot;
            VgaContainer = new Grid();
            MainGrid = new Grid();
            LiveTabBackground = new Rectangle();
            Timecode_Close_controls_grid = new Grid();
            Timecode_Close_stack = new StackPanel();

            //
            // Menu
            //

            KvmMenuGrid = new Grid();
            KvmMenu = new Menu();
            KvmMenuItem_NDI_Header = new MenuItem();
            KvmMenuItem_NDI_Header.SubmenuOpened += OnKvmMenuOpened;
            KvmMenuItem_Off = new MenuItem();
            KvmMenuItem_Off.Click += OnKvmMenuClick;
            KvmMenuItem_MonitorOnly = new MenuItem();
            KvmMenuItem_MonitorOnly.Click += OnKvmMenuClick;
            KvmMenuItem_FullControl = new MenuItem();
            KvmMenuItem_FullControl.Click += OnKvmMenuClick;
            KvmMenuItem_Security = new MenuItem();
            KvmMenuItem_Security.Click += OnKvmSecurityClick;
            KvmMenuItem_NDI_Header.Items.Add(KvmMenuItem_Off);
            KvmMenuItem_NDI_Header.Items.Add(KvmMenuItem_MonitorOnly);
            KvmMenuItem_NDI_Header.Items.Add(KvmMenuItem_FullControl);
            KvmMenuItem_NDI_Header.Items.Add(KvmMenuItem_Security);
            KvmMenu.Items.Add(KvmMenuItem_NDI_Header);

            //
            // Panel Switcher / System Config Gear. Displayed on the Timecode Bar
            //

            Timecode_grid = new Grid();
            background = new Rectangle();
            SystemConfigurationGear_toggle = CreateToggle(SystemConfigGearClicked);
            timecode_stack = new StackPanel();
            Timecode1 = new TextBlock();

            //
            // Title Bar
            //

            Web_Grid = new Grid();
            Help_toggle = new OnyxToggleButton();
            Notification_Grid = new Grid();
            var notificationButton = new NotificationButtonControl();
            notificationButton.RequestWebTools += ShowWebTools;
            Notification_Grid.Children.Add(notificationButton);
            Web_Min_Close_stack = new StackPanel();
            Web_Min_Close_stack.Children.Add(CreateButton(OnMinimizeButtonClicked));
            Exit_OnyxButton = CreateButton(OnExitButtonClicked);
            Web_Min_Close_stack.Children.Add(Exit_OnyxButton);
            MachineName_grid = new Grid();
            MachineName_stack = new StackPanel();
            MachineDisplayName = new TextBlock();
            MachineDisplayName.MouseDown += OnMachineDisplayNameMouseDown;
            MachineDisplayNameText = new TextBox();
            MachineDisplayNameText.PreviewKeyDown += OnMachineDisplayNamePreviewKeyDown;
            MachineDisplayNameText.LostFocus += OnMachineDisplayNameLostFocus;
            TitleBarGrid = new Grid();
            Dragger = new Framework.UI.WindowDragger();
            ProductName_stack = new StackPanel();
            ProductName = new TextBlock();
            MonitorGrid = new Grid();
            InputsContainer = new ContentControl();

            //
            // Footer / Action Bar
            //

            Footer_Main_Grid = new Grid();
            Footer_Layout_grid = new Grid();
            Footer_highlight = new Rectangle();
            Footer_BG = new Rectangle();
            Audio_grid = new Grid();
            Audio_stack = new StackPanel();
            PhonesCombo = new ComboBox();
            cboItem4 = new ComboBoxItem();
            cboItem5 = new ComboBoxItem();
            cboItem6 = new ComboBoxItem();
            cboItem7 = new ComboBoxItem();
            PhonesCombo.Items.Add(cboItem4);
            PhonesCombo.Items.Add(cboItem5);
            PhonesCombo.Items.Add(cboItem6);
            PhonesCombo.Items.Add(cboItem7);
            HeadPhoneSliderGrid = new Grid();
            PhonesVolumeSlider = new ProcampSlider();
            System_Timecode_grid = new Grid();
            Scopes_Setup_button_grid = new Grid();
            Scopes_Setup_stack = new StackPanel();
            Record_toggle = new OnyxToggleButton();
            Record_Grid = new Grid();
            Record_Red_On = new Rectangle();
            Display_toggle = new OnyxToggleButton();
            Setup_toggle = CreateToggle(OnSetupButtonToggled);

            //
            // SYSTEM SETUP PANEL
            //

            Configuration_panel_popup = new DoubleClickPopup();
            Configuration_panel_popup.Opened += OnConfigPanelPopupOpened;
            Configuration_panel_popup.Closed += OnConfigPanelPopupClosed;
            PopupInnerGrid = new Grid();
            Configuration_panel_popup.Child = PopupInnerGrid;
            Bottom_Header_BG_Copy4 = new Border();
            Top_Header_BG_Copy4 = new Border();
            PopupInnerGrid.Children.Add(CreateButton(OnClosePopupClicked));
            panel_content = new Grid();
            TheTabControl = new NormalizedTabControl();

            //
            // INPUTS SETTINGS TAB
            //

            InputSettingsTab = new OnyxTabItem();
            TheTabControl.Items.Add(InputSettingsTab);
            InputSettingsTabInnerGrid = new Grid();
            NC1IO_StackPanel = new StackPanel();
            VideoAdvancedExpander = new AdvancedExpander();
            VideoHeaderGrid = new Grid();
            VideoContentGrid = new Grid();
            InputVideoSourceGrid = new Grid();
            Input_InfoWidget = new InfoWidget();
            Source_Combo_grid = new Grid();
            ExtVideoSourceMenu = new ExtSourcesMenu();
            ExtVideoSourceMenu.Action += OnBrowseMediaClicked;
            ExtVideoSourceMenu.DropDownOpened += OnSourcesDropDownOpened;
            AddOverlayBtn = CreateButton(AddOverlayBtn_Click);
            ExtVideoFormatSP = new StackPanel();
            ExtVideoFormatCombo = new ComboBox();
            ExtVideoFormatCombo.SelectionChanged += ExtInputVideoFormatComboChanged;
            AlphaMatteSourceSP = new StackPanel();
            AlphaMatteSourceCombo = new ComboBox();
            VideoDelay_stack = new StackPanel();
            VideoDelaySlider = new TextSlider();

            AudioAdvancedExpander = new AdvancedExpander();
            AudioHeaderGrid = new Grid();
            AudioSourceGrid = new Grid();
            ExtAudioSourceComboSP = new StackPanel();
            ExtAudioSourceCombo = new ExtSourcesMenu();
            ExtAudioSourceCombo.DropDownOpened += OnSourcesDropDownOpened;
            ExtAudioFormatSP = new StackPanel();
            ExtAudioFormatCombo = new ComboBox();
            AudioDelay_stack = new StackPanel();
            AudioDelaySlider = new TextSlider();

            RoutingExpander = new AdvancedExpander();
            Routing_SubExpanderHeaderGrid = new Grid();
            RoutingSubExpanderTextBlock = new TextBlock();
            Routing_SubExpander_ContentsGrid = new Grid();
            RoutingExpanderContentsGrid = new Grid();
            RoutingGrid = new Grid();
            RoutingLayoutGrid = new Grid();
            AudioRoutingPane = new RoutingPane2();
            RoutingTopLabelGrid = new Grid();
            RoutingSideLabelGrid = new Grid();
            RoutingButtonGrid = new Grid();

            AudioLevelsSubExpander = new AdvancedExpander();
            AudioLevelsSubExpanderHeaderGrid = new Grid();
            AudioLevelsTextBlock = new TextBlock();
            SubExpander_ContentsGrid = new Grid();
            AudioContentGrid = new Grid();
            InputAudioSourceGrid = new Grid();
            dB_grid = new Grid();
            dB_Combo = new ComboBox();
            dBVU = new ComboBoxItem();
            dBFS = new ComboBoxItem();
            dBU = new ComboBoxItem();
            dB_Combo.Items.Add(dBVU);
            dB_Combo.Items.Add(dBFS);
            dB_Combo.Items.Add(dBU);

            Mute_0_stack = new StackPanel();
            AudioToggle_1 = CreateToggle(OnAudioMuteToggledClicked);
            Mute_1_stack = new StackPanel();
            AudioToggle_2 = CreateToggle(OnAudioMuteToggledClicked);
            Mute_2_stack = new StackPanel();
            AudioToggle_3 = CreateToggle(OnAudioMuteToggledClicked);
            Mute_3_stack = new StackPanel();
            AudioToggle_4 = CreateToggle(OnAudioMuteToggledClicked);
            Mute_4_stack = new StackPanel();
            AudioToggle_5 = CreateToggle(OnAudioMuteToggledClicked);
            Mute_5_stack = new StackPanel();
            AudioToggle_6 = CreateToggle(OnAudioMuteToggledClicked);
            Mute_6_stack = new StackPanel();
            AudioToggle_7 = CreateToggle(OnAudioMuteToggledClicked);
            Mute_7_stack = new StackPanel();
            AudioToggle_8 = CreateToggle(OnAudioMuteToggledClicked);

            FaderControlGrid = new Grid();
            dBVU_markings = new Grid();
            dBVU_20 = new TextBlock();
            dBFS_markings = new Grid();
            dBFS_0 = new TextBlock();
            dBU_markings = new Grid();
            SliderMarking = new Grid();
            Gain0Fader = new SingleFaderControl();
            Gain1Fader = new SingleFaderControl();
            Gain2Fader = new SingleFaderControl();
            Gain3Fader = new SingleFaderControl();
            Gain4Fader = new SingleFaderControl();
            Gain5Fader = new SingleFaderControl();
            Gain6Fader = new SingleFaderControl();
            Gain7Fader = new SingleFaderControl();

            //
            // NDI INPUTS SETTINGS PANEL
            //

            NC1IOIP_StackPanel = new StackPanel();
            NC1IOIP_InputVideoAdvancedExpander = new AdvancedExpander();
            NC1IOIP_InputVideoHeaderGrid = new Grid();
            NC1IOIP_InputVideoContentGrid = new Grid();
            InputAVSourceGridIP = new Grid();
            AudioVideoInputSource = new StackPanel();
            ExtVideoFormatSPIP = new StackPanel();
            ExtVideoFormatComboIP = new ComboBox();
            AlphaMatteSourceSPIP = new StackPanel();
            AlphaMatteSourceComboIP = new ComboBox();
            AVDelayStack = new StackPanel();
            VideoDelay_stackIP = new StackPanel();
            VideoDelaySliderIP = new TextSlider();
            AudioDelay_stackIP = new StackPanel();
            AudioDelaySliderIP = new TextSlider();
            InputCaptureDirDP = new StackPanel();
            IsoGrabPathTextIP = new TextBox();
            InputCaptureDirDP.Children.Add(CreateButton(OnSetGrabPathButtonClicked));
            InputCaptureNameSP = new StackPanel();
            GrabFileNameTextIPIN = CreateNameTextBox();

            NC1IOIP_InputAudioAdvancedExpander = new AdvancedExpander();
            NC1IOIP_InputAudioHeaderGrid = new Grid();
            NC1IOIP_InputAudioContentGrid = new Grid();
            dB_gridIP = new Grid();
            dB_ComboIP = new ComboBox();
            dBVUIP = new ComboBoxItem();
            dBFSIP = new ComboBoxItem();
            dBUIP = new ComboBoxItem();
            dB_ComboIP.Items.Add(dBVUIP);
            dB_ComboIP.Items.Add(dBFSIP);
            dB_ComboIP.Items.Add(dBUIP);

            Mute_0_stackIP = new StackPanel();
            AudioToggle_1IP = CreateToggle(OnAudioMuteToggledClicked);
            Mute_1_stackIP = new StackPanel();
            AudioToggle_2IP = CreateToggle(OnAudioMuteToggledClicked);
            Mute_2_stackIP = new StackPanel();
            AudioToggle_3IP = CreateToggle(OnAudioMuteToggledClicked);
            Mute_3_stackIP = new StackPanel();
            AudioToggle_4IP = CreateToggle(OnAudioMuteToggledClicked);
            Mute_4_stackIP = new StackPanel();
            AudioToggle_5IP = CreateToggle(OnAudioMuteToggledClicked);
            Mute_5_stackIP = new StackPanel();
            AudioToggle_6IP = CreateToggle(OnAudioMuteToggledClicked);
            Mute_6_stackIP = new StackPanel();
            AudioToggle_7IP = CreateToggle(OnAudioMuteToggledClicked);
            Mute_7_stackIP = new StackPanel();
            AudioToggle_8IP = CreateToggle(OnAudioMuteToggledClicked);

            FaderControlGridIP = new Grid();
            dBVU_markingsIP = new Grid();
            dBVU_20IP = new TextBlock();
            dBFS_markingsIP = new Grid();
            dBFS_0IP = new TextBlock();
            dBU_markingsIP = new Grid();
            SliderMarkingIP = new Grid();
            Gain0FaderIP = new SingleFaderControl();
            Gain1FaderIP = new SingleFaderControl();
            Gain2FaderIP = new SingleFaderControl();
            Gain3FaderIP = new SingleFaderControl();
            Gain4FaderIP = new SingleFaderControl();
            Gain5FaderIP = new SingleFaderControl();
            Gain6FaderIP = new SingleFaderControl();
            Gain7FaderIP = new SingleFaderControl();
            Input_Tab_Color_Border = new Border();

            //
            // OUTPUTS SETTINGS TAB
            //

            OutputSettingsTab = new OnyxTabItem();
            TheTabControl.Items.Add(OutputSettingsTab);
            OutputVideoAdvancedExpander = new AdvancedExpander();
            OutputVideoHeaderGrid = new Grid();
            OutputVideoContentGrid = new Grid();
            DisplayNameText = CreateNameTextBox();
            ExtOutputVideoSourceSP = new StackPanel();
            ExtOutputVideoSourcesCombo = new ComboBox();
            HardwareNotDetectedCombo = new ComboBox();
            ExtOutputVideoFormatSP = new StackPanel();
            ExtOutputVideoFormatCombo = new ComboBox();
            Output_InfoWidget = new InfoWidget();

            OutputAudioAdvancedExpander = new AdvancedExpander();
            OutputAudioHeaderGrid = new Grid();
            OutputAudioContentGrid = new Grid();
            ExtOutAudioSourceSP = new StackPanel();
            ExtOutputAudioSourcesCombo = new ComboBox();
            ExtOutputAudioFormatSP = new StackPanel();
            HardwareAudio_InfoWidget = new InfoWidget();

            CaptureAdvancedExpander = new AdvancedExpander();
            CaptureHeaderGrid = new Grid();
            CaptureContentGrid = new Grid();
            FileNameText = CreateNameTextBox();
            IsoRecordPathText = new TextBox();
            CaptureContentGrid.Children.Add(CreateButton(OnSetRecordPathButtonClicked));
            GrabFileNameText = CreateNameTextBox();
            IsoGrabPathText = new TextBox();
            CaptureContentGrid.Children.Add(CreateButton(OnSetGrabPathButtonClicked));
            AGC_CheckBox = new CheckBox();

            NC1IOIPSPVideoAdvancedExpander = new AdvancedExpander();
            NC1IOIPSPVideoHeaderGrid = new Grid();
            NC1IOIPSPVideoContentGrid = new Grid();
            ExtVideoSourceMenuIP = new ExtSourcesMenu();
            ExtVideoSourceMenuIP.Action += OnBrowseMediaClicked;
            ExtVideoSourceMenuIP.DropDownOpened += OnSourcesDropDownOpened;
            ExtOutputVideoFormatComboIP = new ComboBox();

            NC1IOIPSPAudioAdvancedExpander = new AdvancedExpander();
            NC1IOIPSPAudioHeaderGrid = new Grid();
            NC1IOIPSPAudioContentGrid = new Grid();
            ExtOutAudioSourceSPIP = new StackPanel();
            ExtOutputAudioSourcesComboIP = new ComboBox();
            ExtOutputAudioFormatSPIP = new StackPanel();
            HardwareAudio_InfoWidgetIP = new InfoWidget();

            NC1IOIPSPCaptureAdvancedExpander = new AdvancedExpander();
            NC1IOIPSPCaptureHeaderGrid = new Grid();
            NC1IOIPSPCaptureContentGrid = new Grid();
            IsoGrabPathTextIPOutGrid = new Grid();
            IsoGrabPathTextIPOut = new TextBox();
            IsoGrabPathTextIPOutGrid.Children.Add(CreateButton(OnSetGrabPathButtonClicked));
            GrabFileNameTextIP = CreateNameTextBox();
            Output_Tab_Color_Border = new Border();

            //
            // COLOR BALANCE TAB
            //

            ColorBalanceTab = new OnyxTabItem();
            TheTabControl.Items.Add(ColorBalanceTab);
            ColorBalanceGrid = new Grid();
            Tab_Color_Border = new Border();

            //
            // Workspace selection
            //

            Display_widget_popup = new Popup();
            DisplayMonitor1 = new Grid();
            Display_widget_popup.Child = DisplayMonitor1;

            DisplayRow1 = new StackPanel();
            DisplayRow1.Children.Add(CreateWorkspaceButton());
            DisplayRow1.Children.Add(CreateWorkspaceButton());
            DisplayRow1.Children.Add(CreateWorkspaceButton());
            DisplayRow1.Children.Add(CreateWorkspaceButton());
            DisplayRow1.Children.Add(CreateWorkspaceButton());
            DisplayMonitor1.Children.Add(DisplayRow1);

            DisplayRow2_SelrotoConnQuad = new StackPanel();
            DisplayRow2_SelrotoConnQuad.Children.Add(CreateWorkspaceButton());
            DisplayRow2_SelrotoConnQuad.Children.Add(CreateWorkspaceButton());
            DisplayRow2_SelrotoConnQuad.Children.Add(CreateWorkspaceButton());
            DisplayRow2_SelrotoConnQuad.Children.Add(CreateWorkspaceButton());
            DisplayRow2_SelrotoConnQuad.Children.Add(CreateWorkspaceButton());
            DisplayMonitor1.Children.Add(DisplayRow2_SelrotoConnQuad);

            DisplayRow2 = new StackPanel();
            DisplayRow2.Children.Add(CreateWorkspaceButton());
            DisplayRow2.Children.Add(CreateWorkspaceButton());
            DisplayRow2.Children.Add(CreateWorkspaceButton());
            DisplayRow2.Children.Add(CreateWorkspaceButton());
            DisplayMonitor1.Children.Add(DisplayRow2);

            DisplayRow3 = new StackPanel();
            DisplayRow3.Children.Add(CreateWorkspaceButton());
            DisplayRow3.Children.Add(CreateWorkspaceButton());
            DisplayRow3.Children.Add(CreateWorkspaceButton());
            DisplayRow3.Children.Add(CreateWorkspaceButton());
            DisplayMonitor1.Children.Add(DisplayRow3);

            DisplayRow4 = new StackPanel();
            DisplayRow4.Children.Add(CreateWorkspaceButton());
            DisplayRow4.Children.Add(CreateWorkspaceButton());
            DisplayRow4.Children.Add(CreateWorkspaceButton());
            DisplayRow4.Children.Add(CreateWorkspaceButton());
            DisplayMonitor1.Children.Add(DisplayRow4);

            //
            // Recorders
            //

            Record_widget = new Popup();
            var recorderButtons = new StackPanel();
            Record_widget.Child = recorderButtons;
            recorderButtons.Children.Add(CreateToggle(OnRecordToggleClicked));
            recorderButtons.Children.Add(CreateToggle(OnRecordToggleClicked));
            recorderButtons.Children.Add(CreateToggle(OnRecordToggleClicked));
            recorderButtons.Children.Add(CreateToggle(OnRecordToggleClicked));
            btnNDIRecorder4 = CreateToggle(OnRecordToggleClicked);
            recorderButtons.Children.Add(btnNDIRecorder4);
            btnNDIRecorder5 = CreateToggle(OnRecordToggleClicked);
            recorderButtons.Children.Add(btnNDIRecorder5);
            btnNDIRecorder6 = CreateToggle(OnRecordToggleClicked);
            recorderButtons.Children.Add(btnNDIRecorder6);
            btnNDIRecorder7 = CreateToggle(OnRecordToggleClicked);
            recorderButtons.Children.Add(btnNDIRecorder7);
            Start_Stop_All_toggle_stack = new StackPanel();
            Start_All_toggle = CreateButton(OnStartStopRecordingClicked);
            Stop_All_toggle = CreateButton(OnStartStopRecordingClicked);
            Start_Stop_All_toggle_stack.Children.Add(Start_All_toggle);
            Start_Stop_All_toggle_stack.Children.Add(Stop_All_toggle);
            recorderButtons.Children.Add(Start_Stop_All_toggle_stack);

            Footer_grid = new Grid();
            ShareLocal_checkbox = new CheckBox();

            //
            // HELP DIALOG
            //

            Help_popup = new Popup();
            Main_grid = new Grid();
            Help_popup.Child = Main_grid;
            Bottom_Header_BG_Copy = new Border();
            Top_Header_BG_Copy = new Border();
            Help_grid = new Grid();
            Online_Resources = new Grid();
            Online_Resources.Children.Add(CreateButton(OnUrlClicked));
            Online_Resources.Children.Add(CreateButton(VisitZennoNiaStore));
            Online_Resources.Children.Add(CreateButton(VisitSupport));
            WebViewButton = CreateButton(VisitNDIWebViewer);
            Online_Resources.Children.Add(WebViewButton);
            ApplicationInfo_VersionNumber = new Grid();
            HelpDialog_close = CreateButton(OnHelpDialogCloseClicked);

            //
            // SYSTEM CONFIGURATION DIALOG
            //

            SystemConfiguration_popup = new Popup();
            SystemConfiguration_grid = new Grid();
            SystemConfiguration_popup.Child = SystemConfiguration_grid;
            Bottom_Header_BG_Copy1 = new Border();
            Top_Header_BG_Copy1 = new Border();
            SystemConfigDialog_close = CreateButton(SystemConfigDialogCloseClicked);
            MainContent_grid = new Grid();

            LTCAdvancedExpander = new AdvancedExpander();
            LTCHeaderGrid = new Grid();
            LTCContentGrid = new Grid();
            LTCSourceComboGrid = new Grid();
            AudioSourceCombo = new ExtSourcesMenu();
            AudioSourceCombo.DropDownOpened += OnSourcesDropDownOpened;

            GenlockOffsetExpander = new AdvancedExpander();
            GenlockHeaderGrid1 = new Grid();
            GenlockContentGrid1 = new Grid();
            CardAVerticalPositionSliderGrid = new Grid();
            CardAVerticalPositionSlider = new TextSlider();
            CardAHorizontalPositionSliderGrid = new Grid();
            CardAHorizontalPositionSlider = new TextSlider();
            CardAPositionSlidersResetButton = CreateButton(OnResetCardAPosition);

            GenlockAdvancedExpander = new AdvancedExpander();
            GenlockHeaderGrid2 = new Grid();
            GenlockContentGrid2 = new Grid();

            // NEW INPUT/OUTPUT CONNECTOR CONFIG PANEL

            ConfigureConnectorsGrid = new Grid();
            ConfigureConnectorsBG = new Rectangle();
            IOConnectorConfigPanel = new Grid();
            IOConnectorConfigPanel.Children.Add(CreateButton(OnOpenConnectorConfigPanelClicked));

            BridgeJoinGrid = new Grid();
            BridgeJoinBG = new Rectangle();
            BridgeJoinPanel = new Grid();
            BridgeStatus = new TextBlock();
            ndiVersionChecker = new NdiVersionCheckerControl();
            NdiToolsLicenseHyperlink = new Hyperlink();
            NdiToolsLicenseHyperlink.RequestNavigate += NDIToolsLicenseLink_RequestNavigate;
            BridgeJoinPanel.Children.Add(new TextBlock(NdiToolsLicenseHyperlink));
            BridgeRunning_InfoWidget = new InfoWidget();

            // NDI Return

            AppReturnAdvancedExpander = new AdvancedExpander();
            AppReturnHeaderGrid = new Grid();
            AppReturnContentGrid = new Grid();
            SourceComboAppReturn = new ComboBox();
            SourceComboAppReturn.SelectionChanged += SourceComboAppReturn_SelectionChanged;
            cboItem4b = new ComboBoxItem();
            cboItem5b = new ComboBoxItem();
            cboItem6b = new ComboBoxItem();
            cboItem7b = new ComboBoxItem();
            SourceComboAppReturn.Items.Add(cboItem4b);
            SourceComboAppReturn.Items.Add(cboItem5b);
            SourceComboAppReturn.Items.Add(cboItem6b);
            SourceComboAppReturn.Items.Add(cboItem7b);

            // NDI About

            AboutAdvancedExpander = new AdvancedExpander();
            AboutHeaderGrid = new Grid();
            AboutContentGrid = new Grid();
            TheCreditScrollStack = new ScrollViewer();
            GalvavikCopyrightTextBlock = new TextBlock();

            //
            // EXIT OPTIONS
            //

            Exit_Options_popup = new Popup();
            ExitOptions_grid1 = new Grid();
            Exit_Options_popup.Child = ExitOptions_grid1;
            Bottom_Header_BG_Copy2 = new Border();
            Top_Header_BG_Copy2 = new Border();
            ExitToAdmin_button = CreateButton(ExitToAdmin);
            Exit_button = CreateButton(ExitToWindows);
            Cancel_button = CreateButton(OnExitCancel);
            MainContent_grid1 = new Grid();
        }

        /// <summary>
        /// Static, so it holds no window state of its own. Passing an instance method group as the
        /// handler still binds the delegate to this window. The returned button has no parent yet.
        /// Callers either add it to a panel right away or keep it in a field; Exit_OnyxButton is
        /// both stored and added.
        /// </summary>
        private static OnyxButton CreateButton(RoutedEventHandler click)
        {
            var button = new OnyxButton();
            // Subscribing before returning makes the click live as soon as the caller places the
            // button. Start_All_toggle and Stop_All_toggle, for example, both get
            // OnStartStopRecordingClicked this way.
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Follows the CreateButton pattern but returns an OnyxToggleButton. Click fires on every
        /// press, whichever state the toggle lands in, so one handler serves both directions. The
        /// sixteen audio mute toggles share OnAudioMuteToggledClicked, and the eight recorder
        /// toggles share OnRecordToggleClicked.
        /// </summary>
        private static OnyxToggleButton CreateToggle(RoutedEventHandler click)
        {
            var toggle = new OnyxToggleButton();
            toggle.Click += click;
            return toggle;
        }

        /// <summary>
        /// An instance method because it binds OnSelectWorkspace directly. It fills the workspace
        /// popup with rows of 5, 5, 4, 4 and 4, so 22 radio buttons share one handler. No GroupName
        /// is set here, so WPF groups each button with the others in its parent panel, and checking
        /// one unchecks only buttons in the same row.
        /// </summary>
        private RadioButton CreateWorkspaceButton()
        {
            var button = new RadioButton();
            button.Click += OnSelectWorkspace;
            return button;
        }

        /// <summary>
        /// Five boxes come from here: GrabFileNameTextIPIN, DisplayNameText, FileNameText,
        /// GrabFileNameText and GrabFileNameTextIP. All five therefore run
        /// DisplayNameEditModeKeyPress and DisplayNameEditModeLostFocus. MachineDisplayNameText is
        /// a plain TextBox with its own pair of handlers instead.
        /// </summary>
        private ClickSelectTextBox CreateNameTextBox()
        {
            var textBox = new ClickSelectTextBox();
            // PreviewKeyDown tunnels, so the handler sees each key before the text box itself
            // processes it.
            textBox.PreviewKeyDown += DisplayNameEditModeKeyPress;
            // LostFocus lets an edit end when focus moves away, even without a key press.
            textBox.LostFocus += DisplayNameEditModeLostFocus;
            return textBox;
        }

        // The window's named elements, which InitializeComponent builds.
        internal MainWindow ZalroZaWindow;
        /// <summary>
        /// Assigned as the window's Content, so it is the root of the tree built here.
        /// </summary>
        internal Grid LayoutRoot;
        internal Grid VgaContainer;
        internal Grid MainGrid;
        internal Rectangle LiveTabBackground;
        internal Grid Timecode_Close_controls_grid;
        internal StackPanel Timecode_Close_stack;
        internal Grid KvmMenuGrid;
        internal Menu KvmMenu;
        /// <summary>
        /// Parent of the four Kvm items. Its SubmenuOpened handler runs each time the submenu
        /// opens, before Off, MonitorOnly or FullControl (which share OnKvmMenuClick) or Security
        /// can be picked.
        /// </summary>
        internal MenuItem KvmMenuItem_NDI_Header;
        internal MenuItem KvmMenuItem_Off;
        internal MenuItem KvmMenuItem_MonitorOnly;
        internal MenuItem KvmMenuItem_FullControl;
        internal MenuItem KvmMenuItem_Security;
        internal Grid Timecode_grid;
        internal Rectangle background;
        internal OnyxToggleButton SystemConfigurationGear_toggle;
        internal StackPanel timecode_stack;
        internal TextBlock Timecode1;
        internal Grid Web_Grid;
        internal OnyxToggleButton Help_toggle;
        internal Grid Notification_Grid;
        internal StackPanel Web_Min_Close_stack;
        /// <summary>
        /// Kept in a field, unlike the minimize button beside it. That button is created
        /// anonymously and is reachable only through Web_Min_Close_stack.Children at index 0.
        /// </summary>
        internal OnyxButton Exit_OnyxButton;
        internal Grid MachineName_grid;
        internal StackPanel MachineName_stack;
        internal TextBlock MachineDisplayName;
        internal TextBox MachineDisplayNameText;
        internal Grid TitleBarGrid;
        internal Framework.UI.WindowDragger Dragger;
        internal StackPanel ProductName_stack;
        internal TextBlock ProductName;
        internal Grid MonitorGrid;
        internal ContentControl InputsContainer;
        internal Grid Footer_Main_Grid;
        internal Grid Footer_Layout_grid;
        internal Rectangle Footer_highlight;
        internal Rectangle Footer_BG;
        internal Grid Audio_grid;
        internal StackPanel Audio_stack;
        internal ComboBox PhonesCombo;
        /// <summary>
        /// PhonesCombo holds cboItem4 to cboItem7 in that order, so SelectedIndex 0 is cboItem4 and
        /// 3 is cboItem7. The item numbers do not match the indexes.
        /// </summary>
        internal ComboBoxItem cboItem4;
        internal ComboBoxItem cboItem5;
        internal ComboBoxItem cboItem6;
        internal ComboBoxItem cboItem7;
        internal Grid HeadPhoneSliderGrid;
        internal ProcampSlider PhonesVolumeSlider;
        internal Grid System_Timecode_grid;
        internal Grid Scopes_Setup_button_grid;
        internal StackPanel Scopes_Setup_stack;
        internal OnyxToggleButton Record_toggle;
        internal Grid Record_Grid;
        internal Rectangle Record_Red_On;
        internal OnyxToggleButton Display_toggle;
        internal OnyxToggleButton Setup_toggle;
        /// <summary>
        /// Its Opened and Closed events are wired. Its Child is PopupInnerGrid, which also holds
        /// the close button bound to OnClosePopupClicked.
        /// </summary>
        internal DoubleClickPopup Configuration_panel_popup;
        internal Grid PopupInnerGrid;
        internal Border Bottom_Header_BG_Copy4;
        internal Border Top_Header_BG_Copy4;
        internal Grid panel_content;
        /// <summary>
        /// Tabs are added in the order InputSettingsTab, OutputSettingsTab, ColorBalanceTab, which
        /// gives them indexes 0, 1 and 2.
        /// </summary>
        internal NormalizedTabControl TheTabControl;
        internal OnyxTabItem InputSettingsTab;
        internal Grid InputSettingsTabInnerGrid;
        internal StackPanel NC1IO_StackPanel;
        internal AdvancedExpander VideoAdvancedExpander;
        internal Grid VideoHeaderGrid;
        internal Grid VideoContentGrid;
        internal Grid InputVideoSourceGrid;
        internal InfoWidget Input_InfoWidget;
        internal Grid Source_Combo_grid;
        internal ExtSourcesMenu ExtVideoSourceMenu;
        internal OnyxButton AddOverlayBtn;
        internal StackPanel ExtVideoFormatSP;
        internal ComboBox ExtVideoFormatCombo;
        internal StackPanel AlphaMatteSourceSP;
        internal ComboBox AlphaMatteSourceCombo;
        internal StackPanel VideoDelay_stack;
        internal TextSlider VideoDelaySlider;
        internal AdvancedExpander AudioAdvancedExpander;
        internal Grid AudioHeaderGrid;
        internal Grid AudioSourceGrid;
        internal StackPanel ExtAudioSourceComboSP;
        internal ExtSourcesMenu ExtAudioSourceCombo;
        internal StackPanel ExtAudioFormatSP;
        internal ComboBox ExtAudioFormatCombo;
        internal StackPanel AudioDelay_stack;
        internal TextSlider AudioDelaySlider;
        internal AdvancedExpander RoutingExpander;
        internal Grid Routing_SubExpanderHeaderGrid;
        internal TextBlock RoutingSubExpanderTextBlock;
        internal Grid Routing_SubExpander_ContentsGrid;
        internal Grid RoutingExpanderContentsGrid;
        internal Grid RoutingGrid;
        internal Grid RoutingLayoutGrid;
        internal RoutingPane2 AudioRoutingPane;
        internal Grid RoutingTopLabelGrid;
        internal Grid RoutingSideLabelGrid;
        internal Grid RoutingButtonGrid;
        internal AdvancedExpander AudioLevelsSubExpander;
        internal Grid AudioLevelsSubExpanderHeaderGrid;
        internal TextBlock AudioLevelsTextBlock;
        internal Grid SubExpander_ContentsGrid;
        internal Grid AudioContentGrid;
        internal Grid InputAudioSourceGrid;
        internal Grid dB_grid;
        internal ComboBox dB_Combo;
        /// <summary>
        /// dB_Combo lists dBVU, dBFS and dBU at indexes 0 to 2. dB_ComboIP repeats that order with
        /// dBVUIP, dBFSIP and dBUIP.
        /// </summary>
        internal ComboBoxItem dBVU;
        internal ComboBoxItem dBFS;
        internal ComboBoxItem dBU;
        internal StackPanel Mute_0_stack;
        /// <summary>
        /// Toggle numbers run one ahead of their stacks: Mute_0_stack is created just before
        /// AudioToggle_1, through to Mute_7_stack and AudioToggle_8. Gain0Fader to Gain7Fader count
        /// from zero. For example, the fourth channel is Mute_3_stack, AudioToggle_4 and
        /// Gain3Fader, and the IP set follows the same offset.
        /// </summary>
        internal OnyxToggleButton AudioToggle_1;
        internal StackPanel Mute_1_stack;
        internal OnyxToggleButton AudioToggle_2;
        internal StackPanel Mute_2_stack;
        internal OnyxToggleButton AudioToggle_3;
        internal StackPanel Mute_3_stack;
        internal OnyxToggleButton AudioToggle_4;
        internal StackPanel Mute_4_stack;
        internal OnyxToggleButton AudioToggle_5;
        internal StackPanel Mute_5_stack;
        internal OnyxToggleButton AudioToggle_6;
        internal StackPanel Mute_6_stack;
        internal OnyxToggleButton AudioToggle_7;
        internal StackPanel Mute_7_stack;
        internal OnyxToggleButton AudioToggle_8;
        internal Grid FaderControlGrid;
        internal Grid dBVU_markings;
        internal TextBlock dBVU_20;
        internal Grid dBFS_markings;
        internal TextBlock dBFS_0;
        internal Grid dBU_markings;
        internal Grid SliderMarking;
        internal SingleFaderControl Gain0Fader;
        internal SingleFaderControl Gain1Fader;
        internal SingleFaderControl Gain2Fader;
        internal SingleFaderControl Gain3Fader;
        internal SingleFaderControl Gain4Fader;
        internal SingleFaderControl Gain5Fader;
        internal SingleFaderControl Gain6Fader;
        internal SingleFaderControl Gain7Fader;
        internal StackPanel NC1IOIP_StackPanel;
        internal AdvancedExpander NC1IOIP_InputVideoAdvancedExpander;
        internal Grid NC1IOIP_InputVideoHeaderGrid;
        internal Grid NC1IOIP_InputVideoContentGrid;
        internal Grid InputAVSourceGridIP;
        internal StackPanel AudioVideoInputSource;
        internal StackPanel ExtVideoFormatSPIP;
        internal ComboBox ExtVideoFormatComboIP;
        internal StackPanel AlphaMatteSourceSPIP;
        internal ComboBox AlphaMatteSourceComboIP;
        internal StackPanel AVDelayStack;
        internal StackPanel VideoDelay_stackIP;
        internal TextSlider VideoDelaySliderIP;
        internal StackPanel AudioDelay_stackIP;
        internal TextSlider AudioDelaySliderIP;
        internal StackPanel InputCaptureDirDP;
        internal TextBox IsoGrabPathTextIP;
        internal StackPanel InputCaptureNameSP;
        internal ClickSelectTextBox GrabFileNameTextIPIN;
        internal AdvancedExpander NC1IOIP_InputAudioAdvancedExpander;
        internal Grid NC1IOIP_InputAudioHeaderGrid;
        internal Grid NC1IOIP_InputAudioContentGrid;
        internal Grid dB_gridIP;
        internal ComboBox dB_ComboIP;
        internal ComboBoxItem dBVUIP;
        internal ComboBoxItem dBFSIP;
        internal ComboBoxItem dBUIP;
        internal StackPanel Mute_0_stackIP;
        internal OnyxToggleButton AudioToggle_1IP;
        internal StackPanel Mute_1_stackIP;
        internal OnyxToggleButton AudioToggle_2IP;
        internal StackPanel Mute_2_stackIP;
        internal OnyxToggleButton AudioToggle_3IP;
        internal StackPanel Mute_3_stackIP;
        internal OnyxToggleButton AudioToggle_4IP;
        internal StackPanel Mute_4_stackIP;
        internal OnyxToggleButton AudioToggle_5IP;
        internal StackPanel Mute_5_stackIP;
        internal OnyxToggleButton AudioToggle_6IP;
        internal StackPanel Mute_6_stackIP;
        internal OnyxToggleButton AudioToggle_7IP;
        internal StackPanel Mute_7_stackIP;
        internal OnyxToggleButton AudioToggle_8IP;
        internal Grid FaderControlGridIP;
        internal Grid dBVU_markingsIP;
        internal TextBlock dBVU_20IP;
        internal Grid dBFS_markingsIP;
        internal TextBlock dBFS_0IP;
        internal Grid dBU_markingsIP;
        internal Grid SliderMarkingIP;
        internal SingleFaderControl Gain0FaderIP;
        internal SingleFaderControl Gain1FaderIP;
        internal SingleFaderControl Gain2FaderIP;
        internal SingleFaderControl Gain3FaderIP;
        internal SingleFaderControl Gain4FaderIP;
        internal SingleFaderControl Gain5FaderIP;
        internal SingleFaderControl Gain6FaderIP;
        internal SingleFaderControl Gain7FaderIP;
        internal Border Input_Tab_Color_Border;
        internal OnyxTabItem OutputSettingsTab;
        internal AdvancedExpander OutputVideoAdvancedExpander;
        internal Grid OutputVideoHeaderGrid;
        internal Grid OutputVideoContentGrid;
        internal ClickSelectTextBox DisplayNameText;
        internal StackPanel ExtOutputVideoSourceSP;
        internal ComboBox ExtOutputVideoSourcesCombo;
        internal ComboBox HardwareNotDetectedCombo;
        internal StackPanel ExtOutputVideoFormatSP;
        internal ComboBox ExtOutputVideoFormatCombo;
        internal InfoWidget Output_InfoWidget;
        internal AdvancedExpander OutputAudioAdvancedExpander;
        internal Grid OutputAudioHeaderGrid;
        internal Grid OutputAudioContentGrid;
        internal StackPanel ExtOutAudioSourceSP;
        internal ComboBox ExtOutputAudioSourcesCombo;
        internal StackPanel ExtOutputAudioFormatSP;
        internal InfoWidget HardwareAudio_InfoWidget;
        internal AdvancedExpander CaptureAdvancedExpander;
        internal Grid CaptureHeaderGrid;
        internal Grid CaptureContentGrid;
        internal ClickSelectTextBox FileNameText;
        internal TextBox IsoRecordPathText;
        internal ClickSelectTextBox GrabFileNameText;
        internal TextBox IsoGrabPathText;
        internal CheckBox AGC_CheckBox;
        internal AdvancedExpander NC1IOIPSPVideoAdvancedExpander;
        internal Grid NC1IOIPSPVideoHeaderGrid;
        internal Grid NC1IOIPSPVideoContentGrid;
        /// <summary>
        /// Shares OnBrowseMediaClicked and OnSourcesDropDownOpened with ExtVideoSourceMenu.
        /// OnSourcesDropDownOpened is also wired to ExtAudioSourceCombo and AudioSourceCombo, four
        /// menus in all.
        /// </summary>
        internal ExtSourcesMenu ExtVideoSourceMenuIP;
        internal ComboBox ExtOutputVideoFormatComboIP;
        internal AdvancedExpander NC1IOIPSPAudioAdvancedExpander;
        internal Grid NC1IOIPSPAudioHeaderGrid;
        internal Grid NC1IOIPSPAudioContentGrid;
        internal StackPanel ExtOutAudioSourceSPIP;
        internal ComboBox ExtOutputAudioSourcesComboIP;
        internal StackPanel ExtOutputAudioFormatSPIP;
        internal InfoWidget HardwareAudio_InfoWidgetIP;
        internal AdvancedExpander NC1IOIPSPCaptureAdvancedExpander;
        internal Grid NC1IOIPSPCaptureHeaderGrid;
        internal Grid NC1IOIPSPCaptureContentGrid;
        internal Grid IsoGrabPathTextIPOutGrid;
        internal TextBox IsoGrabPathTextIPOut;
        internal ClickSelectTextBox GrabFileNameTextIP;
        internal Border Output_Tab_Color_Border;
        internal OnyxTabItem ColorBalanceTab;
        internal Grid ColorBalanceGrid;
        internal Border Tab_Color_Border;
        /// <summary>
        /// Its Child is DisplayMonitor1, which receives the five workspace rows.
        /// </summary>
        internal Popup Display_widget_popup;
        internal Grid DisplayMonitor1;
        /// <summary>
        /// Rows are added to DisplayMonitor1 in the order DisplayRow1, DisplayRow2_SelrotoConnQuad,
        /// DisplayRow2, DisplayRow3, DisplayRow4. That makes DisplayRow1 child 0,
        /// DisplayRow2_SelrotoConnQuad child 1 and DisplayRow2 child 2.
        /// </summary>
        internal StackPanel DisplayRow1;
        internal StackPanel DisplayRow2_SelrotoConnQuad;
        internal StackPanel DisplayRow2;
        internal StackPanel DisplayRow3;
        internal StackPanel DisplayRow4;
        internal Popup Record_widget;
        /// <summary>
        /// The first four recorder toggles have no field and are reached only through the
        /// Record_widget stack's Children, at indexes 0 to 3. These four follow at 4 to 7, and
        /// Start_Stop_All_toggle_stack is child 8.
        /// </summary>
        internal OnyxToggleButton btnNDIRecorder4;
        internal OnyxToggleButton btnNDIRecorder5;
        internal OnyxToggleButton btnNDIRecorder6;
        internal OnyxToggleButton btnNDIRecorder7;
        internal StackPanel Start_Stop_All_toggle_stack;
        /// <summary>
        /// Start and Stop share OnStartStopRecordingClicked, so only the sender tells the handler
        /// which one was pressed.
        /// </summary>
        internal OnyxButton Start_All_toggle;
        internal OnyxButton Stop_All_toggle;
        internal Grid Footer_grid;
        internal CheckBox ShareLocal_checkbox;
        internal Popup Help_popup;
        internal Grid Main_grid;
        internal Border Bottom_Header_BG_Copy;
        internal Border Top_Header_BG_Copy;
        internal Grid Help_grid;
        internal Grid Online_Resources;
        /// <summary>
        /// Online_Resources gets four link buttons, each with its own handler. Only this fourth one
        /// is kept in a field.
        /// </summary>
        internal OnyxButton WebViewButton;
        internal Grid ApplicationInfo_VersionNumber;
        internal OnyxButton HelpDialog_close;
        internal Popup SystemConfiguration_popup;
        internal Grid SystemConfiguration_grid;
        internal Border Bottom_Header_BG_Copy1;
        internal Border Top_Header_BG_Copy1;
        internal OnyxButton SystemConfigDialog_close;
        internal Grid MainContent_grid;
        internal AdvancedExpander LTCAdvancedExpander;
        internal Grid LTCHeaderGrid;
        internal Grid LTCContentGrid;
        internal Grid LTCSourceComboGrid;
        /// <summary>
        /// Its type is ExtSourcesMenu, not ComboBox, and it shares OnSourcesDropDownOpened with the
        /// other source menus.
        /// </summary>
        internal ExtSourcesMenu AudioSourceCombo;
        internal AdvancedExpander GenlockOffsetExpander;
        internal Grid GenlockHeaderGrid1;
        internal Grid GenlockContentGrid1;
        internal Grid CardAVerticalPositionSliderGrid;
        internal TextSlider CardAVerticalPositionSlider;
        internal Grid CardAHorizontalPositionSliderGrid;
        internal TextSlider CardAHorizontalPositionSlider;
        internal OnyxButton CardAPositionSlidersResetButton;
        internal AdvancedExpander GenlockAdvancedExpander;
        internal Grid GenlockHeaderGrid2;
        internal Grid GenlockContentGrid2;
        internal Grid ConfigureConnectorsGrid;
        internal Rectangle ConfigureConnectorsBG;
        internal Grid IOConnectorConfigPanel;
        internal Grid BridgeJoinGrid;
        internal Rectangle BridgeJoinBG;
        internal Grid BridgeJoinPanel;
        internal TextBlock BridgeStatus;
        internal NdiVersionCheckerControl ndiVersionChecker;
        /// <summary>
        /// A Hyperlink is an Inline, so it is wrapped in a new TextBlock before going into
        /// BridgeJoinPanel. WPF raises RequestNavigate when the link is clicked with a NavigateUri
        /// set.
        /// </summary>
        internal Hyperlink NdiToolsLicenseHyperlink;
        internal InfoWidget BridgeRunning_InfoWidget;
        internal AdvancedExpander AppReturnAdvancedExpander;
        internal Grid AppReturnHeaderGrid;
        internal Grid AppReturnContentGrid;
        /// <summary>
        /// Holds cboItem4b to cboItem7b at indexes 0 to 3. Its SelectionChanged handler is attached
        /// before those items are added.
        /// </summary>
        internal ComboBox SourceComboAppReturn;
        internal ComboBoxItem cboItem4b;
        internal ComboBoxItem cboItem5b;
        internal ComboBoxItem cboItem6b;
        internal ComboBoxItem cboItem7b;
        internal AdvancedExpander AboutAdvancedExpander;
        internal Grid AboutHeaderGrid;
        internal Grid AboutContentGrid;
        internal ScrollViewer TheCreditScrollStack;
        internal TextBlock GalvavikCopyrightTextBlock;
        internal Popup Exit_Options_popup;
        internal Grid ExitOptions_grid1;
        internal Border Bottom_Header_BG_Copy2;
        internal Border Top_Header_BG_Copy2;
        /// <summary>
        /// Each of the three exit choices gets its own handler: ExitToAdmin, ExitToWindows and
        /// OnExitCancel.
        /// </summary>
        internal OnyxButton ExitToAdmin_button;
        internal OnyxButton Exit_button;
        internal OnyxButton Cancel_button;
        /// <summary>
        /// Assigned by the final statement of InitializeComponent, so if it is non-null, every
        /// field above has been assigned as well.
        /// </summary>
        internal Grid MainContent_grid1;
    }
}
