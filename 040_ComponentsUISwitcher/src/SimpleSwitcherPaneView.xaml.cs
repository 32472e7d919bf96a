using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Xml.Linq;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.FileBrowsers;
using Components.UI.LiveSetControls;
using Components.UI.LiveSetControls.Entities;
using Components.UI.Macros;
using Components.UI.Services.Services;
using Components.UI.Services.Views;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Entities;
using Components.UI.VideoControls.Interfaces;
using Components.UI.VideoControls.PresetDock;
using Components.UI.WebBrowser;
using Components.UI.WindowedControls;
using FrameWork.Data.CLR;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.Switcher.Thumbnail;
using Thumbnail = Framework.UI.Video.Switcher.Thumbnail.Thumbnail;
using FrameWork.Versions.Base.CLR;
using Processing.Text.CLR;
using static Framework.UI.NetUtilities;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Keyboard = System.Windows.Input.Keyboard;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Path = System.IO.Path;
using UserControl = System.Windows.Controls.UserControl;
using Modules2.Replay.WPF;

namespace Components.UI.Switcher
{
    public sealed partial class SimpleSwitcherPaneView : BaseSwitcherPaneView, ISwitcherView, ISwitcherPaneShortCuts, IVirtualInput, ISwticherViewPane
    {
        public string RowNamedInputSuffix { get; set; }
        public string RowInputSuffix { get; set; }
        /// <summary>
        /// Builds a new one-element list on every read, so _rowOptions1 is the only row-options
        /// control. Loops over AllRowOptions run once, and 0 is the only valid index.
        /// </summary>
        public List<RowOptions_Control> AllRowOptions => [_rowOptions1];
        #region XAML Persistable Properties
        /// <summary>
        /// Shared default for the four row-foreground attached properties below. The static
        /// constructor freezes it, so the single instance cannot be changed through any element
        /// that inherits the default.
        /// </summary>
        private static Brush _defaultRowForeground = (Brush)new BrushConverter().ConvertFrom("#FF500000");
        /// <summary>
        /// Per-row foreground brushes, rows A to D. SwitcherPaneViewSetup reads them in that order
        /// and applies brush i to row control i, for as many row controls as exist. With one row,
        /// only RowAForeground has a visible effect.
        /// </summary>
        public static readonly DependencyProperty RowAForegroundProperty = DependencyProperty.RegisterAttached(
            "RowAForeground", typeof(Brush), typeof(SimpleSwitcherPaneView), new UIPropertyMetadata(_defaultRowForeground));
        public static readonly DependencyProperty RowBForegroundProperty = DependencyProperty.RegisterAttached(
            "RowBForeground", typeof(Brush), typeof(SimpleSwitcherPaneView), new UIPropertyMetadata( _defaultRowForeground));
        public static readonly DependencyProperty RowCForegroundProperty =
            DependencyProperty.RegisterAttached("RowCForeground", typeof(Brush), typeof(SimpleSwitcherPaneView), new UIPropertyMetadata(_defaultRowForeground));
        public static readonly DependencyProperty RowDForegroundProperty =
            DependencyProperty.RegisterAttached("RowDForeground", typeof (Brush), typeof (SimpleSwitcherPaneView), new UIPropertyMetadata(_defaultRowForeground));

        /// <summary>
        /// Flags value whose default allows both Dsk and LiveSet configuration modes together.
        /// </summary>
        public static readonly DependencyProperty AllowedConfigurationModesProperty =
            DependencyProperty.Register("AllowedConfigurationModes", typeof(SwitcherConfigurationMode),
                typeof(SimpleSwitcherPaneView), new PropertyMetadata(SwitcherConfigurationMode.Dsk | SwitcherConfigurationMode.LiveSet));

        /// <summary>
        /// Attached pane-type marker; SwitcherMain is the default when nothing sets it in XAML.
        /// </summary>
        public static readonly DependencyProperty SwitcherPaneTypeProperty =
            DependencyProperty.RegisterAttached("SwitcherPaneType", typeof(eSwitcherPaneType),
                typeof(SimpleSwitcherPaneView), new UIPropertyMetadata(eSwitcherPaneType.SwitcherMain));
        
        /// <summary>
        /// Attached switcher-name marker, of type eLayerPrefix, with main as the default.
        /// </summary>
        public static readonly DependencyProperty SwitcherNameProperty =
            DependencyProperty.RegisterAttached("SwitcherName", typeof(eLayerPrefix),
                typeof(SimpleSwitcherPaneView), new UIPropertyMetadata(eLayerPrefix.main));

        /// <summary>
        /// Index of the virtual input this pane shows. SetupMETab writes it for non-main panes from
        /// the view model it connects to.
        /// </summary>
        public static readonly DependencyProperty VirtualInputIndexProperty =
            DependencyProperty.Register("VirtualInputIndex", typeof(int),
                typeof(SimpleSwitcherPaneView), new PropertyMetadata(0));

        /// <summary>
        /// T-bar highlight brushes; both default to null until a style or a binding sets them.
        /// </summary>
        public static readonly DependencyProperty TBarLightingProperty =
            DependencyProperty.Register("TBarLighting", typeof(Brush), typeof(SimpleSwitcherPaneView),
                                        new UIPropertyMetadata(default(Brush)));
        public static readonly DependencyProperty TBarLightingTransProperty =
            DependencyProperty.Register("TBarLightingTrans", typeof(Brush), typeof(SimpleSwitcherPaneView),
                                        new UIPropertyMetadata(default(Brush)));

        /// <summary>
        /// The composition-bin grid defaults are read from SwitcherViewModel's static fields once,
        /// when the property is registered. Changing those statics later does not change the
        /// defaults.
        /// </summary>
        public static readonly DependencyProperty CompBinNumColProperty =
            DependencyProperty.Register("CompBinNumCol", typeof(int), typeof(SimpleSwitcherPaneView),
                                        new UIPropertyMetadata(SwitcherViewModel.iCompBinNumColumns));
        public static readonly DependencyProperty CompBinNumRowProperty =
            DependencyProperty.Register("CompBinNumRow", typeof(int), typeof(SimpleSwitcherPaneView),
                                        new UIPropertyMetadata(SwitcherViewModel.iCompBinNumRows));
        public static readonly double SwitcherButtonMaxWidth = 120;
        public const int MaximumMainSources = 2;
        public const int MaximumVirtualInputSources = 4;
        public const int NumRows = 4;
        /// <summary>
        /// Custom arrow cursor, loaded once for the type. switcherBtn_MouseEnter shows it over
        /// source buttons, and switcherBtn_MouseLeave clears it.
        /// </summary>
        private static System.Windows.Input.Cursor _blueArrowCursor;

        /// <summary>
        /// Runs once before the first pane is created. It depends on Application.Current.MainWindow
        /// to pick a cursor that suits the display scale.
        /// </summary>
        static SimpleSwitcherPaneView()
        {
            // Freezing makes the shared default brush immutable and usable from any thread. This
            // matters because every pane that has no explicit row foreground shares this one
            // instance.
            _defaultRowForeground.Freeze();
            var dpi = VisualTreeHelper.GetDpi(Application.Current.MainWindow);
            // A scale of 1.5 or more (for example 150 percent display scaling, DpiScaleX = 1.5)
            // picks the larger cursor resource; 100 or 125 percent picks the single-size one.
            var cursorFile = dpi.DpiScaleX >= 1.5 ? "TCBlue_15_64.cur" : "TCBlueSingle.cur";
            // Loads the cursor from an embedded resource of the Components.UI.Switcher assembly
            // through a pack URI, so no file on disk is needed.
            _blueArrowCursor = new System.Windows.Input.Cursor(Application.GetResourceStream(new Uri("pack://application:,,,/Components.UI.Switcher;component/Cursors/" + cursorFile, UriKind.RelativeOrAbsolute)).Stream);
        }

        /// <summary>
        /// Simulated input number of the current pane data. SetupMETab turns it into a virtual
        /// input id, for example 3 becomes "v3".
        /// </summary>
        public int SwitInpNum => m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber;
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
        #endregion XAML Persistable Properties

        #region Attachable Properties
        public static eSwitcherPaneType GetSwitcherPaneType(DependencyObject obj)
        {
            return (eSwitcherPaneType)obj.GetValue(SwitcherPaneTypeProperty);
        }
        [DebuggerStepThrough]
        public static void SetSwitcherPaneType(DependencyObject obj, eSwitcherPaneType value)
        {
            obj.SetValue(SwitcherPaneTypeProperty, value);
        }

        [DebuggerStepThrough]
        public static eLayerPrefix GetSwitcherName(DependencyObject obj)
        {
            return (eLayerPrefix)obj.GetValue(SwitcherNameProperty);
        }
        [DebuggerStepThrough]
        public static void SetSwitcherName(DependencyObject obj, eLayerPrefix value)
        {
            obj.SetValue(SwitcherNameProperty, value);
        }

        [DebuggerStepThrough]
        public static Brush GetRowAForeground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(RowAForegroundProperty);
        }
        [DebuggerStepThrough]
        public static void SetRowAForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(RowAForegroundProperty, value);
        }
        [DebuggerStepThrough]
        public static Brush GetRowBForeground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(RowBForegroundProperty);
        }
        [DebuggerStepThrough]
        public static void SetRowBForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(RowBForegroundProperty, value);
        }
        [DebuggerStepThrough]
        public static Brush GetRowCForeground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(RowCForegroundProperty);
        }
        [DebuggerStepThrough]
        public static void SetRowCForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(RowCForegroundProperty, value);
        }
        [DebuggerStepThrough]
        public static Brush GetRowDForeground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(RowDForegroundProperty);
        }
        [DebuggerStepThrough]
        public static void SetRowDForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(RowDForegroundProperty, value);
        }
        #endregion Attachable Properties

        #region Public Interface
        /// <summary>
        /// Set to Simple in the constructor. OnShortcutStateChanged checks the pane data's own view
        /// type, not this property.
        /// </summary>
        public SwitcherViewType TheSwitcherViewType { get; set; }

        public SwitcherConfigurationMode AllowedConfigurationModes
        {
            get { return (SwitcherConfigurationMode)GetValue(AllowedConfigurationModesProperty); }
            set { SetValue(AllowedConfigurationModesProperty, value); }
        }
        /// <summary>
        /// This pane has no separate fade-to-black control object. FTB handling goes through
        /// FTBAction and the FTB shortcut names in the pane data instead.
        /// </summary>
        public IFTB FTB => null;
        public SwitcherViewModel ViewModel => m_ViewModel;
        public ISwitcherViewModel iSwitModel => ViewModel;
        /// <summary>
        /// Column index of the outgoing simulated input. It is null when the outgoing data has no
        /// column assigned.
        /// </summary>
        public int? MESimInpNum => m_ViewModel.TheSwitcherPaneData.OutSimInpData.SimulatedInputColumnIndex;
        #endregion Public Interface
        /// <summary>
        /// Built from the global Shortcuts registry when the pane instance is created, before the
        /// constructor body runs.
        /// </summary>
        private ShortcutsService shortcutsService = new(Shortcuts.Shortcuts.GetShortcuts());

        #region fields
        private readonly int[] _overlayDirections = new int[5];
        private readonly List<string> _listOfLookAheadIngorePosition = ["source","position","speed"];
        /// <summary>
        /// Serializes SaveToSessionAndMaybeToMemPreset, so a deferred save and a direct or
        /// memory-preset save never build and store the session XML at the same time.
        /// </summary>
        private readonly object m_PresetLock = new();
        private Pair<bool, string> _newPreset = new (false, string.Empty);
        private readonly List<string> _grabTBarList = new List<string>();
        private readonly Dictionary<string, double> _tbarlist = new Dictionary<string, double>();
        private readonly Dictionary<ContextMenu, bool> _alreadySetFrmBfrs = new Dictionary<ContextMenu, bool>();
        private readonly Dictionary<int, List<ItemsControl>> _listOfItmsCntrlFrmBfr = new Dictionary<int, List<ItemsControl>>();
        /// <summary>
        /// Set while BinCombo_SelectionChanged resets SelectedIndex to -1. That reset raises
        /// SelectionChanged again, and the flag stops the re-entrant call from triggering a second
        /// composition-bin load.
        /// </summary>
        private bool ignBimboSel = false;
        /// <summary>
        /// Names of the shortcuts whose macro logging is turned off in FX-view preview and back on
        /// afterwards. FXViewPrepareShortCutsMacroLogging fills it, and
        /// FXViewClearShortCutsMacroLogging empties it before each reconnect.
        /// </summary>
        private readonly List<string> ListOfShrtCuts4MacroLogging = [];
        private readonly Dictionary<int, SwitcherButton> SwitcherBtnBanks = new Dictionary<int, SwitcherButton>(4);
        private readonly List<int> _listOfSelPreVizMAMEs = new List<int>(9);
        /// <summary>
        /// m_Initialized and m_Loaded make the Initialized and Loaded handlers run their bodies
        /// once, even if WPF raises those events again when the pane is re-parented.
        /// </summary>
        private bool m_Initialized;
        private bool m_Loaded;
        /// <summary>
        /// Set by the session's SaveForExit event. Once set, SaveToSessionAndMaybeToMemPreset
        /// stores nothing.
        /// </summary>
        private bool m_Exiting;
        /// <summary>
        /// Nesting counter for SuspendChanges and ResumeChanges. _isChangesLocked is true while it
        /// is above zero.
        /// </summary>
        private int _callingFromThisCode;
        /// <summary>
        /// Created in SwitcherPaneViewSetup. DeferSaveToPreset does nothing while this is still
        /// null, so changes before the Loaded event are not saved.
        /// </summary>
        private DeferredAction m_DeferSaveToPresetAction;
        private Window theRoot;
        private CrosspointPane CpPane;
        #endregion fields

        /// <summary>
        /// The FinishedProcessingMsgs subscription is made even in design mode. Everything that
        /// needs view models waits until Switcher has created them, either immediately or through
        /// SwitcherViewModelsCreated.
        /// </summary>
        public SimpleSwitcherPaneView()
        {
            IsMain = true;
            TheSwitcherViewType = SwitcherViewType.Simple;
            Switcher.FinishedProcessingMsgs += FinishedProcessingIncXml;
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            // If the view models already exist, setup runs now; otherwise it runs from the event.
            // Either way InitSwitcherPaneView executes after InitializeComponent, so the named
            // XAML elements it touches exist.
            if (Switcher.IsSwitcherViewModelsCreated)
                InitSwitcherPaneView();
            else
            {
                Switcher.SwitcherViewModelsCreated += Switcher_SwitcherViewModelsCreated;
            }

            // Runs even when initialization is deferred, because it only touches the XAML
            // row-options control.
            SetupColorGroupAndMacroLogging();
        }

        private void Switcher_SwitcherViewModelsCreated(object sender, EventArgs e)
        {
            InitSwitcherPaneView();
        }

        /// <summary>
        /// Connects the pane to the first switcher view model and builds the UI from it. The order
        /// matters: buttons and row controls must exist before ConnectViewToViewModel maps row 0
        /// and binds the row options.
        /// </summary>
        private void InitSwitcherPaneView()
        {
            // First() throws when the list is empty. The check below only catches a null first
            // entry.
            var stParent = Switcher.ListOfTheSwitcherViewModels.First();
            
            if (stParent == null)
                return;

            m_ViewModel = stParent;
            IsMain = stParent.IsMain;
            // Fixes both the view's row count and the pane data's MaxNumRows to one, so every loop
            // over m_NumRows handles row A only.
            m_NumRows = stParent.TheSwitcherPaneData.MaxNumRows = 1;
            // Hands the base class the single button row, its sub grid, the row-options control
            // and the two keyer controls. Every other row, options and keyer slot is null, because
            // this pane has no rows B to D.
            SetupAbstractBase(stParent, null, null, null, null, null, UniRowA,
                null, null, null, UniRowAsub, null, null,
                null, RowOptions1, null, null, null, 
                DSK1_Control, DSK2_Control, null, null);
            _registeredMEs = new List<int>();
            AttachToShortcuts();
            AttachToStates();
            // Any column property change schedules a preset save, but only after Switcher reports
            // that loading has finished, so column setup during startup does not trigger saves.
            m_ColumnList.ForEach(col => { col.PropertyChanged += (s, e) => { if (Switcher.bFinishedLoading) DeferSaveToPreset(); }; });
            m_ShortCuts.AttachToShortcut("copy_main_to_previz", OnCopyMAME2PreViz);
            m_ShortCuts.AttachToShortcut("copy_previz_to_main", OnCopyPreViz2MAME);
            // Must come before ConnectViewToViewModel. SwitcherButtonSetup adds the row to
            // m_RowControls, and ConnectViewToViewModel and RowOptionsSetup index
            // m_RowControls[0].
            SwitcherButtonSetup();

            ConnectViewToViewModel(m_ViewModel);

            // A setting of "false", in any letter case, hides the preset dock and its slide-outs
            // and removes the main area's margin. Any other value, or none, leaves the dock
            // visible.
            if (string.Equals(Access.Setting("/features/preset_docks"), "false", StringComparison.OrdinalIgnoreCase))
            {
                ThePresetDockGrid.Visibility = Visibility.Collapsed;
                PresetDock_Slideout.Visibility = Visibility.Collapsed;
                PresetDock_Slideout_02.Visibility = Visibility.Collapsed;
                Main_Switcher_Area.Margin = new Thickness(0);
            }
            // Marks the pane as exiting when the session saves for exit, which stops any later
            // preset save from running during shutdown.
            SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
        }
        #region  Router
        /// <summary>
        /// Static, so all panes share it. It holds a separate copy of the last PreViz session XML,
        /// written by SaveToSessionAndMaybeToMemPreset.
        /// </summary>
        private static XElement _fXTransPreviewSimInp = null;
        internal static int PrevizSentFrom = -1;
        /// <summary>
        /// Border pair that BkgdHasTaken flashes for a delegated background take. The flash only
        /// runs when both borders are set.
        /// </summary>
        private Border _borderON;
        private Border _borderOFF;
        #endregion Router

        #region Control Events
        /// <summary>
        /// Sets up the bank toggles, crosspoint detection and the FTB and take actions. It runs
        /// once per instance; later Initialized events return at the m_Initialized guard.
        /// </summary>
        private void TheSwitcherPane_Initialized(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            if (m_Initialized)
                return;
            m_Initialized = true;
            if (IsMain)
            {
                var nPid = Access.ProductType();
                // For this fixed set of product types the whole bank selector is collapsed. For
                // the others it is shown, and the page count below decides which bank buttons
                // appear.
                var isConnectoOrPro = nPid == ProductType.IxvorioConnectoMain || nPid == ProductType.IxvorioConnectoGenesis || nPid == ProductType.IxvorioConnectoMicro || nPid == ProductType.Connecto || nPid == ProductType.SuiteLT || nPid == ProductType.LinkMain;
                banks.Visibility = isConnectoOrPro ? Visibility.Collapsed : Visibility.Visible;
                // Each bank toggle switches the switcher bank unless Switcher.IgnoreBanks is set,
                // so banks can be checked from code without re-triggering. It always mirrors the
                // bank into the crosspoint pane once the Loaded handler has found one.
                Bank1 = bank1;
                Bank1.Checked += (s, ee) =>
                {
                    if(!Switcher.IgnoreBanks)
                    {
                        Switcher.TriggerSwitcherBank(0);
                    }
                    // CpPane stays null until TheSwitcherPane_Loaded finds it, so a bank checked
                    // earlier only drives the switcher.
                    if (CpPane != null)
                        CpPane.CpCurrentBank = 0;
                };
                Bank2 = bank2;
                Bank2.Checked += (s, ee) =>
                {
                    if (!Switcher.IgnoreBanks)
                    {
                        Switcher.TriggerSwitcherBank(1);
                    }
                    if (CpPane != null)
                        CpPane.CpCurrentBank = 1;
                };
                Bank3 = bank3;
                Bank3.Checked += (s, ee) =>
                {
                    if (!Switcher.IgnoreBanks)
                    {
                        Switcher.TriggerSwitcherBank(2);
                    }
                    if (CpPane != null)
                        CpPane.CpCurrentBank = 2;
                };
                // Swallowing the press on an already-checked bank keeps a second click from
                // unchecking it or re-raising Checked.
                bank1.PreviewMouseLeftButtonDown += (s, ee) => { if (bank1.IsChecked == true) ee.Handled = true; };
                bank2.PreviewMouseLeftButtonDown += (s, ee) => { if (bank2.IsChecked == true) ee.Handled = true; };
                bank3.PreviewMouseLeftButtonDown += (s, ee) => { if (bank3.IsChecked == true) ee.Handled = true; };
            }
            // Crosspoints are on when the setting parses to a positive number. For example, "0"
            // gives false and "8" gives true; text that does not parse leaves iNum at 0, giving
            // false. An empty or whitespace setting leaves HasCrosspoints unchanged.
            numCrosspointOutsStr = Access.Setting("/product/num_crosspoint_outputs");
            if (numCrosspointOutsStr.IsNOTNullOrEmptyOrEmptySpace())
            {
                int iNum = 0;
                int.TryParse(numCrosspointOutsStr, out iNum);
                HasCrosspoints = (iNum > 0);
            }
            // Triggers the FTB auto shortcut named in the pane data; holding either Shift key
            // triggers the reverse-auto shortcut instead. It does nothing until a view model and
            // the shortcuts object exist.
            FTBAction = () =>
            {
                if (m_ViewModel != null && m_ShortCuts != null)
                {
                    var reverse = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                    m_ShortCuts.TriggerShortcut(reverse ? m_ViewModel.TheSwitcherPaneData.FTBAutoReverse : m_ViewModel.TheSwitcherPaneData.FTBAuto);
                }
            };
            // Take action for the background. Holding Ctrl turns it into an FTB action; otherwise
            // it sends the "<prefix>_take" shortcut as passthru from "ui.switcher" and then plays
            // the HasTaken pulse.
            _takeAction = () =>
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    FTBAction();
                    return;
                }
                m_ShortCuts.TriggerShortcut(ShortcutPrefix + "_take",
                    new ShortcutEventArgs() { SenderName = "ui.switcher" }, ShortcutProcessing.passthru, true);
                BkgdHasTaken();
            };
            // Crosspoint builds use a 41-pixel button row, the same as the field's default.
            if (HasCrosspoints)
                ButtonRowHeight = 41;
            // Bank buttons are only adjusted when the selector is visible, there is more than one
            // page and at most two sources are active. Two pages show banks 1 and 2; three or four
            // pages show all three banks.
            if (banks.Visibility == Visibility.Visible && Switcher.NumberOfPages != 1 && SourcesCount <= 2)
            {
                if (Switcher.NumberOfPages == 2)
                {
                    bank1.Visibility = Visibility.Visible;
                    bank2.Visibility = Visibility.Visible;
                    bank3.Visibility = Visibility.Collapsed;
                }
                else if (Switcher.NumberOfPages == 3)
                {
                    bank1.Visibility = Visibility.Visible;
                    bank2.Visibility = Visibility.Visible;
                    bank3.Visibility = Visibility.Visible;
                }
                else if (Switcher.NumberOfPages == 4)
                {
                    // Four pages show the same three banks as three pages, because this pane has
                    // only three bank toggles.
                    bank1.Visibility = Visibility.Visible;
                    bank2.Visibility = Visibility.Visible;
                    bank3.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Sizes the row controls, ties the rows column's width limits to the first row, and labels
        /// the row options.
        /// </summary>
        private void RowOptionBindings()
        {
            for (int i = 0; i < m_NumRows; i++)
            {
                // Every row gets the shared ButtonRowHeight and sits in grid column 1 next to the
                // options column.
                m_RowControls[i].Height = ButtonRowHeight;
                Grid.SetColumn(m_RowControls[i], 1);
            }
            if (m_RowControls.Count > 0)
            {
                // Binding RowsColumn's MaxWidth and MinWidth to row 0 lets the grid column follow
                // the row's own size limits, with no fixed numbers here.
                Binding bnd = new Binding("MaxWidth");
                bnd.Source = m_RowControls[0];
                RowsColumn.SetBinding(ColumnDefinition.MaxWidthProperty, bnd);
                bnd = new Binding("MinWidth");
                bnd.Source = m_RowControls[0];
                RowsColumn.SetBinding(ColumnDefinition.MinWidthProperty, bnd);
            }
            for (var ii = 0; ii < AllRowOptions.Count(); ii++)
            {
                // On the main pane, option 0 is labelled with the localized PgmAllCaps string and
                // any further option with PrevAllCaps. On other panes the labels are letters from
                // character code 65, so option 0 is "A" and option 1 would be "B".
                AllRowOptions[ii].RowLabel = IsMain ? ii == 0 ? LocalizedString.GetStringResource("PgmAllCaps") : LocalizedString.GetStringResource("PrevAllCaps") : new String((char)(65 + ii), 1);
            }
        }

        /// <summary>
        /// Hooks the Shift-state and Ctrl-state change shortcuts. Both handlers are empty, so these
        /// hooks have no effect yet.
        /// </summary>
        private void AttachToShortcuts() 
        {
            m_ShortCuts.AttachToShortcut("cs_shift_changed", OnShortcutCSSHIFTChanged);
            m_ShortCuts.AttachToShortcut("cs_ctrl_changed", OnShortcutCSCTRLChanged);
        }

        private void AttachToStates()
        {
            
        }

        List<int> _registeredMEs;
        /// <summary>
        /// Finishes setup once the pane is in the visual tree: creates the deferred save, loads the
        /// stored session and finds the crosspoint pane.
        /// </summary>
        private void TheSwitcherPane_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;    
			if (m_Loaded)
				return;
			m_Loaded = true;
			// Without a view model (setup still waiting for SwitcherViewModelsCreated), the rest
			// of the loading is skipped. m_Loaded is already set, so it is not retried on a later
			// Loaded event.
			if (m_ViewModel == null)
                return;
            var skipLoadingXXX = false;
            // A non-main pane defers loading its session until the ME tab has been opened for the
            // first time. SetupMETab then loads it through LoadSession with FromTabChange.
            if (!IsMain && !Switcher.bMETabOpenedFirstTime)
                skipLoadingXXX = true;
			// Runs before LoadSession because it creates m_DeferSaveToPresetAction, without which
			// any save requested during the load would be dropped.
			SwitcherPaneViewSetup();
            if (!skipLoadingXXX)
                LoadSession();
            Preset_Dock.DockOpenChanged += Preset_Dock_DockOpening;
			theRoot = (Window)ControlsHelper.GetParentWindow(this);
			// Finds the crosspoint pane by its logical name in the parent window. FindLogicalNode
			// returns null when there is none, and the bank handlers allow for that.
			CpPane = (CrosspointPane)LogicalTreeHelper.FindLogicalNode(theRoot, "CpPane1");
        }
        #endregion

        /// <summary>
        /// Applies the row foreground brushes, creates the deferred session save, shows the preset
        /// dock and background tab, and adds the right-click handler.
        /// </summary>
        void SwitcherPaneViewSetup()
        {
            Switcher.SwitcherEffectLoadedEvent += Switcher_SwitcherEffectLoadedEvent;

            var brushes = new Brush[] { GetRowAForeground(this), GetRowBForeground(this), GetRowCForeground(this), GetRowDForeground(this) };
            // Math.Min keeps the loop within both arrays. With four brushes and one row control,
            // only brushes[0] is applied.
            for (int i = 0; i < Math.Min(brushes.Count(), m_RowControls.Count()); i++)
            {
                ((UserControl)m_RowControls[i]).Foreground = brushes[i];
            }



            // The deferred action saves the session as an existing preset, with sources stored as
            // input names. DeferSaveToPreset only schedules this action.
            m_DeferSaveToPresetAction = DeferredAction.Create((Action)(() => m_ViewModel.SaveSession(SwitcherViewModel.IsNewPreset.No, SimulatedInputData.SaveSourceAsInputName.Yes)));
            Preset_Dock.Visibility = Visibility.Visible;
            Tab_Background_new.Visibility = Visibility.Visible;

            // One product type gets no right-click handler on the main grid, so the source-button
            // context menus cannot be opened through it.
            if (Access.ProductType() != ProductType.CommandMini)
                this.MainGrid.MouseRightButtonDown += OnMainGridMouseRightButtonDown;
        }

        /// <summary>
        /// After incoming messages in direction 0 are processed, clears the outgoing PreLoad flag.
        /// FinishChangesSilently wraps the change so it is not sent out as a normal outgoing
        /// change.
        /// </summary>
        private void FinishedProcessingIncXml(object sender, FinishedProcessingMsgsEventArgs e)
        {
            if (e.Direction == 0)
            {
                if (m_ViewModel != null && m_ViewModel.TheSwitcherPaneData.OutSimInpData.PreLoad)
                {
                    SwitcherOutXmlMsg.BeginChanges();
                    m_ViewModel.TheSwitcherPaneData.OutSimInpData.PreLoad = false;
                    SwitcherOutXmlMsg.FinishChangesSilently();
                }
            }
        }

        /// <summary>
        /// Connects this view to a switcher view model. Both InitSwitcherPaneView and SetupMETab
        /// call it. SetupMETab first removes the same subscriptions, so they are not attached twice
        /// after a tab change.
        /// </summary>
        void ConnectViewToViewModel(SwitcherViewModel svm)
        {
            m_ViewModel = svm;

            Preset_Dock.Model = m_ViewModel.MemPresetDockModel;

            m_ViewModel.MemPresetDockModel.MemPresetSaveRequest += OnMemPresetSave;
            m_ViewModel.MemPresetDockModel.MemPresetLoadRequest += OnMemPresetLoad;
            m_ViewModel.MemPresetDockModel.MemPresetRequestDefault += OnMemPresetDefault;
            // Non-main panes preview through the shared ME_PREVIEW simulated input. Outgoing data
            // gets that entry, and incoming data gets its Twin.
            if (!IsMain)
            {
                m_ViewModel.TheSwitcherPaneData.OutSimInpData.LookAheadPreview = Switcher.AllSimulatedInputData[eSimInpDataType.ME_PREVIEW];
                m_ViewModel.TheSwitcherPaneData.IncSimInpData.LookAheadPreview = Switcher.AllSimulatedInputData[eSimInpDataType.ME_PREVIEW].Twin;
            }
            m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview(false);
            m_ViewModel.TheSwitcherPaneData.Composition = m_ViewModel.Composition;
            // Tells the view model that a view is attached, after the composition has been copied
            // into the pane data.
            m_ViewModel.ConnectedToSwitcherView = true;
            m_ViewModel.ForcePresetSaveChanged += ViewModelForcePresetSaveChanged;
            m_ViewModel.NotifyViewToSave += ViewModelNotifyToSave;
            m_ViewModel.UnLoadPreset += ViewModelUnLoadPreset;
            m_ViewModel.BkgdHasTakenChanged += BkgdHasTakenChanged;
            // Points row control 0 at the view model's first switcher row, so the button row reads
            // its state from the model.
            MapSwitcherRow(m_RowControls[0] as IViewSwitcherRow, m_ViewModel.ListOfSwitcherRows[0]);
            SourcesChangesSetup();
            BKGDSetup();
            DSKsSetup();
            RowOptionsSetup();
            TransitionDelegateMEChangedSetup();
            // Clearing before preparing keeps the macro-logging list free of duplicates when the
            // view reconnects after a tab change.
            FXViewClearShortCutsMacroLogging();
            FXViewPrepareShortCutsMacroLogging();
        }

        private void MapSwitcherRow(IViewSwitcherRow TargetSwitcherRow, SwitcherRow SourceSwitcherRow)
        {
            TargetSwitcherRow.ViewModelSwitcherRow = SourceSwitcherRow;
        }

        /// <summary>
        /// Gives the options control its model from the first row model and, except on PreViz
        /// panes, binds the button row's group colour to it one way. An empty row-model list leaves
        /// both unset.
        /// </summary>
        private void RowOptionsSetup()
        {
            if(m_ViewModel.TheSwitcherPaneData.RowModels.Count() == 0)
            {
                return;
            }
            var theControlByIndex = AllRowOptions.ElementAt(0);
            var theModelByIndex = m_ViewModel.TheSwitcherPaneData.RowModels[0];
            theControlByIndex.Model = theModelByIndex;
            
            if (m_ViewModel.SwitcherPaneType != eSwitcherPaneType.PreViz)
            {
                m_RowControls[0].SetBinding(SwitcherButtonRow.GroupColorProperty, new Binding("GroupColor") { Source = theModelByIndex, Mode = BindingMode.OneWay });
            }
        }

        internal void ResetColorGroupsToDefaults()
        {
            m_ViewModel.ResetColorGroupsToDefaults();
        }
        public RockerDsk RockerDsk;
        public LiveSet_DSK_Toggle_Control LiveSet_BKGD_Toggle_Control;
        /// <summary>
        /// RockerDsk is the XAML rocker control. UpdateMode runs before RockerDsk gets its model,
        /// the first DSK (the background), and only then are the background DSK events subscribed.
        /// </summary>
        private void BKGDSetup()
        {
            RockerDsk = TheRockerDSK;
            BKGDControlSetup();
            UpdateMode();
            RockerDsk.Model = m_ViewModel.TheSwitcherPaneData.DSKs.First();
            SubscribeToBKGDEvents();
        }

        /// <summary>
        /// Subscribe and unsubscribe must stay in step: SetupMETab calls UnSubscribeToBKGDEvents
        /// before ConnectViewToViewModel subscribes again on the next view model.
        /// </summary>
        internal void SubscribeToBKGDEvents()
        {
            BackgroundDsk.Transition.Changed += Transition_Changed;
            BackgroundDsk.TBar.TakePushed += DSK_TakePushed;
            BackgroundDsk.TBar.AutoTakePushed += TBar_AutoTakePushed;
            BackgroundDsk.Positioning.Changed += Positioning_Changed;
        }
        internal void UnSubscribeToBKGDEvents()
        {
            BackgroundDsk.Transition.Changed -= Transition_Changed;
            BackgroundDsk.TBar.TakePushed -= DSK_TakePushed;
            BackgroundDsk.TBar.AutoTakePushed -= TBar_AutoTakePushed;
            BackgroundDsk.Positioning.Changed -= Positioning_Changed;
        }

        /// <summary>
        /// Transition, auto-take and positioning changes all just schedule a preset save, except
        /// while the ME tab index is changing, when the reconnect would otherwise save a
        /// half-switched state.
        /// </summary>
        private void Transition_Changed(object sender, TransitionChangeEventArgs e)
        {
            if(!SwitcherViewModel.IsMETabIndexChanging)
            {
                var model = (DskModel)e.Model;
                var thePart = model.TransitionType;
                DeferSaveToPreset();
            }
        }



        private void TBar_AutoTakePushed(object sender, TBarEventArgs e)
        {
            if (!SwitcherViewModel.IsMETabIndexChanging)
                DeferSaveToPreset();
        }

        private void Positioning_Changed(object sender, PositioningChangedEventArgs e)
        {
            if (!SwitcherViewModel.IsMETabIndexChanging)
                DeferSaveToPreset();
        }

        /// <summary>
        /// Names the rocker for view-state persistence and stretches it into grid column 3 of its
        /// parent grid.
        /// </summary>
        internal void BKGDControlSetup()
        {
            RockerDsk.Name = "LiveSet_BKGD_Toggle_Control";
            ViewStateManager.SetName(this.RockerDsk, "comapct_background_transition");

            RockerDsk.HorizontalAlignment = HorizontalAlignment.Stretch;
            RockerDsk.VerticalAlignment = VerticalAlignment.Stretch;
            Grid.SetColumn(RockerDsk, 3);
        }
        /// <summary>
        /// Wires DSK 1 and DSK 2 to their compact controls when the product has enough keyers: one
        /// or more for DSK 1, two or more for DSK 2. The main pane counts Switcher.iMain_num_dsks;
        /// other panes count iME_num_dsks.
        /// </summary>
        private void DSKsSetup()
        {
            if (IsMain && Switcher.iMain_num_dsks > 0 || !IsMain && Switcher.iME_num_dsks > 0)
            {
                if (IsMain)
                {
                    // The main pane writes its combobox into the first view model only. Other
                    // panes write into every view model after the first, so all ME view models
                    // share the same keyer source combobox.
                    ControlsHelper.ForEach(Switcher.ListOfTheSwitcherViewModels.Take(1),
                        SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(1).DSKSourceCombobox = DSK1_Control.DSK_Source_Combobox);
                }
                else
                {
                    ControlsHelper.ForEach(Switcher.ListOfTheSwitcherViewModels.Skip(1),
                        SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(1).DSKSourceCombobox = DSK1_Control.DSK_Source_Combobox);
                }
                DSK1_Control.Model = m_ViewModel.TheSwitcherPaneData.DSKs[1];
                // A pane type value of 0 titles the control "DSK 1"; any other pane type gives
                // "KEY 1".
                DSK1_Control.Title = m_ViewModel.SwitcherPaneType == 0 ? "DSK " + (1).ToString() : "KEY " + (1).ToString();
                // Keyer 1 defaults to the Stills column and keyer 2 (below) to Titles. Both get
                // this pane's view model as their owning pane.
                DSK1_Control.Model.DefaultSource = SwitcherColumn.Stills;
                DSK1_Control.Model.SwitcherPane = m_ViewModel;
                // The main pane needs 158 pixels of height once at least one keyer is shown.
                if (IsMain)
                    Main_Switcher_Area.MinHeight = 158;
            }
            if (IsMain && Switcher.iMain_num_dsks > 1 || !IsMain && Switcher.iME_num_dsks > 1)
            {
                if (IsMain)
                {
                    ControlsHelper.ForEach(Switcher.ListOfTheSwitcherViewModels.Take(1),
                        SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(2).DSKSourceCombobox = DSK2_Control.DSK_Source_Combobox);
                }
                else
                {
                    ControlsHelper.ForEach(Switcher.ListOfTheSwitcherViewModels.Skip(1),
                      SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(2).DSKSourceCombobox = DSK2_Control.DSK_Source_Combobox);
                }
                DSK2_Control.Model = m_ViewModel.TheSwitcherPaneData.DSKs[2];
                DSK2_Control.Title = m_ViewModel.SwitcherPaneType == 0 ? "DSK " + (2).ToString() : "KEY " + (2).ToString();
                DSK2_Control.Model.DefaultSource = SwitcherColumn.Titles;
                DSK2_Control.Model.SwitcherPane = m_ViewModel;

            }
            // Subscribes only to keyer controls that received a model above, so a product with no
            // keyers subscribes to nothing.
            DsksEventSubscribeSetup();
        }

        private void DsksEventSubscribeSetup()
        {
            if (DSK1_Control.Model != null)
                SubscribeToDSKEvents(DSK1_Control);
            if (DSK2_Control != null && DSK2_Control.Model != null)
                SubscribeToDSKEvents(DSK2_Control);
        }
        void DsksEventUnSubsribeSetup()
        {
            if (DSK1_Control.Model != null)
                UnSubscribeToDSKEvents(DSK1_Control);
            if (DSK2_Control != null && DSK2_Control.Model != null)
                UnSubscribeToDSKEvents(DSK2_Control);
        }

        /// <summary>
        /// Attaches the shared save-scheduling handlers and this keyer's positioning open and close
        /// handlers. It also adds RowOptions_DSK_PositioningOpened to every row model, once per
        /// keyer control.
        /// </summary>
        internal void SubscribeToDSKEvents(CompactDSK DSKCntrl)
        {
            DSKCntrl.Model.Transition.Changed += Transition_Changed;
            DSKCntrl.Model.TBar.TakePushed += DSK_TakePushed;
            DSKCntrl.Model.TBar.AutoTakePushed += TBar_AutoTakePushed;
            DSKCntrl.Model.Positioning.Changed += Positioning_Changed;
            DSKCntrl.Model.PositioningStarted += DSK_PositioningOpened;
            DSKCntrl.Model.PositioningEnded += DSK_PositioningClosed;
            m_ViewModel.TheSwitcherPaneData.RowModels.ForEach(rom =>
            {
                rom.PositioningStarted += RowOptions_DSK_PositioningOpened;
            });
        }
        internal void UnSubscribeToDSKEvents(CompactDSK DSKCntrl)
        {
            DSKCntrl.Model.Transition.Changed -= Transition_Changed;
            DSKCntrl.Model.TBar.TakePushed -= DSK_TakePushed;
            DSKCntrl.Model.TBar.AutoTakePushed -= TBar_AutoTakePushed;
            DSKCntrl.Model.Positioning.Changed -= Positioning_Changed;
            DSKCntrl.Model.PositioningStarted -= DSK_PositioningOpened;
            DSKCntrl.Model.PositioningEnded -= DSK_PositioningClosed;
            m_ViewModel.TheSwitcherPaneData.RowModels.ForEach(rom => 
            {
                rom.PositioningStarted -= RowOptions_DSK_PositioningOpened;
            });
        }

        /// <summary>
        /// Only incoming data drives the UI here; the outgoing handler is attached but has an empty
        /// body.
        /// </summary>
        private void SourcesChangesSetup()
        {
            m_ViewModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged += IncSimInpData_SimulatedInputDataChanged;
            m_ViewModel.TheSwitcherPaneData.OutSimInpData.SimulatedInputDataChanged += OutSimInpData_SimulatedInputDataChanged;
        }

        #region SimulatedInputDataChanged Event Handling
        /// <summary>
        /// Handles incoming simulated-input changes on the UI thread. Each key present in the
        /// new-values dictionary is handled on its own, so one message can update sources, several
        /// T-bars and the background speed together.
        /// </summary>
        private void IncSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
        {
            InvokeIfNecessary<Dictionary<eSimInpDataChanged, IValueWrapper>, Dictionary<eSimInpDataChanged, IValueWrapper>>(
                (NewValues, PrevValues) =>
                {
                    // When IP sources exist, a source change redraws the whole current button
                    // page. Otherwise only the button for source A, at row index 0, is toggled.
                    if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceASource, out ValueWrapper<string> theSourceA))
                    {
                        var Source = theSourceA.Value;
                        var Index = 0;
                        if(Switcher.IPSourcesExist)
                            ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage, true);
                        else
                            UpdateSwitcherButtonUIByIndex(Source, Index);
                        // While a background auto transition is running, the T-bar visual is left
                        // to the auto; otherwise it is redrawn from the current position.
                        if (!m_ViewModel.TheSwitcherPaneData.IncSimInpData.IsBKGDAUTOing)
                        {
                            BKGDTBarChanged(m_ViewModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.Value);
                        }
                    }
                    if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceBSource, out ValueWrapper<string> theSourceB))
                    {
                            var Source = theSourceB.Value;
                        var Index = 1;
                        if (Switcher.IPSourcesExist)
                            ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage, true);
                        else
                            UpdateSwitcherButtonUIByIndex(Source, Index);
                    }
                    // Sources C and D map to row indexes 2 and 3. With a single row control,
                    // UpdateSwitcherButtonUIByIndex ignores them and only the active indicator is
                    // cleared.
                    if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceCSource, out ValueWrapper<string> theSourceC))
                    {
                        var Source = theSourceC.Value;
                        var Index = 2;
                        UpdateSwitcherButtonUIByIndex(Source, Index);
                        ClearActiveIndicatiorSwitcherBtn(Index);
                    }
                    if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceDSource, out ValueWrapper<string> theSourceD))
                    {
                        var Source = theSourceD.Value;
                        var Index = 3;
                        UpdateSwitcherButtonUIByIndex(Source, Index);
                        ClearActiveIndicatiorSwitcherBtn(Index);
                    }
                    if (NewValues.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarPos, out ValueWrapper<string> theBkgdTBarPos))
                    {
                        var TBarPosition = theBkgdTBarPos.Value;
                        if (TBarPosition.IsNOTNullOrEmptyOrEmptySpace())
                        {
                            // The position arrives as text and only the part before the first
                            // comma is used, in invariant culture. For example, "0.5,0" gives 0.5,
                            // which redraws the buttons and schedules a save.
                            var TBarPositionValue = Convert.ToDouble(TBarPosition.Split(',')[0], CultureInfo.InvariantCulture);
                            BKGDTBarChanged(TBarPositionValue);
                            DeferSaveToPreset();
                        }
                    }
                    // Keyer and FTB positions arrive as doubles and are passed straight to their
                    // T-bar handlers, each followed by a deferred save.
                    if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarPos, out ValueWrapper<double> theDsk1TBarPos))
                    {
                        double? TBarPositionValue = theDsk1TBarPos.Value;
                        DSK1TBarChanged((double)TBarPositionValue);
                        DeferSaveToPreset();
                    }
                    if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarPos, out ValueWrapper<double> theDsk2TBarPos))
                    {
                        double? TBarPositionValue = theDsk2TBarPos.Value;
                        DSK2TBarChanged((double)TBarPositionValue);
                        DeferSaveToPreset();
                    }
                    if (NewValues.TryGetWrappedValue(eSimInpDataChanged.FtbTBarPos, out ValueWrapper<double> theFtbTBarPos))
                    {
                        double? TBarPositionValue = theFtbTBarPos.Value;
                        FTBTBarChanged((double)TBarPositionValue);
                        DeferSaveToPreset();
                    }
                    // Needs both the new and the previous speed. A change is acted on only in Dsk
                    // mode, because that is where the background auto runs.
                    if (NewValues.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> theBkgdTBarSpd) &&
                        PrevValues.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> thePrevBkgdTBarSpd))
                    {
                        var tempBkgdTBarSpeed = theBkgdTBarSpd.Value;
                        var thePrevGetValue = thePrevBkgdTBarSpd.Value;
                        if (m_ViewModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                        {
                            // As with the position, only the text before the first comma counts.
                            // For example, new "0,1" with previous "0.25" gives 0 and 0.25.
                            double CurrentTBarSpeed = Convert.ToDouble((tempBkgdTBarSpeed.Contains(",")) ? tempBkgdTBarSpeed.Split(',')[0] : tempBkgdTBarSpeed, CultureInfo.InvariantCulture);
                            double PreviousTBarSpeed = Convert.ToDouble((thePrevGetValue.Contains(",")) ? thePrevGetValue.Split(',')[0] : thePrevGetValue, CultureInfo.InvariantCulture);
                            // A speed that drops from non-zero to zero marks the end of an auto
                            // transition. The progress visuals are cleared, the button page is
                            // redrawn, and the view model checks that the auto completed.
                            if (CurrentTBarSpeed == 0 && PreviousTBarSpeed != 0)
                            {
                                ResetSwitcherButtons();
                                ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage, true);
                                m_ViewModel.VerifyAutoCompletion();
                            }
                        }
                    }
                    return;
                }, e.DataChanged, e.PreviousData);
        }
        private void OutSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
        {
        }

        #endregion SimulatedInputDataChanged Event Handling
        /// <summary>
        /// Event adapters for T-bar controls: each passes the event's new value to the matching
        /// private handler.
        /// </summary>
        public void BKGD_TBar_Changed(object sender, PositionValueEventArgs e)
        {
            BKGDTBarChanged(e.dNewValue);
        }
        public void DSK1TBarChanged(object sender, PositionValueEventArgs e)
        {
            DSK1TBarChanged(e.dNewValue);
        }
        public void DSK2TBarChanged(object sender, PositionValueEventArgs e)
        {
            DSK2TBarChanged(e.dNewValue);
        }
        public void FTBTBarChanged(object sender, PositionValueEventArgs e)
        {
            FTBTBarChanged(e.dNewValue);
        }

        /// <summary>
        /// Routes each shortcut-name and position pair to the T-bar whose shortcut name in the pane
        /// data matches exactly. A pair that matches none of background, DSK 1, DSK 2 or FTB is
        /// ignored.
        /// </summary>
        public void SetTBarVisuals(params KeyValuePair<string, double>[] plist)
        {
            foreach (var kvp in plist)
            {
                string keyShortcut = kvp.Key;
                double tbar = kvp.Value;

                if (m_ViewModel.TheSwitcherPaneData.BKGD_DSK_ShortCutName.Equals(keyShortcut))
                {
                    BKGDTBarChanged(tbar);                    
                }
                else if (m_ViewModel.TheSwitcherPaneData.DSK1_DSK_ShortCutName.Equals(keyShortcut))
                {
                    DSK1TBarChanged(tbar);
                }
                else if (m_ViewModel.TheSwitcherPaneData.DSK2_DSK_ShortCutName.Equals(keyShortcut))
                {
                    DSK2TBarChanged(tbar);
                }
                else if (m_ViewModel.TheSwitcherPaneData.FTB_DSK_ShortCutName.Equals(keyShortcut))
                {
                    FTBTBarChanged(tbar);
                }
            }
        }

        /// <summary>
        /// Draws the background transition on the source buttons. The save is queued through the
        /// dispatcher, and the visuals are reset and redrawn right away.
        /// </summary>
        private void BKGDTBarChanged(double dNewValue)
        {
            BeginInvokeIfNecessary<double>((TBarValue) => { DeferSaveToPreset(); }, dNewValue);
            ResetSwitcherButtons();
            // The button going off is the checked one, and the button coming on is the one for
            // incoming source B. Both must be found before anything is drawn.
            SwitcherButton sbOFF = GetSwitcherButtonComingOFF();
            SwitcherButton sbON = GetSwitcherButtonComingON();
            if (sbOFF != null && sbON != null)
            {                
                // Fades the off button's "On" template part and fills the on button's progress
                // bar. For example, a value of 0.25 sets the opacity to 0.75 and the progress to
                // 25; a value of 0 hides the bar.
                var OFFgrid = sbOFF.Template.FindName("On", sbOFF) as Grid;
                if (OFFgrid != null)
                    OFFgrid.Opacity = 1 - dNewValue;
                var ONProgress = sbON.Template.FindName("SwitcherButtonProgress", sbON) as ProgressBar;
                if (ONProgress != null)
                {
                    if (dNewValue == 0)
                    {
                        ONProgress.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        ONProgress.Visibility = Visibility.Visible;
                        ONProgress.Value = dNewValue * 100;
                    }
                }
            }                                                            
        }
        /// <summary>
        /// Keyer and FTB T-bar changes run on the UI thread and go to DSK_TBar_Changed with the
        /// layer index and shortcut name. A keyer control without a model is skipped.
        /// </summary>
        private void DSK1TBarChanged(double dNewValue)
        {
            BeginInvokeIfNecessary<double>((NewValue) =>
            {
                if (DSK1_Control != null && DSK1_Control.Model != null)
                    DSK_TBar_Changed(NewValue, DSK1_Control.Model.LayerIndex, DSK1_Control.Model.LayerPrefix.ToString());
            }, dNewValue);
        }
        private void DSK2TBarChanged(double dNewValue)
        {
            BeginInvokeIfNecessary<double>((NewValue) =>
            {
                if(DSK2_Control != null && DSK2_Control.Model != null)
                    DSK_TBar_Changed(NewValue, DSK2_Control.Model.LayerIndex, DSK2_Control.Model.LayerPrefix.ToString());
            }, dNewValue);
        }
        private void FTBTBarChanged(double dNewValue)
        {
            BeginInvokeIfNecessary<double>((NewValue) =>
            {
                DSK_TBar_Changed(NewValue, m_ViewModel.TheSwitcherPaneData.iFTBIndex, m_ViewModel.TheSwitcherPaneData.FTB_DSK_ShortCutName);
            }, dNewValue);
        }

        /// <summary>
        /// The click and the preview mouse-down both go to FTBBtnAction. With keys composited, only
        /// a Ctrl press acts, and marking the event handled stops the other path from running it
        /// again.
        /// </summary>
        private void FTB_Btn_Click(object sender, RoutedEventArgs e)
        {
            FTBBtnAction(sender, e);
        }
        private void FTB_Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FTBBtnAction(sender, e);
        }

        private void FTBBtnAction(object sender, RoutedEventArgs e)
        {
            if (m_ViewModel.TheSwitcherPaneData.CompWithKeys)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    FTBAction();
                    e.Handled = true;
                }
            }
            else
            {
                // Keeps the pressed pulse button in FTBpulseBtn before running the fade-to-black
                // action.
                FTBpulseBtn = sender as PulseButton;
                FTBAction();
                e.Handled = true;
            }
        }

        private System.Action FTBAction = null;
        private PulseButton FTBpulseBtn;
        System.Action _takeAction;
        /// <summary>
        /// Updates a keyer's progress bar from its T-bar value. FTB is recognised by its shortcut
        /// name and has no overlay model, so it never reaches UpdateDSKsPrgBar.
        /// </summary>
        private void DSK_TBar_Changed(double dTBarValue, int iIndex, string ShortcutName)
        {
            var isFTBDSK = ShortcutName.Equals(m_ViewModel.TheSwitcherPaneData.FTB_DSK_ShortCutName);
            var repeat = GetFirstSelectedTransDelegate();
            // Layer indexes start at 1 for the first overlay, so iIndex 1 reads OverlayDsks[0],
            // which is DSKs[1]. Index 0, or an index past the overlay count, is skipped.
            if (isFTBDSK || iIndex > 0 && iIndex <= OverlayDsks.Count() && OverlayDsks[iIndex - 1] != null)
            {
                var theDSKModel = isFTBDSK ? null : (DskModel)OverlayDsks[iIndex - 1];
                // While an EFFECT transition is running its auto, the progress bar is left alone.
                if (theDSKModel != null && !(theDSKModel.TransitionType == eTransitionTypes.EFFECT && m_ViewModel.FxViewAction == FXViewEventArgs.FXViewAction.AutoStarted))
                {
                    m_ViewModel.UpdateDSKsPrgBar(iIndex, dTBarValue);
                }
            }
            // When no transition delegate is selected, calls Switcher.DebuggerBreak.
            if (!repeat.IsNOTNullOrEmptyOrEmptySpace())
            {
                Switcher.DebuggerBreak();
            }
            DeferSaveToPreset();
        }
        /// <summary>
        /// Positions captured by Tbar_MouseDown when a T-bar press starts.
        /// </summary>
        private double _bkgdTemp = 0;
        private double _dsk1Temp = 0;
        private double _dsk2Temp = 0;
        private double _ftbTemp = 0;

        /// <summary>
        /// Snapshots the background, DSK 1, DSK 2 (only when there are more than two DSKs) and FTB
        /// positions from incoming data. It reads DSK1_Control.Model without a check, so it expects
        /// that keyer to be wired.
        /// </summary>
        private void Tbar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_ViewModel != null)
            {
                _bkgdTemp = m_ViewModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.Value;
                _dsk1Temp = m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(DSK1_Control.Model.LayerIndex);
                if (AllDsks.Count() > 2)
                    _dsk2Temp = m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(DSK2_Control.Model.LayerIndex);
                _ftbTemp = m_ViewModel.TheSwitcherPaneData.IncSimInpData.FTBTBarPosition;
            }
        }

        /// <summary>
        /// A right-button press on the zoom grid takes the same snapshot as a T-bar mouse-down.
        /// </summary>
        private void Zoom_Grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var isGrid = sender is Grid;
            var isRightButton = e.RightButton == MouseButtonState.Pressed;
            if (isGrid && isRightButton)
            {
                Tbar_MouseDown(null, e);
            }
        }

        /// <summary>
        /// Shift plus a left double-click on the zoom grid cuts the outgoing T-bar back, passing
        /// zero for all three values.
        /// </summary>
        private void Zoom_Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_ViewModel == null)
                return;
            var shiftDown = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
            var isLeftButton = e.LeftButton == MouseButtonState.Pressed;
            var isDoubleClick = e.ClickCount == 2;
            if (shiftDown && isLeftButton && isDoubleClick)
            {
                m_ViewModel.LiveSetTBarCut(m_ViewModel.TheSwitcherPaneData.OutSimInpData, 0d, 0d, 0d);
            }
        }

        /// <summary>
        /// Swallows PageUp, PageDown, Up and Down on the T-bar unless exactly Shift or exactly Ctrl
        /// is held, or the key is itself a Shift or Ctrl key. Only the modifier combinations move
        /// the T-bar from the keyboard.
        /// </summary>
        private void Tbar_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            
            var isModifier = ((e.KeyboardDevice.Modifiers == ModifierKeys.Shift) || (e.KeyboardDevice.Modifiers == ModifierKeys.Control) || (e.Key == Key.LeftShift) || (e.Key == Key.RightShift) || (e.Key == Key.LeftCtrl) || (e.Key == Key.RightCtrl));
            var isPageKeys = ((e.Key == Key.PageUp) || (e.Key == Key.PageDown));
            var isArrowKeys = ((e.Key == Key.Down) || (e.Key == Key.Up));
            if (!isModifier)
            {
                if (isPageKeys)
                {
                    e.Handled = true;
                }
                else if (isArrowKeys)
                {
                    e.Handled = true;
                }
            }
        }

        #region ShortCut Event Handlers
        /// <summary>
        /// The copy_main_to_previz and copy_previz_to_main shortcuts map straight to the view
        /// model's send-to-PreViz and PreViz take.
        /// </summary>
        public void OnCopyMAME2PreViz(object sender, ShortcutEventArgs e)
        {
            m_ViewModel.SendToPreViz();
        }

        public void OnCopyPreViz2MAME(object sender, ShortcutEventArgs e)
        {
            m_ViewModel.PreVizTAKE();
        }

        private void OnShortcutCSSHIFTChanged(object sender, ShortcutEventArgs e)
        {
        }
        private void OnShortcutCSCTRLChanged(object sender, ShortcutEventArgs e)
        {
        }
        #endregion ShortCut Event Handlers

        #region Macro Logging Handling
        /// <summary>
        /// Builds the names whose macro logging is muted in FX-view preview. It adds
        /// select_color_group names for rows a and b on the main pane, or a to d otherwise. For
        /// example, SwitcherName "main" gives "main_a_select_color_group" and
        /// "main_b_select_color_group", followed by the fixed list below.
        /// </summary>
        private void FXViewPrepareShortCutsMacroLogging()
        {
            ControlsHelper.ForEach(new List<string>() { "_a", "_b", "_c", "_d" }.Take(IsMain ? 2 : 4),
                row => ListOfShrtCuts4MacroLogging.Add(SwitcherName + row + "_select_color_group"));
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_a_row_named_input");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_a_row");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_b_row_named_input");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_b_row");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_c_row_named_input");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_c_row");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_d_row_named_input");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_d_row");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_delegate");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_background_value");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk1_value");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk2_value");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk3_value");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk4_value");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_ftb_value");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_goto_top");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk1_goto_top");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk2_goto_top");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk3_goto_top");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk4_goto_top");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_ftb_goto_top");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk1_goto_bottom");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk2_goto_bottom");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk3_goto_bottom");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_dsk4_goto_bottom");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_ftb_goto_bottom");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_background_take");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_background_auto");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_background_reversed_auto");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_ftb_auto");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_ftb_take");
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + "_ftb_reversed_auto");
        }

        private void FXViewClearShortCutsMacroLogging()
        {
            ListOfShrtCuts4MacroLogging.Clear();
        }

        /// <summary>
        /// Marks the view model's rows as in FX-view mode: rows 0 and 1 always, plus 2 and 3 on
        /// non-main panes, so ListOfSwitcherRows must hold that many rows.
        /// </summary>
        private void FXViewDisableColorGroupsForCurrent()
        {
            m_ViewModel.ListOfSwitcherRows[0].IsInFXViewMode = true;
            m_ViewModel.ListOfSwitcherRows[1].IsInFXViewMode = true;
            if(!IsMain)
            {
                m_ViewModel.ListOfSwitcherRows[2].IsInFXViewMode = true;
                m_ViewModel.ListOfSwitcherRows[3].IsInFXViewMode = true;
            }
        }

        private void FXViewEnableColorGroupsForCurrent()
        {
            m_ViewModel.ListOfSwitcherRows[0].IsInFXViewMode = false;
            m_ViewModel.ListOfSwitcherRows[1].IsInFXViewMode = false;
            if (!IsMain)
            {
                m_ViewModel.ListOfSwitcherRows[2].IsInFXViewMode = false;
                m_ViewModel.ListOfSwitcherRows[3].IsInFXViewMode = false;
            }
        }

        /// <summary>
        /// Iterates over a copy because names that no longer resolve to a logging-capable shortcut
        /// are removed from the real list during the loop. Turning logging back on later then only
        /// touches shortcuts that were muted.
        /// </summary>
        private void FXViewDisableMacroLogging()
        {
            var copyOfShrtCuts4MacroLogging = new List<string>(ListOfShrtCuts4MacroLogging);
            copyOfShrtCuts4MacroLogging.ForEach((shortcut) => 
            {
                var foundShortcut = Shortcuts.Shortcuts.GetShortcuts().FindShortcutHandlerPair(shortcut, true);
                if (foundShortcut != null && foundShortcut.Properties.SupportsLogging)
                {
                    foundShortcut.UpdateShortcutPropertieLogging(false);
                }
                else
                {
                    ListOfShrtCuts4MacroLogging.Remove(shortcut);
                }
            });
            // Puts the view model, the background, the FX mix model, every row model and every DSK
            // into preview mode together. FXViewEnableMacroLogging reverses all of it.
            m_ViewModel.PreviewMode = true;
            BackgroundDsk.PreviewMode = true;
            m_ViewModel.TheSwitcherPaneData.FXMIXModel.PreviewMode = true;
            m_ViewModel.TheSwitcherPaneData.RowModels.ForEach(rowOpt => { rowOpt.PreviewMode = true; });
            m_ViewModel.TheSwitcherPaneData.DSKs.ForEach(dsk => { dsk.PreviewMode = true; });
        }

        private void FXViewEnableMacroLogging()
        {
            ListOfShrtCuts4MacroLogging.ForEach((shortcut) =>
            {
                var foundShortcut = Shortcuts.Shortcuts.GetShortcuts().FindShortcutHandlerPair(shortcut, true);
                if (foundShortcut != null)
                {
                    foundShortcut.UpdateShortcutPropertieLogging(true);
                }
            });
            m_ViewModel.PreviewMode = false;
            BackgroundDsk.PreviewMode = false;
            m_ViewModel.TheSwitcherPaneData.FXMIXModel.PreviewMode = false;
            m_ViewModel.TheSwitcherPaneData.RowModels.ForEach(rowOpt => { rowOpt.PreviewMode = false; });
            m_ViewModel.TheSwitcherPaneData.DSKs.ForEach(dsk => { dsk.PreviewMode = false; });
        }


        #endregion Macro Logging Handling

        #region ShortCuts To Header
        private void RowOptions_DSK_PositioningOpened(object sender, EventArgs e)
        {
        }

        private void ResetTBarSpeedForIncLookAheadPreview(double? TBarSpeed, string Value)
        {
            if(TBarSpeed != 0D && Value.Equals("0.000000"))
            {
                SwitcherOutXmlMsg.BeginChanges();
                TBarSpeed = 0.0D;
                SwitcherOutXmlMsg.FinishChangesSilently();
            }
        }
        #endregion ShortCuts To Header

        #region LookAheadPreview
        /// <summary>
        /// For sources A and B (index 0 or 1), if the value matches the input number of a column
        /// other than Audio or Count, the view model checks whether outgoing source A or B must
        /// follow. The button is toggled for any index.
        /// </summary>
        private void UpdateIncomingLookAheadPreviewSources(SimInpDataChangedEventArgs e, int Index)
        {
            var Value = (string)e.value;
            if (Index == 0 || Index == 1)
            {
                if (m_ColumnList.Any(col => col.Type != ColumnType.Audio && col.Type != ColumnType.Count && col.SwitcherInputNumber.ToString().Equals(Value)))
                {
                    m_ViewModel.CheckIfNeedToUpdateOutgoingSourceAOrSourceB(Value, Index);
                }
            }
            UpdateSwitcherButtonUIByIndex(Value, Index);
        }
        #endregion LookAheadPreview
        #region Transition/Delegate/M.E. Handling
        /// <summary>
        /// A take in CUTS mode while the pane is in Dsk mode plays the background taken pulse.
        /// Other transition types and modes, or a take during an ME tab change, do nothing here.
        /// </summary>
        private void DSK_TakePushed(object sender, TBarEventArgs e)
        {
            if (!SwitcherViewModel.IsMETabIndexChanging)
            {
                var TheModel = (DskModel)e.View;
                var transtype = TheModel.TransitionType;
                if (transtype == eTransitionTypes.CUTS && SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                {
                    BkgdHasTaken();
                }
            }
        }
        private void BkgdHasTakenChanged(object sender, EventArgs e)
        {
            BkgdHasTaken();
        }
        /// <summary>
        /// Shows a short "taken" pulse. HasTaken is set and then cleared 100 ms later on the UI
        /// thread; for a delegated background the ON border shows for about 155 ms before the OFF
        /// border returns.
        /// </summary>
        public void BkgdHasTaken()
        {
            if (!SwitcherViewModel.IsMETabIndexChanging)
            {
                if (BackgroundDsk.TBar.HasTaken == false)
                    BackgroundDsk.TBar.HasTaken = true;
                // The delayed continuation runs off the UI thread, so the reset is marshalled back
                // with Dispatcher.Invoke.
                Task.Delay(100).ContinueWith(_ =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        if (BackgroundDsk.TBar.HasTaken)
                            BackgroundDsk.TBar.HasTaken = false;
                    });
                });
                var isDelegated = m_ViewModel.TheSwitcherPaneData.DSKs.First().IsDelegated;
                if (isDelegated && _borderON != null && _borderOFF != null)
                {
                    if (_borderON.Visibility != Visibility.Visible)
                    {
                        _borderON.Visibility = Visibility.Visible;
                    }
                    if (_borderOFF.Visibility != Visibility.Collapsed)
                    {
                        _borderOFF.Visibility = Visibility.Collapsed;
                    }
                    Task.Delay(155).ContinueWith(_ =>
                    {
                        Dispatcher.Invoke(() =>
                        {
                            if (_borderON.Visibility != Visibility.Collapsed)
                            {
                                _borderON.Visibility = Visibility.Collapsed;
                            }
                            if (_borderOFF.Visibility != Visibility.Visible)
                            {
                                _borderOFF.Visibility = Visibility.Visible;
                            }
                        });
                    });
                }
            }
        }
        /// <summary>
        /// The delegate, auto and reversed-auto state changes all go to OnShortcutStateChanged,
        /// which only acts on the delegate one.
        /// </summary>
        void TransitionDelegateMEChangedSetup()
        {
            m_ShortCuts.AttachToStateChange(ShortcutPrefix + "_delegate", OnShortcutStateChanged);
            m_ShortCuts.AttachToStateChange(ShortcutPrefix + "_auto", OnShortcutStateChanged);
            m_ShortCuts.AttachToStateChange(ShortcutPrefix + "_reversed_auto", OnShortcutStateChanged);
        }
        /// <summary>
        /// Applies a pipe-separated delegate list, processed in reverse order. Each background, FTB
        /// or known DSK entry refreshes the background, DSK 1 and (if present) DSK 2 delegate
        /// state. Any other entry re-sends the delegate shortcut with this switcher's "_dsk1".
        /// </summary>
        [DebuggerStepThrough]
        internal override void ProcessDelegateSelection(string del)
        {
            ControlsHelper.ForEach(del.Split('|').Reverse(),
                value =>
                {
                    bool IsMain = value.Contains("main_");
                    // A value containing "main_" is compared without that prefix, so "main_dsk1"
                    // is compared as "dsk1" against the lowercased DSK names. Other values are
                    // compared lowercased in full.
                    if (value.Contains("_background") || value.Contains("_ftb") || Switcher.ListOfAvaileDSKs.Any((eDSK eDsk) => { return eDsk.ToString().ToLower().Equals(IsMain ? value.Substring("main_".Count()) : value.ToLower()); }))
                    {
                        DelegateSelection(del, value, m_ViewModel.TheSwitcherPaneData.BKGD_DSK_ShortCutName, 0, m_ViewModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.GetValueOrDefault(), m_ViewModel.TheSwitcherPaneData.DSKs.First());
                        DelegateSelection(del, value, m_ViewModel.TheSwitcherPaneData.DSK1_DSK_ShortCutName, DSK1_Control.Model.LayerIndex, m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(1), m_ViewModel.TheSwitcherPaneData.DSKs.ElementAt(1));
                        if (DSK2_Control != null)
                        {
                            DelegateSelection(del, value, m_ViewModel.TheSwitcherPaneData.DSK2_DSK_ShortCutName, DSK2_Control.Model.LayerIndex, m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(2), m_ViewModel.TheSwitcherPaneData.DSKs.ElementAt(2));
                        }
                    }
                    else
                    {
                        m_ShortCuts.TriggerShortcut(m_ViewModel.SwitcherName.ToString() + "_delegate", (object)(m_ViewModel.SwitcherName.ToString() + "_dsk1"));
                    }
                });
            // The EFFECT-mode override is empty here, so this call has no effect in this pane.
            DisableTakeAndTransitionWhileInEFFECTMode();
        }
        /// <summary>
        /// This pane has no main T-bar visual of its own, so the override does nothing.
        /// </summary>
        internal override void UpdateUIMainTBar(double dTBarValue) { }
        /// <summary>
        /// Only acts for the Simple view type. The handler is posted to the application dispatcher
        /// and runs ProcessDelegateSelection when the changed shortcut is
        /// "&lt;switcher&gt;_delegate" and its value is not null.
        /// </summary>
        private void OnShortcutStateChanged(object sender, FeedbackEventArgs e)
        {
            if (m_ViewModel.TheSwitcherPaneData.DaSwitcherViewType == SwitcherViewType.Simple)
            {
                Application.Current.Dispatcher.BeginInvoke((Action<string, object>)((ShortcutName, Value) =>
                {
                    if (!ShortcutName.IsNOTNullOrEmptyOrEmptySpace() || Value == null)
                        return;
                    if (ShortcutName.Equals(m_ViewModel.SwitcherName.ToString() + "_delegate"))
                    {
                        ProcessDelegateSelection((string)e.Value);
                    }
                }), e.ShortcutName, e.Value);
            }
        }
        #endregion Transition/Delegate/M.E. Handling 
        #region Source Button Handling
        private int ButtonRowHeight = 41;
        public string ShortcutPrefix { get { return m_ViewModel.ShortcutPrefix; } }

        /// <summary>
        /// The first pane-data DSK is the background. AllDsks returns all of them and OverlayDsks
        /// the rest. For example, [background, dsk1, dsk2] gives overlays [dsk1, dsk2].
        /// </summary>
        public IDsk BackgroundDsk
        {
            get { return m_ViewModel.TheSwitcherPaneData.DSKs.First(); }
        }
        public IDsk[] AllDsks
        {
            get 
            { 
                return m_ViewModel.TheSwitcherPaneData.DSKs.ToArray();
            }
        }
        public IDsk[] OverlayDsks
        {
            get 
            { 
                return m_ViewModel.TheSwitcherPaneData.DSKs.Skip(1).ToArray();
            }
        }
        /// <summary>
        /// These interface members are not supported by this pane, and callers get
        /// NotSupportedException.
        /// </summary>
        public IDsk GetDskByIndex(int layerIndex)
        {
            throw new NotSupportedException();
        }

        public XElement GetXML(int SimInpNum)
        {
            throw new NotSupportedException();
        }

        public void SetTBar(bool holdAtBottom, params KeyValuePair<string, double>[] plist)
        {
            throw new NotSupportedException("This method will eventually be removed and handled on the ViewModel side");
        }

        /// <summary>
        /// Schedules a session save only when all presets are loaded, loading has finished and the
        /// deferred action exists. It also requires that saving is not ignored, and that no tab
        /// change, drag, preset load, mode change or PreViz send or take is in progress.
        /// </summary>
        internal void DeferSaveToPreset()
        {
            if (Switcher.bLoadedAllSwitcherPreset && Switcher.bFinishedLoading &&
                m_DeferSaveToPresetAction != null &&
                !_ignoreSaveToPreset &&
                !SwitcherViewModel.IsMETabIndexChanging &&
                !m_ViewModel.TheSwitcherPaneData.bDragModeEnabled &&
                !m_ViewModel.TheSwitcherPaneData.IsLoadingPreset &&
                !m_ViewModel.TheSwitcherPaneData.IsModeChanging &&
                !m_ViewModel.IsPreparingToSendPreViz &&
                !m_ViewModel.IsSendingToPreViz &&
                !m_ViewModel.IsTakingFromPreViz)
            {
                // Runs the save 3000 ms out through the deferred action, so a burst of T-bar or
                // source changes ends in one save.
                m_DeferSaveToPresetAction.Defer(TimeSpan.FromMilliseconds(3000));
                // Records which virtual input started the save; IsCurrentlySavingPreset and
                // ForcePresetSaveIfPending treat anything other than -1 as pending.
                m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex = m_ViewModel.VirtualInputIndex;
            }
        }

        private void ViewModelNotifyToSave(object sender, EventArgs e)
        {
            DeferSaveToPreset();
        }
        public bool IsCurrentlySavingPreset()
        {
            return !(m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex == -1);
        }
        /// <summary>
        /// Forwards mouse movement to the preset dock only while the pointer is over its second
        /// slide-out; anywhere else it clears the dock animation.
        /// </summary>
        public void VIMouseMove(object sender, MouseEventArgs e)
        {
            if (PresetDock_Slideout_02.IsMouseOver)
                Preset_Dock.OnPresetBinMouseMove(sender, e);
            else
                Preset_Dock.ClearDockAnim();
        }

        public void VIMouseLeave(object sender, MouseEventArgs e)
        {
            Preset_Dock.ClearDockAnim();
        }

        /// <summary>
        /// Builds the session XML and stores it. PreViz panes keep a separate copy in the static
        /// field. Other panes write it into the given memory preset if there is one, and save the
        /// composition-bin items only when the preset is not new.
        /// </summary>
        private void SaveToSessionAndMaybeToMemPreset(MemPreset memPreset, SwitcherViewModel.IsNewPreset inp = SwitcherViewModel.IsNewPreset.No)
        {
            // Nothing is saved while exiting, while saving is ignored, or while a preset is
            // loading or the mode is changing, because the XML would capture a half-applied state.
            if (m_Exiting || _ignoreSaveToPreset || m_ViewModel.TheSwitcherPaneData.IsLoadingPreset || m_ViewModel.TheSwitcherPaneData.IsModeChanging)
                return;

            lock (m_PresetLock)
            {
                try
                {
                    XElement xe = m_ViewModel.SaveSession(inp, SimulatedInputData.SaveSourceAsInputName.Yes);
                    if (m_ViewModel.SwitcherPaneType == eSwitcherPaneType.PreViz)
                    {
                        // Parsing the serialized text creates an independent XML tree, so later
                        // changes to the session element do not change the stored PreViz copy.
                        _fXTransPreviewSimInp = XElement.Parse(xe.ToString());
                    }
                    else
                    {
                        if (memPreset != null)
                        {
                            memPreset.SaveXmlToPreset(xe);
                            if (inp == SwitcherViewModel.IsNewPreset.No)
                            {
                                m_ViewModel.SaveCompBinItemsForMemPreset(memPreset.Index);
                            }
                            // The preset-changed notification is skipped during startup, an ME tab
                            // change, or an undo/redo load; the undo/redo flag is cleared once it
                            // has been honoured.
                            if (Switcher.bFinishedLoading && !SwitcherViewModel.IsMETabIndexChanging && !SwitcherViewModel.UndoRedoIgnoreIncDefSave)
                            {
                                m_ViewModel.OnPresetChanged();
                            }
                        }
                        if(SwitcherViewModel.UndoRedoIgnoreIncDefSave)
                        {
                            SwitcherViewModel.UndoRedoIgnoreIncDefSave = false;
                        }
                    }
                    // Clears the pending marker only after a save that did not throw. A failed
                    // save is logged and leaves the marker set.
                    m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex = -1;
                }
                catch
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Could not save Switcher Preset", "UI");
                }
            }
        }

        /// <summary>
        /// Reloads the undo/redo snapshot when one with content is waiting. The load is bracketed
        /// by IgnMinXml and StartMinXml, and the snapshot is cleared so it is applied once.
        /// </summary>
        private void ViewModelUnLoadPreset(object sender, EventArgs e)
        {
            if(m_ViewModel.xeUndoRedoPreset != null && m_ViewModel.xeUndoRedoPreset.HasElements)
            {
                SwitcherOutXmlMsg.IgnMinXml();
                LoadSwitcherXML(SwitcherViewModel.LoadSwitcherXml.FromUndoRedo, m_ViewModel.xeUndoRedoPreset, true);
                m_ViewModel.ProcessLookAheadCurrentDelegate();
                m_ViewModel.xeUndoRedoPreset = null;
                SwitcherOutXmlMsg.StartMinXml();
            }
        }
        /// <summary>
        /// If a save is pending after loading has finished, the deferred action is re-deferred with
        /// a -1 ms span. The save then runs directly and the pending marker is cleared.
        /// </summary>
        public void ForcePresetSaveIfPending()
        {
            if (Switcher.bFinishedLoading && m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex != -1)
            {
                if (m_DeferSaveToPresetAction != null)
                    m_DeferSaveToPresetAction.Defer(TimeSpan.FromMilliseconds(-1));
                DirectPresetSave();
                m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex = -1;
            }
        }
        private void DirectPresetSave()
        {
            SaveToSessionAndMaybeToMemPreset(null, SwitcherViewModel.IsNewPreset.No);
        }

        private void ViewModelForcePresetSaveChanged(object sender, EventArgs e)
        {
            ForcePresetSaveIfPending();
        }

        /// <summary>
        /// Loads the stored session. With none stored, the current state is wrapped as
        /// &lt;SwitcherName&gt;&lt;state/&gt;&lt;/SwitcherName&gt;, so in both cases the first
        /// child element is what LoadSwitcherXML receives.
        /// </summary>
        public void LoadSession(SwitcherViewModel.LoadSwitcherXml lsx = SwitcherViewModel.LoadSwitcherXml.FromTCStart)
        {
            var xe = m_ViewModel.RetrieveSessionXml();
            if (xe == null || !xe.HasElements)
            {
                var name = m_ViewModel.SwitcherName.ToString();
                XElement xse = m_ViewModel.SaveNewStateToPreset(SimulatedInputData.SaveSourceAsInputName.Yes);
                xe = new XElement(name, xse);
            }
            LoadSwitcherXML(lsx, xe.Elements().First(), true);
        }
        public string Title { get; set; }

        /// <summary>
        /// Turns off color groups on the single row-options control at construction time.
        /// </summary>
        private void SetupColorGroupAndMacroLogging()
        {
            for (var ii = 0; ii < AllRowOptions.Count(); ii++)
            {
                if (AllRowOptions[ii] != null)
                {
                    AllRowOptions[ii].HasColorGroup = false;
                }
            }
        }

        /// <summary>
        /// When the bin combo becomes visible it is made focusable and given keyboard focus; hiding
        /// it does nothing.
        /// </summary>
        private void bimbo_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!((bool)e.NewValue)) return;
            var bc = sender as BinCombo;
            if (bc != null)
            {
                bc.Focusable = true;
                Keyboard.Focus(bc);
            }
        }

        /// <summary>
        /// Loads the composition bin picked in the combo, numbered from 1 (SelectedIndex 0 loads
        /// bin 1), between the begin-changes and finish-changes shortcuts. The selection is then
        /// cleared, so choosing the same bin again raises the event again.
        /// </summary>
        private void BinCombo_SelectionChanged(object sender, EventArgs e)
        {
            var cb = sender as ComboBox;
            if ((cb != null) && (!ignBimboSel))
            {
                int iIndex = cb.SelectedIndex + 1;
                m_ShortCuts.TriggerShortcut(Shortcuts.Delegate.SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(), true);
                m_ShortCuts.TriggerShortcut(ShortcutPrefix + "_load_compbin", iIndex);
                m_ShortCuts.TriggerShortcut(Shortcuts.Delegate.SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(), true);
            }
            ignBimboSel = true;
            cb.SelectedIndex = -1;
            ignBimboSel = false;
        }


        private void Preset_Dock_DockOpening(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opening the bin menu snapshots the current preset state, once with input names and once
        /// without, and starts a composition.
        /// </summary>
        private void BinCombo_ContextMenuOpening(object sender, EventArgs e)
        {
            if (m_ViewModel != null)
            {
                m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetStateWithNames = m_ViewModel.Composition.SaveCurrentPresetStateWithNames = m_ViewModel.BuildAndGetCurrentPresetState(SimulatedInputData.SaveSourceAsInputName.Yes, false);
                m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetState = m_ViewModel.Composition.SaveCurrentPresetState = m_ViewModel.BuildAndGetCurrentPresetState(SimulatedInputData.SaveSourceAsInputName.No, false);
                m_ViewModel.Composition.CompStart();
            }
        }

        /// <summary>
        /// Closing the menu aborts a composition still in the Start state, stops every bin-item
        /// selection animation and drops the snapshots.
        /// </summary>
        private void BinCombo_ContextMenuClosing(object sender, EventArgs e)
        {
            if (m_ViewModel != null)
            {
                if (m_ViewModel.Composition.CompositionActinStatus == CompositionEventArgs.CompositionAction.Start)
                {
                    m_ViewModel.Composition.CompAbort();
                    m_ViewModel.Composition.SaveCurrentPresetStateWithNames = null;
                    m_ViewModel.Composition.SaveCurrentPresetState = null;
                }
                m_ViewModel.TheSwitcherPaneData.CompDataItems.ForEach((cdi) => { cdi.AnimateSelection = false; });
                m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetStateWithNames = null;
                m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetState = null;
            }
        }

        private void BinCombo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void BinCombo_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void SaveToCompBinItem(object sender)
        {
            var cdi = sender as CompDataItem;
            if (cdi != null)
            {
                m_ShortCuts.TriggerShortcut(ShortcutPrefix + "_save_compbin", cdi.Index);
            }
        }
        /// <summary>
        /// Sends the rename to the macro system with the bin's index and new alias, then schedules
        /// a save so the alias is kept.
        /// </summary>
        private void BinCombo_AliasEdited(object sender)
        {
            var cdi = sender as CompDataItem;
            if (cdi != null)
            {
                var ea = new ShortcutEventArgs() { ShortcutName = ShortcutPrefix + "_rename_compbin" };
                ea.SetValue("index", cdi.Index);
                ea.SetValue("alias", cdi.Alias);
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutPrefix + "_rename_compbin", ea );
                DeferSaveToPreset();
            }
        }

        private void CompBinItemUpdateRequestChanged(object sender, CompBinItemUpdateRequestEventArgs e)
        {
            var cdi = e.cdi;
            SaveToCompBinItem(cdi);
        }

        /// <summary>
        /// Base extra data is loaded only when the element has an "extra_data" child, so older XML
        /// without it is accepted.
        /// </summary>
        internal override void LoadExtraData(XElement xeDeserialize)
        {
            if (xeDeserialize.Element("extra_data") != null)
            {
                base.LoadExtraData(xeDeserialize);
            }
        }
        private static string numCrosspointOutsStr;

        /// <summary>
        /// Restores the transition delegate from the extra_data TransDelegates attribute and
        /// renames it to this switcher. For example, "v1_background|v1_dsk1" for switcher "v2"
        /// becomes "v2_background|v2_dsk1", and a single "v1_background" becomes "v2_background".
        /// </summary>
        internal override void LoadExtraData4Delegate(XElement xeDeserialize)
        {
            var Delegate = string.Empty;
            if (xeDeserialize.Element("extra_data").IsXAttributeExistAndNotNull("TransDelegates"))
            {
                Delegate = xeDeserialize.Element("extra_data").Attribute("TransDelegates").Value;
                if (Delegate.Contains('|'))
                {
                    var oldName = Delegate.Substring(0, Delegate.IndexOf('_'));
                    Delegate = Delegate.Replace(oldName, m_ViewModel.SwitcherName.ToString());
                }else
                {
                    Delegate = m_ViewModel.SwitcherName.ToString() + Delegate.Substring(Delegate.IndexOf('_'));
                }
                Delegate = m_ViewModel.SetEXPRESSDelegate(Delegate);
                ProcessDelegateSelection(Delegate);
            }else
            {
                // Without a stored delegate, the express default is taken from an empty string. In
                // both cases the view model processes the result last.
                Delegate = m_ViewModel.SetEXPRESSDelegate("");
            }
            m_ViewModel.ProcessDelegateSelection(Delegate);
        }
        #endregion Source Button Handling

        public bool IsPresetXml { get { return true; } }
        #region Preset Dock Interaction
        /// <summary>
        /// Saves the session into the memory preset, then takes a new thumbnail for it at the
        /// preset's saved thumbnail path.
        /// </summary>
        private void OnMemPresetSave(object sender, MemPresetEventArgs e)
        {
            MemPreset memPreset = e.MemPreset;
            SaveToSessionAndMaybeToMemPreset(memPreset, SwitcherViewModel.IsNewPreset.No);

            var completePath = memPreset.SavedThumbFilename;

            CreateMemPresetThumbnail(memPreset, completePath);
        }

        /// <summary>
        /// Snapshots program video on the main pane, or the PreViz main for this simulated input on
        /// other panes. When the snapshot finishes, the preset's thumbnail is refreshed on the UI
        /// thread.
        /// </summary>
        private void CreateMemPresetThumbnail(MemPreset memPreset, string CompletePath)
        {
            TeeManager.SingletonInstance.TakeSnapshot(IsMain ? Thumbnail.VideoSourceType.Pgm : Thumbnail.VideoSourceType.PrevizMain, IsMain ? -1 : m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber,
                                                      CompletePath, null, 90, true, true, (a, b, c, d) =>
                                                      {
                                                          InvokeIfNecessary(() => { memPreset.RefreshThumbnail(); });
                                                      });
        }

        /// <summary>
        /// Saves the current session into the preset as a new preset, so composition-bin items are
        /// not written with it.
        /// </summary>
        private void OnMemPresetDefault(object sender, MemPresetEventArgs e)
        {
            MemPreset memPreset = e.MemPreset;
            SaveToSessionAndMaybeToMemPreset(memPreset, SwitcherViewModel.IsNewPreset.Yes);
        }
        private void OnMemPresetLoad(object sender, MemPresetEventArgs e)
        {
            OnSelectMemPresetShortcut(e.MemPreset.Index);
        }
        MemPreset _currentMemPreset;

        /// <summary>
        /// Loads a memory preset while IsLoadingPreset is set, which keeps deferred saves out. On a
        /// successful load the composition bins are rebuilt from that preset and the session is
        /// saved; a preset whose XML fails to load is cleared.
        /// </summary>
        private void OnSelectMemPresetShortcut(int MemPresetIndex)
        {
            m_ViewModel.TheSwitcherPaneData.IsLoadingPreset = true;
            _currentMemPreset = Preset_Dock.Model.MemPresets.ElementAt(MemPresetIndex);
            XElement xe = null;
            if (_currentMemPreset != null)
            {
                if ((xe = _currentMemPreset.LoadXmlFromPreset()) != null)
                {
                    if (LoadSwitcherXML(SwitcherViewModel.LoadSwitcherXml.FromMemoryPreset, xe, true))
                    {
                        m_ViewModel.ClearTheCompBins();
                        m_ViewModel.ImportCompBinItems(MemPresetIndex);
                        m_ViewModel.CopyCompBinItemsToCompMemPresets(m_ViewModel);
                        m_ViewModel.LoadExtraData4CompBinAliases(xe);
                        m_ViewModel.SaveSession(SwitcherViewModel.IsNewPreset.No, SimulatedInputData.SaveSourceAsInputName.Yes);
                        // A preset still showing the default thumbnail gets a real one 255 ms
                        // after loading, through the dispatcher.
                        if (_currentMemPreset.ThumbnailImage.UriSource.AbsoluteUri.Equals(_currentMemPreset.DefaultThumbUri))
                        {
                            Task.Delay(255).ContinueWith(_ => Dispatcher.BeginInvoke((Action)(() => 
                            { 
                                CreateMemPresetThumbnail(_currentMemPreset, _currentMemPreset.SavedThumbFilename); 
                            })));
                        }
                    }
                    else
                        _currentMemPreset.Clear();
                }
            }
            m_ViewModel.TheSwitcherPaneData.IsLoadingPreset = false;
        }
        #endregion Preset Dock Interaction

        /// <summary>
        /// In LiveSet mode the active sources are the first SourcesCount entries, or none when no
        /// LiveSet info is loaded. In any other mode up to 2 are taken; Take stops at the array's
        /// length.
        /// </summary>
        Interfaces.Models.IInputSource[] IVirtualInput.ActiveInputSources => ((IVirtualInput)this).InputSources.Take(m_ViewModel.TheSwitcherPaneData.FXMIXModel.Mode == SwitcherConfigurationMode.LiveSet ? m_ViewModel.TheSwitcherPaneData.LiveSet.First().Info != null ? m_ViewModel.TheSwitcherPaneData.LiveSet.First().Info.SourcesCount : 0 : 2).ToArray();

        public IVirtualInputsContainer VirtualInputsContainer { get; set; }

        Interfaces.Models.IInputSource[] IVirtualInput.InputSources
        {
            get
            {
                // Built once, and only when a view model exists and color groups are enabled. It
                // wraps row control 0 with option 0's label; until then, the getter returns null.
                if (m_ViewModel != null && _inputSources == null && Versioning.IsColorGroupEnabled)
                {
                    _inputSources = new IInputSource[1] { new Components.UI.Switcher.Entities.SwitcherRowInputSource(m_ViewModel.SwitcherName.ToString(), m_RowControls[0] as IUISwitcherRow, AllRowOptions[0].RowLabel, 0) };
                }
                return _inputSources;
            }
        }

        private Interfaces.Models.IInputSource[] _inputSources;

        private void OnTCHDExit(object sender, EventArgs e)
        {
            m_Exiting = true;            
        }
        internal override void DisableTakeAndTransitionWhileInEFFECTMode()
        {
        }

        /// <summary>
        /// Sends the record_replay shortcut for the tag's column. "replay" is true only when the
        /// tag button sits in row 0, and holding Shift adds a duration factor of 2.0.
        /// </summary>
        private void ReplayTag_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                var repState = (sender as FrameworkElement).DataContext as ReplayState;
                if (repState != null)
                {
                    var RBTN = ControlsHelper.FindSpecificVisualParent<ReplayTagButton>(VisualTreeHelper.GetParent(sender as UIElement));
                    var ea = new ShortcutEventArgs() { ShortcutName = "record_replay" };
                    ea.SetValue("row_name", repState.Column.Id);
                    ea.SetValue("replay", (RBTN != null && RBTN.SwitcherRowIndex == 0));
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                    {
                        ea.SetValue("dur_factor", 2.0);
                    }
                    Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(ea.ShortcutName, ea);
                }
            }
        }

        #region Switcher Buttons
        /// <summary>
        /// Builds the source buttons for page 1 and, for each button, a label button, a record
        /// indicator and, on virtual input 0, a replay tag in the row's sub grid. It then hooks
        /// each button's menu, bindings and click handlers.
        /// </summary>
        private void SwitcherButtonSetup()
        {
            Switcher.SwitcherBtnCurrentPage = Switcher.SwitBtnPage.Page1;
            var rows = new SwitcherButtonRow[] { UniRowA };
            var rowSubs = new Grid[] { UniRowAsub };
            // Caches the button columns of every page not yet cached, so ShowSwitcherBtnPage can
            // switch pages without rebuilding the lists.
            foreach (Switcher.SwitBtnPage page in Enum.GetValues(typeof(Switcher.SwitBtnPage)))
            {
                if (!RowPageButtons.ContainsKey((int)page))
                {
                    var pageColumns = m_ColumnList.GetSwitcherBtnColumnListForPage(page, true);
                    if (pageColumns != null)
                        RowPageButtons.Add((int)page, pageColumns);
                }
            }
            var columns = RowPageButtons[0];
            var bankWidthBound = false;
            // With fewer than 24 columns the side margins are capped at 159 and 180 pixels,
            // leaving fewer buttons the spare width.
            if (columns.Count < 24)
            {
                LeftMargin.MaxWidth = 159;
                RightMargin.MaxWidth = 180;
            }
            // rows and rowSubs hold one entry each, which matches m_NumRows being 1.
            for (int i = 0; i < m_NumRows; i++)
            {
                var row = rows[i];
                var rowSub = rowSubs[i];
                foreach (var item in columns.Select((x, ii) => new { Value = x, Index = ii }))
                {
                    var switcherBtn = new SwitcherButton()
                    {
                        Name = item.Value.Id,
                        InternalName = item.Value.Id,
                        DefaultLongName = item.Value.CustomLongName,
                        DefaultShortName = item.Value.CustomShortName,
                        Type = item.Value.Type,
                        SwitcherNum = item.Value.ColumnIndex
                    };
                    // Both branches use the same button template. Crosspoint builds apply it right
                    // away, and others instead set aliased edges on the row's button grid.
                    if (HasCrosspoints)
                    {
                        switcherBtn.SetResourceReference(Control.TemplateProperty, "Onyx_SwitcherButton");
                        switcherBtn.ApplyTemplate();
                    }
                    else
                    {
                        RenderOptions.SetEdgeMode(LogicalTreeHelper.FindLogicalNode(row, "SwitcherBtnGrid"), EdgeMode.Aliased);
                        switcherBtn.SetResourceReference(Control.TemplateProperty, "Onyx_SwitcherButton");
                    }
                    switcherBtn.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFB4B4B4");
                    switcherBtn.Tag = item.Value;
                    // The button's on colour follows the row's foreground and its off colour the
                    // row's group colour, so the row brushes and group colours show on every
                    // button.
                    switcherBtn.SetBinding(OnyxToggleButton.OnColorProperty, new Binding("Foreground") { Source = row, Mode = BindingMode.OneWay });
                    switcherBtn.SetBinding(OnyxToggleButton.OffColorProperty, new Binding("GroupColor") { Source = row, Mode = BindingMode.OneWay });
                    switcherBtn.MouseEnter += switcherBtn_MouseEnter;
                    switcherBtn.MouseLeave += switcherBtn_MouseLeave;
                    row.SwitcherBtnGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    switcherBtn.SetValue(Grid.ColumnProperty, item.Index);
                    row.SwitcherBtnGrid.Children.Add(switcherBtn);
                    // Virtual-input buttons are hidden, while still taking their grid column, on
                    // non-main panes when re-entrancy is disabled.
                    if (!Versioning.ReEntrancy_Enabled && !IsMain && item.Value.Type == ColumnType.VirtualInput)
                    {
                        switcherBtn.Visibility = Visibility.Hidden;
                    }

                    // The label button starts hidden and is tagged with its row index; its text
                    // block is bound to the button's actual width so each label lines up under its
                    // button.
                    var labelBtn = new OnyxButton();
                    labelBtn.Visibility = Visibility.Hidden;
                    labelBtn.Tag = i;
                    labelBtn.Click += OnyxButtonLabelClickHandle;
                    labelBtn.Margin = new Thickness(1, 0, 0, 0);
                    var label = new TextBlock();
                    labelBtn.Content = label;
                    label.Text = string.Empty;
                    label.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFB4B4B4");
                    label.HorizontalAlignment = HorizontalAlignment.Center;
                    label.VerticalAlignment = VerticalAlignment.Center;
                    label.TextAlignment = TextAlignment.Center;
                    label.Padding = new Thickness(0);
                    var widthBinding = new Binding("ActualWidth");
                    widthBinding.Source = switcherBtn;
                    label.SetBinding(FrameworkElement.WidthProperty, widthBinding);
                    label.Margin = new Thickness(0, 0, 1, 0);
                    if (!HasCrosspoints)
                        RenderOptions.SetEdgeMode(label, EdgeMode.Aliased);
                    if (HasCrosspoints)
                        _rowOptions1.Margin = new Thickness(0, -1, 0, 1);

                    var recordIndicator = new RecordIndicatorControl() { Template = TryFindResource("RecordIndicatorTemplate") as ControlTemplate };
                    recordIndicator.SetValue(Grid.ColumnProperty, item.Index);
                    rowSub.Children.Add(recordIndicator);
                    rowSub.SetValue(Grid.ColumnProperty, item.Index);
                    rowSub.Children.Add(labelBtn);
                    rowSub.ColumnDefinitions.Add(new ColumnDefinition());
                    labelBtn.SetValue(Grid.ColumnProperty, item.Index);
                    // Replay tags are only created for virtual input 0, and each one is linked to
                    // the record indicator in the same column.
                    if (m_ViewModel != null && m_ViewModel.VirtualInputIndex == 0)
                    {
                        var replayBtn = new ReplayTagButton() { Template = TryFindResource("ReplayTagTemplate") as ControlTemplate };
                        replayBtn.SwitcherRowIndex = i;
                        replayBtn.SetValue(Grid.ColumnProperty, item.Index);
                        rowSub.Children.Add(replayBtn);
                        recordIndicator.ReplayButton = replayBtn;
                    }
                    // The three bank toggles are bound once, to the first button's width, so they
                    // match the source buttons.
                    if (!bankWidthBound)
                    {
                        bank1.SetBinding(FrameworkElement.WidthProperty, widthBinding);
                        bank2.SetBinding(FrameworkElement.WidthProperty, widthBinding);
                        bank3.SetBinding(FrameworkElement.WidthProperty, widthBinding);
                        bankWidthBound = true;
                    }
                }
                row.HorizontalAlignment = HorizontalAlignment.Stretch;
                m_RowControls.Add(row);
                // When a button's template loads, the menu item whose header equals
                // Strings.Configure_Ell gets the input-config handler and the button as its tag.
                ControlsHelper.ForEach(row.SwitcherBtnGrid.Children.OfType<SwitcherButton>(), sb =>
                {
                    sb.Loaded += (s, ee) =>
                    {
                        var loadedBtn = (SwitcherButton)s;
                        var contextMenu = loadedBtn.Template.FindName("SwitcherContextMenu", loadedBtn) as ContextMenu;
                        if (contextMenu != null)
                        {
                            foreach (var menuItem in contextMenu.Items.OfType<MenuItem>())
                            {
                                if (menuItem.Header is string && ((string)menuItem.Header).Equals(Strings.Configure_Ell))
                                {
                                    menuItem.Click += MenuItemRenamePress;
                                    menuItem.Tag = sb;
                                    return;
                                }
                            }
                        }
                    };
                    SwitcherButtonBindingSetup(sb);
                });
            }
            RowOptionBindings();
        }

        /// <summary>
        /// The override cursor is only changed when the pane's own cursor is not the wait cursor,
        /// so a busy cursor is left showing.
        /// </summary>
        private void switcherBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Cursor != Cursors.Wait)
                Mouse.OverrideCursor = null;
        }

        private void switcherBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Cursor != Cursors.Wait)
                Mouse.OverrideCursor = _blueArrowCursor;
        }

        /// <summary>
        /// Only buttons whose internal name resolves to a column get click, menu and mouse
        /// handlers. The tag becomes that column, the content follows its short name, and
        /// external-black state is bound two-way.
        /// </summary>
        private void SwitcherButtonBindingSetup(SwitcherButton sb)
        {
            Column column;
            if ((column = m_ColumnList.GetColumnByName(sb.InternalName)) != null)
            {
                sb.Click += SwitcherButtonClick;
                sb.Focusable = false;
                sb.ContextMenuOpening += SwitcherButtonContextMenuOpening;
                sb.PreviewMouseLeftButtonDown += SwitcherButtn_PreviewMouseLeftBtnDown;
                sb.Tag = column;
                Binding shortNameBinding = GetColumnShortNameBindingForSwitcherButton((Column)sb.Tag);
                sb.SetBinding(ContentControl.ContentProperty, shortNameBinding);
                var extSrcBlackBinding = new Binding("IsExternalSourceBlack");
                extSrcBlackBinding.Source = column;
                extSrcBlackBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                extSrcBlackBinding.Mode = BindingMode.TwoWay;
                sb.SetBinding(OnyxToggleButton.IsExtSrcBlackProperty, extSrcBlackBinding);
            }
        }

        private void MenuItemRenamePress(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null && menuItem.Tag != null && menuItem.Tag is SwitcherButton)
            {
                var switcherBtn = menuItem.Tag as SwitcherButton;
                var column = switcherBtn.Tag as Column;
                if (column != null)
                    Switcher.RequestInputConfig(column, switcherBtn);
            }
        }

        /// <summary>
        /// The Black button never shows a menu. For other buttons, router entries are added to the
        /// template's menu when routers are allowed.
        /// </summary>
        private void SwitcherButtonContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var switcherBtn = sender as SwitcherButton;
            if (switcherBtn == null)
                return;
            var column = switcherBtn.Tag as Column;
            if (column != null && column.Id.Equals("Black"))
            {
                if (e != null)
                    e.Handled = true;
                return;
            }
            var contextMenu = switcherBtn.Template.FindName("SwitcherContextMenu", switcherBtn) as ContextMenu;
            if (contextMenu != null && _routersAllowed)
                SetupRouter(column, contextMenu);
        }

        /// <summary>
        /// Returns the index of the row whose buttons contain SB, or -1 when SB is null or not
        /// found in any row the view model has.
        /// </summary>
        private int GetRowIndexBySwitBtn(SwitcherButton SB)
        {
            int rowIndex = -1;
            if (SB != null)
            {
                for (int i = 0; i < m_NumRows; i++)
                {
                    if (i < m_ViewModel.ListOfSwitcherRows.Count() &&
                        ((IViewSwitcherRow)m_RowControls[i]).GetSwitcherButtons().Exists(sb => sb == SB))
                    {
                        rowIndex = i;
                        break;
                    }
                }
            }
            return rowIndex;
        }

        /// <summary>
        /// Opens the menu of the button under the pointer. The button width is estimated as (lastX
        /// - firstX) / count: first at 100, last at 1000 and 10 buttons give 90, so clicks from 100
        /// to 1090 are accepted and others are swallowed.
        /// </summary>
        private void OnMainGridMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!ControlsHelper.IsCurrentMouseCoordinateWithinControlRelative2Window(this) || m_RowControls == null || m_RowControls.Count == 0)
                return;
            var mouseX = e.GetPosition(this).X;
            var buttons = ((IViewSwitcherRow)m_RowControls[0]).GetSwitcherButtons();
            var firstX = ControlsHelper.GetPosition(this, buttons.First()).X;
            var lastX = ControlsHelper.GetPosition(this, buttons.Last()).X;
            var buttonWidth = (lastX - firstX) / buttons.Count;
            if (mouseX < firstX || mouseX > lastX + buttonWidth)
            {
                e.Handled = true;
                return;
            }
            // Walking the buttons from the right, the first one whose left edge is left of the
            // pointer is the button under it.
            foreach (var switcherBtn in Enumerable.Reverse(buttons))
            {
                if (mouseX > ControlsHelper.GetPosition(this, switcherBtn).X)
                {
                    var contextMenu = switcherBtn.Template.FindName("SwitcherContextMenu", switcherBtn) as ContextMenu;
                    if (switcherBtn.Name.Equals("Black"))
                    {
                        e.Handled = true;
                        return;
                    }
                    if (contextMenu != null)
                    {
                        SwitcherButtonContextMenuOpening(switcherBtn, null);
                        contextMenu.IsOpen = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Forces the toggle to stay checked, then runs the same path as a mouse press with null
        /// event arguments; the preview handler checks for that null.
        /// </summary>
        private void SwitcherButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var switcherBtn = sender as SwitcherButton;
            if (switcherBtn != null)
                switcherBtn.IsChecked = true;
            SwitcherButtn_PreviewMouseLeftBtnDown(sender, null);
        }

        /// <summary>
        /// Ctrl-click sends record_replay for the button's column instead of switching, with
        /// "replay" true for row 0 and a 2.0 duration factor when Shift is held too. A plain press
        /// switches the source through the view model.
        /// </summary>
        private void SwitcherButtn_PreviewMouseLeftBtnDown(object sender, MouseButtonEventArgs e)
        {
            var switcherBtn = sender as SwitcherButton;
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (switcherBtn != null)
                {
                    var column = switcherBtn.Tag as Column;
                    if (column != null)
                    {
                        var switcherRow = ControlsHelper.FindSpecificParent<UserControl>(switcherBtn) as IViewModelSwitcherRow;
                        var ea = new ShortcutEventArgs();
                        ea.ShortcutName = "record_replay";
                        ea.SetValue("row_name", column.Id);
                        ea.SetValue("replay", switcherRow != null && switcherRow.RowIndex == 0);
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {
                            ea.SetValue("dur_factor", 2.0);
                        }
                        Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(ea.ShortcutName, ea);
                    }
                }
            }
            else if (switcherBtn != null)
            {
                var column = switcherBtn.Tag as Column;
                var switcherRow = ControlsHelper.FindSpecificParent<UserControl>(switcherBtn) as IViewModelSwitcherRow;
                if (column != null && switcherRow != null)
                    TriggerSwitcherButtonShortcut(switcherRow, column, false);
            }
            if (e != null)
                e.Handled = true;
        }

        /// <summary>
        /// The source is switched only when the row has a named input set; IsOriginatingFromTake
        /// does not change the behaviour here.
        /// </summary>
        internal void TriggerSwitcherButtonShortcut(IViewModelSwitcherRow SwitcherRow, Column col, bool IsOriginatingFromTake)
        {
            if (col != null && SwitcherRow.RowNamedInput.IsNOTNullOrEmptyOrEmptySpace())
                m_ViewModel.TriggerSwitcherButton(col, false);
        }

        /// <summary>
        /// Toggles the row-i button for a switcher module id. An unknown id falls back to the
        /// "black" column, and an index beyond the row controls is ignored.
        /// </summary>
        private void UpdateSwitcherButtonUIByIndex(string Value, int i)
        {
            if (m_RowControls.Count() > i)
            {
                var switcherRow = (IUISwitcherRow)m_RowControls[i];
                var column = m_ColumnList.GetColumnByInternalSwitcherModuleId(Value);
                if (column == null)
                    column = m_ColumnList.GetColumnByName("black");
                UpdateSwitcherButtonToggle(switcherRow.GetSwitcherButtons(), column.ColumnIndex.ToString());
            }
        }

        /// <summary>
        /// Clears every progress bar and restores full "On" opacity on row 0, so the next T-bar
        /// drawing starts clean. It always returns null.
        /// </summary>
        private SwitcherButton ResetSwitcherButtons()
        {
            if (m_RowControls.Count() > 0)
            {
                var switcherRow = (IUISwitcherRow)m_RowControls[0];
                if (switcherRow != null)
                {
                    foreach (var switcherBtn in switcherRow.GetSwitcherButtons())
                    {
                        var progress = switcherBtn.Template.FindName("SwitcherButtonProgress", switcherBtn) as ProgressBar;
                        if (progress != null)
                        {
                            if (progress.Visibility != Visibility.Collapsed)
                                progress.Visibility = Visibility.Collapsed;
                            if (progress.Value != 0)
                                progress.Value = 0;
                        }
                        var onGrid = switcherBtn.Template.FindName("On", switcherBtn) as Grid;
                        if (onGrid != null && onGrid.Opacity != 1)
                            onGrid.Opacity = 1;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The button going off is the first checked button in row 0, and the button coming on is
        /// the one whose column matches incoming source B.
        /// </summary>
        private SwitcherButton GetSwitcherButtonComingOFF()
        {
            SwitcherButton comingOff = null;
            if (m_RowControls.Count() > 0)
            {
                var switcherRow = (IUISwitcherRow)m_RowControls[0];
                if (switcherRow != null)
                    comingOff = switcherRow.GetSwitcherButtons().FirstOrDefault(sb => sb.IsChecked.Value);
            }
            return comingOff;
        }

        private SwitcherButton GetSwitcherButtonComingON()
        {
            var Source = m_ViewModel.TheSwitcherPaneData.IncSimInpData.SourceBSource;
            SwitcherButton comingOn = null;
            if (m_RowControls.Count() > 0)
            {
                var switcherRow = (IUISwitcherRow)m_RowControls[0];
                if (switcherRow != null)
                    comingOn = switcherRow.GetSwitcherButtons().FirstOrDefault(sb => ((Column)sb.Tag).SwitcherModuleId.FastEquals(Source));
            }
            return comingOn;
        }

        private void SetVMCButtonVisualProperties(RowOptions_Control thisRow)
        {
        }

        /// <summary>
        /// In LiveSet mode with info loaded, passes the change to the view model (except during a
        /// tab change) and updates the source-count layout before redrawing the page. Outside
        /// LiveSet the source count is reset to the minimum. Either way a save is scheduled.
        /// </summary>
        private void LiveSet_InfoChanged(object sender, EventArgs e)
        {
            if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
            {
                if (m_ViewModel.TheSwitcherPaneData.LiveSet.First().Info != null)
                {
                    // Only a null event argument ends a T-bar take in progress; SetupMETab passes
                    // EventArgs.Empty, which does not.
                    if (e == null)
                        BackgroundDsk.TBar.IsTaking = false;
                    if (!SwitcherViewModel.IsMETabIndexChanging)
                        m_ViewModel.LiveSet_InfoChanged(sender, e);
                    if (SourcesCount == 2)
                    {
                        if (HasCrosspoints)
                            SetVMCButtonVisualProperties(_rowOptions1);
                        DisableSourceCandD();
                    }
                    else if (Versioning.MaxLivesetSources > 2 && SourcesCount == 3)
                    {
                        if (HasCrosspoints)
                            SetVMCButtonVisualProperties(_rowOptions1);
                        for (var index = 0; index < 4; index++)
                            ClearActiveIndicatiorSwitcherBtn(index);
                    }
                    else if (Versioning.MaxLivesetSources > 3 && SourcesCount == 4)
                    {
                        // Four sources hide the banks row, leaving a 2-pixel gap in crosspoint
                        // builds.
                        BanksRow.Height = new GridLength(HasCrosspoints ? 2 : 0);
                        if (HasCrosspoints)
                            SetVMCButtonVisualProperties(_rowOptions1);
                        for (var index = 0; index < 4; index++)
                            ClearActiveIndicatiorSwitcherBtn(index);
                        ClearActiveIndicatiorSwitcherBtn(2);
                        ClearActiveIndicatiorSwitcherBtn(3);
                    }
                    ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage, false);
                }
            }
            else
            {
                DisableSourceCandD();
                SourcesCount = SwitcherViewModel.MinLivesetSources;
            }
            if (!SwitcherViewModel.IsMETabIndexChanging)
                DeferSaveToPreset();
        }

        private void ModeChanged(object sender, EventArgs e)
        {
            UpdateMode();
        }

        /// <summary>
        /// Applies a configuration-mode change inside one outgoing-message batch while
        /// IsModeChanging is set, so deferred and direct saves are blocked until the mode,
        /// look-ahead preview and row options all match.
        /// </summary>
        private void UpdateMode()
        {
            SwitcherOutXmlMsg.BeginChanges();
            m_ViewModel.TheSwitcherPaneData.IsModeChanging = true;
            m_ViewModel.UpdateMode();
            m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview(false);
            if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
            {
                SetRowOptionsVisibility(true);
            }
            else
            {
                SetRowOptionsVisibility(false);
                DisableSourceCandD();
            }
            m_ViewModel.LockHiddenSourceCAndOrD();
            SwitcherOutXmlMsg.FinishChanges();
            DisableTakeAndTransitionWhileInEFFECTMode();
            m_ViewModel.TheSwitcherPaneData.IsModeChanging = false;
        }

        private void DisableSourceCandD()
        {
        }

        /// <summary>
        /// A nesting counter: each SuspendChanges needs one ResumeChanges, and the count never goes
        /// below zero even if resumes outnumber suspends.
        /// </summary>
        private void SuspendChanges()
        {
            _callingFromThisCode++;
        }

        private void ResumeChanges()
        {
            _callingFromThisCode--;
            if (_callingFromThisCode < 0)
                _callingFromThisCode = 0;
        }

        /// <summary>
        /// A mem_upload cache event turns the loading animation on and a value of 0 turns it off;
        /// any other value is ignored.
        /// </summary>
        private void Switcher_SwitcherEffectLoadedEvent(object sender, SwitcherEffectLoaded e)
        {
            if (e.eSC == Switcher.eSwitcherCache.mem_upload)
                SetSwitcherEffectAnimation(e, true);
            else if (e.eSC == 0)
                SetSwitcherEffectAnimation(e, false);
        }

        /// <summary>
        /// Marks every transition whose effect path matches the loaded effect, compared without
        /// case, as loading or loaded. That is the LiveSet entry in LiveSet mode, otherwise the
        /// background transition, plus every overlay keyer.
        /// </summary>
        private void SetSwitcherEffectAnimation(SwitcherEffectLoaded e, bool bAnimationON)
        {
            var strEffect = string.Empty;
            if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
            {
                var info = m_ViewModel.TheSwitcherPaneData.LiveSet.First().Info;
                if (info != null && info.FilePath.IsNOTNullOrEmptyOrEmptySpace() && info.FilePath.ToLower().Equals(e.strEFXPath.ToLower()))
                    m_ViewModel.TheSwitcherPaneData.LiveSet.First().LivesetLoaded(bAnimationON);
            }
            else
            {
                strEffect = BackgroundDsk.Transition.EffectPath;
                if (strEffect.IsNOTNullOrEmptyOrEmptySpace() && e.strEFXPath.ToLower().Equals(strEffect.ToLower()))
                    BackgroundDsk.Transition.IsLoading = bAnimationON;
            }
            OverlayDsks.ForEach(dsk =>
            {
                strEffect = dsk.Transition.EffectPath;
                if (strEffect.IsNOTNullOrEmptyOrEmptySpace() && e.strEFXPath.ToLower().Equals(strEffect.ToLower()))
                    dsk.Transition.IsLoading = bAnimationON;
            });
        }

        /// <summary>
        /// Saves any pending preset before the tab switch, with undo/redo aborted and
        /// IsMETabIndexChanging set. For "me_preview_index" with an int value, for example 0,
        /// SetupMETab(1) runs later on the dispatcher and clears both flags there; any other
        /// shortcut clears them at once.
        /// </summary>
        public void OnMEIndexChanged(object sender, ShortcutEventArgs e)
        {
            if (!e.ShortcutName.IsNOTNullOrEmptyOrEmptySpace() || e.Value == null)
                return;
            if (Switcher.bLoadedAllSwitcherPreset)
                SwitcherViewModel.AbortUndoRedo = true;
            SwitcherViewModel.IsMETabIndexChanging = true;
            if (Switcher.bFinishedLoading)
                Dispatcher.Invoke(() => ForcePresetSaveIfPending());
            if (e.ShortcutName.Equals("me_preview_index") && e.Value is int)
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (Switcher.bLoadedAllSwitcherPreset || !Switcher.bMETabOpenedFirstTime)
                        SetupMETab((int)e.Value + 1);
                    SwitcherViewModel.IsMETabIndexChanging = false;
                    SwitcherViewModel.AbortUndoRedo = false;
                }));
                return;
            }
            SwitcherViewModel.IsMETabIndexChanging = false;
            SwitcherViewModel.AbortUndoRedo = false;
        }

        /// <summary>
        /// Detaches everything from the current view model, then connects to the first view model
        /// in the list and reloads its session. iMEIndex only decides, with the list size, whether
        /// this happens at all.
        /// </summary>
        private void SetupMETab(int iMEIndex)
        {
            if (Switcher.bFinishedLoading)
                SwitcherOutXmlMsg.IgnMinXml();
            if (Switcher.ListOfTheSwitcherViewModels.Count() > 0 && iMEIndex <= Switcher.ListOfTheSwitcherViewModels.Count())
            {
                if (Switcher.bLoadedAllSwitcherPreset)
                {
                    m_ViewModel.TheSwitcherPaneData.CompActStatus = CompositionEventArgs.CompositionAction.None;
                    m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetStateWithNames = m_ViewModel.Composition.SaveCurrentPresetStateWithNames = null;
                    m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetState = m_ViewModel.Composition.SaveCurrentPresetState = null;
                    // Every subscription made by ConnectViewToViewModel and its setup calls is
                    // removed here, so reconnecting does not leave handlers attached twice.
                    m_ViewModel.MemPresetDockModel.MemPresetSaveRequest -= OnMemPresetSave;
                    m_ViewModel.MemPresetDockModel.MemPresetLoadRequest -= OnMemPresetLoad;
                    m_ViewModel.MemPresetDockModel.MemPresetImportFinished -= OnMemPresetLoad;
                    m_ViewModel.MemPresetDockModel.MemPresetRequestDefault -= OnMemPresetDefault;
                    m_ViewModel.TheSwitcherPaneData.Composition.CompBinItemUpdateRequestChanged -= CompBinItemUpdateRequestChanged;
                    m_ViewModel.TheSwitcherPaneData.Composition = null;
                    if (!m_ViewModel.TheSwitcherPaneData.IsExpressMode)
                        LiveSet_BKGD_Toggle_Control.Model.ModeChanged -= ModeChanged;
                    m_ViewModel.ForcePresetSaveChanged -= ViewModelForcePresetSaveChanged;
                    m_ViewModel.NotifyViewToSave -= ViewModelNotifyToSave;
                    m_ViewModel.UnLoadPreset -= ViewModelUnLoadPreset;
                    m_ShortCuts.RemoveFromStateChange(m_ViewModel.SwitcherName.ToString() + "_delegate", OnShortcutStateChanged);
                    m_ShortCuts.RemoveFromStateChange(m_ViewModel.ShortcutPrefix + "_delegate", OnShortcutStateChanged);
                    m_ShortCuts.RemoveFromStateChange(m_ViewModel.ShortcutPrefix + "_auto", OnShortcutStateChanged);
                    m_ShortCuts.RemoveFromStateChange(m_ViewModel.ShortcutPrefix + "_reversed_auto", OnShortcutStateChanged);
                    UnSubscribeToBKGDEvents();
                    FXViewClearShortCutsMacroLogging();
                    DsksEventUnSubsribeSetup();
                    m_ViewModel.TheSwitcherPaneData.SaveUIExtraInfo = null;
                    m_ViewModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged -= IncSimInpData_SimulatedInputDataChanged;
                    m_ViewModel.TheSwitcherPaneData.OutSimInpData.SimulatedInputDataChanged -= OutSimInpData_SimulatedInputDataChanged;
                    m_ViewModel.TheSwitcherPaneData.OutSimInpData.LookAheadPreview = null;
                    m_ViewModel.TheSwitcherPaneData.IncSimInpData.LookAheadPreview = null;
                }
                var switcherViewModel = Switcher.ListOfTheSwitcherViewModels[0];
                if (!IsMain)
                {
                    var isPreViz = switcherViewModel.SwitcherPaneType == eSwitcherPaneType.PreViz;
                    // A PreViz pane is named after its switcher with the first letter in upper
                    // case. Other panes become "V<index>SwitcherPane" with prefix "v<index>", for
                    // example "V2SwitcherPane" and "v2".
                    Name = isPreViz ? ControlsHelper.UppercaseFirstChar(switcherViewModel.SwitcherName.ToString()) : "V" + switcherViewModel.VirtualInputIndex.ToString() + "SwitcherPane";
                    ShortcutsManager.SetPrefix(this, isPreViz ? switcherViewModel.SwitcherName.ToString() : "v" + switcherViewModel.VirtualInputIndex.ToString());
                    ViewStateManager.SetName(this, isPreViz ? switcherViewModel.SwitcherName.ToString() : "v" + switcherViewModel.VirtualInputIndex.ToString());
                    VirtualInputIndex = switcherViewModel.VirtualInputIndex;
                }
                ConnectViewToViewModel(switcherViewModel);
                LoadSession(SwitcherViewModel.LoadSwitcherXml.FromTabChange);
                var virtualInputId = "v" + SwitInpNum.ToString();
                var simulatedInputNumber = m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber;
                // When this pane's virtual input is a real VirtualInput column, or its simulated
                // input is the PREVIZ column, ME follow is set to that input with the default fade
                // effect.
                if (m_ColumnList.GetColumnByInternalSwitcherModuleId(virtualInputId) != null && m_ColumnList.GetColumnByInternalSwitcherModuleId(virtualInputId).Type == ColumnType.VirtualInput ||
                    m_ColumnList.GetColumnBySwitcherInputNumber(simulatedInputNumber, SwitcherType.Simulated) != null && m_ColumnList.GetColumnBySwitcherInputNumber(simulatedInputNumber, SwitcherType.Simulated).Id.Equals("PREVIZ"))
                {
                    m_ViewModel.TheSwitcherPaneData.MEFollow.SourceASource = virtualInputId;
                    m_ViewModel.TheSwitcherPaneData.MEFollow.BCKDEffect = string.Empty;
                    m_ViewModel.TheSwitcherPaneData.MEFollow.BCKDDefaultEffect = "fade";
                }
                // Runs the LiveSet info logic with empty arguments so the source-count layout
                // matches the newly connected view model.
                LiveSet_InfoChanged(null, EventArgs.Empty);
            }
            if (!Switcher.bMETabOpenedFirstTime)
                Switcher.bMETabOpenedFirstTime = true;
            if (Switcher.bFinishedLoading)
                SwitcherOutXmlMsg.StartMinXml();
        }

        /// <summary>
        /// Opening keyer positioning while its T-bar is at 0 forces that keyer into the look-ahead
        /// preview, and on one product type also opens the joystick popup. A keyer already on air
        /// is left alone.
        /// </summary>
        private void DSK_PositioningOpened(object sender, EventArgs e)
        {
            var layerPrefix = ((DskModel)sender).LayerPrefix.ToString();
            var layerIndex = ((DskModel)sender).LayerIndex;
            if (m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(layerIndex) != 0)
                return;
            m_ViewModel.ForcedDSKIndex = layerIndex;
            SwitcherOutXmlMsg.BeginChanges();
            m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview4DskKey(layerPrefix, layerIndex, true, false, false);
            SwitcherOutXmlMsg.FinishChanges();
            if (Access.ProductType() == ProductType.ControlSurface)
                m_ShortCuts.TriggerShortcut("tcs_joystick_delegate_popup", new ShortcutEventArgs() { SenderName = "ComingFromUI", Value = true });
        }

        /// <summary>
        /// Closing positioning undoes the forced preview unless the keyer is among the selected
        /// delegates, then closes the popup where used and resets ForcedDSKIndex to -1.
        /// </summary>
        private void DSK_PositioningClosed(object sender, EventArgs e)
        {
            var selectedDelegates = m_ViewModel.GetPipedSelectedDelegates();
            var layerPrefix = ((DskModel)sender).LayerPrefix.ToString();
            var layerIndex = ((DskModel)sender).LayerIndex;
            if (selectedDelegates.Contains(layerPrefix))
                return;
            SwitcherOutXmlMsg.BeginChanges();
            m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview4DskKey(layerPrefix, layerIndex, false, m_ViewModel.ForcedDSKIndex != -1, false);
            SwitcherOutXmlMsg.FinishChanges();
            if (Access.ProductType() == ProductType.ControlSurface)
                m_ShortCuts.TriggerShortcut("tcs_joystick_delegate_popup", new ShortcutEventArgs() { SenderName = "ComingFromUI", Value = false });
            m_ViewModel.ForcedDSKIndex = -1;
        }
        #endregion Switcher Buttons

        #region Keyboard Function Overrides

        #region Private Properties and Fields (Keyboard Functionality)

        /// <summary>
        /// Keyboard input simulator from the WindowsInput library, created with each pane.
        /// </summary>
        private WindowsInput.InputSimulator m_InputSimulator = new WindowsInput.InputSimulator();
        private bool _isChangesLocked => _callingFromThisCode > 0;
        #endregion //Private Properties (Keyboard Functionality)

        #region Native Methods. [DllImport(...)]

        /// <summary>
        /// Win32 GetKeyboardState fills a 256-byte array with one entry per virtual-key code; bit
        /// 0x80 of an entry is set while that key is down.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetKeyboardState", SetLastError = true)]
        private static extern bool NativeGetKeyboardState([Out] byte[] keyStates);

        #endregion //Native Methods. [DllImport(...)]

        #region Private Methods

        /// <summary>
        /// Checks the buffer before the native call: a null buffer or any length other than 256
        /// throws.
        /// </summary>
        private static bool GetKeyboardState(byte[] keyStates)
        {
            if (keyStates == null)
            {
                throw new ArgumentNullException("keyState");
            }
            if (keyStates.Length != 256)
            {
                throw new ArgumentException("The buffer must be 256 bytes long.", "keyState");
            }
            return NativeGetKeyboardState(keyStates);
        }

        /// <summary>
        /// Errors are swallowed, so callers always get a 256-byte array, all zeros if the call
        /// failed.
        /// </summary>
        private static byte[] GetKeyboardState()
        {
            var rtnVal = new byte[256];
            try
            {
                if (!GetKeyboardState(rtnVal))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            catch
            {
                //do nothing
            }
            return rtnVal;
        }

        /// <summary>
        /// Reports whether any key other than Shift, Ctrl, Alt and Pause is held, and gives false
        /// on any error.
        /// </summary>
        private static bool AnyKeyPressed()
        {
            bool rtnVal = false;
            try
            {
                List<byte> modifiers = GetKeyboardState().ToList();
                // Removing from the highest index down keeps the lower indexes pointing at the
                // intended keys; removing the low entries first would shift every later key down
                // one place.
                modifiers.RemoveAt(0xA3); // Right Control Key
                modifiers.RemoveAt(0xA2); // Left Control Key
                modifiers.RemoveAt(0xA1); // Right Shift
                modifiers.RemoveAt(0xA0); // Left Shift
                modifiers.RemoveAt(0x13); // Break key (Pause)
                modifiers.RemoveAt(0x12); // Alt Key
                modifiers.RemoveAt(0x11); // Ctrl Key
                modifiers.RemoveAt(0x10); // Shift Key

                // Skip(8) drops the first eight entries, virtual-key codes 0 to 7, which include
                // the mouse-button codes, so only keyboard keys are counted.
                rtnVal = modifiers.Skip(8).Any(state => ((state & 0x80) != 0));
            }
            catch
            {
                //do nothing
            }

            return rtnVal;
        }
        #endregion //Private Methods

        #endregion Keyboard Function Overrides
    }
}
