#pragma warning disable SA1649 // File name should match first type name 
#pragma warning disable SA1402 // File may only contain a single type 

using System.Windows.Navigation; // NavigationService

#pragma warning restore SA1402 // File may only contain a single type 
#pragma warning restore SA1649 // File name should match first type name 

namespace Modules2.Replay.WPF
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Collections.Immutable;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Numerics;     // as of Jan 2025, not being used -- Employed to use the BigInteger type
    using System.Text.Encodings.Web;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms; // Open, Save & Directory Iteration
    using System.Windows.Input;
    using System.Windows.Media;
    using Clipboard = System.Windows.Clipboard;
    using Window = System.Windows.Window;
    using MenuItem = System.Windows.Controls.MenuItem;
    using System.Linq.Expressions;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using Newtonsoft.Json;
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Spreadsheet;
    using DocumentFormat.OpenXml.Drawing;  // SolidFill, SchemeColor, Badge
    using Components.UI.Config.Config2;
    using Framework.Publishing;
    using FrameWork.Versions;
    using Framework.UI;
    using Framework.UI.Admin;
    using Framework.UI.Graphics;
    using Framework.UI.Localization;
    using Framework.UI.Video;
    using Framework.UI.Video.WebServer;
    using Framework.UI.UnifiedDisplayManager;
    using Components.UI.Config;
    using Components.UI.Config.Config2;
    using Components.UI.Controls;
    using Components.UI.DDR;
    using Components.UI.Ext;
    using Config2 = Components.UI.Config.Config2;
    using Components.UI.Ext.Controls;
    using Components.UI.FileBrowsers;
    using Components.UI.Macros;
    using Components.UI.PTZ;
    using Components.UI.Publishing;
    using Components.UI.Services;
    using Components.UI.Shortcuts;
    using Components.UI.WindowedControls;
    using Modules2.Replay.WPF.Controls;
    using Modules2.Replay.WPF.UndoRedo;
    using Modules2.Replay.WPF.Workspaces;

    using OpenXmlPackaging = DocumentFormat.OpenXml.Packaging;
    using static Components.UI.Controls.PopupHelper;
    using FrameWork.Display.CLR;

    using GenericFeedbackEvent = Components.UI.Shortcuts.FeedbackEventArgs;
    using Components.UI.VideoControls;
    using static FrameWork.Win32Utilities.Utilities;
    using Modules2.Replay.WPF.Utilities;
    using System.Text.Json;
    using Components.UI.Macros;
    using System.Windows.Media.Media3D;
    using System.Runtime;
    using Components.UI.Ext;
    using Framework.UI.UnifiedDisplayManager;

    using static FrameWork.Win32Utilities.Utilities;
    using System.Xml.Schema;
    using DocumentFormat.OpenXml.Office2013.Word;
    using DocumentFormat.OpenXml.Bibliography;
    using System.Net.NetworkInformation;
    using DocumentFormat.OpenXml.Office2013.Excel;
    using static Components.UI.Controls.ControlsHelper;

    using System.Windows.Media.Animation;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Xml.Serialization;

/// <summary>
/// The Replay Window and Main Entry Point.
/// </summary>
public partial class MainWindow
    : Window
    , System.ComponentModel.INotifyPropertyChanged
    , IDisposable
    , Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd
    , Components.UI.Macros.IMacroVarsDatalink
{
    /// <summary>
    /// Holds ten highlight flags, all false at the start.
    /// </summary>
    public List<bool> TagsRowHighlightList { get; set; } = [false, false, false, false, false, false, false, false, false, false];

        private Dictionary<string, double> m_RecordedStartTimecodes = new Dictionary<string, double>();

        /// <summary>
        /// Gets the serialized settings.
        /// </summary>
        public SerializedSettings Cereal
        {
            get => m_Cereal;
        }

        /// <summary>
        /// Gets the TagData for the selected cell(s) in the tags data grid.
        /// </summary>
        public List<TagData> SelectedTagData
        {
            get
        {
            // The selected cells are copied into a new list, so the loop runs over a fixed set.
            var selectedCells = new List<DataGridCellInfo>(TagsDataGrid.SelectedCells);
            var tagData = new List<TagData>();

            for (int i = 0; i < selectedCells.Count; i++)
            {
                var r = selectedCells[i].Item as DataRowView;
                if (r != null)
                {
                    // The column's DisplayIndex is used as the index into the row, which assumes
                    // the on-screen column order matches the table's column order. Cells that are
                    // not TagData are skipped.
                    var data = r.Row.ItemArray[selectedCells[i].Column.DisplayIndex] as TagData;
                    if (data != null)
                    {
                        tagData.Add(data);
                    }
                }
            }

            return tagData;
        }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the tags datagrid highlights
        /// columns as well as rows.
        /// </summary>
        public bool TagsHighlightColumns
        {
            get
            {
                return m_TagsHighlightColumns;
            }

            set
            {
                // The notification is raised only when the value actually changes.
                if (m_TagsHighlightColumns != value)
                {
                    m_TagsHighlightColumns= value;
                    this.NotifyPropertyChanged("TagsHighlightColumns");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the 2023 tags feature is enabled.
        /// </summary>
        public bool EnableTagging2023
        {
            // The feature is on only when the setting is exactly "true"; any other value means
            // off.
            get => FrameWork.Versions.CLR.Access.Setting("/features/enable_enable_tagging_2023").Equals("true");
        }

        /// <summary>
        /// Gets a value indicating the number of Tags tab items in the datatable.
        /// </summary>
        public int TagsTabItemsCount
        {
            get => m_main_model.TagsCollection.Count;
        }

        /// <summary>
        /// Input Workspace menus are saved in a list, for easy show/hide and binding.
        /// </summary>
        List<MenuItem> m_InputWorkspacesMenus = [];

        /// <summary>
        /// Input Workspaces are saved for the ShowHideWorkspace
        /// only ONE workspace can be active at a time.
        /// </summary>
        List<Workspaces.WorkspaceBase> m_InputWorkspaces = [];

        /// <summary>
        /// Tall input workspaces list
        /// Which are the workspaces occupy 2 or more rows/panels.
        /// </summary>
        List<Workspaces.WorkspaceBase> m_TallInputWorkspaces = [];

        /// <summary>
        /// A Map between multiple outputs and List of Workspaces for each channel.
        /// </summary>
        Dictionary<int, List<Workspaces.WorkspaceBase>> m_VgaWorkspacesDictionary = [];

        /// <summary>
        /// Output Workspace menus are saved in a List, one of List for each Output screen
        /// </summary>
        Dictionary<int, List<MenuItem>> m_VgaWorkspacesMenuDictionary = [];

        /// <summary>
        /// Flatted Vga Worksapces Menu List.
        /// </summary>
        List<MenuItem> m_VgaWorkspacesMenuList = [];

        // this list tracks the previously selected VGA Workspaces in order
        // to avoid re-instantiating it when selecting same option
        private List<int> m_PreviousSelectedVgaWorkspaces = [];

        /// <summary>
        /// Case Display Workspaces are saved in a list for the ShowHideWorkspace
        /// functions can only be on 2 per output.
        /// </summary>
        List<Workspaces.WorkspaceBase> m_CaseDisplayWorkspaces = [];

        /// <summary>
        /// The Main List of Vga Screens for Multi-VGA MultiPreviews.
        /// </summary>
        List<VGAScreen> m_VgaScreenList = [];

        string m_SessionTag = string.Empty;

        string m_SessionName = string.Empty;

        string m_FilterText = string.Empty;
        string m_FilterTextLower = string.Empty;
        List<string> m_FilterTextWords = [];

        /// <summary>
        /// List of bools to keep track of which Playlist tab is checked (Search Window).
        /// </summary>
        ObservableCollection<bool> m_IsSearchTabChecked = [];

        /// <summary>
        /// List of Clips that match a Search, enables easy clearing
        /// this is a List of Ref to Clips, it is NOT a copy it refs live data
        /// and Only query functions are used.
        /// </summary>
        List<SelectedClip> m_SearchMatches = [];

        /// <summary>
        /// List of Int to keep track of which input are recorded
        /// List must be consecutive ie 0,1 or 0,1,2,3 not 0,1,3.
        /// </summary>
        ObservableCollection<int> m_recorded_inputs = [];

        /// <summary>
        /// List of currently opened popups. When we open a workspace it was not closing them anymore.
        /// </summary>
        List<Popup> m_OpenedPopups = [];

        /// <summary>
        /// Gets the List of Preview Window models for input channel editing.
        /// </summary>
        ObservableCollection<PreviewWindowModel> m_InputPreviewModels = [];

        /// <summary>
        /// Gets the List of Preview Window models for output channel editing.
        /// </summary>
        ObservableCollection<PreviewWindowModel> m_OutputPreviewModels = [];

        /// <summary>
        /// List of Preview Windows list for easy clenup.
        /// </summary>
        List<PlaybackVideoPreview> m_PlaybackPreviewWindows = [];

        /// <summary>
        /// List of VGA Preview Windows list for easy clenup.
        /// </summary>
        List<PlaybackVideoPreview> m_VgaPlaybackPreviewWindows = [];

        /// <summary>
        /// List of DSK Preview Windows list for easy cleanup.
        /// </summary>
        List<DSKInputVideoPreview> m_DSKPreviewWindows = [];

        /// <summary>
        /// Active Shortcut States states that can be updated by shortcuts.
        /// </summary>
        private BlockingCollection<GenericFeedbackEvent> _ShortcutStatesFc4Queue = [];
        private object _ShortcutStatesFc4Lock = new object();

        /// <summary>
        /// Time to start playing a clip after pre-wind or Preview to Program
        /// This time is after the TimeCode change based on Cereal.EvertusMode
        /// selection, pre-wind or Preview to Program respectively.
        /// Value > 0 indicates the Shortcut is requesting us to play the clip.
        /// </summary>
        double m_DelayedClipSeekTime = double.MaxValue;

        /// <summary>
        /// List of Clip PlaybackTransitionPresets used for menu Binding.
        /// </summary>
        List<Onyx_TransitionPreset> m_PresetList = [];

        // Time to refresh playback preview after being used for non-playback capturing - default to 500 ms
        readonly TimeSpan m_DeferredPlaybackRefreshTimeOut = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Holds whether the Tag list should advance to the next tag when a button
        /// is clicked.
        /// </summary>
        bool m_AutoAdvanceTags = true;

        ObservableCollectionEx<string> m_UniversalTextEntries = [];

        /// <summary>
        /// Active Tag column
        /// Used to store only one instance of each of the 'configure tagging' windows (eg colors, macro, and button text).
        /// </summary>
        int m_BoundColumnIndex = -1;

        /// <summary>
        /// The grid rows as defined in XAML - View-level setup.
        /// </summary>
        GridLength[] m_defaultPane_rows = new GridLength[4];
        GridLength[] m_DefaultPreviewGridPositions = new GridLength[2];

        /// <summary>
        /// Desktop display controller
        /// </summary>
        ComputerDisplayController[] m_displayController = new ComputerDisplayController[2];

        /// <summary>
        /// The Camera Checkbox visibility between the Left Menu, and the clip BDG.
        /// These all default to Visible.
        /// Go to 4p Window - Right click to set which column to keep visible,
        /// And that then sets these Visibility settings.
        /// </summary>
        ObservableCollection<bool> m_CamVisibility = [];

        /// <summary>
        /// Undo Redo Command Singleton
        /// We only can do Undo redo on one actions at a time,
        /// So this class will control that.
        /// </summary>
        private UndoRedoCommandBase m_UndoRedoCommandBase = new UndoRedoCommandBase();

        /// <summary>
        /// Undo Redo Model Singleton
        /// Used to store if some is limited in doing Undo change Default is true.
        /// </summary>
        private UndoRedoModelBase m_UndoRedo = new UndoRedoModelBase();

        InputConfigViewModel m_InputConfigViewModel = new InputConfigViewModel();

        /// <summary>
        /// The display helper for playback clips.
        /// </summary>
        DisplayHelper m_DisplayHelper = new DisplayHelper();

        /// <summary>
        /// The Dictionary of key - value pairs with the states for the Shortcuts.
        /// </summary>
        private PageDictionary m_shortcut_pgDic = new PageDictionary();

        /// <summary>
        /// The URL details of the Replay machine for display in the 'about' window.
        /// </summary>
        private string m_MachineUrl = string.Empty;

        private string m_ProductName = string.Empty;

        /// <summary>
        /// Gets a list of the timecode configs for the inputs. This
        /// allows us to configure all the inputs to support a single
        /// type of grey card (LTC, BNC, NDI or GPI).
        /// </summary>
        private List<TimecodeInputConfig> m_TimecodeInputConfigList = [];

        /// <summary>
        /// List of Data tables for Tagging 2023 - one for each tagging button.
        /// </summary>
        public Dictionary<int, System.Data.DataTable> TagsDataTables {
            get;
            set;} = new Dictionary<int, System.Data.DataTable>();

        /// <summary>
        /// Dictionary of menu items to load a specific output channel into the send to playlist workspace.
        /// Each menu item will send a specific output channel when clicked on.
        /// </summary>
        private Dictionary<int, MenuItem> m_vgaClipPlaylistMenus = [];

        /// <summary>
        /// Dictionary of menu items to load a specific output channel into the tag-list in the tagging workspace.
        /// Each menu item will send a specific output channel when clicked on.
        /// </summary>
        private Dictionary<int, MenuItem> m_vgaTagsMenus = [];

        /// <summary>
        /// For viewing the current camera angles without having to switch
        /// This is the collection of windows.
        /// </summary>
        private List<InputVideoPreview> m_VgaPlaybackPreviewAngleWindows = [];

    private nint m_ConfiguredEvent = System.IntPtr.Zero;

        /// <summary>
        /// Holds the time of the last Mouse down event received on anything OTHER than
        /// a WIN32 control.
        /// The windows forms playback window is Win32 and so does not send events via the
        /// normal WPF route.
        /// </summary>
        protected System.DateTime m_LastWin32MouseDown = DateTime.MinValue;

        HashSet<string> shares = [];

        PageDictionary _varsPageDict = new PageDictionary();

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow(int no_inputs, Config2.Show show)
        {
            var app = System.Windows.Application.Current as App;
            if (app != null)
            {
                // fixup network output configuration
                if (app.Controller?.NetworkOutputConfiguration != null && SynchronizationControl.NetworkOutputConfiguration == null)
                {
                    SynchronizationControl.NetworkOutputConfiguration = app.Controller.NetworkOutputConfiguration;
                }
            }

            // This line uses app without a null check, so it always needs the running Application
            // to be an App. The null check above only guards the network output fix.
            this.m_Cereal = new SerializedSettings(no_inputs, app.Model.NumOutputs);
            // The handler is attached before the settings are read below, so later changes to the
            // settings are reported.
            this.m_Cereal.PropertyChanged += this.OnAppOptionsChanged;

            // now we can set these things since it will read data from the serializer
            this.AutoAdvanceTags = this.Cereal.AutoAdvanceTags;

            this.m_no_inputs = no_inputs;

            this.m_controller_main = app.Controller;
            this.m_main_model = app.Model;
            this.m_ProductName = FrameWork.Versions.CLR.Access.Setting("/product/verbose_name");
            System.Windows.Application.Current.Properties["build_number"] = BuildNumber.GetBuildNumber();

            var versionId = FrameWork.Versions.CLR.Access.Setting("/product/version_id");
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Build : " + (!string.IsNullOrEmpty(versionId) ? versionId + "-" : string.Empty) + System.Windows.Application.Current.Properties["build_number"]?.ToString(), "3Play");

            ClipIdValidation.ms_MainModel = this.m_main_model;

            // load the audop settings
            var mixer = this.m_controller_main.GetAudioMixer();
            if (mixer != null)
            {
                mixer.Load();
            }

            // load the timecode settings - timecode offsets etc.
            var tcontroller = this.m_controller_main.TimecodeController;
            if (tcontroller != null)
            {
                tcontroller.Load();
            }

            // This is the first time I could come up with that will reliably set this value.
            // I'm sure there is a better way to do it but this is all we need for now.
            if (app.Properties["session_tag"] is string {} para_session_tag)
            {
                this.SessionTag = para_session_tag;
            }

            // also reliable start up session name passed from encoder
            if (app.Properties["session_name"] is string {} para_session_name)
            {
                this.SessionName = para_session_name;
            }

            this.LogVersion();

            // make sure preview list has enough slots
            while (this.m_InputPreviewModels.Count < Modules2.Replay.WPF.Clip.ms_max_inputs)
            {
                this.m_InputPreviewModels.Add(null);
            }

            while (this.m_OutputPreviewModels.Count < this.m_main_model.NumOutputs)
            {
                this.m_OutputPreviewModels.Add(null);
            }

            // make sure camera visibility has enough slots
            while (this.m_CamVisibility.Count < Modules2.Replay.WPF.Clip.ms_max_inputs)
            {
                // Every camera starts visible, with one slot for each possible input.
                this.m_CamVisibility.Add(true);
            }

            this.m_recorded_inputs_count = no_inputs;

            this.m_the_show = show;

            if (this.m_the_show != null)
            {
                this.m_the_show.ValidateDrives();
                // The show's recorded inputs only set how many inputs are counted; an empty list
                // leaves the count at no_inputs from the constructor argument.
                List<int> passed_recorded_inputs = m_the_show.GetRecordedInputs(); // Unclear why this is done, or why it is done here
                if (passed_recorded_inputs.Count != 0)
                {
                    int current_max = passed_recorded_inputs[0];
                    for (int i = 1; i < passed_recorded_inputs.Count; ++i)
                    {
                        if (passed_recorded_inputs[i] > current_max)
                        {
                            current_max = passed_recorded_inputs[i];
                        }
                    }

                    // Any recorded input index above 4 means the show needs more than four slots,
                    // so the count becomes 6 or 8 depending on HasSixInputs. Example: recorded
                    // inputs {0,2,5} give a maximum of 5, which means 6 or 8 slots; {0,1,3} gives
                    // 4.
                    if (current_max > 4)
                    {
                        this.m_recorded_inputs_count = this.HasSixInputs ? 6 : 8;
                    }
                    else
                    {
                        this.m_recorded_inputs_count = 4;
                    }
                }
            }

            // Fills m_recorded_inputs with 0..count-1 so it stays consecutive, as its declaration
            // requires. Example: a count of 6 gives 0,1,2,3,4,5.
            for (int i = 0; i < m_recorded_inputs_count; ++i)
            {
                this.m_recorded_inputs.Add(i);
            }

            // Restore runs after the recorded input count is final, because the model is rebuilt
            // with that count.
            this.m_main_model.Restore(this.m_the_show, this.m_recorded_inputs_count);

            // The tag tables are built from the restored TagsCollection, so this block has to
            // follow Restore.
            if (this.EnableTagging2023)
            {
                for (int i = 0; i < this.m_main_model.TagsCollection.Count; i++)
                {
                    // Builds one DataTable per tag, keyed by its index in TagsCollection; the
                    // TagsDataTables.ContainsKey check further down relies on these keys.
                    this.EditTagsDataTables(i, null, this.m_main_model.TagsCollection[i]);
                }

                this.m_main_model.TagsCollection.CollectionChanged += this.OnTagsCollectionChanged;
                this.m_main_model.Clips.ForEach(clips => clips.CollectionChanged += this.OnClipsModelChanged);
                // Keeps the OnClipsModelChanged subscription matched to each ClipsModel as models
                // are added or removed. Only the first old item and the first new item are
                // handled, so a change that adds or removes several models at once leaves the rest
                // unsubscribed or still subscribed.
                this.m_main_model.Clips.CollectionChanged += (sender, e) =>
                {
                    if (e.OldItems != null && e.OldItems.Count > 0)
                    {
                        var clips = e.OldItems[0] as ClipsModel;
                        if (clips != null)
                        {
                            clips.CollectionChanged -= this.OnClipsModelChanged;
                        }
                    }

                    if (e.NewItems != null && e.NewItems.Count > 0)
                    {
                        var clips = e.NewItems[0] as ClipsModel;
                        if (clips != null)
                        {
                            clips.CollectionChanged += this.OnClipsModelChanged;
                        }
                    }
                };

                // unlike ClipsCollection, the PublishingQueueCollection does NOT need to be created here first -
                // it is created during the loading of the serialized data above
                Framework.Publishing.QueueManager.QueueItems.CollectionChanged += this.OnPublishingQueueCollectionChanged;
            }

            var imports = new List<string>();
            foreach (var m in m_main_model.MusicFiles)
            {
                if (!m.Imported)
                {
                    imports.Add(m.Path);
                }
            }

            m_controller_main.GetMusicController().Import(imports.ToArray());

            if (m_controller_main.ControlSurface != null)
            {
                m_controller_main.ControlSurface.SyncSurfaceToModel();
            }

            //Managing Popups - Adding and Removing from list Members
            //used to manage Popups while navigating through Workspaces
            ListOfActions2PerformWhenIsOpened.Add(
                this.GetHashCode(),
                (popup) =>
                {
                    m_OpenedPopups.Add(popup);
                });
            ListOfActions2PerformWhenIsClosed.Add(
                this.GetHashCode(),
                (popup, mouse) =>
                {
                    if (m_OpenedPopups.Contains(popup))
                    {
                        m_OpenedPopups.RemoveAll(p => p == popup);
                    }
                });

            this.m_MachineUrl = "http://" + NetworkUtilities.GetComputerName();

            // SetupHeadPhonesVolume() MUST be called before SetupHeadPhonesSource()
            this.SetupHeadPhonesVolume();
            this.SetupHeadPhonesSource();

            this.IsTagsExpanded = this.m_Cereal.IsTagsExpanded ? true : false;

            if (FrameWork.Versions.CLR.Access.Setting("/features/using_embedded_timecode").Equals("true"))
            {
                this.m_ProductionClockModel = new ProductionClockModel(this.m_recorded_inputs_count);
                this.SetupTimecodeInputConfigs();
            }

            // this is a bit of wart.  this method is originally called within
            // the InitializeComponents method, but the InitDashboard method was
            // using and exception to slip the menu pointer through initially.
            // we're trying to normalize all that out so we have called
            // that method down here
            InitializeComponent();

            // Initialize the current tag
            this.CurrentTag = m_main_model.TagsCollection[0];

            if (this.EnableTagging2023)
            {
                // Initialize the tags datagrid
                var index = this.m_main_model.TagsCollection.IndexOf(this.m_current_tag);
                // The grid is bound only when the current tag has a table. A missing index (-1) or
                // a missing key leaves the grid unbound and none of its handlers attached.
                if (this.TagsDataGrid != null && index >= 0 && this.TagsDataTables.ContainsKey(index))
                {
                    // These static base brushes are set before ItemsSource is assigned, so cells
                    // built from the table can pick up the theme colours.
                    TagData.TextColorBase = (SolidColorBrush)this.FindResource("UIForegroundTextBrush");

                    TagData.BackgroundColorBase = (SolidColorBrush)this.FindResource("UIButtonBrush");

                    this.TagsDataGrid.ItemsSource = this.TagsDataTables[index].DefaultView;
                    this.TheTaggingButtonPropertyPanel.TextColorPicker.ColorSelected += this.TagsCellTextColorSelectedHandler;
                    this.TheTaggingButtonPropertyPanel.ButtonColorPicker.ColorSelected += this.TagsCellButtonColorSelectedHandler;
                    this.TagsDataGrid.Loaded += this.TagsDataGrid_Loaded;
                    this.TagsDataGrid.PreviewKeyDown += this.DeleteTagsRowKeyHandler;
                    this.TagsDataGrid.SelectedCellsChanged += this.TagsDataGridSelectedCellsChangedHandler;
                    this.TagsDataGrid.SelectionChanged += this.TagsDataGridSelectionChanangedHandler;
                }
            }
            else
            {
                this.TagsExpanderRow.MaxHeight = 390d;
            }

            // hide the Set Macro var menu unless the feature is enabled
            if (!FrameWork.Versions.CLR.Access.Setting("/features/macro_variables").Equals("true"))
            {
                this.mi_ComfigureGlobalVariables.Visibility = Visibility.Collapsed;
            }

            #region Warning: Do not move this next block of code.  the stuff in it has to run
            // before the InitSpreadsheets method.
            // setup the playlist tab
            ControlTemplate playlist_tab_template = null;
            if (FrameWork.Versions.CLR.Access.Setting("/features/enable_playlist_tab_ui_update").Equals("true"))
            {
                playlist_tab_template = this.FindResource("3P2Pro_UI_Template") as ControlTemplate;
                theModel.PlaylistUI_GridHeight = 130;
                theModel.PlaylistUI_TabHeight = 68;
                theModel.PlaylistUI_TabVertAlignment = VerticalAlignment.Top;
            }
            else
            {
                playlist_tab_template = this.FindResource("3P2_UI_Template") as ControlTemplate;
                theModel.PlaylistUI_GridHeight = 59;
                theModel.PlaylistUI_TabHeight = 34;
                theModel.PlaylistUI_TabVertAlignment = VerticalAlignment.Bottom;
            }

            // The template is applied at once with ApplyTemplate so the tab's template parts exist
            // before InitSpreadsheets runs further down, as the region warning above requires.
            if (this.FindName("PlaylistTab") is System.Windows.Controls.TabControl playlist_tab && playlist_tab_template != null)
            {
                playlist_tab.Template = playlist_tab_template;
                playlist_tab.ApplyTemplate();
            }
            #endregion

            string regPath = "Software\\ZennoNia\\Version\\";
            var hklm = Microsoft.Win32.Registry.LocalMachine;
            var k = hklm.OpenSubKey(regPath);
            var is_software_only = k?.GetValue("is_software_only"); // you'll get null if subkey not found

            this.HasTagsExport = MainWindow._supportsExcelTags;
 
            if (FrameWork.Versions.CLR.Access.Setting("/features/frame_sync_combo").Equals("false"))
            {
                this.Frame_Sync_Combo.Visibility = Visibility.Collapsed;
                this.FrameSyncInfo.Visibility = Visibility.Collapsed;
                this.FrameSyncLabel.Visibility = Visibility.Collapsed;
                Grid.SetColumn(this.LowBandwidthStackPanel, 0);
            }

            var captureStillModel = this.TryFindResource("CaptureStillModel") as System.Windows.Data.ObjectDataProvider;
            if (captureStillModel is not null)
            {
                captureStillModel.ObjectInstance = this.m_main_model.CaptureStill;
                captureStillModel.Refresh();
            }

            var tryFindTheMainModel = this.TryFindResource("TheMainModel") as System.Windows.Data.ObjectDataProvider;
            if (tryFindTheMainModel is not null)
            {
                tryFindTheMainModel.ObjectInstance = this.m_main_model;
                tryFindTheMainModel.Refresh();
            }

            #region Workspaces Keyboard Shortcut
            var undoKeyBinding = new KeyBinding(
                this.m_UndoRedoCommandBase.UndoCommand,
                Key.E,
                ModifierKeys.Control);

            var redoKeyBinding = new KeyBinding(
                this.m_UndoRedoCommandBase.RedoCommand,
                Key.D,
                ModifierKeys.Control);

            this.InputBindings.Add(undoKeyBinding);
            this.InputBindings.Add(redoKeyBinding);

            #endregion Workspaces Keyboard Shortcut

            #region Vga MultiView Playlist and Preview
            m_PlaylistTransition = PlaylistPresets;

            var _numCameraColumns = base.Resources["int_NumCameraColumns"] as int?;
            // If the XAML resource is missing, the camera column count falls back to the number of
            // inputs.
            this.m_num_camera_columns = _numCameraColumns ?? this.m_no_inputs;

            // set up the Preview handler since it has to be done AFTER
            // the Windows object has been initialized.
            this.m_PreviewHandler = new PreviewWindowHandler(this.m_controller_main);
            var switchConfig2 = this.m_controller_main.GetSwitcherConfig();
            if (switchConfig2 != null)
            {
                switchConfig2.SetPreviewHandler(this.m_PreviewHandler);
                this.m_controller_main.EventPreviewToProgramDone += this.PushToProgramComplete;
            }

            // One search-tab flag is kept per output, in output order.
            for (int i = 0; i < theModel.NumOutputs; i++)
            {
                this.m_IsSearchTabChecked.Add(false);
            }

            this.InitSpreadsheets();
            this.InitDashboard();

            // This assumes the first spreadsheet already exists and has at least
            // m_num_camera_columns columns. It therefore has to come after InitSpreadsheets.
            // Example: 12 columns with 8 cameras gives a media offset of 4.
            this.m_clip_column_offset_media = this.m_clip_spreadsheets[0].Columns.Count - this.m_num_camera_columns;

            this.UpdateSearchTabBinding();

            this.UpdatePlaylistNameDataBinding();

            this.m_main_model.PropertyChanged += this.PropertyChanged_MainModel;

            // now that workspaces are instantiated, initialize the preview windows
            for (int i = 0; i < this.m_main_model.NumOutputs; i++)
            {
                this.m_main_model.Output(i).PropertyChanged += this.PropertyChanged_Output;
                this.m_main_model.GetOverlays().GetDSKOnOutput(i).Fader.PropertyChanged += this.PropertyChanged_DSKFader;
            }

            this.m_controller_main.ClipsAddedEvent += this.OnClipAdded;
            this.m_controller_main.PlaylistAddedEvent += this.OnPlaylistItemAdded;

            this.m_InputConfigPopup = this.Input1_Config_popup;
            this.m_NetInputConfigPopup = this.NetInput_Config_popup;

            // Init Multi-View VGA output windows
            var vgaContainers = new Grid[]
            {
                this.VgaContainer,
                this.VgaContainer2,
                this.VgaContainer3,
            };

            // The count can never exceed vgaContainers.Length (3), because each VGAScreen is added
            // to vgaContainers[i] in the loop below and a larger value would index past the array.
            this.m_maxNumMultiviews = Math.Min(Framework.UI.Graphics.DisplayManager.MultiviewDisplays.Count, vgaContainers.Length);
            // Starts at int.MaxValue so a missing or unparsable setting never lowers the multiview
            // count; only a parsed value can reduce m_maxNumMultiviews below the smaller of the
            // detected multiview displays and the three containers. Example: 2 displays and a
            // setting of "1" gives 1 multiview.
            int oldNumMultiviews = int.MaxValue;//(no value as yet)
            if (int.TryParse(FrameWork.Versions.CLR.Access.Setting("/output_panel/connections/max_num_multiviews"), out oldNumMultiviews))
            {
                this.m_maxNumMultiviews = Math.Min(this.m_maxNumMultiviews, oldNumMultiviews);
            }

            for (int i = 0; i < this.m_maxNumMultiviews; i++)
            {
                //  VGAs are being horizontally separated by column
                this.m_VgaScreenList.Add(new VGAScreen(this));
                // One entry per multiview is added in step with m_VgaScreenList, so both lists
                // stay the same length and index i refers to the same output in each.
                this.m_PreviousSelectedVgaWorkspaces.Add(0);

                // In the designer the screens are created but not added to the visual tree.
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    vgaContainers[i].Children.Add(this.m_VgaScreenList[i]);
                }
            }

            // The case-display screen is created only when at least one case display is
            // configured. Otherwise m_CaseScreen is never assigned here.
            if (this.NumberofCaseDisplays > 0)
            {
                this.m_CaseScreen = new VGAScreen(this);

                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    this.CaseDisplayContainer.Children.Add(this.m_CaseScreen);
                }
            }

            // The two computer displays that the display check boxes switch (their Tag is the
            // index); each sends to display|<index>:command and listens on display|<index>:response.
            for (int i = 0; i < this.m_displayController.Length; i++)
            {
                this.m_displayController[i] = new ComputerDisplayController(i, string.Empty, string.Empty);
            }

            // Each resolution drop-down holds the display whose modes it lists. A Tag of "0" or "1"
            // is that computer display's slot among the resolution displays; it is replaced by the
            // attached display, or by null when the slot is empty. The lock keeps the modes'
            // selection from setting the monitors.
            int?[] resolution_displays = this.m_DisplayHelper.GetResolutionDisplaysIndecies();
            this.m_lockMonitorResolutionChanged = true;
            foreach (System.Windows.Controls.ComboBox resolution_combo in new System.Windows.Controls.ComboBox[] { this.Resolution_1_combo, this.Resolution_1_combo1, this.Resolution_hdmi_combo, this.Resolution_hdmi_combo1, this.VgaResolutionCombo })
            {
                if (resolution_combo.Tag is string slot)
                {
                    resolution_combo.Tag = this.m_DisplayHelper.GetAttachedDisplay(resolution_displays[System.Convert.ToInt32(slot)] ?? -1);
                }

                this.SetDisplayResolution(resolution_combo.Tag as Framework.UI.Graphics.Display, resolution_combo);
            }

            this.m_lockMonitorResolutionChanged = false;

            this.m_EnableClipsAndPlaylistWorkspace = FrameWork.Versions.CLR.Access.Setting("/features/enable_clips_and_playlist_workspace").Equals("true");

            this.m_EnableTagsWorkspace = FrameWork.Versions.CLR.Access.Setting("/features/enable_tags_workspace").Equals("true");

            //dynamically create workspaces, and their setup for listing into the Layout menus
            // NOTE: Call InitWorkspaces() before InitWorkspacesMenu()
            this.InitWorkspaces();
            this.InitWorkspacesMenu();

            // Renderclip code for pip controls.
            this.SetupRenderClipAnglePreviewsBinding();
            #endregion Vga MultiView Playlist and Preview

            this.InitTimecodeConfig();

            Framework.UI.UnifiedDisplayManager.DisplayManager.DisplaySettingsChanged += this.OnDisplaySettingsChanged;

            // enable developer mode if configured
            this.SetWindowMode((SessionHandler.GetSessionHandler().GetAttribute("dev_mode") == "on") ? true : false);
            this.InitTransitionPerPlayListItem();
            this.SetTagsHighlighting();

            //saving the defaultPanes GridLength value
            //this grid is a view-level construction so hard-coded indexes make readybility difficult.
            this.m_defaultPane_rows[0] = this.ReplayMainGrid.RowDefinitions[1].Height;

            // If a row is collapsed to zero height when the window starts, 33* is stored instead,
            // so that restoring the layout later never brings back a row with no height.
            if (this.ReplayMainGrid.RowDefinitions[2].Height.Value > 0)
            {
                this.m_defaultPane_rows[1] = this.ReplayMainGrid.RowDefinitions[2].Height;
            }
            else
            {
                this.m_defaultPane_rows[1] = new GridLength(33, GridUnitType.Star);
            }

            if (this.ReplayMainGrid.RowDefinitions[3].Height.Value > 0)
            {
                this.m_defaultPane_rows[2] = this.ReplayMainGrid.RowDefinitions[3].Height;
            }
            else
            {
                this.m_defaultPane_rows[2] = new GridLength(33, GridUnitType.Star);
            }

            this.m_defaultPane_rows[3] = this.ReplayMainGrid.RowDefinitions[4].Height;

            // Preview grid default sizes
            this.m_DefaultPreviewGridPositions[0] = this.Monitoring.ColumnDefinitions[0].Width;
            this.m_DefaultPreviewGridPositions[1] = this.Monitoring.ColumnDefinitions[1].Width;

            this.SetUpBookMarks();

            this.SetUpCaseDisplayProcamps();

            // Initialize Shortcut States - send all the FC4 values over to the replay-plugin
            PopulateDefaultShortcutStates();

            // Add the Shortcut States to the web page
            AddShortcutStatesToWebPage();

            // Add the Tally States to the web page
            AddTallyStatesToWebPage();

            // Hook up the handler to receive Dictionary updates from Shortcuts
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().UpdateStateWebPage += this.OnUpdateStateWebPage;

            // Hook up the OnMacrosStateChanged events to the macros singleton
            Components.UI.Macros.ConfigurationManager.IsPlayingChanged += this.OnMacrosStateChanged;
            Components.UI.Macros.ConfigurationManager.IsRecordingChanged += this.OnMacrosStateChanged;

            // Hook up ext input changes
            this.m_controller_main.Ops.HandleExtInputVideoSourceChanges();
            this.m_controller_main.Ops.HandleExtInputAudioSourceChanges();

            // Hook up the external att tc changes
            this.m_controller_main.Ops.HandleExtAudioTimeCodeControllerSourceChanges();

            // This is a catch-all for any key down events that boil up. we need this to get
            // the ctrl/alt/shift key-up messages.
            this.KeyDown += this.mainWindow_KeyDown;

            // PTZ control is started only when pan and scan is enabled.
            if (this.EnablePanAndScan == true)
            {
                PtzController.Init();
            }

            // If there is no master timecode when the window starts, no timecode handler is
            // attached, and this constructor does not attach one later.
            if (Framework.UI.Video.MasterTimecode.CurrentMasterTimecode is not null)
            {
                Framework.UI.Video.MasterTimecode.CurrentMasterTimecode.TimecodeChanged += this.OnCurrentMasterTimecodeChanged;
            }
        }

        /// <summary>
        /// Deconstructor.
        /// </summary>
        ~MainWindow()
        {
            // The finalizer passes false to Dispose, meaning it was not called from Dispose
            // itself.
            this.Dispose(false);
        }

        /// <summary>
        /// Copies titles onto a newly added clip. Only Add actions are handled, and only the first
        /// new item is looked at. A clip that already has titles is left unchanged.
        /// </summary>
        private void OnClipsModelChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var m = sender as ClipsModel;
            if (m == null)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var newClip = e.NewItems[0] as Clip;
                if (newClip == null || newClip.Titles.Count > 0)
                {
                    // Unlikely, but if the clip does not exist or the title has already been set, then exit
                    return;
                }

                // We need to set the titles for any still that finished exporting fast enough
                // (before the clip controller updated the other clips titles)
                if (this.theController.GetCaptureStillController().StillsMarkedForExport.Contains(newClip.FilePath))
                {
                    this.theController.GetCaptureStillController().StillsMarkedForExport.Remove(newClip.FilePath);
                    var filebasename = System.IO.Path.GetFileNameWithoutExtension(newClip.FilePath);
                    for (int i = 0; i < this.m_num_camera_columns; ++i)
                    {
                        // This writes one title per camera column, for indexes 0 to
                        // m_num_camera_columns-1.
                        newClip.Titles[i] = filebasename;
                    }

                    newClip.TriggerTitlesUpdate();
                }
                else if (!newClip.IsNative)
                {
                    // A new (real, exported) clip has been added, check if we need to
                    // (re)populate it's title with an existing (at least for the same input)
                    foreach (var clips in m_main_model.Clips)
                    {
                        if (clips != null && clips != m)
                        {
                            foreach (var clip in clips)
                            {
                                if (!clip.IsNative && string.Equals(clip.FilePath, newClip.FilePath, StringComparison.OrdinalIgnoreCase))
                                {
                                    // The titles are copied into a snapshot dictionary first, so
                                    // the loop reads a fixed set of pairs while newClip.Titles is
                                    // being written.
                                    foreach (var item in clip.Titles.ToDictionary(entry => entry.Key, entry => entry.Value))
                                    {
                                        newClip.Titles[item.Key] = item.Value;
                                    }

                                    // The update is triggered on the clip the titles came from,
                                    // not on newClip, and then the method stops.
                                    clip.TriggerTitlesUpdate();
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
