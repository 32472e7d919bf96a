/*
 * Sets up a WPF switcher pane that can act as the main switcher or as a LiveSet pane, and defines
 * its attached and regular dependency properties for row brushes, pane identity, T-bar lighting,
 * comp bin grid size and mouse sensitivity. The constructor loads the XAML and then starts
 * initialisation right away if the switcher view models already exist, or otherwise waits for the
 * SwitcherViewModelsCreated event. InitSwitcherPaneView picks the view model, and
 * SetupSwitcherPaneView connects it to the router, shortcuts, state tracking, buttons and preset
 * docks. Setup also builds the per-T-bar tracking list, resets shared static T-bar delegation
 * state, arms a one-shot comp bin close timer and registers an exit-save hook.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.VideoControls.PresetDock;
using Framework.UI;
using FrameWork.Versions.CLR;
using System;
using System.Collections.Generic;
using System.Timers;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Modules2.Replay.WPF;

namespace Components.UI.Switcher
{
    #region Public Class SwitcherPaneView

    /// <summary>
    /// Interaction logic for SwitcherPaneView.xaml
    /// </summary>
    public sealed partial class SwitcherPaneView : 
        BaseSwitcherPaneView, 
        ISwitcherView, 
        ISwitcherPaneShortCuts,
        IVirtualInput,
        ISwticherViewPane
    {
        #region Public Attached Dependency Property

        /// <summary>
        /// A single brush, parsed from a hex ARGB string, is the default for all four row
        /// foreground properties; the static constructor freezes it.
        /// </summary>
        private static Brush _defaultRowForeground = (Brush)new BrushConverter().ConvertFrom("#FF500000");

        /// <summary>
        /// Rows A to D each get their own attached foreground brush, and all four share the same
        /// default instance.
        /// </summary>
        public static readonly DependencyProperty RowAForegroundProperty = DependencyProperty.RegisterAttached(
            "RowAForeground",
            typeof(Brush),
            typeof(SwitcherPaneView),
            new UIPropertyMetadata(_defaultRowForeground));

        public static readonly DependencyProperty RowBForegroundProperty = DependencyProperty.RegisterAttached(
            "RowBForeground",
            typeof(Brush),
            typeof(SwitcherPaneView),
            new UIPropertyMetadata(_defaultRowForeground));

        public static readonly DependencyProperty RowCForegroundProperty = DependencyProperty.RegisterAttached(
            "RowCForeground",
            typeof(Brush),
            typeof(SwitcherPaneView),
            new UIPropertyMetadata(_defaultRowForeground));

        public static readonly DependencyProperty RowDForegroundProperty = DependencyProperty.RegisterAttached(
            "RowDForeground",
            typeof(Brush),
            typeof(SwitcherPaneView),
            new UIPropertyMetadata(_defaultRowForeground));

        /// <summary>
        /// The default combines two flags, so both DSK and LiveSet configuration are allowed unless
        /// a caller narrows it.
        /// </summary>
        public static readonly DependencyProperty AllowedConfigurationModesProperty = DependencyProperty.Register(
            "AllowedConfigurationModes",
            typeof(SwitcherConfigurationMode),
            typeof(SwitcherPaneView),
            new PropertyMetadata(SwitcherConfigurationMode.Dsk | SwitcherConfigurationMode.LiveSet));

        /// <summary>
        /// This is an attached property, so any element can carry a pane type; elements that never
        /// set it read SwitcherMain.
        /// </summary>
        public static readonly DependencyProperty SwitcherPaneTypeProperty = DependencyProperty.RegisterAttached(
            "SwitcherPaneType",
            typeof(eSwitcherPaneType),
            typeof(SwitcherPaneView),
            new UIPropertyMetadata(eSwitcherPaneType.SwitcherMain));

        /// <summary>
        /// Attached layer prefix naming the switcher; it reads HOST when unset.
        /// </summary>
        public static readonly DependencyProperty SwitcherNameProperty = DependencyProperty.RegisterAttached(
            "SwitcherName",
            typeof(Components.UI.VideoControls.Interfaces.eLayerPrefix),
            typeof(SwitcherPaneView),
            new UIPropertyMetadata(Components.UI.VideoControls.Interfaces.eLayerPrefix.HOST));

        /// <summary>
        /// Index of the virtual input this pane shows; it defaults to 0.
        /// </summary>
        public static readonly DependencyProperty VirtualInputIndexProperty = DependencyProperty.Register(
            "VirtualInputIndex",
            typeof(int),
            typeof(SwitcherPaneView),
            new PropertyMetadata(0));

        /// <summary>
        /// No default is supplied, so the brush reads null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty TBarLightingProperty = DependencyProperty.Register(
            "TBarLighting",
            typeof (Brush),
            typeof (SwitcherPaneView),
            new UIPropertyMetadata());

        public static readonly DependencyProperty TBarLightingTransProperty = DependencyProperty.Register(
            "TBarLightingTrans",
            typeof(Brush),
            typeof(SwitcherPaneView),
            new UIPropertyMetadata());

        /// <summary>
        /// The default column and row counts are copied from the view model's static values once,
        /// when this type is registered.
        /// </summary>
        public static readonly DependencyProperty CompBinNumColProperty = DependencyProperty.Register(
            "CompBinNumCol",
            typeof(int),
            typeof(SwitcherPaneView),
            new UIPropertyMetadata(SwitcherViewModel.iCompBinNumColumns));

        public static readonly DependencyProperty CompBinNumRowProperty = DependencyProperty.Register(
            "CompBinNumRow",
            typeof(int),
            typeof(SwitcherPaneView),
            new UIPropertyMetadata(SwitcherViewModel.iCompBinNumRows));

        /// <summary>
        /// Attached scale factor for mouse-driven input; 1.0 means no scaling.
        /// </summary>
        public static readonly DependencyProperty MouseSensitivityProperty =
            DependencyProperty.RegisterAttached("MouseSensitivity", typeof(double), typeof(SwitcherPaneView),
            new PropertyMetadata(1.0));
        #endregion

        #region Public Dependency Property

        public const int MaximumMainSources = 2;
        public const int MaximumVirtualInputSources = 4;
        public static readonly double SwitcherButtonMaxWidth = 120;

        /// <summary>
        /// The LiveSet pane forces its view model to this many rows, while the main pane uses 2.
        /// </summary>
        public const int NumRows = 4;
        private static string numCrosspointOutsStr;
        
        private Components.UI.VideoControls.PresetDock.MemPreset _currentMemPreset;

        /// <summary>
        /// This stays null until a comp bin import creates a token source to cancel it.
        /// </summary>
        private System.Threading.CancellationTokenSource _ctsImportCompBins = null;
        public RockerDsk RockerDsk;
        public LiveSet_DSK_Toggle_Control LiveSet_BKGD_Toggle_Control;

        #endregion

        #region Private Member Variable

        /// <summary>
        /// Layout sizes for button rows, spacers, bank rows and bank labels, in device-independent
        /// pixels.
        /// </summary>
        private int ButtonRowHeight = 36;
        private int ButtonRowSpacer = 1;
        private int BankRowHeight = 32;
        private int ButtonBankLabelHeight = 14;

        /// <summary>
        /// The shortcuts service is built from the global shortcut table once per pane instance.
        /// </summary>
        private ShortcutsService shortcutsService = new ShortcutsService(Components.UI.Shortcuts.Shortcuts.GetShortcuts());
        private int _comp450CSIndex = -1;
        private int[] _overlayDirections = new int[5];

        private bool m_Initialized = false;
        private bool m_Loaded = false;

        /// <summary>
        /// T-bar related attribute names held in one list.
        /// </summary>
        private List<string> _listOfLookAheadIngorePosition = new List<string>() { "source", "position", "speed" };

        /// <summary>
        /// The pair starts out as false with an empty name.
        /// </summary>
        private Pair<bool, string> _newPreset = new Pair<bool, string>(false, string.Empty);

        private Components.UI.Switcher.Interfaces.Models.IInputSource[] _inputSources;

        private List<string> _grabTBarList = new System.Collections.Generic.List<string>();
        private Dictionary<string, double> _tbarlist = new Dictionary<string, double>();

        private DeferredAction m_DeferSaveToPresetAction = null;

        /// <summary>
        /// Tracks, per context menu, whether its frame buffer items have already been filled in.
        /// </summary>
        private Dictionary<ContextMenu, bool> _alreadySetFrmBfrs =
                        new Dictionary<ContextMenu, bool>();

        private Dictionary<int, List<ItemsControl>> _listOfItmsCntrlFrmBfr =
                                new Dictionary<int, List<ItemsControl>>();

        private List<string> ListOfShrtCuts4MacroLogging = new List<string>();

        /// <summary>
        /// Holds at most one switcher button per bank key, with an initial capacity of four.
        /// </summary>
        private Dictionary<int, SwitcherButton> SwitcherBtnBanks = new Dictionary<int, SwitcherButton>(4);

        private List<int> _listOfSelPreVizMAMEs = new List<int>(9);

        private Border _borderON;
        private Border _borderOFF;

        private System.Action FTBAction;

        private PulseButton FTBpulseBtn;

        private Nullable<Point> m_mouseDownLocation = null;

        private System.Action _autoAction;

        private System.Action _takeAction;

        private bool _convinceRightHandThatItsTheLeftHand = false;

        private int _callingFromThisCode = 0;

        /// <summary>
        /// SetupSwitcherPaneView replaces this with a new empty list each time a view model is
        /// applied.
        /// </summary>
        List<int> _registeredMEs;

        private Window theRoot;

        private CrosspointPane CpPane;

        /// <summary>
        /// SetupSwitcherPaneView fills this with five entries, one for the background and one for
        /// each of dsk1 to dsk4.
        /// </summary>
        private List<TBarInfo> _tBarsPosition;

        #endregion

        #region Public Property

        /// <summary>
        /// Reads through m_ViewModel, so it is only valid after SetupSwitcherPaneView has assigned
        /// a view model.
        /// </summary>
        public int SwitInpNum
        {
            get { return m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber; }
        }

        public int CompBinNumCol
        {
            get { return (int)GetValue(CompBinNumColProperty); }
            set { SetValue(CompBinNumColProperty, value); }
        }

        public int CompBinNumRow
        {
            get { return (int)GetValue(CompBinNumRowProperty); }
            set { SetValue(CompBinNumRowProperty, value); }
        }

        public Brush TBarLighting
        {
            get { return (Brush)GetValue(TBarLightingProperty); }
            set { SetValue(TBarLightingProperty, value); }
        }

        public Brush TBarLightingTrans
        {
            get { return (Brush)GetValue(TBarLightingTransProperty); }
            set { SetValue(TBarLightingTransProperty, value); }
        }

        public int VirtualInputIndex
        {
            get { return (int)GetValue(VirtualInputIndexProperty); }
            set { SetValue(VirtualInputIndexProperty, value); }
        }

        public static eSwitcherPaneType GetSwitcherPaneType(DependencyObject obj)
        {
            return (eSwitcherPaneType)obj.GetValue(SwitcherPaneTypeProperty);
        }

        public static void SetSwitcherPaneType(DependencyObject obj, eSwitcherPaneType value)
        {
            obj.SetValue(SwitcherPaneTypeProperty, value);
        }

        public static Components.UI.VideoControls.Interfaces.eLayerPrefix GetSwitcherName(DependencyObject obj)
        {
            return (Components.UI.VideoControls.Interfaces.eLayerPrefix)obj.GetValue(SwitcherNameProperty);
        }

        public static void SetSwitcherName(DependencyObject obj, Components.UI.VideoControls.Interfaces.eLayerPrefix value)
        {
            obj.SetValue(SwitcherNameProperty, value);
        }

        public SwitcherConfigurationMode AllowedConfigurationModes
        {
            get { return (SwitcherConfigurationMode)GetValue(AllowedConfigurationModesProperty); }
            set { SetValue(AllowedConfigurationModesProperty, value); }
        }

        /// <summary>
        /// Always reports false and ignores any value assigned to it.
        /// </summary>
        public bool IsSimple
        {
            get { return false; }
            set { }
        }

        public SwitcherViewModel ViewModel { get { return m_ViewModel; } }
        public ISwitcherViewModel iSwitModel { get { return ViewModel; } }

        /// <summary>
        /// Null when the pane data's simulated-input column index has no value.
        /// </summary>
        public int? MESimInpNum
        {
            get
            {
                return m_ViewModel.TheSwitcherPaneData.OutSimInpData.SimulatedInputColumnIndex;
            }
        }

        public static double GetMouseSensitivity(DependencyObject obj)
        {
            return (double)obj.GetValue(MouseSensitivityProperty);
        }

        public static void SetMouseSensitivity(DependencyObject obj, double value)
        {
            obj.SetValue(MouseSensitivityProperty, value);
        }
        #endregion
        #region ISwitcherView implementation
        public SwitcherViewType TheSwitcherViewType { get; set; }
        #endregion

        #region Public Event Handler

        public event EventHandler<Components.UI.Services.Interfaces.Entities.SourceChangeArgs> SourceAChanged;
        public event EventHandler<Components.UI.Services.Interfaces.Entities.SourceChangeArgs> SourceBChanged;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Runs once per process. If no application or main window exists yet, or the main window
        /// is in design mode, the cursor stays null for the life of the process. The cursor file is
        /// chosen from the horizontal DPI scale: 1.25 gives TCBlueSingle, 1.5 or above gives
        /// TCBlue_15_64, and anything below 1.0 falls back to TCBlueSingle.
        /// </summary>
        static SwitcherPaneView()
        {
            _defaultRowForeground.Freeze();
            if (Application.Current!=null&&Application.Current.MainWindow!=null)
            {
                if (!DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
                {
                    var dpiInfo = VisualTreeHelper.GetDpi(Application.Current.MainWindow);
                    if (dpiInfo.DpiScaleX >= 1.0 && dpiInfo.DpiScaleX < 1.5)
                        _blueArrowCursor = new Cursor(Application.GetResourceStream(new System.Uri("pack://application:,,,/Components.UI.Switcher;component/Cursors/TCBlueSingle.cur", System.UriKind.RelativeOrAbsolute)).Stream);
                    else if (dpiInfo.DpiScaleX >= 1.5)
                        _blueArrowCursor = new Cursor(Application.GetResourceStream(new System.Uri("pack://application:,,,/Components.UI.Switcher;component/Cursors/TCBlue_15_64.cur", System.UriKind.RelativeOrAbsolute)).Stream);
                    else
                        _blueArrowCursor = new Cursor(Application.GetResourceStream(new System.Uri("pack://application:,,,/Components.UI.Switcher;component/Cursors/TCBlueSingle.cur", System.UriKind.RelativeOrAbsolute)).Stream);

                }
            }
        }

        /// <summary>
        /// isMain picks both the view type and the row count: 2 rows for Main and 4 for LiveSet.
        /// The FinishedProcessingMsgs subscription is made before InitializeComponent. At design
        /// time no view model work is done.
        /// </summary>
        public SwitcherPaneView(bool isMain = true)
        {
            IsMain = isMain;
            TheSwitcherViewType = IsMain ? SwitcherViewType.Main : SwitcherViewType.LiveSet;
            m_NumRows = isMain ? 2 : 4;
            Switcher.FinishedProcessingMsgs += new EventHandler<FinishedProcessingMsgsEventArgs>(FinishedProcessingIncXml);
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                if (Switcher.IsSwitcherViewModelsCreated)
                    InitSwitcherPaneView();
                else
                    Switcher.SwitcherViewModelsCreated += new EventHandler(Switcher_SwitcherViewModelsCreated);
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// The main pane always takes the first view model. The LiveSet pane takes the second one,
        /// unless a saved tab points at a later one. If the pane is not main and only one view
        /// model exists, spvm stays null and setup returns without doing anything.
        /// </summary>
        private void InitSwitcherPaneView()
        {
            SwitcherViewModel spvm = null;
            if( IsMain )
            {
                // Main Switcher
                spvm = Switcher.ListOfTheSwitcherViewModels.First(); //Main is assumed to be first VM
                // The main flag is read back from the view model, so the pane's role follows the
                // view model even when the constructor argument differed.
                IsMain = spvm.IsMain; //SW-4830 For safety, set these together.
                spvm.TheSwitcherPaneData.MaxNumRows = m_NumRows;
            }
            else if (Switcher.ListOfTheSwitcherViewModels.Count > 1)
            {
                // LiveSet Switcher
                spvm = Switcher.ListOfTheSwitcherViewModels.Skip(1).First();
                spvm.TheSwitcherPaneData.MaxNumRows = NumRows; //SW-4860 make sure M/E is 4 rows for illustrators.

                // Go to the saved tab, if it is one of the Virtual Inputs
                string currentTab = SessionHandler.GetSessionHandler().GetAttribute("me_tab_index");
                if (false == string.IsNullOrEmpty(currentTab))
                {
                    int nColCount = ColumnList.GetColumnList().Count(col => col.Type == ColumnType.VirtualInput);
                    if ((ControlsHelper.ToInteger(currentTab) < nColCount) &&
                            (ControlsHelper.ToInteger(currentTab) > 0))
                    {
                        spvm = Switcher.ListOfTheSwitcherViewModels.Skip(1).ElementAt(Int16.Parse(currentTab));
                    }
                }
            }
            SetupSwitcherPaneView( spvm );
        }

        private void SetupSwitcherPaneView( SwitcherViewModel spvm )
        {
            // With no view model there is nothing to bind, so the pane stays uninitialised.
            if( spvm == null )
            {
                return;
            }
            IsMain = spvm.IsMain; //SW-4830 For safety, set these together.
            spvm.TheSwitcherPaneData.MaxNumRows = m_NumRows;
            // Wiring to the base controls, shortcuts and states happens only when at least one
            // view model exists. Button setup and the steps after it run either way.
            if( Switcher.ListOfTheSwitcherViewModels != null && Switcher.ListOfTheSwitcherViewModels.Count() > 0 )
            {
                // Clear out any old screens
                _registeredMEs = new List<int>();

                // We only perform this action on the "Main" loaded View model not all view models.
                if( IsMain )
                {
                    // Set up all the objects that monitor objects outside of this class.
                    SetupTheRouter();

                    // Each column change schedules a deferred preset save, but only once the
                    // switcher has finished loading, so changes made while loading do not trigger
                    // saves. Only the main pane subscribes, so there is one save path rather than
                    // one per pane.
                    Switcher.TheColumnList.ForEach( col => col.PropertyChanged += (s,e) => { if( Switcher.bFinishedLoading ) DeferSaveToPreset(); } );

                    _compPreVizAction = () => CompPreVizAction();
                }
                else
                    _compPreVizAction = () => CompPreVizAction();

                // Hands the named XAML elements to the base class: the T-bar, grids, take and
                // transition controls, the four unified rows and their sub rows, the row option
                // panels and the four DSK controls.
                SetupAbstractBase( spvm, Main_TBar, Zoom_Grid, Take_Grid, Take, Transition,
                                    UniRowA, UniRowB, UniRowC, UniRowD, UniRowAsub, UniRowBsub,
                                    UniRowCsub, UniRowDsub,
                                    RowOptions1, RowOptions2, RowOptions3, RowOptions4,
                                    DSK1_Control, DSK2_Control, DSK3_Control, DSK4_Control );

                // If we want to add hot keys, then we need this code.
                AttachToShortcuts();

                // On any data changes update the switcher.
                AttachToStates();
            }

            // Runs even when no view models exist, so the button banks are always set up once a
            // view model has been applied.
            SwitcherButtonSetup();

            // The main pane binds its whole view model, while a LiveSet pane sets up the M/E tab
            // matching its view model's virtual input index.
            if (IsMain )
                ConnectViewToViewModel(m_ViewModel);
            else
                SetupMETab(m_ViewModel.VirtualInputIndex);


            CompTglBtn.Click += new RoutedEventHandler(CompTglBtn_Click);

            // A preset_docks feature setting of "false", in any letter case, hides all three
            // preset dock elements and removes the switcher area's margin that made room for them.
            if (string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/preset_docks"), "false",
                StringComparison.OrdinalIgnoreCase))
            {
                this.ThePresetDockGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.PresetDock_Slideout.Visibility = System.Windows.Visibility.Collapsed;
                this.PresetDock_Slideout_02.Visibility = System.Windows.Visibility.Collapsed;
                this.Main_Switcher_Area.Margin = new Thickness(0);
            }
            // Every entry starts undelegated, with a NaN position and a limit state of null, so no
            // T-bar position is treated as known until one is reported.
            _tBarsPosition = new List<TBarInfo>()
                                { new TBarInfo(){TBarName = "background"
                                                , Direction = 0, Is1stDelegated = false, IsDelegated = false
                                                , TBarPosition = double.NaN, IsTBarPositionEqualTo1stDelegated = null
                                                , HasReachedLimit = null, IsLastDelegate = false}
                                  , new TBarInfo(){TBarName = "dsk1", Direction = 0
                                                , Is1stDelegated = false, IsDelegated = false, TBarPosition = double.NaN
                                                , IsTBarPositionEqualTo1stDelegated = null, HasReachedLimit = null
                                                , IsLastDelegate = false}
                                  , new TBarInfo(){TBarName = "dsk2", Direction = 0
                                                , Is1stDelegated = false, IsDelegated = false, TBarPosition = double.NaN
                                                , IsTBarPositionEqualTo1stDelegated = null, HasReachedLimit = null
                                                , IsLastDelegate = false}
                                  , new TBarInfo(){TBarName = "dsk3", Direction = 0
                                                , Is1stDelegated = false, IsDelegated = false, TBarPosition = double.NaN
                                                , IsTBarPositionEqualTo1stDelegated = null, HasReachedLimit = null
                                                , IsLastDelegate = false}
                                  , new TBarInfo(){TBarName = "dsk4", Direction = 0
                                                , Is1stDelegated = false, IsDelegated = false, TBarPosition = double.NaN
                                                , IsTBarPositionEqualTo1stDelegated = null, HasReachedLimit = null
                                                , IsLastDelegate = false}
                                  };

            // These are static members of TBarInfo, so every pane shares them; each call to setup
            // clears the first-delegate state for all panes.
            TBarInfo.Has1stDelegateReachedLimit = null;
            TBarInfo.TBarPositionFor1stDelegate = null;
            TBarInfo.Get1stDelegatedDirection = null;
            // One-shot timer, because AutoReset is false. With no SynchronizingObject,
            // System.Timers.Timer raises Elapsed on a thread-pool thread rather than the UI
            // thread.
            double timerDeffered = 3555.7; //in milliseconds
            _CloseCompBinWindow = new Timer(timerDeffered);
            _CloseCompBinWindow.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            _CloseCompBinWindow.AutoReset = false;

            // Registers this pane with the session handler so it takes part in saving on exit.
            SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
        }

        private static Cursor _blueArrowCursor = null;
        private CompBinWindow CompBinNotPopup = null;

        /// <summary>
        /// Starts at -1 until a previous/next comp item step sets a direction.
        /// </summary>
        private int m_CompItemPrevNextDirection = -1;

        private DebounceDispatcher debounceTimer = new DebounceDispatcher();

        /// <summary>
        /// Win32 GetKeyboardState fills a 256-byte array with one status byte for each virtual key
        /// code.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetKeyboardState", CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
        private static extern bool NativeGetKeyboardState(
            [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 256)] Byte[] keyStates);

        #endregion

        #region CompBin Related
        private Timer _CloseCompBinWindow;
        /// <summary>
        /// Static, so one value is shared by every pane; it starts at -1.
        /// </summary>
        internal static int PrevizSentFrom = -1; // used to track which button set the previz
        #endregion

        /// <summary>
        /// Runs the same initialisation as the constructor's immediate path, but only after the
        /// view models exist. For the main pane it then refreshes the effect page and triggers an
        /// undo/redo save of all state.
        /// </summary>
        private void Switcher_SwitcherViewModelsCreated(object sender, EventArgs e)
        {
            // To ensure the Component controls get set, outside any other processing time.
            InitSwitcherPaneView();

            if (IsMain)
            {
                // Only ever call this on the main, and after we have loaded all ME tabs.
                m_ViewModel.UpdateEffectBingPage();

                m_ViewModel.TriggerUndoRedoSaveAll();
            }
        }
    }
    #endregion

}
