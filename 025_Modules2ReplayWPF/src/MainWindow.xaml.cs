using Components.UI.Controls;
using Components.UI.Config;
using static Components.UI.Controls.ControlsHelper;
using Components.UI.DDR.Models;
using Components.UI.FileBrowsers;
using Components.UI.Macros;
using Components.UI.Publishing;
using Components.UI.Ext.Controls;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Models;
using System.Runtime.Serialization.Json;
using Components.UI.PTZ.Models;
using Components.UI.Services;
using Components.UI.WindowedControls;
using FrameWork;
using FrameWork.Data;
using FrameWork.Display;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Video.WebServer;
using Microsoft.Win32;
using Modules2.Replay.WPF.Controls;
using Modules2.Replay.WPF.PTZ;
using Modules2.Replay.WPF.UndoRedo;
using Newtonsoft.Json;
using ZennoNia;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Packaging;
using System.Management;
using System.Net.Http;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Xml.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Window = System.Windows.Window;
using System.Xml.XPath;
using System.Windows.Documents;
using System.Security.Policy;
using Path = System.Windows.Shapes.Path;
using Components.UI.RemoteCapture;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, IHasSwitcherHwnd, IMacroVarsDatalink, IDisposable
    {
        private Components.UI.Config.Config2.Show m_the_show;

        private MainModel m_main_model;

        private MainController m_controller_main;
        /// <summary>
        /// The hook delegate is kept in a field because HwndSource.RemoveHook only detaches the
        /// same delegate instance that was added. A new lambda would not match.
        /// </summary>
        private HwndSourceHook m_hwndSourceHook;

        /// <summary>
        /// These names are public constants, so their values are compiled into every assembly that
        /// reads them. Changing one needs those callers rebuilt as well, or they keep the old text.
        /// </summary>
        public const string SESSIONS_SHARE_NAME = "Sessions";
        public const string CLIPS_SHARE_NAME = "Clips";
        public const string STILLS_SHARE_NAME = "Stills";
        public const string AUDIO_SHARE_NAME = "Audio";
        public const string FRAME_BUFFER_SHARE_NAME = "Frame Buffer";

        PreviewWindowHandler m_PreviewHandler;
        MenuItem m_InputWorkspacesMenu;
        int m_maxNumMultiviews;
        int m_MediaBrowserScreenOffsetLeft;
        int m_MediaBrowserScreenOffsetTop;
        MenuItem m_VgaResolutionMenu;
        MenuItem m_DisplayColorSettingMenu;
        ComboBox m_VgaResolutionCombo;
        VGAScreen m_CaseScreen;
        // Fields of elements that MainWindow.xaml does not hold, since no code uses them (the XAML
        // generates the fields of the elements the code names).
#if DECOMPILED_XAML_CONNECT
        internal System.Windows.Media.Animation.BeginStoryboard Close_Btn_Load_BeginStoryboard;
        internal System.Windows.Media.Animation.BeginStoryboard EjectEnter_BeginStoryboard;
        internal System.Windows.Media.Animation.BeginStoryboard EjectMenuLeave_BeginStoryboard;
        internal System.Windows.Media.Animation.BeginStoryboard Menu_Rollover_Enter;
        internal System.Windows.Media.Animation.BeginStoryboard Menu_Rollover_Exit;
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.RowDefinition MenuBar;
        internal System.Windows.Controls.RowDefinition ClipList;
        internal System.Windows.Controls.RowDefinition PlayList;
        internal System.Windows.Controls.Grid Un_used_collapsed_elements;
        internal System.Windows.Controls.Grid Workspaces_grid;
        internal System.Windows.Controls.Grid Divider_grid_Copy1;
        internal System.Windows.Controls.StackPanel DivideStack_Copy3;
        internal System.Windows.Shapes.Rectangle Divide8;
        internal System.Windows.Shapes.Rectangle Divide_Copy8;
        internal System.Windows.Controls.Canvas View_Icon;
        internal System.Windows.Controls.Canvas View_Icon_Copy;
        internal System.Windows.Controls.Grid _3Play_Menu_grid;
        internal System.Windows.Controls.StackPanel DivideStack_Copy2;
        internal System.Windows.Shapes.Rectangle Divide12;
        internal System.Windows.Shapes.Rectangle Divide_Copy12;
        internal System.Windows.Controls.Grid Disk_space_grid;
        internal System.Windows.Controls.StackPanel DivideStack;
        internal System.Windows.Shapes.Rectangle Divide;
        internal System.Windows.Shapes.Rectangle Divide_Copy;
        internal System.Windows.Controls.Grid Disk_Storage_stack;
        internal System.Windows.Controls.ProgressBar DiskStorage_Progress;
        internal System.Windows.Controls.TextBlock IsRecording_TextBlock;
        internal System.Windows.Controls.Grid LogoFlare_Grid;
        internal System.Windows.Controls.Image flareimage;
        internal System.Windows.Controls.Grid TitleBar_Grid;
        internal System.Windows.Controls.ColumnDefinition LogoColumn;
        internal System.Windows.Controls.ColumnDefinition MenuColumn;
        internal System.Windows.Controls.ColumnDefinition SpacerColumn;
        internal System.Windows.Controls.ColumnDefinition ErrorFlashGridColumn;
        internal System.Windows.Controls.ColumnDefinition GadgetsColumn;
        internal System.Windows.Controls.ColumnDefinition TimecodeColumn;
        internal System.Windows.Controls.ColumnDefinition HelpColumn;
        internal System.Windows.Controls.ColumnDefinition NotificationsColumn;
        internal System.Windows.Shapes.Rectangle TopBar_Background;
        internal System.Windows.Controls.Grid NameAndTitleGrid;
        internal System.Windows.Controls.Grid ProductName_grid;
        internal System.Windows.Controls.TextBlock Product_Name;
        internal System.Windows.Controls.Grid SessionName_grid1;
        internal System.Windows.Controls.TextBlock Session_Name;
        internal System.Windows.Controls.Grid MenuHitArea_grid;
        internal System.Windows.Controls.Grid Top_Menu_Grid;
        internal System.Windows.Controls.MenuItem FileMenu;
        internal System.Windows.Controls.MenuItem Advertise_Playlists_on_Network;
        internal System.Windows.Controls.MenuItem Share_Media_Folders_On_Network;
        internal System.Windows.Controls.MenuItem CloseMenuItem;
        internal System.Windows.Controls.MenuItem OptionsMenu;
        internal System.Windows.Controls.MenuItem FailSafeCamConfig;
        internal System.Windows.Controls.MenuItem DualModeView;
        internal System.Windows.Controls.MenuItem MacrosMenu;
        internal System.Windows.Controls.MenuItem mi_ComfigureMacros;
        internal System.Windows.Controls.MenuItem Help;
        internal System.Windows.Controls.StackPanel _3Play_QR;
        internal System.Windows.Controls.TextBlock SessionResolution;
        internal System.Windows.Controls.Grid Macro_Indicator;
        internal System.Windows.Controls.Grid NotificationSystem_grid;
        internal System.Windows.Controls.StackPanel SessionTitleStack;
        internal System.Windows.Controls.StackPanel sessionname_stack;
        internal System.Windows.Controls.StackPanel sessionformat_stack;
        internal System.Windows.Controls.TextBlock Session_Format;
        internal System.Windows.Controls.Grid TimeRec_Export_Grab_Record_Audio_grid;
        internal System.Windows.Controls.ColumnDefinition TimeRecordedColumn;
        internal System.Windows.Controls.ColumnDefinition PublishExportColumn;
        internal System.Windows.Controls.ColumnDefinition GrabColumn;
        internal System.Windows.Controls.ColumnDefinition RecordColumn;
        internal System.Windows.Controls.ColumnDefinition HeadphoneColumn;
        internal System.Windows.Controls.Grid Time_Recorded_grid;
        internal System.Windows.Controls.Grid Time_Recorded_stack;
        internal System.Windows.Controls.TextBlock Recorded;
        internal System.Windows.Controls.TextBlock Recorded_Bind;
        internal System.Windows.Controls.Grid Publish_Grid;
        internal System.Windows.Controls.StackPanel Publish_gear_stack;
        internal System.Windows.Controls.Grid Publish_Indicator;
        internal System.Windows.Controls.Grid Grab_grid;
        internal Components.UI.Styles.OnyxButton Grab_button_3P;
        internal System.Windows.Controls.Grid Grab_Number_Grid;
        internal System.Windows.Controls.TextBlock Grab_label;
        internal System.Windows.Controls.Grid Record_grid;
        internal Components.UI.Styles.OnyxToggleButton Record_toggle;
        internal System.Windows.Controls.StackPanel RecordLabelsStackPanel;
        internal System.Windows.Controls.TextBlock RecordLabel;
        internal System.Windows.Controls.TextBlock TimeLeft;
        internal System.Windows.Controls.StackPanel Record_label_stack;
        internal Components.UI.Controls.TimeCodeDisplay TheRecordTimeCodeDisplay;
        internal System.Windows.Controls.StackPanel DiskSpaceLeftStackPanel;
        internal System.Windows.Controls.TextBlock SpaceLeft_Bind;
        internal System.Windows.Controls.TextBlock TimeLeft_Bind;
        internal System.Windows.Controls.StackPanel Headphone_stack;
        internal Components.UI.Styles.OnyxToggleButton HeadphoneLevelPopupToggleButton;
        internal System.Windows.Controls.Grid HeadphonesIcon;
        internal System.Windows.Controls.Viewbox HeadphonesViewbox;
        internal System.Windows.Controls.Canvas HeadphonesCanvas;
        internal System.Windows.Shapes.Path HeadphonesPaths;
        internal System.Windows.Controls.Primitives.Popup HeadphoneLevelPopup;
        internal Components.UI.Controls.TextSlider Headphone_control;
        internal System.Windows.Controls.StackPanel Timecode_stack;
        internal System.Windows.Controls.Grid Timecode_grid;
        internal System.Windows.Controls.Grid Times_grid;
        internal System.Windows.Controls.StackPanel Timecode_StartEndTime_stack;
        internal System.Windows.Controls.StackPanel MilestoneTime_stack;
        internal System.Windows.Controls.Grid Help_button;
        internal System.Windows.Controls.StackPanel DivideStack_5_Copy;
        internal System.Windows.Shapes.Rectangle Divide_Copy7;
        internal System.Windows.Controls.Grid Notification_Grid;
        internal System.Windows.Shapes.Rectangle Notification_Divider;
        internal System.Windows.Controls.Grid Monitor_Transport_Grid;
        internal System.Windows.Controls.RowDefinition ISOMonitors;
        internal System.Windows.Controls.RowDefinition ISOMonitorLowerControls;
        internal System.Windows.Controls.ColumnDefinition Cameras;
        internal System.Windows.Controls.ColumnDefinition ABMonitors;
        internal System.Windows.Controls.Border MonitorsBackground;
        internal OutputVideoPreview A_Monitor;
        internal OutputVideoPreview B_Monitor;
        internal System.Windows.Controls.Grid UTEBGrid;
        internal System.Windows.Controls.Grid UTEBButtonsGrid;
        internal System.Windows.Controls.StackPanel UTEBButtonsStackPanel;
        internal Components.UI.Styles.OnyxButton UTEBGotoButton;
        internal Components.UI.Styles.OnyxButton UTEBSearchButton;
        internal System.Windows.Controls.Grid DSKMainControlsGrid;
        internal OverlayControl Preview_DSK;
        internal System.Windows.Controls.Grid CenterControlsContentGrid;
        internal System.Windows.Controls.StackPanel KeyframeControlsStackPanel;
        internal Components.UI.Styles.OnyxButton PrevKeyframeButton;
        internal Components.UI.Styles.OnyxButton AddKeyframeButton;
        internal Components.UI.Styles.OnyxButton RemoveKeyframeButton;
        internal Components.UI.Styles.OnyxButton NextKeyframeButton;
        internal System.Windows.Controls.Primitives.Popup KeyframeOptionsPopup;
        internal System.Windows.Controls.Menu KeyframeOptionsMenu;
        internal System.Windows.Controls.MenuItem AutokeyMenuItem;
        internal System.Windows.Controls.MenuItem ClearAllKeyframesMenuItem;
        internal System.Windows.Controls.StackPanel Stop_Play_Stack;
        internal Components.UI.Styles.OnyxToggleButton Queue_Toggle;
        internal Components.UI.Styles.OnyxToggleButton Stop_toggle;
        internal System.Windows.Shapes.Rectangle rectangle1;
        internal Components.UI.Styles.OnyxToggleButton Play_toggle;
        internal System.Windows.Shapes.Path play_triangle;
        internal Components.UI.Styles.OnyxToggleButton Loop_toggle;
        internal System.Windows.Shapes.Path Loop_icon_Off;
        internal OverlayControl Program_DSK;
        internal Components.UI.Controls.GridSplitter Tags_GrisSplitter;
        internal System.Windows.Controls.Grid Transport_grid;
        internal System.Windows.Shapes.Rectangle Transport_Controls_BG;
        internal System.Windows.Controls.Grid Record_Config_grid;
        internal System.Windows.Controls.StackPanel Record_Freespace_stack;
        internal System.Windows.Controls.StackPanel Record_Button_stack;
        internal System.Windows.Controls.Primitives.ToggleButton Record_toggle2;
        internal System.Windows.Controls.Primitives.ToggleButton Record_Config_togglebutton;
        internal System.Windows.Controls.Primitives.Popup RecordConfig_popup;
        internal System.Windows.Shapes.Rectangle OuterWindow;
        internal System.Windows.Shapes.Rectangle InnerWindow;
        internal System.Windows.Controls.Label label2;
        internal System.Windows.Controls.Grid Cliplist_Grid;
        internal System.Windows.Controls.Border AnglePreviewBkg;
        internal System.Windows.Shapes.Rectangle BodyBkg;
        internal System.Windows.Controls.Grid Search_grid;
        internal System.Windows.Controls.Grid Clips_TitleBar_Content_grid;
        internal Components.UI.Styles.OnyxButton AddMedia_button;
        internal System.Windows.Shapes.Rectangle PlaylistBackground;
        internal System.Windows.Controls.Grid Tabs_PL_config_grid;
#endif

        /// <summary>
        /// These three counts are readonly, so they can only be assigned in a constructor or
        /// initializer. The arrays sized from them cannot be regrown afterwards.
        /// </summary>
        readonly int m_no_inputs;
        readonly int m_num_camera_columns;
        readonly int m_clip_column_offset_media;
        /// <summary>
        /// This is a compile-time constant, unlike the readonly counts above it. Each bank always
        /// has exactly four pages, whatever the input count.
        /// </summary>
        const int m_num_pages_per_bank = 4;

        /// <summary>
        /// Parallel arrays of grids and their selection state. An index into one is expected to
        /// address the matching entry in the other, so they must be sized and ordered together.
        /// </summary>
        ReplayDataGrid[] m_clip_spreadsheets;
        ReplayDataGrid[] m_playlist_spreadsheets;
        ClipGridSelection[] m_clip_grid_selections;
        PlaylistGridSelection[] m_playlist_grid_selections;

        bool m_IsFiltering;
        bool m_recue_on_selected_angle_change;
        int m_LastActiveClipsTab;
        MediaBrowser m_MediaBrowser;
        List<ClipSelectionInfo> _selectionInfoList;
        /// <summary>
        /// This is a separate System.Collections.Generic list of toggle buttons. It is distinct
        /// from the eight CamVisibility fields declared earlier.
        /// </summary>
        System.Collections.Generic.List<ToggleButton> m_camera_angle_toggle_buttons;
#if DECOMPILED_XAML_CONNECT
        internal System.Windows.Controls.Grid Playlist_TitleBar_Content_grid;
        internal System.Windows.Controls.Border PlayListTitleBarBG;
        internal System.Windows.Controls.Grid Stack_controls;
        internal System.Windows.Controls.DockPanel PL_Content_stack;
        internal OnyxButton AddMedia_PL_button;
        internal OnyxButton Render_PL_button;
        internal System.Windows.Controls.StackPanel Music_stack;
        internal System.Windows.Controls.CheckBox MusicTrack_EnabledCheck;
        internal System.Windows.Controls.Grid TextField_MusicButton_grid;
        internal System.Windows.Controls.StackPanel Duration_Stack;
        internal Components.UI.Controls.TimeCodeTextBlock MusicDurTCD;
        internal Components.UI.Controls.ActionComboBox SelectMusicComboBox;
        internal Components.UI.Styles.OnyxToggleButton MusicNote_toggle;
        internal System.Windows.Controls.Primitives.Popup MusicConfig_popup;
        internal System.Windows.Shapes.Rectangle outer_window2_Copy;
        internal System.Windows.Controls.Border Bottom_Header_BG_Copy1;
        internal System.Windows.Controls.Border Top_Header_BG_Copy1;
        internal Components.UI.Styles.OnyxButton MusicTrack_close;
        internal System.Windows.Controls.Label label5;
        internal System.Windows.Controls.Grid Music_Track;
        internal System.Windows.Shapes.Rectangle BG_rect3_Copy1;
        internal System.Windows.Controls.StackPanel Controls_stack;
        internal System.Windows.Controls.StackPanel At_stack;
        internal Components.UI.Controls.TimeCodeDisplay MusicStartsAtTCD;
        internal System.Windows.Controls.StackPanel Volume_grid;
        internal System.Windows.Controls.StackPanel Volume_Stack;
        internal Components.UI.Controls.TextSlider MusicGain_TextSlider;
        internal System.Windows.Controls.DockPanel TagsPaneDockPanel;
        internal System.Windows.Controls.Grid TagsContainerGrid_DataGrid;
        internal System.Windows.Controls.Grid TagsContainerGrid;
        internal System.Windows.Controls.RowDefinition TagsHeader;
        internal System.Windows.Controls.RowDefinition TagsRow;
        internal System.Windows.Controls.ColumnDefinition TagNumbersColumn;
        internal System.Windows.Controls.ColumnDefinition TagColumn;
        internal System.Windows.Controls.Border CornerBorder;
        internal System.Windows.Controls.Grid Text_Entry_Bar_grid;
        internal System.Windows.Shapes.Rectangle BG2;
        internal System.Windows.Controls.Grid Transport_Dashboard_Grid;
        internal System.Windows.Controls.Grid UnusedButtons;
        internal System.Windows.Controls.StackPanel A_B_Stack;
        internal System.Windows.Controls.Primitives.ToggleButton A_Button;
        internal System.Windows.Controls.Primitives.ToggleButton B_Button;
        internal System.Windows.Controls.Primitives.ToggleButton Live_toggle;
        internal System.Windows.Controls.StackPanel MarkIN_OUT_Stack;
        internal Components.UI.Styles.OnyxButton MarkIn_Button;
        internal Components.UI.Styles.OnyxButton MarkOut_Button;
        internal Components.UI.Styles.OnyxToggleButton A_B_Button;
        internal System.Windows.Controls.StackPanel Speed_stack;
        internal System.Windows.Controls.StackPanel Dashboard_Button_Stack;
        internal System.Windows.Controls.Primitives.Popup TimecodeConfig_popup;
        internal System.Windows.Controls.Grid TimecodeConfig_grid;
        internal System.Windows.Controls.Border TimecodeConfigBottomHeaderBG;
        internal System.Windows.Controls.Border TimecodeConfigTopHeaderBG;
        internal System.Windows.Controls.Label TimecodeConfigTitle;
        internal Components.UI.Styles.OnyxButton TimeConfig_close;
        internal System.Windows.Controls.Grid TheExternalTimeCodePane;
        internal System.Windows.Shapes.Rectangle LtcBgRect;
        internal System.Windows.Controls.Grid LtcGrid;
        internal Components.UI.Ext.Controls.ExtSourcesMenu AudioSourceCombo;
        internal Components.UI.WindowedControls.InfoWidget LTC_Timecode_infowidget;
        internal System.Windows.Controls.Grid ProductionClockMainGrid;
        internal System.Windows.Shapes.Rectangle ProductionClockBG;
        internal System.Windows.Controls.StackPanel ProductionClockControlsStackPanel;
        internal System.Windows.Controls.Grid ProductionClockHeaderGrid;
        internal System.Windows.Shapes.Path ProductionClockDivider;
        internal System.Windows.Controls.Grid ProductionClockComboBoxGrid;
        internal System.Windows.Controls.ComboBox ProductionClockSource;
        internal Components.UI.WindowedControls.InfoWidget ProductionClockInfoWidget;
        internal System.Windows.Controls.Grid Indicate_ProductionTime_Grid;
        internal System.Windows.Shapes.Rectangle BG_rect3;
        internal System.Windows.Controls.StackPanel Control_stack;
        internal System.Windows.Controls.Grid Header_grid;
        internal System.Windows.Controls.StackPanel TimeCodeCheckBoxesStackPanel;
        internal System.Windows.Controls.StackPanel StartTimeCodeEnabledStackPanel;
        internal System.Windows.Controls.Grid StartTimeCodePickerGrid;
        internal System.Windows.Controls.StackPanel EndTimeCodeEnabledStackPanel;
        internal System.Windows.Controls.Grid EndTimeCodePickerGrid;
        internal System.Windows.Controls.Grid Time_grid;
        internal System.Windows.Shapes.Rectangle BG_rect2;
        internal System.Windows.Controls.StackPanel Control_stack1;
        internal System.Windows.Controls.Grid Header_grid1;
        internal System.Windows.Controls.CheckBox Subtract12Checkbox;
        internal System.Windows.Controls.StackPanel LTCOffsetPanel;
        internal System.Windows.Controls.Grid LTCOffsetGrid;
        internal System.Windows.Controls.Border OuterBorder;
        internal Components.UI.DDR.Views.DoubleClickPopup Output_Config_popup;
        internal System.Windows.Controls.Grid Output_Grid;
        internal System.Windows.Controls.Border Tab_Color_Stripe;
        internal System.Windows.Controls.Border Top_Header_BG2;
        internal System.Windows.Shapes.Rectangle Panel_Bkg2;
        internal System.Windows.Controls.Border Bottom_Header_BG2;
        internal System.Windows.Controls.Grid Output_A1;
        internal System.Windows.Controls.Grid OutputA_NameGrid;
        internal System.Windows.Controls.Grid OutputA_TextBoxGrid;
        internal System.Windows.Controls.Grid OutputA_NameGrid_NoSupplementalAudio;
        internal System.Windows.Controls.Grid OutputA_TextBoxGrid_NoSupplementalAudio;
        internal Components.UI.Controls.TextSlider OutputA_AudioVolumeSlider_NoSupplementalAudio;
        internal System.Windows.Controls.Grid OutputA_AudioGrid;
        internal System.Windows.Controls.Grid OutputA_AudioVolumeGrid;
        internal Components.UI.Controls.TextSlider OutputA_AudioVolumeSlider;
        internal System.Windows.Controls.Grid OutputA_SupplementalAudioDeviceGrid;
        internal System.Windows.Controls.Grid OutputA_SupplementalAudioFormatGrid;
        internal System.Windows.Controls.Grid bottom_grid;
        internal System.Windows.Controls.Grid ExtraDisplay_grid;
        internal System.Windows.Controls.CheckBox Connection5Display_CheckBox;
        internal System.Windows.Controls.ComboBox Resolution_1_combo;
        internal System.Windows.Controls.StackPanel VGA_stack;
        internal System.Windows.Controls.ComboBox VgaResolutionCombo;
        internal System.Windows.Controls.Grid Output_B1;
        internal System.Windows.Controls.Grid OutputB_NameGrid;
        internal System.Windows.Controls.Grid OutputB_TextBoxGrid;
        internal System.Windows.Controls.Grid OutputB_NameGrid_NoSupplementalAudio;
        internal System.Windows.Controls.Grid OutputB_TextBoxGrid_NoSupplementalAudio;
        internal Components.UI.Controls.TextSlider OutputB_AudioVolumeSlider_NoSupplementalAudio;
        internal System.Windows.Controls.Grid OutputB_AudioGrid;
        internal System.Windows.Controls.Grid OutputB_AudioVolumeGrid;
        internal Components.UI.Controls.TextSlider OutputB_AudioVolumeSlider;
        internal System.Windows.Controls.Grid OutputB_SupplementalAudioDeviceGrid;
        internal System.Windows.Controls.Grid OutputB_SupplementalAudioFormatGrid;
        internal System.Windows.Controls.Grid bottom_grid2;
        internal System.Windows.Controls.Grid ExtraDisplay_grid2;
        internal System.Windows.Controls.CheckBox Connection6Display_CheckBox;
        internal System.Windows.Controls.ComboBox Resolution_1_combo1;
        internal Components.UI.Styles.OnyxTabItem AudioRoutingTabItem;
        internal System.Windows.Controls.Grid AudioRoutingContentGrid;
        internal System.Windows.Controls.Grid AudioRoutingHeadphoneGrid;
        internal System.Windows.Controls.Grid AudioRoutingHeadphoneVolumeGrid;
        internal System.Windows.Controls.Grid AudioRoutingGrid;
        internal System.Windows.Controls.Grid RoutingLayout_grid;
        internal System.Windows.Controls.Grid Top_Label_grid;
        internal System.Windows.Controls.Grid Side_Label_grid;
        internal System.Windows.Controls.Grid RoutingButtonGrid;
        internal System.Windows.Controls.Grid Aux1;
        internal System.Windows.Controls.Grid Analog_grid2;
        internal System.Windows.Controls.StackPanel Multiview_stack;
        internal System.Windows.Controls.Grid Multiview_control_grid;
        internal System.Windows.Controls.StackPanel Layout_control_stack;
        internal System.Windows.Controls.ComboBox Multiview_layout_combo;
        internal System.Windows.Controls.StackPanel Resolution_control_stack;
        internal System.Windows.Controls.CheckBox VgaOutputHudVisible;
        internal System.Windows.Controls.Grid Header_grid11;
        internal System.Windows.Controls.StackPanel genlock_failsafe_grid;
        internal System.Windows.Controls.Grid Failsafe_Grid;
        internal System.Windows.Controls.CheckBox EnableFailsafe_Checkbox;
        internal System.Windows.Controls.StackPanel genlock_stackPanel;
        internal System.Windows.Controls.Grid Output_hdmi_masterGrid;
        internal System.Windows.Controls.Grid Output_Hdmi_A;
        internal System.Windows.Controls.Grid Analog_hdmi1_grid;
        internal System.Windows.Controls.Grid OutputA_Textbox_hdmi_grid;
        internal System.Windows.Controls.Grid Output_Hdmi_B;
        internal System.Windows.Controls.Grid Analog_hdmi2_grid;
        internal System.Windows.Controls.Grid OutputB_Textbox_hdmi_grid;
        internal System.Windows.Controls.Grid Output_Hdmi_Display_Grid;
        internal System.Windows.Controls.StackPanel Extra_Display_Panel;
        internal System.Windows.Controls.CheckBox Connection5Display_hdmi_CheckBox;
        internal System.Windows.Controls.ComboBox Resolution_hdmi_combo;
        internal System.Windows.Controls.CheckBox Connection6Display_hdmi_CheckBox;
        internal System.Windows.Controls.ComboBox Resolution_hdmi_combo1;
        internal System.Windows.Controls.StackPanel Pos_Zoom_Focus_stack1;
        internal System.Windows.Controls.Grid Pan_Tilt_grid;
        internal System.Windows.Controls.Grid Zoom_control_grid;
        internal Components.UI.Styles.OnyxButton OutputA_Config_close;
        internal System.Windows.Controls.Primitives.Popup Playlist_Config_popup;
        internal System.Windows.Controls.Grid Playlist_Config_Grid;
        internal System.Windows.Controls.Border Top_Header_BG_Copy;
        internal System.Windows.Shapes.Rectangle Panel_Bkg_Copy;
        internal System.Windows.Controls.Border Bottom_Header_BG_Copy;
        internal System.Windows.Controls.Grid Transition_Volume;
        internal System.Windows.Controls.StackPanel Volume_Stack2;
        internal Components.UI.Controls.TextSlider PlayListTransitionVolume;
        internal System.Windows.Controls.Primitives.Popup Grab_Config_popup;
        internal System.Windows.Controls.Grid Grab_grid1;
        internal System.Windows.Shapes.Rectangle outer_window2;
        internal System.Windows.Controls.Border Bottom_Header_BG_Copy3;
        internal System.Windows.Controls.Border Top_Header_BG_Copy3;
        internal System.Windows.Controls.Grid Grab_grid2;
        internal System.Windows.Shapes.Rectangle BG_rect3_Copy;
        internal System.Windows.Controls.Grid Header_grid2;
        internal System.Windows.Controls.StackPanel Basename_stack;
        internal System.Windows.Controls.Grid Filename_textbox2;
        internal System.Windows.Controls.TextBox Filename_textbox3;
        internal Components.UI.Styles.OnyxButton GrabConfig_Close;
        internal System.Windows.Controls.Grid Cam_1_Config_grid;
        internal System.Windows.Controls.Border Top_Header_BG2_;
        internal System.Windows.Controls.Border Bottom_Header_BG2_;
        internal System.Windows.Shapes.Rectangle Panel_Bkg2_;
        internal System.Windows.Controls.Label Cam1_label;
        internal Components.UI.Styles.OnyxButton Input1_Config_Close;
        internal System.Windows.Controls.TabControl MainTabControl;
        internal Components.UI.Styles.OnyxTabItem InputTab;
        internal System.Windows.Controls.Grid InputTabContentsGrid;
        internal System.Windows.Controls.StackPanel InputTabStackPanel;
        internal Components.UI.Styles.AdvancedExpander VideoAdvancedExpander;
        internal System.Windows.Controls.Grid VideoHeaderGrid;
        internal System.Windows.Controls.StackPanel Control_stack2;
        internal System.Windows.Shapes.Path VideoAdvancedExpanderDivider;
        internal System.Windows.Controls.Grid Connection_Type_grid;
        internal Components.UI.Ext.Controls.ExtSourcesMenu ExtVideoSourceCombo;
        internal System.Windows.Controls.Grid Name_Textbox_grid;
        internal System.Windows.Controls.StackPanel VideoDelayStack;
        internal Components.UI.Controls.TextSlider VideoDelaySlider;
        internal System.Windows.Controls.StackPanel ExtVideoFormatSP;
        internal System.Windows.Controls.ComboBox ExtVideoFormatCombo;
        internal System.Windows.Controls.StackPanel FrameSyncSP;
        internal System.Windows.Controls.CheckBox LowBandwidth_checkbox;
        internal Components.UI.Styles.AdvancedExpander AudioAdvancedExpander;
        internal System.Windows.Controls.Grid AudioHeaderGrid;
        internal System.Windows.Controls.StackPanel AudioAdvancedExpanderContentStackPanel;
        internal System.Windows.Shapes.Path AudioAdvancedExpanderDivider;
        internal System.Windows.Controls.Grid Audio_grid_1;
        internal System.Windows.Controls.StackPanel Capture_Audio_stack;
        internal Components.UI.Ext.Controls.ExtSourcesMenu ExtAudioSourceCombo;
        internal System.Windows.Controls.StackPanel Gain_StackPanel;
        internal Components.UI.Controls.TextSlider Gain_TextSlider;
        internal System.Windows.Controls.StackPanel Connection_Type_stack;
        internal System.Windows.Controls.ComboBox ExtAudioFormatCombo;
        internal System.Windows.Controls.StackPanel AudioDelay_stack;
        internal Components.UI.Controls.TextSlider AudioDelaySlider;
        internal Components.UI.Styles.AdvancedExpander InputConfigRecorderChannelRoutingExpander;
        internal System.Windows.Controls.Grid InputConfigRecorderChannelRoutingHeaderGrid;
        internal System.Windows.Controls.Grid RecorderChannelRoutingExpanderContentsGrid;
        internal System.Windows.Controls.Grid RecorderChannelRoutingGrid;
        internal System.Windows.Controls.Grid RecorderChannelRoutingLayoutGrid;
        internal System.Windows.Controls.Grid RecorderChannelRoutingTopLabelGrid;
        internal System.Windows.Controls.Grid RecorderChannelRoutingSideLabelGrid;
        internal System.Windows.Controls.Grid RecorderChannelRoutingButtonGrid;
        internal Components.UI.Styles.AdvancedExpander TimecodeReferenceAdvancedExpander;
        internal System.Windows.Controls.Grid TimecodeReferenceHeaderGrid;
        internal System.Windows.Controls.StackPanel TimecodeReferenceExpanderContentStackPanel;
        internal System.Windows.Shapes.Path TimecodeReferenceExpanderDivider;
        internal System.Windows.Controls.Grid TimecodeReferenceContentGrid;
        internal System.Windows.Controls.CheckBox TimecodeReferenceCheckbox;
        internal System.Windows.Controls.Border Tab_Color_Border_Copy;
        internal Components.UI.Styles.OnyxTabItem PTZTab;
        internal System.Windows.Controls.Grid PTZTabContentsGrid;
        internal System.Windows.Controls.StackPanel PTZTabStackPanel;
        internal Components.UI.Styles.AdvancedExpander PTZAdvancedExpander;
        internal System.Windows.Controls.Grid PTZHeaderGrid;
        internal System.Windows.Controls.StackPanel PTZExpanderContentStackPanel;
        internal System.Windows.Shapes.Rectangle PTZAdvancedExpanderDivider;
        internal System.Windows.Controls.Border PTZTabColorBorder;
        internal Components.UI.Styles.OnyxTabItem ColorBalanceTab;
        internal System.Windows.Controls.Grid ColorBalanceTabContentGrid;
        internal System.Windows.Controls.StackPanel ColorBalanceTabContentStackPanel;
        internal Components.UI.Styles.AdvancedExpander AutoColorAdvancedExpander;
        internal System.Windows.Controls.Grid AutoColorHeaderGrid;
        internal System.Windows.Controls.CheckBox AutocolorCheckbox;
        internal System.Windows.Controls.StackPanel AutoColorAdvancedExpanderContentStackPanel;
        internal System.Windows.Shapes.Path AutoColorAdvancedExpanderDivider;
        internal System.Windows.Controls.StackPanel Solo_Listen_stack;
        internal System.Windows.Controls.CheckBox MulticamCheckbox;
        internal System.Windows.Controls.CheckBox ListenOnlyCheckbox;
        internal Components.UI.Styles.AdvancedExpander ProcAmp_Expander;
        internal System.Windows.Controls.Grid ProcAmp_checkbox_grid;
        internal System.Windows.Controls.CheckBox ProcAmp_Checkbox;
        internal Components.UI.Styles.OnyxButton Reset_Procamp;
        internal System.Windows.Controls.StackPanel ProcAmpControlStack;
        internal Components.UI.VideoControls.Procamp2 TheProcampControl;
        internal System.Windows.Controls.Border Tab_Color_Border;
        internal System.Windows.Controls.Border WindowBorder;
#endif

        PreviewWindowModel[] m_DSKPreviewModels;
        /// <summary>
        /// This is a two-dimensional array, so both bounds are fixed when it is created. Use
        /// GetLength(0) and GetLength(1) rather than Length, which gives the total element count.
        /// </summary>
        PreviewWindowModel[,] m_PlaybackPreviewModels;
        /// <summary>
        /// This model is held for the window's lifetime alongside the DSK preview models.
        /// </summary>
        ProductionClockModel m_ProductionClockModel;

#if DECOMPILED_XAML_CONNECT
        internal System.Windows.Controls.Grid NetInput_1_Config_grid;
        internal System.Windows.Controls.Border Top_Header_BG9_;
        internal System.Windows.Controls.Border Bottom_Header_BG9_;
        internal System.Windows.Shapes.Rectangle Panel_Bkg9_;
        internal System.Windows.Controls.Label Net_label;
        internal Components.UI.Styles.OnyxButton NetInput_Config_Close;
#endif

#if DECOMPILED_XAML_CONNECT
        internal System.Windows.Controls.Primitives.Popup Help_popup;
        internal System.Windows.Controls.Grid Main_grid;
        internal System.Windows.Controls.Border Bottom_Header_BG_Copy4;
        internal System.Windows.Controls.Border Top_Header_BG_Copy4;
        internal Components.UI.Styles.OnyxButton HelpDialog_close;
        internal System.Windows.Controls.Grid Online_Resources;
        internal System.Windows.Controls.Grid Help_grid;
        internal System.Windows.Controls.Grid Help_Inner_Content_grid;
        internal System.Windows.Controls.Grid Main_grid1;
        internal System.Windows.Controls.Border Bottom_Header_BG_Copy5;
        internal System.Windows.Controls.Border Top_Header_BG_Copy5;
        internal Components.UI.Styles.OnyxButton HelpDialog_close1;
        internal System.Windows.Controls.Grid Help_grid1;
        internal System.Windows.Controls.Grid Help_Inner_Content_grid1;
#endif

        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread it belongs to, so its handler can
        /// touch window controls without marshalling.
        /// </summary>
        DispatcherTimer m_SerializingTimer;

        /// <summary>
        /// These flags are set to false explicitly, which is also the default for bool fields. The
        /// initializers only make the starting state visible.
        /// </summary>
        bool m_IsEditingTags = false;
        /// <summary>
        /// This counter starts at zero, which means no tag rows are pending deletion.
        /// </summary>
        int m_TagsRowsSelectedForDeletion = 0;
        bool m_TaggingBeforeEditingTags = false;
        bool m_CancelTag = false;
        bool m_IsDualModeOn = false;
        bool m_IsTagsExpanded = false;
        private DataGrid m_BoundDataGrid;
        private DataGridCell m_BoundDataGridCell;
        private object m_BoundObject;
        /// <summary>
        /// GridLength is a struct. An unassigned field here holds default(GridLength), which is
        /// neither Auto nor Star.
        /// </summary>
        GridLength m_TagRowHeight;
        GridLength m_TagsPaneRestorePos;
        Tags m_current_tag;

        /// <summary>
        /// Cached trigger instances for hiding and showing the dashboard. Keeping the references
        /// lets the same trigger objects be reused rather than rebuilt.
        /// </summary>
        private TriggerBase m_cached_trigger_hide_dashboard;
        private TriggerBase m_cached_trigger_show_dashboard;

        bool m_lockMonitorResolutionChanged;

        MacrosSupport m_MacrosSupport;
        Action m_MacroStateChangedAction;
        System.Windows.Media.Animation.Storyboard m_MacroAnimatedStoryboard;
        System.Windows.Controls.Border m_Animation_Rectangle;
        System.Windows.Controls.Border m_MacroPlayingBorder;
        System.Windows.Controls.Border m_MacroRecordingBorder;
        bool m_IsMacrosCurrentlyPlaying;
        bool m_IsMacrosCurrentlyRecording;

        ShortcutStateConfiguration _shortcutStateConfiguration;
        /// <summary>
        /// These raw XElement trees are held as fields, so they stay in memory for the window's
        /// lifetime.
        /// </summary>
        XElement m_shortcut_states_xml;
        XElement m_tally_states_xml;

        double _HeadPhoneVolume;
        /// <summary>
        /// This is a public constant of 0 dB. As a constant, its value is copied into any external
        /// caller at build time.
        /// </summary>
        public const double DB_DEFAULT = 0d;

        MenuItem m_inputClipPlaylistMenu;
        MenuItem m_inputTagsMenu;
        bool m_EnableClipsAndPlaylistWorkspace;
        bool m_EnableTagsWorkspace;
        int _phonesDestIdx;
        bool m_TagsHighlightColumns;

        int m_recorded_inputs_count;

        Popup m_InputConfigPopup;
        Popup m_NetInputConfigPopup;

        /// <summary>
        /// Jog step per angle move. The literal is 1/24, about 0.0416667. A double keeps only about
        /// 17 significant digits, so the extra digits in the literal add nothing.
        /// </summary>
        double m_AngleJogDelta = .04166666666666666666666;

        PlaylistTransition m_PlaylistTransition;

        /// <summary>
        /// This holds a pending item together with the DeferredAction fields below it.
        /// </summary>
        object m_DeferredPlaybackItemForRefresh;
        DeferredAction m_DeferredPlaybackRefresh;
        DeferredAction m_WaitForLoadedDeferredAction;

        /// <summary>
        /// This field holds the window's SerializedSettings instance.
        /// </summary>
        SerializedSettings m_Cereal;
        bool m_bringingDatagridToFront;

        /// <summary>
        /// This is typed as object, so any comparison against it uses reference equality unless the
        /// stored type overrides Equals.
        /// </summary>
        object m_lastComboSelection;

        PageDictionary m_webpage_dictionary;

        // per-output source preview data
        PreviewWindowModel[,] m_VgaPlaybackPreviewModels;

        /// <summary>
        /// This is a guard flag, initialised to false.
        /// </summary>
        bool m_IgnoreMusicTrackChanges = false;

        /// <summary>
        /// These are native TOUCHINPUT structs; m_lastInputs is an array of them. Being value
        /// types, m_initInput holds its own copy rather than a reference.
        /// </summary>
        NativeMethods.TOUCHINPUT m_initInput;
        NativeMethods.TOUCHINPUT[] m_lastInputs;
        /// <summary>
        /// These are fixed width and height constants. Being const, they cannot change at run time;
        /// any other size needs a rebuild.
        /// </summary>
        const int DEVMODE_WIDTH = 1600;
        const int DEVMODE_HEIGHT = 1050;

        /// <summary>
        /// This is a guard flag, initialised to false.
        /// </summary>
        bool m_IgnoreSpoofedItemPropertyChanged = false;

        GlobalVariablesConfiguration m_globalVariablesConfiguration;

        /// <summary>
        /// This field backs the IDisposable implementation declared on the class and starts false.
        /// </summary>
        bool m_DisposedValue;
    }
}
