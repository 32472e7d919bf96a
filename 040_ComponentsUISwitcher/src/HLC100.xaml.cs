/*
 * Drives a single-row WPF switcher pane. It binds to the first SwitcherViewModel and builds one
 * SwitcherButton per column of the first cached page. It mirrors incoming simulated-input data
 * (sources, background/DSK/FTB T-bar positions and speeds) onto button check state, fade opacity
 * and progress bars. Setup runs in a fixed order: InitSwitcherPaneView fills m_RowControls before
 * ConnectViewToViewModel indexes m_RowControls[0], and the Initialized and Loaded handlers then
 * wire banks, aux buttons and the deferred save action and load the session. State changes funnel
 * into DeferSaveToPreset, which waits behind loading and tab-change flags and writes through
 * SaveToSessionAndMaybeToMemPreset under m_PresetLock. An ME tab change flushes any pending save,
 * detaches the old view model and reconnects through SetupMETab.
 */
using FrameWork.Versions.Base.CLR;
using Framework.UI;
using Framework.UI.Localization;
using Components.UI.Controls;
using Components.UI.CG;
using Components.UI.VideoControls.PresetDock;
using Components.UI.VideoControls.Interfaces;
using Framework.UI.Video.Switcher.Thumbnail;
using Thumbnail = Framework.UI.Video.Switcher.Thumbnail.Thumbnail;
using Components.UI.Services.Views;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Switcher.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using WindowsInput;
using WindowsInput.Native;
using Components.UI.VideoControls;
using Components.UI.Controls.Utilities;
using Modules2.Replay.WPF;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;

namespace Components.UI.Switcher
{
	/// <summary>
	/// HLC100.xaml 的互動邏輯
	/// </summary>
	public sealed partial class HLC100 : BaseSwitcherPaneView, ISwitcherView, ISwitcherPaneShortCuts, IVirtualInput, ISwticherViewPane
   {
      #region Dependency Properties
      #region Public Properties
      /// <summary>
      /// Shared default brush for the four row-foreground attached properties. The static
      /// constructor freezes it, so one instance can serve as the metadata default for every pane
      /// and can be read from any thread.
      /// </summary>
      private static Brush _defaultRowForeground = (Brush)( new BrushConverter().ConvertFromString("#FF500000"));
      /// <summary>
      /// The four row foregrounds are read back from this pane in SwitcherPaneViewSetup and pushed
      /// onto the row controls by position. With only one row control built here, only the row A
      /// brush reaches a control.
      /// </summary>
      public static readonly DependencyProperty RowAForegroundProperty = DependencyProperty.RegisterAttached("RowAForeground", typeof(Brush), typeof(HLC100), new UIPropertyMetadata(_defaultRowForeground));
      public static readonly DependencyProperty RowBForegroundProperty = DependencyProperty.RegisterAttached("RowBForeground", typeof(Brush), typeof(HLC100), new UIPropertyMetadata(_defaultRowForeground));
      public static readonly DependencyProperty RowCForegroundProperty = DependencyProperty.RegisterAttached("RowCForeground", typeof(Brush), typeof(HLC100), new UIPropertyMetadata(_defaultRowForeground));
      public static readonly DependencyProperty RowDForegroundProperty = DependencyProperty.RegisterAttached("RowDForeground", typeof(Brush), typeof(HLC100), new UIPropertyMetadata(_defaultRowForeground));

      /// <summary>
      /// The default is a flag combination of Dsk and LiveSet, read and written through the
      /// AllowedConfigurationModes wrapper property.
      /// </summary>
      public static readonly DependencyProperty AllowedConfigurationModesProperty = DependencyProperty.Register("AllowedConfigurationModes", typeof( SwitcherConfigurationMode), typeof( HLC100), new PropertyMetadata(( SwitcherConfigurationMode.Dsk |  SwitcherConfigurationMode.LiveSet)));

      public static readonly DependencyProperty SwitcherPaneTypeProperty = DependencyProperty.RegisterAttached("SwitcherPaneType", typeof(eSwitcherPaneType), typeof(HLC100), new UIPropertyMetadata(eSwitcherPaneType.SwitcherMain));
      public static readonly DependencyProperty SwitcherNameProperty = DependencyProperty.RegisterAttached("SwitcherName", typeof(eLayerPrefix), typeof(HLC100), new UIPropertyMetadata(eLayerPrefix.ME_1));// only gets set by main tabs, not by previz

      /// <summary>
      /// Written by SetupMETab for non-main panes from the newly connected view model's
      /// VirtualInputIndex.
      /// </summary>
      public static readonly DependencyProperty VirtualInputIndexProperty = DependencyProperty.Register("VirtualInputIndex", typeof(Int32), typeof(HLC100), new PropertyMetadata(0));
      public static readonly DependencyProperty TBarLightingProperty = DependencyProperty.Register("TBarLighting", typeof(Brush), typeof(HLC100), new UIPropertyMetadata());
      public static readonly DependencyProperty TBarLightingTransProperty = DependencyProperty.Register("TBarLightingTrans", typeof(Brush), typeof(HLC100), new UIPropertyMetadata());

      /// <summary>
      /// The default comp bin column and row counts are taken from the SwitcherViewModel statics
      /// when HLC100's static fields initialise; later changes to those statics do not change the
      /// registered default.
      /// </summary>
      public static readonly DependencyProperty CompBinNumColProperty = DependencyProperty.Register("CompBinNumCol", typeof(Int32), typeof(HLC100), new UIPropertyMetadata(SwitcherViewModel.iCompBinNumColumns));
      public static readonly DependencyProperty CompBinNumRowProperty = DependencyProperty.Register("CompBinNumRow", typeof(Int32), typeof(HLC100), new UIPropertyMetadata(SwitcherViewModel.iCompBinNumRows));
      #endregion
      #endregion
      #region Properties

      public static readonly double SwitcherButtonMaxWidth;

      public const int MaximumMainSources = 2;//these are in the rows...
      public const int MaximumVirtualInputSources = 4;//these are in the virtual input rows...
      public const int NumRows = 4;//the rows for the switcher itself...

      /// <summary>
      /// Output source that "mix2_output_source" is reset to. Both mix2 handlers skip a value equal
      /// to this text (ordinal, case-sensitive), so resetting the output through the X action does
      /// not re-enter ProcessSwitcherAuxBtn.
      /// </summary>
      private string _defaultOutputSource = "Program";

      /// <summary>
      /// SetupMETab dereferences this field's Model only when the outgoing view model is not in
      /// express mode.
      /// </summary>
      public LiveSet_DSK_Toggle_Control LiveSet_BKGD_Toggle_Control;
      /// <summary>
      /// Assigned from the XAML element TheRockerDSK in BKGDSetup and given the first DSK of the
      /// pane data (the background DSK) as its Model.
      /// </summary>
      public RockerDsk RockerDsk;

      #region Interface Elements
      /// <summary>
      /// Backing field for TitleEditOwner. The property setter forwards each new value to
      /// Titles_Control, and DSKsSetup passes the current value again when it wires that control.
      /// </summary>
      private ITitleEditOwner _titleEditOwner;

      private Components.UI.Services.Services.ShortcutsService shortcutsService = new Components.UI.Services.Services.ShortcutsService(Components.UI.Shortcuts.Shortcuts.GetShortcuts());

      /// <summary>
      /// Raw text of the crosspoint-output setting, shared by all panes; the Initialized handler
      /// turns it into HasCrosspoints.
      /// </summary>
      private static string numCrosspointOutsStr;

      /// <summary>
      /// Set while BinCombo_SelectionChanged resets SelectedIndex to -1, so the selection change
      /// raised by that reset does not load a comp bin.
      /// </summary>
      private bool ignBimboSel;

      /// <summary>
      /// Preset chosen by the last OnSelectMemPresetShortcut call. The delayed thumbnail task there
      /// reads this field when it runs, not when it is scheduled.
      /// </summary>
      private MemPreset _currentMemPreset;


      // LookAheadPreview data...          
      private int[] _overlayDirections = new int[5];
      private List<string> _listOfLookAheadIngorePosition = new List<string>() { "source", "position", "speed" };
      #endregion

      #region private Members
      /// <summary>
      /// Serialises SaveToSessionAndMaybeToMemPreset, so a deferred save and a forced direct save
      /// cannot build and write the session XML at the same time.
      /// </summary>
      private object m_PresetLock = new object();

      /// <summary>
      /// Built lazily by IVirtualInput.InputSources. It stays null until a view model exists and
      /// color groups are enabled; after that it is built once and reused.
      /// </summary>
      private IInputSource[] _inputSources;
      private Pair<bool, string> _newPreset = new Pair<bool, string>(false, String.Empty);

      /// <summary>
      /// One-shot guards for the Initialized and Loaded handlers. WPF can raise Loaded again when
      /// the element re-enters the visual tree, and these keep setup and handler wiring from
      /// running twice.
      /// </summary>
      private bool m_Initialized = false;
      private bool m_Loaded = false;

      private List<string> _grabTBarList = new List<string>();
      /// <summary>
      /// Snapshot of the incoming background, DSK1, DSK2 and FTB T-bar positions, taken by
      /// Tbar_MouseDown at the moment the bar is pressed.
      /// </summary>
      private double _bkgdTemp = 0d;
      private double _dsk1Temp = 0d;
      private double _dsk2Temp = 0d;
      private double _ftbTemp = 0d;
      private Dictionary<string, double> _tbarlist = new Dictionary<string, double>();

      /// <summary>
      /// Nesting counter behind _isChangesLocked. SuspendChanges raises it and ResumeChanges lowers
      /// it, clamping at zero.
      /// </summary>
      private int _callingFromThisCode = 0;

      private Dictionary<ContextMenu, bool> _alreadySetFrmBfrs = new Dictionary<ContextMenu, bool>();
      Dictionary<int,List<ItemsControl>> _listOfItmsCntrlFrmBfr = new Dictionary<int, List<ItemsControl>>();

      private List<int> _registeredMEs = null;

      private Dictionary<int, SwitcherButton> SwitcherBtnBanks = new Dictionary<int, SwitcherButton>(4);
      List<int> _listOfSelPreVizMAMEs = new List<int>(9);
      private InputSimulator m_InputSimulator = new InputSimulator();
      private List<string> ListOfShrtCuts4MacroLogging = new List<string>();

      /// <summary>
      /// Set when the session handler raises SaveForExit; from then on
      /// SaveToSessionAndMaybeToMemPreset returns without saving.
      /// </summary>
      private bool m_Exiting;
      /// <summary>
      /// Created in SwitcherPaneViewSetup on the Loaded event and null before that.
      /// DeferSaveToPreset checks for null, so save requests made before Load are dropped rather
      /// than queued.
      /// </summary>
      private DeferredAction m_DeferSaveToPresetAction = null;
      /// <summary>
      /// For PreViz panes the saved session is re-parsed from its text into this static field, so
      /// it holds an independent XML tree shared by every HLC100 instance.
      /// </summary>
      private static XElement _fXTransPreviewSimInp = null;

      /// <summary>
      /// Flash indicators swapped by BkgdHasTaken; it touches them only when both are non-null and
      /// the first DSK is delegated.
      /// </summary>
      private Border _borderON;
      private Border _borderOFF;

      /// <summary>
      /// Built in the Initialized handler. It fires the FTB reverse-auto shortcut when either Shift
      /// key is down, and the FTB auto shortcut otherwise.
      /// </summary>
      private Action FTBAction = null;
      /// <summary>
      /// Last PulseButton that triggered FTB through FTBBtnAction, recorded only in the path where
      /// CompWithKeys is off.
      /// </summary>
      private PulseButton FTBpulseBtn = null;
      /// <summary>
      /// Take behaviour built in the Initialized handler: with Ctrl held it runs FTBAction instead
      /// and returns; otherwise it fires "&lt;prefix&gt;_take" tagged with sender "ui.switcher" and
      /// then pulses BkgdHasTaken.
      /// </summary>
      private Action _takeAction = null;
      internal static int PrevizSentFrom=-1;
      private Window theRoot = null;
      /// <summary>
      /// Crosspoint pane found by the name "CpPane1" in the parent window's logical tree on Load.
      /// The bank Checked handlers copy the bank number into it only when it was found.
      /// </summary>
      private CrosspointPane CpPane = null;
      /// <summary>
      /// Aux output markers collected from Aux_Button_UniformGrid right after InitializeComponent.
      /// Their order matches the switcher buttons' Index, which is how the Alt-click and aux logic
      /// pair a button with its marker.
      /// </summary>
      private List<OnyxButton> _listOfAuxButtons = new List<OnyxButton>();
      /// <summary>
      /// Pending undo for the currently shown aux marker. SetMix2Output2Program runs it at most
      /// once and then clears it.
      /// </summary>
      private Action _actionAuxXButton;

      #endregion
      #endregion

      /// <summary>
      /// Freezing the shared default brush makes it immutable, so WPF can share it as a property
      /// default without per-instance copies or cross-thread access errors.
      /// </summary>
      static HLC100()
      {
         _defaultRowForeground.Freeze();
      }

      /// <summary>
      /// IsMain and the view type are set before InitializeComponent, and the
      /// FinishedProcessingMsgs subscription is made before the view models are connected. If the
      /// switcher view models do not exist yet, InitSwitcherPaneView waits for the
      /// SwitcherViewModelsCreated event instead of running now.
      /// </summary>
      public HLC100() :base()
      {
         IsMain = true;
         TheSwitcherViewType = SwitcherViewType.HLC100;

         Switcher.FinishedProcessingMsgs += FinishedProcessingIncXml;
 
         InitializeComponent();
         // Must follow InitializeComponent, because the uniform grid and its OnyxButton children
         // are created by it.
         _listOfAuxButtons = new List<OnyxButton>(Aux_Button_UniformGrid.Children.OfType<OnyxButton>());
         FrameWork.Versions.CLR.Access.ProductType();
         if (!Switcher.IsSwitcherViewModelsCreated)
         {
            Switcher.SwitcherViewModelsCreated += new EventHandler(Switcher_SwitcherViewModelsCreated);
         }
         else 
         {          
            InitSwitcherPaneView();          
         }
      }

      private void Switcher_SwitcherViewModelsCreated(object sender, EventArgs e)
      {
         InitSwitcherPaneView();
      }
      #region Initialization
      /// <summary>
      /// Connects the pane to the first switcher view model and forces express mode with a single
      /// row. The order matters: shortcuts, router and column listeners are attached first,
      /// SwitcherButtonSetup then creates the row control in m_RowControls, and only after that can
      /// ConnectViewToViewModel map m_RowControls[0] to the view model's first row.
      /// </summary>
      private void InitSwitcherPaneView()
      {
         // First() throws InvalidOperationException on an empty list; the null check only covers a
         // null first entry.
         SwitcherViewModel svm = Switcher.ListOfTheSwitcherViewModels.First();
         if(svm == null) {
			   return;
         }

         m_ViewModel = svm;
         IsMain = svm.IsMain;
         svm.TheSwitcherPaneData.IsExpressMode = true;
         // The chained assignment sets both the pane data's MaxNumRows and the local m_NumRows to
         // 1, so the row loops in SwitcherButtonSetup and RowOptionBindings run exactly once.
         m_NumRows = svm.TheSwitcherPaneData.MaxNumRows = 1;
         m_ColumnList = Switcher.TheColumnList;                 


         m_ShortCuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
         
         _registeredMEs = new List<int> { };

         // Only three of the positional arguments are non-null: the button row UniRowA, its label
         // sub-row UniRowAsub and the options control RowOptions1. The base class receives a
         // one-row layout.
         SetupAbstractBase(
            svm,
            null,
            null,
            null,
            null,
            null,
            UniRowA,
            null,
            null,
            null,
            UniRowAsub,
            null,
            null,
            null,
            RowOptions1,
            null,
            null,
            null,
            null,
            null,
            null,
            null);
         AttachToShortcuts();
         AttachToStates();


         SetupTheRouter();

         // Every column's PropertyChanged requests a deferred save, but only once
         // Switcher.bFinishedLoading is set, so column edits made while loading do not schedule
         // saves.
         m_ColumnList.ForEach((col) => col.PropertyChanged += (s, e) => { if (Switcher.bFinishedLoading) DeferSaveToPreset(); });

         m_ShortCuts.AttachToShortcut("copy_main_to_previz", OnCopyMAME2PreViz);
         m_ShortCuts.AttachToShortcut("copy_previz_to_main", OnCopyPreViz2MAME);

         SwitcherButtonSetup();

         ConnectViewToViewModel(m_ViewModel);
         // The static String.Equals accepts null, so a missing setting keeps the docks visible.
         // Only "false" in any letter case (for example "FALSE") collapses the three dock elements
         // and removes the switcher area's margin.
         if (String.Equals(FrameWork.Versions.CLR.Access.Setting("/features/preset_docks"),"false", StringComparison.OrdinalIgnoreCase))
         {
            ThePresetDockGrid.Visibility = Visibility.Collapsed;            
            PresetDock_Slideout.Visibility = Visibility.Collapsed;
            PresetDock_Slideout_02.Visibility = Visibility.Collapsed;            
            Main_Switcher_Area.Margin = new Thickness(0);
         }
         
         // Lets SaveToSessionAndMaybeToMemPreset stop writing once the application has begun its
         // exit save.
         Components.UI.Config.SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
         
      }

      /// <summary>
      /// Runs once and never in the designer. For main panes the bank toggles are shown except on
      /// HD4 products, and each Checked handler selects the switcher bank unless
      /// Switcher.IgnoreBanks is set, then mirrors the bank into the crosspoint pane when one was
      /// found.
      /// </summary>
      private void TheSwitcherPane_Initialized(object sender, EventArgs e)
      {
         if (DesignerProperties.GetIsInDesignMode(this)) return;
         if (m_Initialized) return;
         m_Initialized = true;
         
         if (IsMain)
         {
            bool isHD4 = FrameWork.Versions.CLR.Access.ProductType() == ProductType.PRODUCT_HD4;
            banks.Visibility = isHD4 ? Visibility.Collapsed : Visibility.Visible;

            Bank1 = bank1;
            bank1.Checked += (s, ee) => { if(!Switcher.IgnoreBanks) Switcher.TriggerSwitcherBank(0); if (CpPane != null) CpPane.CpCurrentBank = 0; };

            Bank2 = bank2;
            bank2.Checked += (s, ee) => { if(!Switcher.IgnoreBanks) Switcher.TriggerSwitcherBank(1); if (CpPane != null) CpPane.CpCurrentBank = 1; };

            Bank3 = bank3;
            bank3.Checked += (s, ee) => { if(!Switcher.IgnoreBanks) Switcher.TriggerSwitcherBank(2); if (CpPane != null) CpPane.CpCurrentBank = 2; };

            // Marking the press as handled when the bank is already checked stops the toggle from
            // unchecking itself, so a bank can only be left by checking another one.
            bank1.PreviewMouseLeftButtonDown += (s, ee) => { if (bank1.IsChecked.Value) { ee.Handled = true; } };
            bank2.PreviewMouseLeftButtonDown += (s, ee) => { if (bank2.IsChecked.Value) { ee.Handled = true; } };
            bank3.PreviewMouseLeftButtonDown += (s, ee) => { if (bank3.IsChecked.Value) { ee.Handled = true; } };
         }

         // An empty or whitespace setting leaves HasCrosspoints untouched. Otherwise TryParse
         // leaves numOuts at 0 for text it cannot parse, so "8" gives true while "0" or "abc"
         // gives false.
         numCrosspointOutsStr = FrameWork.Versions.CLR.Access.Setting("/product/num_crosspoint_outputs");
         if (numCrosspointOutsStr.IsNOTNullOrEmptyOrEmptySpace())
         {
            int numOuts = 0;
            Int32.TryParse(numCrosspointOutsStr, out  numOuts);
            HasCrosspoints = (numOuts > 0);
         }
         FTBAction = () =>
         {
            if (m_ViewModel != null && m_ShortCuts != null)
            {
               bool shiftDwn = (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightShift));
               m_ShortCuts.TriggerShortcut(shiftDwn ? m_ViewModel.TheSwitcherPaneData.FTBAutoReverse : m_ViewModel.TheSwitcherPaneData.FTBAuto);
            }
         };
         _takeAction = new Action(() =>
         {
            if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
            {
               FTBAction();
               return;
            }
            m_ShortCuts.TriggerShortcut(ShortcutPrefix + "_take", new ShortcutEventArgs() { SenderName = "ui.switcher" });
            BkgdHasTaken();
         });
         // Bank visibility is adjusted only when banks are shown, the page count is not 1 and
         // SourcesCount is at most 2. Two pages show bank1 and bank2 and collapse bank3; three or
         // four pages show all three; any other page count keeps the visibility set in XAML.
         if (banks.Visibility == Visibility.Visible && Switcher.NumberOfPages !=1 && SourcesCount <= 2)
         {
            if (Switcher.NumberOfPages == 2) {
               bank1.Visibility = bank2.Visibility = Visibility.Visible;
               bank3.Visibility = Visibility.Collapsed;
            }
            else if (Switcher.NumberOfPages == 3) {
               bank1.Visibility = bank2.Visibility = Visibility.Visible;
               bank3.Visibility = Visibility.Visible;
            }
            else if (Switcher.NumberOfPages == 4) {
               bank1.Visibility = bank2.Visibility = Visibility.Visible;
               bank3.Visibility = Visibility.Visible;
            }
         }
      }
      /// <summary>
      /// Puts each row control in grid column 1 and binds RowsColumn's MaxWidth and MinWidth to the
      /// first row control, so the column tracks that row's limits. Row labels become PgmAllCaps
      /// for index 0 and PrevAllCaps after it on main panes, or letters from 'A' upward elsewhere
      /// (index 0 gives "A").
      /// </summary>
      private void RowOptionBindings()
      {
         for (int i = 0; i < m_NumRows; i++)
         {
            Grid.SetColumn(m_RowControls[i], 1);
         }

         if (m_RowControls.Count > 0)
         {
            Binding b = new Binding("MaxWidth");
            b.Source = m_RowControls[0];
            RowsColumn.SetBinding(ColumnDefinition.MaxWidthProperty, b);

            b = new Binding("MinWidth");
            b.Source = m_RowControls[0];
            RowsColumn.SetBinding(ColumnDefinition.MinWidthProperty, b);
         }

         for (int ii = 0; ii < AllRowOptions.Count(); ii++)
         {
            AllRowOptions[ii].RowLabel = IsMain ? ((ii == 0) ? LocalizedString.GetStringResource("PgmAllCaps") : LocalizedString.GetStringResource("PrevAllCaps")) : ((char)('A' + ii)).ToString();
         }
      }

      /// <summary>
      /// "mix2_output_source" is attached both here as a shortcut and in AttachToStates as a state
      /// change. The shortcut path always reaches ProcessSwitcherAuxBtn, while the state path does
      /// so only before all presets are loaded.
      /// </summary>
      private void AttachToShortcuts()
      {
         m_ShortCuts.AttachToShortcut("cs_shift_changed", OnShortcutCSSHIFTChanged);
         m_ShortCuts.AttachToShortcut("cs_ctrl_changed", OnShortcutCSCTRLChanged);
         m_ShortCuts.AttachToShortcut("mix2_output_source", OnShortcutOutput2Changed);

      }
      private void AttachToStates()
      {
         m_ShortCuts.AttachToStateChange("mix2_output_source", OnShortcutOutput2StateChanged);
      }

      /// <summary>
      /// Runs once and not in the designer. m_Loaded is set before the view model check, so a pane
      /// loaded without a view model does not retry on a later Loaded event.
      /// </summary>
      private void TheSwitcherPane_Loaded(object sender, RoutedEventArgs e)
      {         
         if (DesignerProperties.GetIsInDesignMode(this)) return;
         if (m_Loaded) return;
         m_Loaded = true;

         if (m_ViewModel == null) {
			   return;
         }      
         // A non-main pane loaded before any ME tab has been opened skips the session load here;
         // SetupMETab loads it later through the tab change.
         bool previewN = false;
         if (IsMain == false) 
         {
            // We are in a Pre-viz tab, which has to be initialized before Main
            if (!Switcher.bMETabOpenedFirstTime)
               previewN = true;
         }

         // Each X button is a named part inside its aux button's template; when that lookup
         // returns null, the aux button gets no X click handler.
         _listOfAuxButtons.ForEach((auxBtn) =>
         {
            OnyxButton X_Button = (auxBtn).Template.FindName("X_Button", auxBtn) as OnyxButton;
            if (X_Button != null)
            {
               X_Button.Click += new RoutedEventHandler(X_Btn_Click);
            }
         });

         // Runs before LoadSession, so the effect-loaded subscription, row brushes and the
         // deferred save action are in place by the time the session state is applied.
         SwitcherPaneViewSetup();
         if(!previewN)
            this.LoadSession(SwitcherViewModel.LoadSwitcherXml.FromTCStart);

         Preset_Dock.DockOpenChanged += new EventHandler(Preset_Dock_DockOpening);

         // FindLogicalNode returns null when no element named "CpPane1" exists, leaving CpPane
         // null; the bank handlers test for that.
         theRoot = ControlsHelper.GetParentWindow(this);
         CpPane = (CrosspointPane)LogicalTreeHelper.FindLogicalNode(theRoot, "CpPane1");

      }

      /// <summary>
      /// Must run on Load because the row foreground values come from bindings and styles that are
      /// only resolved by then. It also creates the deferred save action, which is what enables
      /// DeferSaveToPreset.
      /// </summary>
      private void SwitcherPaneViewSetup()
      {
         // must run on Load event since bindings must be established...
         Switcher.SwitcherEffectLoadedEvent += Switcher_SwitcherEffectLoadedEvent;

         Brush[] rowForeGroundBrush = { GetRowAForeground(this), GetRowBForeground(this), GetRowCForeground(this), GetRowDForeground(this) };

         // Math.Min bounds the loop by both the four brushes and the number of row controls; with
         // the single row built here only row A's brush is applied.
         for (int index = 0; index < Math.Min(rowForeGroundBrush.Count(), m_RowControls.Count()); index++)
         {
            ((UserControl)m_RowControls[index]).Foreground = rowForeGroundBrush[index];
         }

         // The deferred action saves the view model session as a non-new preset. DeferSaveToPreset
         // schedules it 3000 ms out, and ForcePresetSaveIfPending cancels it before saving
         // directly.
         m_DeferSaveToPresetAction = DeferredAction.Create (() => m_ViewModel.SaveSession (SwitcherViewModel.IsNewPreset.No));

         Preset_Dock.Visibility = Visibility.Visible;
         Tab_Background_new.Visibility = Visibility.Visible;
         // The right-click hit-test menu on the main grid is wired on every product except HD2K.
         if (FrameWork.Versions.CLR.Access.ProductType() != ProductType.PRODUCT_HD2K) {
            MainGrid.MouseRightButtonDown += new MouseButtonEventHandler(OnMainGridMouseRightButtonDown);
         }
      }

      /// <summary>
      /// After a batch of incoming switcher XML has been processed, the outgoing PreLoad flag is
      /// cleared once. The change is wrapped in BeginChanges and FinishChangesSilently so it is
      /// committed through the silent finish rather than a normal FinishChanges.
      /// </summary>
      private void FinishedProcessingIncXml(object sender, FinishedProcessingMsgsEventArgs e)
      {
         if (e.Direction == ProcessSourceChanges.xml_direction.Incoming)
         {
            if ((m_ViewModel != null) && m_ViewModel.TheSwitcherPaneData.OutSimInpData.PreLoad)
            {
               SwitcherOutXmlMsg.BeginChanges();
               m_ViewModel.TheSwitcherPaneData.OutSimInpData.PreLoad = false;
               SwitcherOutXmlMsg.FinishChangesSilently();
            }            
         }
      }
      #endregion
      #region Switcher Buttons Setup
      /// <summary>
      /// Resets the current page to Page1 and caches each page's column list in RowPageButtons,
      /// skipping pages already cached and pages with a null list. It then builds one
      /// SwitcherButton per column of key 0 into row A, with an empty label in the matching column
      /// of the sub-row.
      /// </summary>
      private void SwitcherButtonSetup()
      {
         Switcher.SwitcherBtnCurrentPage = Switcher.SwitBtnPage.Page1;
         SwitcherButtonRow[] switcherRows = { UniRowA };
         Grid[] switcherSubRows = { UniRowAsub };

         foreach (Switcher.SwitBtnPage page in Enum.GetValues(typeof(Switcher.SwitBtnPage)))
         {
            if (!RowPageButtons.ContainsKey((int)page))
            {
               List<Column> pageColumns = m_ColumnList.GetSwitcherBtnColumnListForPage(page, true);
               if (pageColumns != null)
               {
                  RowPageButtons.Add((int)page, pageColumns);
               }
            }
         }

         // The indexer throws KeyNotFoundException if key 0 was never added, which happens when
         // its page column list came back null.
         List<Column> columns = RowPageButtons[0];
         // Fewer than 24 columns caps the side margins at 159 and 180, which keeps a narrow row
         // from being stretched by wide margins.
         if (columns.Count < 24)
         {
            LeftMargin.MaxWidth = 159d;
            RightMargin.MaxWidth = 180d;
         }

         // The one-element switcherRows and switcherSubRows arrays are indexed by i, so m_NumRows
         // must stay at 1 here.
         for (int i = 0; i < m_NumRows; i++)
         {
            SwitcherButtonRow row = switcherRows[i];
            Grid subRow = switcherSubRows[i];

            // Each column is paired with its position; that position becomes the button's Index,
            // its grid column and its label column, and it also pairs the button with the aux
            // marker of the same index.
            foreach (var item in columns.Select((x, ii) => new { Value = x, Index = ii }))
            {
               SwitcherButton btn = new SwitcherButton()
               {
                  Name = item.Value.Id,
                  InternalName = item.Value.Id,
                  DefaultLongName = item.Value.CustomLongName,
                  DefaultShortName = item.Value.CustomShortName,
                  Type = item.Value.Type,
                  SwitcherNum = item.Value.ColumnIndex,
                  Index = item.Index
               };
               // A resource reference rather than a fixed brush, so the background follows the
               // resource if it changes at run time.
               btn.SetResourceReference(Control.BackgroundProperty, "OnyxButtonOffBrush");

               // With crosspoints, the template part "Ro" is dimmed to 0.4 opacity and the button
               // grid gets a 2-pixel right margin. Without them, the grid renders with aliased
               // edges and the button takes the Onyx_SwitcherButton template.
               if (HasCrosspoints)
               {
                  Border ro = (Border)btn.Template.FindName("Ro", btn);
                  if (ControlsHelper.NotNullAndEmpty(ro))
                  {
                     ro.Opacity = 0.4;
                  }
                  ((Grid)LogicalTreeHelper.FindLogicalNode(row, "SwitcherBtnGrid")).Margin = new Thickness(0, 0, 2, 0);
               }
               else
               {
                  RenderOptions.SetEdgeMode((Grid)LogicalTreeHelper.FindLogicalNode(row, "SwitcherBtnGrid"), EdgeMode.Aliased);
                  btn.SetResourceReference(Control.TemplateProperty, "Onyx_SwitcherButton");
               }

               btn.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFB4B4B4");
               btn.Tag = item.Value;
               btn.Type = item.Value.Type;
               // OnColor follows the row's Foreground and OffColor the row's GroupColor one way,
               // so a color change on the row reaches every button without touching them one by
               // one.
               btn.SetBinding(OnyxToggleButton.OnColorProperty, new Binding("Foreground") { Source = row, Mode = BindingMode.OneWay });
               btn.SetBinding(OnyxToggleButton.OffColorProperty, new Binding("GroupColor") { Source = row, Mode = BindingMode.OneWay });

               // One column definition per button keeps the grid's column count equal to the
               // button count, so grid column item.Index always exists.
               row.SwitcherBtnGrid.ColumnDefinitions.Add(new ColumnDefinition());
               btn.SetValue(Grid.ColumnProperty, item.Index);
               row.SwitcherBtnGrid.Children.Add(btn);
               // Hidden rather than Collapsed, so the virtual-input button keeps its grid cell and
               // the remaining buttons do not shift.
               if (!Entities.Versioning.ReEntrancy_Enabled && !IsMain && item.Value.Type == ColumnType.VirtualInput)
               {
                  btn.Visibility = Visibility.Hidden;
               }

               TextBlock label = new TextBlock();
               label.Text = string.Empty;
               label.Foreground = (Brush)new BrushConverter().ConvertFrom("#FFB4B4B4");
               label.Margin = new Thickness(0, 0, 1, 0);
               if (!HasCrosspoints)
               {
                  RenderOptions.SetEdgeMode(label, EdgeMode.Aliased);
               }
               if (HasCrosspoints)
               {
                  _rowOptions1.Margin = new Thickness(0, -1, 0, 1);
               }
               subRow.SetValue(Grid.ColumnProperty, item.Index);
               subRow.Children.Add(label);
               subRow.ColumnDefinitions.Add(new ColumnDefinition());
               label.SetValue(Grid.ColumnProperty, item.Index);
            }

            row.HorizontalAlignment = HorizontalAlignment.Stretch;
            m_RowControls.Add(row);

            // Each button, once loaded and its template applied, has its context menu searched for
            // the first item whose header equals the localized Configure_Ell text. That item opens
            // input configuration for the button, with the button stored in the item's Tag.
            ControlsHelper.ForEach(row.SwitcherBtnGrid.Children.OfType<SwitcherButton>(), sb =>
            {
               sb.Loaded += (s, ee) =>
               {
                  SwitcherButton loadedBtn = (SwitcherButton)s;
                  ContextMenu cm = loadedBtn.Template.FindName("SwitcherContextMenu", loadedBtn) as ContextMenu;
                  if (cm != null)
                  {
                     foreach (MenuItem mi in cm.Items.OfType<MenuItem>())
                     {
                        if (mi.Header is string && ((string)mi.Header).Equals(Framework.UI.Localization.Strings.Configure_Ell))
                        {
                           mi.Click += new RoutedEventHandler(MenuItemRenamePress);
                           mi.Tag = sb;
                           return;
                        }
                     }
                  }
               };
               SwitcherButtonBindingSetup(sb);
            });
         }
      }

      /// <summary>
      /// Only buttons whose InternalName resolves to a column get the click, context menu and press
      /// handlers. Tag is replaced with the column found by name, content is bound to the column's
      /// short name, and IsExternalSourceBlack is bound two-way so toggling it on the button writes
      /// back to the column.
      /// </summary>
      private void SwitcherButtonBindingSetup(SwitcherButton sb)
      {
         Column col;
         if ((col = m_ColumnList.GetColumnByName(sb.InternalName)) != null)
         {
            sb.Click += new RoutedEventHandler(SwitcherButtonClick);
            sb.Focusable = false;
            sb.ContextMenuOpening += new ContextMenuEventHandler(SwitcherButtonContextMenuOpening);
            sb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(SwitcherButtn_PreviewMouseLeftBtnDown);
            sb.Tag = col;

            Binding shortNameBinding = GetColumnShortNameBindingForSwitcherButton((Column)sb.Tag);
            sb.SetBinding(ContentControl.ContentProperty, shortNameBinding);

            Binding extSrcBlackBinding = new Binding("IsExternalSourceBlack");
            extSrcBlackBinding.Source = col;
            extSrcBlackBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            extSrcBlackBinding.Mode = BindingMode.TwoWay;
            sb.SetBinding(OnyxToggleButton.IsExtSrcBlackProperty, extSrcBlackBinding);
         }
      }
      #endregion
      #region ViewModel Connecting Setup
      /// <summary>
      /// Wires the pane to a view model: preset dock requests, look-ahead data, save and unload
      /// notifications, row mapping, and then sources, BKGD, DSKs, row options, delegate shortcuts
      /// and the macro-logging list, in that order. When all presets are loaded, SetupMETab removes
      /// the preset-dock, save, unload, sim-input, BKGD/DSK and shortcut handlers from the old view
      /// model before calling this again.
      /// </summary>
      private void ConnectViewToViewModel(SwitcherViewModel svm)
      {
         m_ViewModel = svm;
         Preset_Dock.Model = m_ViewModel.MemPresetDockModel;
         m_ViewModel.MemPresetDockModel.MemPresetSaveRequest += OnMemPresetSave;
         m_ViewModel.MemPresetDockModel.MemPresetLoadRequest += OnMemPresetLoad;
         m_ViewModel.MemPresetDockModel.MemPresetRequestDefault += OnMemPresetDefault;
         // Non-main panes share the ME preview look-ahead data: outgoing data gets the ME_PREVIEW
         // entry and incoming data gets its twin.
         if (IsMain == false)
         {
            m_ViewModel.TheSwitcherPaneData.OutSimInpData.LookAheadPreview = Switcher.AllSimulatedInputData[eSimInpDataType.ME_PREVIEW];
            m_ViewModel.TheSwitcherPaneData.IncSimInpData.LookAheadPreview = Switcher.AllSimulatedInputData[eSimInpDataType.ME_PREVIEW].Twin;
         }
         
         m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview();
         m_ViewModel.TheSwitcherPaneData.Composition = m_ViewModel.Composition;

         m_ViewModel.ConnectedToSwitcherView = true;

         m_ViewModel.ForcePresetSaveChanged += new EventHandler(ViewModelForcePresetSaveChanged);
         m_ViewModel.NotifyViewToSave += new EventHandler(ViewModelNotifyToSave);
         m_ViewModel.UnLoadPreset += new EventHandler(ViewModelUnLoadPreset);
         m_ViewModel.BkgdHasTakenChanged += new EventHandler(BkgdHasTakenChanged);

         // Only the first view-model row is mapped, matching the single row control built by
         // SwitcherButtonSetup.
         MapSwitcherRow(m_RowControls[0] as IViewSwitcherRow, m_ViewModel.ListOfSwitcherRows[0]);

         SourcesChangesSetup();
         BKGDSetup();
         DSKsSetup();
         RowOptionsSetup();
         TransitionDelegateMEChangedSetup();
         FXViewClearShortCutsMacroLogging();
         FXViewPrepareShortCutsMacroLogging();
      }

      private void MapSwitcherRow(IViewSwitcherRow TargetSwitcherRow, SwitcherRow SourceSwitcherRow)
      {
         TargetSwitcherRow.ViewModelSwitcherRow = SourceSwitcherRow;
      }



      /// <summary>
      /// Binds the one options control to the first row model and returns early when there are no
      /// row models. The group color binding is skipped for PreViz panes, so their buttons keep the
      /// default off color.
      /// </summary>
      private void RowOptionsSetup()
      {
         if (m_ViewModel.TheSwitcherPaneData.RowModels.Count() == 0)
         {	
			   return;
         }
         
         RowOptions_Control RowControl = AllRowOptions.ElementAt(0);
         RowOptionsModel RowModel = m_ViewModel.TheSwitcherPaneData.RowModels[0];
         
         RowControl.Model = RowModel;

         //bind the switcher button group colors...         
         if (m_ViewModel.SwitcherPaneType != eSwitcherPaneType.PreViz) //Ignore groups for Pre Viz
         {
            m_RowControls[0].SetBinding(SwitcherButtonRow.GroupColorProperty, new Binding("GroupColor") { Source = RowModel, Mode = BindingMode.OneWay });
         }
      }
      internal void ResetColorGroupsToDefaults()
      {
         m_ViewModel.ResetColorGroupsToDefaults();
      }

      #endregion
      #region BKGD, DSK, KEY Setup
      /// <summary>
      /// BKGDControlSetup and UpdateMode run before the rocker gets its model; the model is the
      /// first DSK, which is the same object BackgroundDsk returns.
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
      /// BackgroundDsk is null when no DSKs exist, and the casts here then throw, so at least one
      /// DSK is required before subscribing.
      /// </summary>
      internal void SubscribeToBKGDEvents()
      {
         BackgroundDsk.Transition.Changed += Transition_Changed;
         ((ITBarSupport)BackgroundDsk).TBar.TakePushed += DSK_TakePushed;
         ((ITBarSupport)BackgroundDsk).TBar.AutoTakePushed += TBar_AutoTakePushed;
         BackgroundDsk.Positioning.Changed += Positioning_Changed;
      }

      internal void UnSubscribeToBKGDEvents()
      {
         BackgroundDsk.Transition.Changed -= Transition_Changed;
         ((ITBarSupport)BackgroundDsk).TBar.TakePushed -= DSK_TakePushed;
         ((ITBarSupport)BackgroundDsk).TBar.AutoTakePushed -= TBar_AutoTakePushed;
         BackgroundDsk.Positioning.Changed -= Positioning_Changed;
      }

      /// <summary>
      /// Every transition, auto-take and positioning change on the background or overlay DSKs
      /// requests a deferred save, except while the ME tab index is changing, so a tab switch does
      /// not save state half-way through the change.
      /// </summary>
      private void Transition_Changed(object sender, TransitionChangeEventArgs e)
      {
         if (!SwitcherViewModel.IsMETabIndexChanging)
         {
            DskModel dskModel = (DskModel)e.Model;

            DeferSaveToPreset();
         }
      }

      private void TBar_AutoTakePushed(object sender, TBarEventArgs e)
      {
         if (!SwitcherViewModel.IsMETabIndexChanging)
         {
            DeferSaveToPreset();
         }
      }

      private void Positioning_Changed(object sender, PositioningChangedEventArgs e)
      {
         if (!SwitcherViewModel.IsMETabIndexChanging)
         {
            DeferSaveToPreset();
         }
      }

      /// <summary>
      /// Names the rocker control for the view-state manager and places it in grid column 3,
      /// stretched both ways.
      /// </summary>
      internal void BKGDControlSetup()
      {
         RockerDsk.Name = "LiveSet_BKGD_Toggle_Control";
         ViewStateManager.SetName(RockerDsk, "comapct_background_transition");
         RockerDsk.HorizontalAlignment = HorizontalAlignment.Stretch;
         RockerDsk.VerticalAlignment = VerticalAlignment.Stretch;
         Grid.SetColumn(RockerDsk, 3);         
      }

      /// <summary>
      /// DSK 1 is bound to the PiP control with Stills as its default source and DSK 2 to the
      /// Titles control with BFR1 as its default. The pane data must therefore hold at least three
      /// DSKs, with index 0 being the background.
      /// </summary>
      private void DSKsSetup()
      {
         ControlsHelper.ForEach<SwitcherViewModel>(Switcher.ListOfTheSwitcherViewModels.Take(1), SwitViewModel =>
         {
            SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(1).DSKSourceCombobox = PiP_Control.DSK_Source_Combobox;
         });

         PiP_Control.Model = m_ViewModel.TheSwitcherPaneData.DSKs[1];
         PiP_Control.Model.DefaultSource = SwitcherColumn.Stills;
         PiP_Control.Model.SwitcherPane = m_ViewModel;
         m_ViewModel.TheSwitcherPaneData.DSKs[2].DSKSourceCombobox = Titles_Control.DSK_Source_Combobox;
         Titles_Control.Model = m_ViewModel.TheSwitcherPaneData.DSKs[2];
         Titles_Control.Model.DefaultSource = SwitcherColumn.BFR1;
         Titles_Control.Model.SwitcherPane = m_ViewModel;
         Titles_Control.TitleEditOwner = this.TitleEditOwner;

         SubscribeToDSKEvents(PiP_Control.Model);
         SubscribeToDSKEvents(Titles_Control.Model);
      }

      /// <summary>
      /// Each call also adds the row-options handler to every row model. DSKsSetup calls this
      /// twice, so each row model holds the handler twice, and the two UnSubscribeToDSKEvents calls
      /// in SetupMETab remove it twice.
      /// </summary>
      internal void SubscribeToDSKEvents(DskModel dskModel)
      {
         dskModel.Transition.Changed += Transition_Changed;
         dskModel.TBar.TakePushed += DSK_TakePushed;
         dskModel.TBar.AutoTakePushed += TBar_AutoTakePushed;
         dskModel.Positioning.Changed += Positioning_Changed;
         dskModel.PositioningStarted +=DSK_PositioningOpened;
         dskModel.PositioningEnded += DSK_PositioningClosed;

         m_ViewModel.TheSwitcherPaneData.RowModels.ForEach(rom => rom.PositioningStarted += RowOptions_DSK_PositioningOpened);
      }

       internal void UnSubscribeToDSKEvents(DskModel dskModel)
      {
         dskModel.Transition.Changed -= Transition_Changed;
         dskModel.TBar.TakePushed -= DSK_TakePushed;
         dskModel.TBar.AutoTakePushed -= TBar_AutoTakePushed;
         dskModel.Positioning.Changed -= Positioning_Changed;
         dskModel.PositioningStarted -= DSK_PositioningOpened;
         dskModel.PositioningEnded -= DSK_PositioningClosed;

         m_ViewModel.TheSwitcherPaneData.RowModels.ForEach(rom => rom.PositioningStarted -= RowOptions_DSK_PositioningOpened);
      }
      #endregion

      #region HIGH LEVEL UI/VIEW to ViewModel/SimInpData Routines
      #region Sources Setup and Routines
      private void SourcesChangesSetup()
      {
         m_ViewModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged += IncSimInpData_SimulatedInputDataChanged;
         m_ViewModel.TheSwitcherPaneData.OutSimInpData.SimulatedInputDataChanged += OutSimInpData_SimulatedInputDataChanged;
      }

      /// <summary>
      /// Changes arrive with new and previous value dictionaries and are handled on the UI thread.
      /// Only row control 0 exists, so UpdateSwitcherButtonUIByIndex changes buttons for source A
      /// alone; indexes 1 to 3 fail its row-count guard. The C and D branches additionally clear
      /// their active indicators.
      /// </summary>
      private void IncSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
      {
         
         NetUtilities.InvokeIfNecessary<Dictionary<eSimInpDataChanged, IValueWrapper>, Dictionary<eSimInpDataChanged, IValueWrapper>>((NewValues, PrevValues) => 
         {
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceASource, out ValueWrapper<string> NewValue))
            {               
               string Value = NewValue.Value;
               int Index = 0;

               // When IP sources exist, the whole current button page is redrawn instead of
               // toggling one button.
               if (Switcher.IPSourcesExist)
                  ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage, true);
               else
                  UpdateSwitcherButtonUIByIndex(Value, Index);
               
               // Skipped while a background auto transition runs, so the auto's own position
               // updates drive the fade instead of a stale stored position.
               if(!m_ViewModel.TheSwitcherPaneData.IncSimInpData.IsBKGDAUTOing)
                  BKGDTBarChanged(m_ViewModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.Value);
            }
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceBSource, out NewValue))
            {
               string Value = NewValue.Value;
               int Index = 1;

               if (Switcher.IPSourcesExist)
                  ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage, true);
               else
                  UpdateSwitcherButtonUIByIndex(Value, Index);

            }
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceCSource, out NewValue))
            {
               string Value = NewValue.Value;
               int Index = 2;

               UpdateSwitcherButtonUIByIndex(Value, Index);
               ClearActiveIndicatiorSwitcherBtn(Index);
            }
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceDSource, out NewValue))
            {
               string Value = NewValue.Value;
               int Index = 3;

               UpdateSwitcherButtonUIByIndex(Value, Index);
               ClearActiveIndicatiorSwitcherBtn(Index);
            }
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarPos, out ValueWrapper<string> NewValue1))
            {
               var Value = NewValue1.Value;

               if (Value.IsNOTNullOrEmptyOrEmptySpace())
               {
                  double TBarPosition = Convert.ToDouble(Value.Split(',')[0], CultureInfo.InvariantCulture);

                  BKGDTBarChanged(TBarPosition);
                  DeferSaveToPreset();

               }
            }
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarPos, out ValueWrapper<double> NewValue2))
            {
               var TBarPosition = NewValue2.Value;
               DSK1TBarChanged(TBarPosition);
               DeferSaveToPreset();
            }
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarPos, out NewValue2))
            {
               var TBarPosition = NewValue2.Value;
               DSK2TBarChanged(TBarPosition);
               DeferSaveToPreset();
            }
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.FtbTBarPos, out NewValue2))
            {
               var TBarPosition = NewValue2.Value;
               FTBTBarChanged(TBarPosition);
               DeferSaveToPreset();
            }
            
            // Needs both the new and the previous speed and acts only in Dsk mode. Either value
            // may carry a comma suffix that is cut off. A change from a non-zero speed such as
            // "0.25,x" to "0" counts as the end of a transition: the buttons are reset and the
            // page redrawn before the auto completion is verified.
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> NewTBarSpdString) && PrevValues.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> PrevTBarSpdString))
            {
               string Value = NewTBarSpdString.Value;
               string Prev = PrevTBarSpdString.Value;

               if (m_ViewModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
               {
                  double TBarSpeed = Convert.ToDouble(Value.Contains(",") ? Value.Split(',')[0] : Value, CultureInfo.InvariantCulture);
                  double PrevTBarSpeed = Convert.ToDouble(Prev.Contains(",") ? Prev.Split(',')[0] : Prev, CultureInfo.InvariantCulture);
                  
                  if (TBarSpeed == 0 && PrevTBarSpeed != 0)
                  {
                     ResetSwitcherButtons();
                     ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage, true);
                     
                     // This call should happen after buttons are reloaded...
                     m_ViewModel.VerifyAutoCompletion(); 
                  }
               }
            }

         }, e.DataChanged, e.PreviousData);

      }
      /// <summary>
      /// Only when none of the source keys and no background position changed does this look at the
      /// DSK and FTB positions, and it looks at DSK and FTB speeds only when the background speed
      /// key is also absent.
      /// </summary>
      private void OutSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
      {
         var DataChanged = e.DataChanged;
         if (!DataChanged.TryGetWrappedValue(eSimInpDataChanged.SourceASource, out ValueWrapper<string> NewValue) &&
            !DataChanged.TryGetWrappedValue(eSimInpDataChanged.SourceBSource, out NewValue) &&
            !DataChanged.TryGetWrappedValue(eSimInpDataChanged.SourceCSource, out NewValue) &&
            !DataChanged.TryGetWrappedValue(eSimInpDataChanged.SourceDSource, out NewValue) &&
            !DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk1Source, out NewValue) &&
            !DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk2Source, out NewValue) &&
            !DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk3Source, out NewValue) &&
            !DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk4Source, out NewValue) &&
            !DataChanged.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarPos, out ValueWrapper<string> NewValue1)
            )
         {
            if (DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarPos, out ValueWrapper<double> NewValue2))
            {
               var TBarPosition = NewValue2.Value;
            }
            else if (DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarPos, out NewValue2))
            {
               var TBarPosition = NewValue2.Value;
            }
            else if (DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarPos, out NewValue2))
            {
               var TBarPosition = NewValue2.Value;
            }
            else if (DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarPos, out NewValue2))
            {
               var TBarPosition = NewValue2.Value;
            }
            else if (DataChanged.TryGetWrappedValue(eSimInpDataChanged.FtbTBarPos, out NewValue2))
            {
               var TBarPosition = NewValue2.Value;
            }
            else if (!DataChanged.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> NewValue3))
            {
               if (DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarSpd, out ValueWrapper<double> NewValue4))
               {
                  double TBarSpeed = (double)NewValue4.Value;
               }
               else if (DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarSpd, out NewValue4))
               {
                  double TBarSpeed = (double)NewValue4.Value;
               }
               else if (DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarSpd, out NewValue4))
               {
                  double TBarSpeed = (double)NewValue4.Value;
               }
               else if (DataChanged.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarSpd, out NewValue4))
               {
                  double TBarSpeed = (double)NewValue4.Value;
               }
               else if (DataChanged.TryGetWrappedValue(eSimInpDataChanged.FtbTBarSpd, out NewValue4))
               {
                  double TBarSpeed = (double)NewValue4.Value;
               }
            }
         }
      }
      #endregion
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
      #region direct cuts of tbar on view model
      /// <summary>
      /// Each pair is matched against the background, DSK1, DSK2 and FTB shortcut names in that
      /// order; the first match wins, and keys matching none of them are ignored.
      /// </summary>
      public void SetTBarVisuals(params KeyValuePair<string, double>[] plist)
      {
         foreach (KeyValuePair<string, double> item in plist)
         {
            string NameOfT = item.Key;
            double Value = item.Value;

            if (m_ViewModel.TheSwitcherPaneData.BKGD_DSK_ShortCutName.Equals(NameOfT))
            {
               BKGDTBarChanged(Value);
            }
            else if (m_ViewModel.TheSwitcherPaneData.DSK1_DSK_ShortCutName.Equals(NameOfT))
            {
               DSK1TBarChanged(Value);
            }
            else if (m_ViewModel.TheSwitcherPaneData.DSK2_DSK_ShortCutName.Equals(NameOfT))
            {
               DSK2TBarChanged(Value);
            }
            else if (m_ViewModel.TheSwitcherPaneData.FTB_DSK_ShortCutName.Equals(NameOfT))
            {
               FTBTBarChanged(Value);
            }
         }
      }
      #endregion
      #region BG, DSK, FTB TBar Setup and routines
      /// <summary>
      /// Queues a deferred save on the UI thread, clears every button's fade, then fades the
      /// currently checked button and fills the progress bar of the button whose column matches
      /// incoming SourceBSource. Both buttons must be found. At 0.25 the checked button's "On" grid
      /// goes to opacity 0.75 and the other button's bar to 25; at 0 the bar is collapsed.
      /// </summary>
      private void BKGDTBarChanged(double dNewValue)
      {
         NetUtilities.BeginInvokeIfNecessary((TBarValue) =>
         {
            DeferSaveToPreset();
         }, dNewValue);


         ResetSwitcherButtons();

         SwitcherButton sbON = GetSwitcherButtonComingOFF();
         SwitcherButton sbOFF = GetSwitcherButtonComingON();

         if (sbON != null && sbOFF != null)
         {

            Grid onGrid = sbON.Template.FindName("On", sbON) as Grid;
            if (onGrid != null)
            {
               onGrid.Opacity = (1d - dNewValue);
            }

            ProgressBar pb = sbOFF.Template.FindName("SwitcherButtonProgress", sbOFF) as ProgressBar;
            if (pb != null)
            {
               if (dNewValue == 0)
               {
                  pb.Visibility = Visibility.Collapsed;
               }
               else
               {
                  pb.Visibility = Visibility.Visible;
                  pb.Value = dNewValue * 100d;
               }
            }
         }
      }

      /// <summary>
      /// Forwards on the UI thread with the PiP model's layer index and prefix; nothing happens
      /// while the control or its model is still null.
      /// </summary>
      private void DSK1TBarChanged(double dNewValue)
      {
         NetUtilities.BeginInvokeIfNecessary((NewValue) =>
         {
            // DSK Key switcher_dsk1_value triggered here
            // is a different scenario but handles the sending of tbar values to view model when source color black is swtiched to key..
            if (PiP_Control != null && PiP_Control.Model != null)
            {
               DSK_TBar_Changed(NewValue, PiP_Control.Model.LayerIndex, PiP_Control.Model.LayerPrefix.ToString());
            }
         }, dNewValue);
      }

      private void DSK2TBarChanged(double dNewValue)
      {
         NetUtilities.BeginInvokeIfNecessary((NewValue) =>
         {
            // DSK Key switcher_dsk2_value triggered here
            // is a different scenario but handles the sending of tbar values to view model when source color black is swtiched to key..
            if (Titles_Control != null && Titles_Control.Model != null)
            {
               DSK_TBar_Changed(NewValue, Titles_Control.Model.LayerIndex, Titles_Control.Model.LayerPrefix.ToString());
            }
         }, dNewValue);
      }
     
      /// <summary>
      /// FTB is identified by the pane data's FTB index and FTB shortcut name instead of a DSK
      /// control.
      /// </summary>
      private void FTBTBarChanged(double dNewValue)
      {
         NetUtilities.BeginInvokeIfNecessary((NewValue) =>
         {
            DSK_TBar_Changed(NewValue, m_ViewModel.TheSwitcherPaneData.iFTBIndex, m_ViewModel.TheSwitcherPaneData.FTB_DSK_ShortCutName);
         }, dNewValue);
      }
      private void FTB_Btn_Click(object sender, RoutedEventArgs e) {
         FTBBtnAction(sender, e);
      }

      private void FTB_Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
         FTBBtnAction(sender, e);
      }

      /// <summary>
      /// With CompWithKeys, only a Ctrl press triggers FTB. Otherwise every press does, and marking
      /// the preview press handled stops the button's own mouse-down processing, so Click normally
      /// does not follow and FTB runs once per press.
      /// </summary>
      private void FTBBtnAction(object sender, RoutedEventArgs e) {
         if(m_ViewModel.TheSwitcherPaneData.CompWithKeys){
            if(System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl)) {
               FTBAction.Invoke();
               e.Handled = true;
            } 
         } else {
            FTBpulseBtn = sender as PulseButton;
            FTBAction.Invoke();
            e.Handled = true;
         }
      }

      /// <summary>
      /// Overlay indexes are 1-based into OverlayDsks, which skips the background DSK: iIndex 1
      /// reads DSKs[1]. The FTB path leaves dskModel null, so only overlay DSKs update the progress
      /// bar, and then only when they are not an EFFECT1 transition during an FX-view auto. A
      /// deferred save is requested in every case.
      /// </summary>
      private void DSK_TBar_Changed(double dTBarValue, int iIndex, string ShortcutName)
      {         
         bool isFTB = ShortcutName.Equals(m_ViewModel.TheSwitcherPaneData.FTB_DSK_ShortCutName);

         var selDelegate = GetFirstSelectedTransDelegate();


         // Keying is not allowed while the delegate is playing the transition
         if (isFTB || (iIndex > 0 && (iIndex <= OverlayDsks.Count()) && OverlayDsks[iIndex - 1] != null))
         {
            DskModel dskModel = isFTB ? null : (DskModel)OverlayDsks[iIndex - 1];

            if (dskModel != null)
            {
               if (!(dskModel.TransitionType == eTransitionTypes.EFFECT1 && m_ViewModel.FxViewAction == FXViewEventArgs.FXViewAction.AutoStarted))
               {
                  m_ViewModel.UpdateDSKsPrgBar(iIndex, dTBarValue);
               }
            }
         }

         if (selDelegate.IsNOTNullOrEmptyOrEmptySpace())
         {
            selDelegate.Contains(ShortcutName);
         }

         if (!selDelegate.IsNOTNullOrEmptyOrEmptySpace())
            Switcher.DebuggerBreak();          
         

         DeferSaveToPreset();
      }
      #endregion
      /// <summary>
      /// Captures the incoming T-bar positions when the bar is pressed; DSK2 is read only when
      /// there are more than two DSKs, since Titles_Control's model is DSK index 2.
      /// </summary>
      private void Tbar_MouseDown(object sender, MouseButtonEventArgs e)
      {
         if (m_ViewModel != null)
         {
            _bkgdTemp = m_ViewModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.Value;
            _dsk1Temp = m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(PiP_Control.Model.LayerIndex);
            if (AllDsks.Count() > 2)
            {
               _dsk2Temp = m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(Titles_Control.Model.LayerIndex);
            }
            _ftbTemp = m_ViewModel.TheSwitcherPaneData.IncSimInpData.FTBTBarPosition;
         }
      }

      /// <summary>
      /// A right press on the grid takes the same snapshot as a press on the T-bar itself.
      /// </summary>
      private void Zoom_Grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
      {
         bool senderIS = sender is System.Windows.Controls.Grid;
         bool rightBtnDwn = e.RightButton == System.Windows.Input.MouseButtonState.Pressed;
         if (senderIS && rightBtnDwn)
         {
            Tbar_MouseDown(null, e);
         }
      }
      /// <summary>
      /// Shift plus a left double-click cuts the LiveSet T-bar through the outgoing data, with all
      /// three values set to zero.
      /// </summary>
      private void Zoom_Grid_MouseDown(object sender, MouseButtonEventArgs e)
      {
         if (m_ViewModel == null) return;

         if (((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
            && (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2))
         {
            m_ViewModel.LiveSetTBarCut(m_ViewModel.TheSwitcherPaneData.OutSimInpData, 0d, 0d, 0d);
         }
      }

      /// <summary>
      /// Swallows PageUp and PageDown, and Up and Down, unless the modifier state is exactly Shift
      /// or exactly Control. Shift+PageUp passes through, while Ctrl+Shift+PageUp matches neither
      /// and is swallowed; presses of the Shift and Ctrl keys themselves are never swallowed.
      /// </summary>
      private void Tbar_PreviewKeyDown(object sender, KeyEventArgs e)
      {
         if ((e.KeyboardDevice.Modifiers != ModifierKeys.Shift) && (e.KeyboardDevice.Modifiers != ModifierKeys.Control))
         {
            if ((e.Key != Key.LeftShift) && (e.Key != Key.RightShift) && (e.Key != Key.LeftCtrl) && (e.Key != Key.RightCtrl))
            {
               if ((e.Key == Key.PageUp) || (e.Key == Key.PageDown))
               {
                  e.Handled = true; return;
               }
               else if ((e.Key == Key.Down) || (e.Key == Key.Up))
               {
                  e.Handled = true;
               }
            }
         }
      }
   
      #endregion 
      #region PreViz-MAME Copying Shortcuts

      public void OnCopyMAME2PreViz(object sender, ShortcutEventArgs e)
      {
         m_ViewModel.SendToPreViz();
      }

      public void OnCopyPreViz2MAME(object sender, ShortcutEventArgs e)
      {
         m_ViewModel.PreVizTAKE();
      }

      #endregion
      #region Crosspoint shortcuts

      private void OnShortcutCSSHIFTChanged(object sender, ShortcutEventArgs e)
      {
      }

      private void OnShortcutCSCTRLChanged(object sender, ShortcutEventArgs e)
      {
      }
      #endregion
      #region FXViewer Shortcuts Macro's

      /// <summary>
      /// Builds the shortcut names whose macro logging is switched off in PreViz panes. Color-group
      /// names are made for rows a and b on main panes and for a to d otherwise, so a main pane
      /// with prefix P gets P_a_select_color_group and P_b_select_color_group.
      /// </summary>
      private void FXViewPrepareShortCutsMacroLogging()
      {
         ControlsHelper.ForEach(new List<string>() { "_a", "_b", "_c", "_d" }.Take(IsMain ? 2 : 4), row =>
         {
            ListOfShrtCuts4MacroLogging.Add(SwitcherName + row + "_select_color_group");
         });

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

      /// <summary>
      /// ConnectViewToViewModel clears the list before refilling it, so reconnecting to another
      /// view model does not append a second set of names.
      /// </summary>
      private void FXViewClearShortCutsMacroLogging()
      {
         ListOfShrtCuts4MacroLogging.Clear();
      }

      /// <summary>
      /// Rows 0 and 1 are always flagged and rows 2 and 3 on non-main panes, so the view model must
      /// hold that many rows.
      /// </summary>
      private void FXViewDisableColorGroupsForCurrent()
      {
         // Current Switcher A and Current Switcher B
         m_ViewModel.ListOfSwitcherRows[0].IsInFXViewMode = true;
         m_ViewModel.ListOfSwitcherRows[1].IsInFXViewMode = true;
         if (!IsMain)
         {
            m_ViewModel.ListOfSwitcherRows[2].IsInFXViewMode = true;
            m_ViewModel.ListOfSwitcherRows[3].IsInFXViewMode = true;
         }
      }

      private void FXViewEnableColorGroupsForCurrent()
      {
         // Current Switcher A and Current Switcher B
         m_ViewModel.ListOfSwitcherRows[0].IsInFXViewMode = false;
         m_ViewModel.ListOfSwitcherRows[1].IsInFXViewMode = false;
         if (!IsMain)
         {
            m_ViewModel.ListOfSwitcherRows[2].IsInFXViewMode = false;
            m_ViewModel.ListOfSwitcherRows[3].IsInFXViewMode = false;
         }
      }

      /// <summary>
      /// Iterates a copy, so names can be removed from the real list inside the loop. Names with no
      /// handler, or whose handler does not support logging, are dropped, which limits
      /// FXViewEnableMacroLogging to the names that were actually disabled. Preview mode is then
      /// set on the view model, the background DSK, the FX mix model, every row model and every
      /// DSK.
      /// </summary>
      private void FXViewDisableMacroLogging()
      {
         List<string> tempListOfShortcuts4MacroLogging = new List<string>(ListOfShrtCuts4MacroLogging);
         tempListOfShortcuts4MacroLogging.ForEach((shortcut) =>
         {
            ShortcutHandlerPair sh = Shortcuts.Shortcuts.GetShortcuts().FindShortcutHandlerPair(shortcut, true);
            if (sh != null && sh.Properties.SupportsLogging)
               sh.UpdateShortcutPropertieLogging(false);
            else ListOfShrtCuts4MacroLogging.Remove(shortcut);

         });

         m_ViewModel.PreviewMode = true;
         ((IPreviewModeSupport)BackgroundDsk).PreviewMode = true;
         m_ViewModel.TheSwitcherPaneData.FXMIXModel.PreviewMode = true;
         m_ViewModel.TheSwitcherPaneData.RowModels.ForEach((rowOpt) => rowOpt.PreviewMode = true);
         m_ViewModel.TheSwitcherPaneData.DSKs.ForEach(dsk => dsk.PreviewMode = true);
      }

      /// <summary>
      /// Mirror of FXViewDisableMacroLogging: re-enables logging for the names that remain and
      /// clears preview mode on the same objects.
      /// </summary>
      private void FXViewEnableMacroLogging()
      {
         ListOfShrtCuts4MacroLogging.ForEach((shortcut) =>
         {
            ShortcutHandlerPair sh = Shortcuts.Shortcuts.GetShortcuts().FindShortcutHandlerPair(shortcut, true);
            if (sh != null)
               sh.UpdateShortcutPropertieLogging(true);
         });

         m_ViewModel.PreviewMode = false;
         ((IPreviewModeSupport)BackgroundDsk).PreviewMode = false;
         m_ViewModel.TheSwitcherPaneData.FXMIXModel.PreviewMode = false;
         m_ViewModel.TheSwitcherPaneData.RowModels.ForEach((rowOpt) => rowOpt.PreviewMode = false);
         m_ViewModel.TheSwitcherPaneData.DSKs.ForEach(dsk => dsk.PreviewMode = false);
      }
      #endregion
      #region DSK Positioning Routines 
      private void RowOptions_DSK_PositioningOpened(object sender, EventArgs e)
      {
       
      }
      private void ResetTBarSpeedForIncLookAheadPreview(double? TBarSpeed, string Value)
      {
         if(TBarSpeed != 0 && Value.Equals("0.000000"))
         {
            SwitcherOutXmlMsg.BeginChanges();
            TBarSpeed = 0d;
            SwitcherOutXmlMsg.FinishChangesSilently();
         }
      }

      /// <summary>
      /// For sources A and B, a value equal to the input-number text of a column that is neither
      /// audio nor Count (for example "3" for input number 3) asks the view model to update the
      /// outgoing A or B source before the row is redrawn.
      /// </summary>
      private void UpdateIncomingLookAheadPreviewSources(SimInpDataChangedEventArgs e, int Index)
      {
         string Value = (string)e.value;
         
         if ((Index == 0 || Index == 1) && m_ColumnList.Any((col) => col.Type != ColumnType.Audio && col.Type != ColumnType.Count && col.SwitcherInputNumber.ToString().Equals(Value)))
         {
           m_ViewModel.CheckIfNeedToUpdateOutgoingSourceAOrSourceB(Value, Index);
         }

         UpdateSwitcherButtonUIByIndex(Value, Index);

      }

     

      /// <summary>
      /// A cut on a DSK in Dsk mode counts as a background take and flashes the take indicators.
      /// </summary>
      private void DSK_TakePushed(object sender, TBarEventArgs e)
      {
         if (!SwitcherViewModel.IsMETabIndexChanging)
         {
            var m_dskModel = (DskModel)e.View;

            if (m_dskModel.TransitionType == eTransitionTypes.CUT && SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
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
      /// Pulses TBar.HasTaken: it is set now and cleared on the UI thread about 100 ms later, since
      /// the Task.Delay continuation runs off the UI thread and marshals back through
      /// Dispatcher.Invoke. When the first DSK is delegated, the ON border shows and the OFF border
      /// hides for about 155 ms before they swap back.
      /// </summary>
      public void BkgdHasTaken()
      {
         if (!SwitcherViewModel.IsMETabIndexChanging)
         {
            
            if(!((ITBarSupport)BackgroundDsk).TBar.HasTaken)
               ((ITBarSupport)BackgroundDsk).TBar.HasTaken = true;
            Task _delayedColorGroupStart = Task.Delay (100).ContinueWith (delegate {
               this.Dispatcher.Invoke (delegate {
                  
                  if(((ITBarSupport)BackgroundDsk).TBar.HasTaken)
                  ((ITBarSupport)BackgroundDsk).TBar.HasTaken = false;
               });
            });

            if (m_ViewModel.TheSwitcherPaneData.DSKs.First().IsDelegated && _borderON != null && _borderOFF != null)
            {
               if (_borderON.Visibility != Visibility.Visible)
                  _borderON.Visibility = Visibility.Visible;
               if (_borderOFF.Visibility != Visibility.Collapsed)
                  _borderOFF.Visibility = Visibility.Collapsed;

               Task _delayedDSKCleaner = Task.Delay(155).ContinueWith(delegate {
                  this.Dispatcher.Invoke(delegate
                  {
                     if(_borderON.Visibility != Visibility.Collapsed)
                        _borderON.Visibility = Visibility.Collapsed;
                     if (_borderOFF.Visibility != Visibility.Visible)
                        _borderOFF.Visibility = Visibility.Visible;

                  });
               });
            }            
         }
      }


      /// <summary>
      /// Delegate, auto and reversed-auto state changes for this pane's prefix all go through
      /// OnShortcutStateChanged.
      /// </summary>
      private void TransitionDelegateMEChangedSetup()
      {
         m_ShortCuts.AttachToStateChange(ShortcutPrefix + "_delegate", OnShortcutStateChanged);
         m_ShortCuts.AttachToStateChange(ShortcutPrefix + "_auto", OnShortcutStateChanged);
         m_ShortCuts.AttachToStateChange(ShortcutPrefix + "_reversed_auto", OnShortcutStateChanged);
      }

      /// <summary>
      /// Walks the pipe-separated delegate list from last to first. A value counts when it contains
      /// "_background" or "_ftb", or when it names an available DSK: for "main_dsk1" the
      /// five-character "main_" prefix is cut and "dsk1" is compared with each lowercased DSK name.
      /// A matching value re-applies background, DSK1 and, when Titles exists, DSK2 delegation with
      /// their current T-bar positions; any other value fires the delegate shortcut with
      /// "&lt;name&gt;_dsk1".
      /// </summary>
      [System.Diagnostics.DebuggerStepThrough]
      internal override void ProcessDelegateSelection(string del)
      {
         ControlsHelper.ForEach(del.Split('|').Reverse(), value =>
         {
            // This local IsMain only marks a "main_" prefix on the value and hides the pane's
            // IsMain property inside the lambda.
            bool IsMain = value.Contains("main_");

            if ((value.Contains("_background")) || (value.Contains("_ftb")) || Switcher.ListOfAvaileDSKs.Any((eDsk) => eDsk.ToString().ToLower().Equals( IsMain ? value.Substring("main_".ToCharArray().Count()) : value.ToLower()))) {
               base.DelegateSelection(del, value, m_ViewModel.TheSwitcherPaneData.BKGD_DSK_ShortCutName, 0, m_ViewModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.GetValueOrDefault(), m_ViewModel.TheSwitcherPaneData.DSKs.First());
               base.DelegateSelection(del, value, m_ViewModel.TheSwitcherPaneData.DSK1_DSK_ShortCutName, PiP_Control.Model.LayerIndex, m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(1), m_ViewModel.TheSwitcherPaneData.DSKs.ElementAt(1));
               if (Titles_Control != null)
               {
                  base.DelegateSelection(del, value, m_ViewModel.TheSwitcherPaneData.DSK2_DSK_ShortCutName, Titles_Control.Model.LayerIndex, m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(2), m_ViewModel.TheSwitcherPaneData.DSKs.ElementAt(2));
               }
            } else
            {
               m_ShortCuts.TriggerShortcut(m_ViewModel.SwitcherName + "_delegate", m_ViewModel.SwitcherName + "_dsk1");
            }                
         });

         DisableTakeAndTransitionWhileInEFFECTMode();
      }
      internal override void UpdateUIMainTBar(double dTBarValue) { }
      #endregion

      /// <summary>
      /// Handled later on the application dispatcher. An empty name or null value is ignored, auto
      /// and reversed-auto need a bool value, and a delegate change is passed on as a string, so a
      /// non-string value makes the cast throw.
      /// </summary>
      private void OnShortcutStateChanged(object sender, FeedbackEventArgs e)
      {
         Application.Current.Dispatcher.BeginInvoke(new Action<string, object>((ShortcutName, Value) =>
              {
                 if (!ShortcutName.IsNOTNullOrEmptyOrEmptySpace() || Value == null)
                    return;

                 if (ShortcutName.Equals(ShortcutPrefix + "_auto") && Value is bool) {
                 }
                 else if (ShortcutName.Equals(ShortcutPrefix + "_reversed_auto") && Value is bool)
                 {
                 }
                 else if (ShortcutName.Equals(m_ViewModel.SwitcherName + "_delegate"))
                 {
                    ProcessDelegateSelection((string)e.Value);
                 }
              }), new object[] { e.ShortcutName, e.Value });
      }

      /// <summary>
      /// The menu item's Tag holds the button and the button's Tag holds its column; configuration
      /// is requested only when both are present.
      /// </summary>
      private void MenuItemRenamePress(object sender, RoutedEventArgs e)
      {
         MenuItem senderMI = sender as MenuItem;
         if (senderMI != null && senderMI.Tag != null && senderMI.Tag is SwitcherButton)
         {
            SwitcherButton sb = senderMI.Tag as SwitcherButton;
            Column col = sb.Tag as Column;
            if (col != null)
               Switcher.RequestInputConfig(col, sb);
         }
      }

      /// <summary>
      /// The Black column never opens a menu. When e is null (the call from the main-grid hit
      /// test), the early return alone stops the menu. Router entries are filled into the template
      /// menu only when it exists and routers are allowed.
      /// </summary>
      private void SwitcherButtonContextMenuOpening(object sender, ContextMenuEventArgs e)
      {
         SwitcherButton senderSB = sender as SwitcherButton;
         if (senderSB == null)
            return;
         //check the switcher number
         int rowIndex = GetRowIndexBySwitBtn(senderSB);
         Column senderSB_Tag = senderSB.Tag as Column;
         if (senderSB_Tag != null && senderSB_Tag.Id.Equals("Black"))
         {
            if (e != null) e.Handled = true;
            return;
         }
         var AllowsRouter = FrameWork.Versions.CLR.Access.Setting("/features/supports_framebuffers").Equals("true", StringComparison.OrdinalIgnoreCase);


         ContextMenu sbcm = senderSB.Template.FindName("SwitcherContextMenu", senderSB) as ContextMenu;
         if (sbcm != null && BaseSwitcherPaneView._routersAllowed)
            SetupRouter(senderSB_Tag, sbcm);
      }

      /// <summary>
      /// Returns -1 for a null button or a button in no row. Only rows that also have a matching
      /// view-model row are searched, and the first row holding the button wins.
      /// </summary>
      private int GetRowIndexBySwitBtn(SwitcherButton SB)
      {
         int ret = -1;
         if (SB != null)
         {
            for (int i = 0; i < m_NumRows; i++)
            {
               if(i < m_ViewModel.ListOfSwitcherRows.Count()) {
                  if (((IViewSwitcherRow)m_RowControls[i]).GetSwitcherButtons().Exists(sb => sb == SB))
                  {
                     ret = i;
                     break;
                  }
                }
            }
         }

         return ret;
      }

      /// <summary>
      /// Hit-tests a right press along x against row 0's buttons. Cell size is the span from the
      /// first to the last button's left edge divided by the button count: first at 0, last at 230
      /// and 24 buttons gives about 9.6. Presses left of the first button or beyond lastX plus that
      /// size are swallowed.
      /// </summary>
      private void OnMainGridMouseRightButtonDown(object sender, MouseButtonEventArgs e)
      {
         if (ControlsHelper.IsCurrentMouseCoordinateWithinControlRelative2Window (this) && (m_RowControls != null) && m_RowControls.Count > 0)
         {
            Point pos = e.GetPosition(this as IInputElement);

            var posX = pos.X;

            var firstBtn = ((IViewSwitcherRow)m_RowControls[0]).GetSwitcherButtons().First();

            var firstX = (Components.UI.Controls.ControlsHelper.GetPosition(this, firstBtn)).X;

            SwitcherButton LastSwB = ((IViewSwitcherRow)m_RowControls[0]).GetSwitcherButtons().Last();

            double lastX = (Components.UI.Controls.ControlsHelper.GetPosition(this, LastSwB)).X;

            double cellSize = ((lastX - firstX) / ((IViewSwitcherRow)m_RowControls[0]).GetSwitcherButtons().Count);

            if (posX < firstX)
            {
               e.Handled = true;
               return;
            }
            else if (posX > (lastX + cellSize))
            {
               e.Handled = true;
               return;
            }


            // Scanning right to left, the first button whose left edge lies left of the pointer is
            // the one under it; when that button has no template menu, the scan moves on to the
            // next button to the left.
            foreach (SwitcherButton sb in ((IViewSwitcherRow)m_RowControls[0]).GetSwitcherButtons().AsEnumerable().Reverse())
            {
               Point sbPos = Components.UI.Controls.ControlsHelper.GetPosition(this, sb);

               if (posX > sbPos.X)
               {
                  ContextMenu cm = sb.Template.FindName("SwitcherContextMenu", sb) as ContextMenu;

                  if (sb.Name.Equals("Black"))
                  {
                     e.Handled = true;
                     return;
                  }

                  if (cm != null)
                  {
                     SwitcherButtonContextMenuOpening(sb, null);
                     cm.IsOpen = true;
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// The WPF Click is swallowed and replaced by the press handler, with IsChecked forced to
      /// true first so the button shows as selected at once.
      /// </summary>
      private void SwitcherButtonClick(object sender, RoutedEventArgs e)
      {
         e.Handled = true;      

         SwitcherButton sb = sender as SwitcherButton;
         if (sb != null)
         {
            sb.IsChecked = true;
         }

         // Since we're now silencing the Click event, we need to pass the wpf "click" action onto our own private implementation of a click... which is actually Mouse Left Button Down
         SwitcherButtn_PreviewMouseLeftBtnDown(sender, null);
      }

      /// <summary>
      /// Wpf Control's Click Event is manually silenced and piped itno this "Click" event which has evolved into "MouseDown"... Warning: This is important to consider for ramification on mouse/user experience 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void SwitcherButtn_PreviewMouseLeftBtnDown(object sender, MouseButtonEventArgs e) {
         SwitcherButton sb = sender as SwitcherButton;
         if (sb != null) {
            Column col = sb.Tag as Column;
            IViewModelSwitcherRow sbRow = ControlsHelper.FindSpecificParent<UserControl>(sb) as IViewModelSwitcherRow;
            if(col != null && sbRow != null) {

               // With Alt held, a button whose aux marker is not yet visible routes its column id
               // in lower case to the mix2 output instead of selecting it. Alt on a button whose
               // marker is already showing falls through to a normal selection.
               if (((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) && (sb.Index < _listOfAuxButtons.Count) && _listOfAuxButtons.ElementAt(sb.Index).Visibility != Visibility.Visible))
               {
                  m_ShortCuts.TriggerShortcut("mix2_output_source", col.Id.ToLower());
               }
               else
               {
                  TriggerSwitcherButtonShortcut(sbRow, col, false);// trigger this switcher button
               }
            }
         }
         if (e != null) {
            e.Handled = true;
         }
      }
      /// <summary>
      /// State echoes of the mix2 output are only applied before all presets have loaded; after
      /// that, only the shortcut path reaches ProcessSwitcherAuxBtn.
      /// </summary>
      private void OnShortcutOutput2StateChanged(object sender, FeedbackEventArgs e)
      {
         if (!Switcher.bLoadedAllSwitcherPreset)
         {
            if (e.Value is String)
            {
               string s = (string)e.Value;
               if (!s.Equals(_defaultOutputSource))
                  ProcessSwitcherAuxBtn(s);
            }
         }
      }

      private void OnShortcutOutput2Changed(object sender, ShortcutEventArgs  e)
      {
         if (e.Value is String)
         {
            string s = (string) e.Value;
            if (!s.Equals(_defaultOutputSource))
               ProcessSwitcherAuxBtn(s);
         }
      }

      /// <summary>
      /// Hides every aux marker after noting which one was visible, then finds the button whose
      /// column id matches the name, ignoring case. If that button's marker was the visible one,
      /// the output is reset to the default; otherwise its marker is shown and an undo action is
      /// stored. An unknown name leaves all markers hidden and the stored action unchanged.
      /// </summary>
      private void ProcessSwitcherAuxBtn(string SwitcherButtonName)
      {
         IUISwitcherRow row = (IUISwitcherRow)m_RowControls[0];
         if (row != null)
         {
            OnyxButton auxBtnActiveCurr = _listOfAuxButtons.FirstOrDefault(ob => ob.Visibility == Visibility.Visible);
            _listOfAuxButtons.ForEach(ob => ob.Visibility = Visibility.Hidden);

            SwitcherButton prevY = row.GetSwitcherButtons().FirstOrDefault(sb => ((Column)sb.Tag).Id.Equals(SwitcherButtonName, StringComparison.OrdinalIgnoreCase));
            if (prevY != null && prevY.Index < _listOfAuxButtons.Count)
            {
               OnyxButton AuxBtn = _listOfAuxButtons.ElementAt(prevY.Index);
               if (auxBtnActiveCurr == AuxBtn)
               {
                  SetMix2Output2Program();
                  return;
               }
               AuxBtn.Visibility = Visibility.Visible;
               // The undo reads _defaultOutputSource when it runs, so a default changed in between
               // is the one sent.
               _actionAuxXButton = () =>
               {
                  m_ShortCuts.TriggerShortcut("mix2_output_source", _defaultOutputSource);
                  AuxBtn.Visibility = Visibility.Hidden;
               };
            }
         }
      }

      private void X_Btn_Click(object sender, RoutedEventArgs e)
      {
         SetMix2Output2Program();
      }

      private void SetMix2Output2Program()
      {
         if (_actionAuxXButton != null)
         {
            _actionAuxXButton.Invoke();
         }
         _actionAuxXButton = null;
      }

      /// <summary>
      /// Fires the view model's switcher button only for a non-null column on a row that has a
      /// named input.
      /// </summary>
      internal void TriggerSwitcherButtonShortcut (IViewModelSwitcherRow SwitcherRow, Column col, bool IsOriginatingFromTake)
      {
         if (((col != null) && SwitcherRow.RowNamedInput.IsNOTNullOrEmptyOrEmptySpace()))
         {
            m_ViewModel.TriggerSwitcherButton(col, false);
         }

      }

      /// <summary>
      /// Indexes beyond the built row controls are ignored. An id with no matching column falls
      /// back to the column named "black", and the button toggle is matched by that column's index
      /// as text.
      /// </summary>
      private void UpdateSwitcherButtonUIByIndex(string Value, int i)
      {
         if (m_RowControls.Count() > i)
         {           
            IUISwitcherRow row = (IUISwitcherRow)m_RowControls[i];
            Column col = m_ColumnList.GetColumnByInternalSwitcherModuleId(Value) ?? m_ColumnList.GetColumnByName("black");            
            UpdateSwitcherButtonToggle(row.GetSwitcherButtons(), col.ColumnIndex.ToString());
         }
      }

      /// <summary>
      /// Restores every button in row 0 to no progress and full "On" opacity, writing each property
      /// only when it differs so unchanged buttons raise no property changes.
      /// </summary>
      private SwitcherButton ResetSwitcherButtons()
      {
         SwitcherButton sb = null;
         if (m_RowControls.Count() > 0)
         {
            IUISwitcherRow row = (IUISwitcherRow)m_RowControls[0];
            if (row != null)
            {
               foreach (SwitcherButton sbtn in row.GetSwitcherButtons())
               {
                  ProgressBar pb = sbtn.Template.FindName("SwitcherButtonProgress", sbtn) as ProgressBar;
                  if (pb != null)
                  {
                     if (pb.Visibility != Visibility.Collapsed)
                        pb.Visibility = Visibility.Collapsed;
                     if (pb.Value != 0d)
                        pb.Value = 0d;
                  }

                  Grid onGrid = sbtn.Template.FindName("On", sbtn) as Grid;
                  if (onGrid != null)
                  {
                     if (onGrid.Opacity != 1d)
                        onGrid.Opacity = 1d;
                  }
               }
            }
         }
         return sb;
      }

      /// <summary>
      /// Returns the first checked button in row 0, or null when none is checked or no row exists.
      /// </summary>
      private SwitcherButton GetSwitcherButtonComingOFF()
      {
         SwitcherButton sb = null;
         if (m_RowControls.Count() > 0)
         {
            IUISwitcherRow row = (IUISwitcherRow)m_RowControls[0];
            if (row != null)
            {
               sb = row.GetSwitcherButtons().FirstOrDefault(s => s.IsChecked.Value);
            }
         }
         return sb;
      }

      /// <summary>
      /// Matches each button's column SwitcherModuleId against the incoming SourceBSource, so every
      /// button's Tag must be a Column.
      /// </summary>
      private SwitcherButton GetSwitcherButtonComingON()
      {
         string Source = m_ViewModel.TheSwitcherPaneData.IncSimInpData.SourceBSource;
         SwitcherButton sb = null;
         if (m_RowControls.Count() > 0)
         {
            IUISwitcherRow row = (IUISwitcherRow)m_RowControls[0];
            if (row != null)
            {
               sb = row.GetSwitcherButtons().FirstOrDefault(s => ((Column)s.Tag).SwitcherModuleId.Equals(Source));
            }
         }
         return sb;
      }

      private void SetVMCButtonVisualProperties(RowOptions_Control thisRow)
      {
      }

      /// <summary>
      /// In LiveSet mode with line-up info, a null e resets TBar.IsTaking, the change is forwarded
      /// to the view model unless the tab is changing, and active indicators are cleared according
      /// to SourcesCount before the current page is redrawn. Outside LiveSet, SourcesCount is reset
      /// to the minimum LiveSet source count. Either way a deferred save follows unless the tab is
      /// changing.
      /// </summary>
      private void LiveSet_InfoChanged(object sender, EventArgs e)
      {
         if (this.SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
         {
            if(m_ViewModel.TheSwitcherPaneData.LiveSet.First().Info != null) {
               if (e == null)//The first iteration....
               {
                  ((ITBarSupport)BackgroundDsk).TBar.IsTaking = false;
               }

               if (!SwitcherViewModel.IsMETabIndexChanging)
                  m_ViewModel.LiveSet_InfoChanged(sender, e);

               if(SourcesCount == 2) {                  
                  if (HasCrosspoints) { SetVMCButtonVisualProperties(_rowOptions1); }
                  DisableSourceCandD();
               } else if ((Entities.Versioning.MaxLivesetSources > 2) && (SourcesCount == 3)) {
                  if (HasCrosspoints) { SetVMCButtonVisualProperties(_rowOptions1); }

                  ClearActiveIndicatiorSwitcherBtn(0);
                  ClearActiveIndicatiorSwitcherBtn(1);
                  ClearActiveIndicatiorSwitcherBtn(2);
                  ClearActiveIndicatiorSwitcherBtn(3);
               } else if ((Entities.Versioning.MaxLivesetSources > 3) && (SourcesCount == 4)) {
                  if (HasCrosspoints) { SetVMCButtonVisualProperties(_rowOptions1); }

                  ClearActiveIndicatiorSwitcherBtn(0);
                  ClearActiveIndicatiorSwitcherBtn(1);
                  ClearActiveIndicatiorSwitcherBtn(2);
                  ClearActiveIndicatiorSwitcherBtn(3);
                  ClearActiveIndicatiorSwitcherBtn(2);
                  ClearActiveIndicatiorSwitcherBtn(3);
               }


               ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage);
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
         var mode = ((EffectMixTogglerModel)sender).Mode;
      }

      /// <summary>
      /// Raises IsModeChanging for the whole switch, which makes DeferSaveToPreset and
      /// SaveToSessionAndMaybeToMemPreset skip saving. The outgoing XML is batched between
      /// BeginChanges and FinishChanges, and the row options are shown only in LiveSet mode.
      /// </summary>
      private void UpdateMode()
      {
         SwitcherOutXmlMsg.BeginChanges();
         m_ViewModel.TheSwitcherPaneData.IsModeChanging = true;
         m_ViewModel.UpdateMode();
         m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview();
         if (this.SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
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

      private bool _isChangesLocked { get { return _callingFromThisCode > 0; } }

      private void SuspendChanges() { _callingFromThisCode++; }

      /// <summary>
      /// Clamped at zero: after two Suspend calls and three Resume calls the counter is 0 and
      /// changes are unlocked.
      /// </summary>
      private void ResumeChanges()
      {
         _callingFromThisCode--;
         if (_callingFromThisCode < 0) _callingFromThisCode = 0;
      }
      /// <summary>
      /// A mem_upload load turns the loading animation on and the enum's default value turns it
      /// off; other cache values are ignored.
      /// </summary>
      private void Switcher_SwitcherEffectLoadedEvent(object sender, SwitcherEffectLoaded e)
      {
         if (e.eSC == Switcher.eSwitcherCache.mem_upload)
         {
            SetSwitcherEffectAnimation(e, true);
         }
         else if (e.eSC == default(Switcher.eSwitcherCache))
         {
            SetSwitcherEffectAnimation(e, false);            
         }       
      }

      /// <summary>
      /// Paths are compared case-insensitively by lowercasing both sides. In LiveSet mode the
      /// line-up file path is checked, otherwise the background transition's effect path; overlay
      /// DSK effect paths are checked in both modes.
      /// </summary>
      private void SetSwitcherEffectAnimation(SwitcherEffectLoaded e, bool bAnimationON)
      {
         string strEffect = string.Empty;

         if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
         {
            var selectedLineupInfo = m_ViewModel.TheSwitcherPaneData.LiveSet.First().Info;
            if (selectedLineupInfo != null && selectedLineupInfo.FilePath.IsNOTNullOrEmptyOrEmptySpace() && selectedLineupInfo.FilePath.ToLower().Equals(e.strEFXPath.ToLower()))
            {
               m_ViewModel.TheSwitcherPaneData.LiveSet.First().LivesetLoaded(bAnimationON);
            }
         }
         else
         {
            strEffect = BackgroundDsk.Transition.EffectPath;
            if (strEffect.IsNOTNullOrEmptyOrEmptySpace() && e.strEFXPath.ToLower().Equals(strEffect.ToLower()))
            {
               BackgroundDsk.Transition.IsLoading = bAnimationON;
            }
         }

         OverlayDsks.ForEach((dsk) =>
         {
            strEffect = dsk.Transition.EffectPath;
            if (strEffect.IsNOTNullOrEmptyOrEmptySpace() && e.strEFXPath.ToLower().Equals(strEffect.ToLower()))
            {
               dsk.Transition.IsLoading = bAnimationON;
            }
         });
      }


      /// <summary>
      /// Raises IsMETabIndexChanging, which all save gates check. Once loading has finished, any
      /// pending save is flushed synchronously first. For "me_preview_index" with an int value,
      /// SetupMETab runs later on the dispatcher with the value plus one (0 gives 1) and the flags
      /// are cleared after it; any other shortcut clears them at once.
      /// </summary>
      public void OnMEIndexChanged(object sender, ShortcutEventArgs e)
      {
         if (!e.ShortcutName.IsNOTNullOrEmptyOrEmptySpace() || e.Value == null)
            return;

         if (Switcher.bLoadedAllSwitcherPreset)
            SwitcherViewModel.AbortUndoRedo = true;

         SwitcherViewModel.IsMETabIndexChanging = true;

         if (Switcher.bFinishedLoading)
         {
            // Forcing a pending save on a tab change keeps the current state of this tab.
            Dispatcher.Invoke(new Action(delegate
            {
               ForcePresetSaveIfPending();
            }));
         }

         if (e.ShortcutName.Equals("me_preview_index") && e.Value is Int32)
         {
            Dispatcher.BeginInvoke(new Action(() =>
            {
               if (!Switcher.bLoadedAllSwitcherPreset && Switcher.bMETabOpenedFirstTime == true)
               {
                  SwitcherViewModel.IsMETabIndexChanging = false;
                  SwitcherViewModel.AbortUndoRedo = false;
               }
               else
               {
                  SetupMETab((int)e.Value + 1);
                  SwitcherViewModel.IsMETabIndexChanging = false;
                  SwitcherViewModel.AbortUndoRedo = false;
               }
            }));
         }
         else
         {
            SwitcherViewModel.IsMETabIndexChanging = false;
            SwitcherViewModel.AbortUndoRedo = false;
         }
      }

      /// <summary>
      /// Minimal-XML output is suppressed between IgnMinXml and StartMinXml while the tab is
      /// rebuilt, once loading has finished. iMEIndex is only checked against the view model count;
      /// the view model connected is always element 0 of the list.
      /// </summary>
      private void SetupMETab(int iMEIndex)
      {
         if (Switcher.bFinishedLoading)
         {
            SwitcherOutXmlMsg.IgnMinXml();
         }


         if (Switcher.ListOfTheSwitcherViewModels.Count() > 0 && iMEIndex <= Switcher.ListOfTheSwitcherViewModels.Count())
         {


            SwitcherViewModel SvmToUpdate;
            // Only once all presets are loaded is the old view model detached: composition
            // snapshots are cleared and every dock, save, unload, shortcut, BKGD, DSK and
            // sim-input handler that ConnectViewToViewModel added is removed, so they are not
            // doubled on reconnect.
            if (Switcher.bLoadedAllSwitcherPreset)
            {
               //Save some info to the old ViewModel...
               m_ViewModel.TheSwitcherPaneData.CompActStatus = CompositionEventArgs.CompositionAction.None;
               m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetStateWithNames = m_ViewModel.Composition.SaveCurrentPresetStateWithNames = null;
               m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetState = m_ViewModel.Composition.SaveCurrentPresetState = null;
               m_ViewModel.MemPresetDockModel.MemPresetSaveRequest -= OnMemPresetSave;
               m_ViewModel.MemPresetDockModel.MemPresetLoadRequest -= OnMemPresetLoad;
               m_ViewModel.MemPresetDockModel.MemPresetImportFinished -= OnMemPresetLoad;
               
               m_ViewModel.MemPresetDockModel.MemPresetRequestDefault -= OnMemPresetDefault;
               m_ViewModel.TheSwitcherPaneData.Composition.CompBinItemUpdateRequestChanged -= CompBinItemUpdateRequestChanged;
               m_ViewModel.TheSwitcherPaneData.Composition = null;
               if (!m_ViewModel.TheSwitcherPaneData.IsExpressMode)
               {
                  LiveSet_BKGD_Toggle_Control.Model.ModeChanged -= ModeChanged;
               }
               m_ViewModel.ForcePresetSaveChanged -= ViewModelForcePresetSaveChanged;
               m_ViewModel.NotifyViewToSave -= ViewModelNotifyToSave;
               m_ViewModel.UnLoadPreset -= ViewModelUnLoadPreset;
               m_ShortCuts.RemoveFromStateChange(m_ViewModel.SwitcherName + "_delegate", OnShortcutStateChanged);
               m_ShortCuts.RemoveFromStateChange(m_ViewModel.ShortcutPrefix + "_delegate", OnShortcutStateChanged);
               m_ShortCuts.RemoveFromStateChange(m_ViewModel.ShortcutPrefix + "_auto", OnShortcutStateChanged);
               m_ShortCuts.RemoveFromStateChange(m_ViewModel.ShortcutPrefix + "_reversed_auto", OnShortcutStateChanged);

               UnSubscribeToBKGDEvents(); 

               FXViewClearShortCutsMacroLogging();

               UnSubscribeToDSKEvents(PiP_Control.Model);
               UnSubscribeToDSKEvents(Titles_Control.Model);

               m_ViewModel.TheSwitcherPaneData.SaveUIExtraInfo = null;
               m_ViewModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged -= IncSimInpData_SimulatedInputDataChanged;
               m_ViewModel.TheSwitcherPaneData.OutSimInpData.SimulatedInputDataChanged -= OutSimInpData_SimulatedInputDataChanged;
               m_ViewModel.TheSwitcherPaneData.OutSimInpData.LookAheadPreview = null;
               m_ViewModel.TheSwitcherPaneData.IncSimInpData.LookAheadPreview = null;
            }

            //switch between MEX and PREVIZ
            SvmToUpdate = Switcher.ListOfTheSwitcherViewModels[0];
            if (!IsMain)
            {
               // PreViz panes take their name from SwitcherName with the first letter uppercased;
               // others are named from the virtual input index, so index 2 gives "V2SwitcherPane"
               // with shortcut prefix and view-state name "v2".
               base.Name = (SvmToUpdate.SwitcherPaneType == eSwitcherPaneType.PreViz) ? SvmToUpdate.SwitcherName.ToString().UppercaseFirstChar() : String.Format("V{0}SwitcherPane", SvmToUpdate.VirtualInputIndex);
               ShortcutsManager.SetPrefix(this, (SvmToUpdate.SwitcherPaneType == eSwitcherPaneType.PreViz) ? SvmToUpdate.SwitcherName.ToString() : String.Format("v{0}", SvmToUpdate.VirtualInputIndex));
               ViewStateManager.SetName(this, (SvmToUpdate.SwitcherPaneType == eSwitcherPaneType.PreViz) ? SvmToUpdate.SwitcherName.ToString() : String.Format("v{0}", SvmToUpdate.VirtualInputIndex));
               VirtualInputIndex = SvmToUpdate.VirtualInputIndex;
            }

            // The session is loaded only after reconnecting, so it is applied through the new view
            // model's handlers.
            ConnectViewToViewModel(SvmToUpdate);
            LoadSession(SwitcherViewModel.LoadSwitcherXml.FromTabChange);

            var stest = m_ViewModel.SwitcherName.ToString();
            
            if (m_ColumnList.GetColumnByInternalSwitcherModuleId("v" + SwitInpNum.ToString()) != null && m_ColumnList.GetColumnByInternalSwitcherModuleId("v" + SwitInpNum.ToString()).Type == ColumnType.VirtualInput)
            {
               DebugOutput(String.Format("V{0}SwitcherPane", SvmToUpdate.VirtualInputIndex));
               DebugOutput("V" + SwitInpNum.ToString() + "SwitcherPane");
            }
            else if (m_ColumnList.GetColumnBySwitcherInputNumber(m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber,SwitcherType.Simulated) != null && m_ColumnList.GetColumnBySwitcherInputNumber(m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber,SwitcherType.Simulated).Id.Equals("PREVIZ"))
            {
               DebugOutput(m_ViewModel.TheSwitcherPaneData.SwitcherPaneType + " MEX" + SwitcherName);
            }

            // When "v<SwitInpNum>" is a virtual-input column, or the simulated input's column id
            // is "PREVIZ", ME follow is set to source A "v<n>" (SwitInpNum 5 gives "v5") with an
            // empty effect and a default effect of "fade".
            if ((m_ColumnList.GetColumnByInternalSwitcherModuleId("v" + SwitInpNum.ToString()) != null && m_ColumnList.GetColumnByInternalSwitcherModuleId("v" + SwitInpNum.ToString()).Type == ColumnType.VirtualInput) || (m_ColumnList.GetColumnBySwitcherInputNumber(m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber,SwitcherType.Simulated) != null && m_ColumnList.GetColumnBySwitcherInputNumber(m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber,SwitcherType.Simulated).Id.Equals("PREVIZ")))
            {
               m_ViewModel.TheSwitcherPaneData.MEFollow.SourceASource = "v" + SwitInpNum.ToString();
               m_ViewModel.TheSwitcherPaneData.MEFollow.BCKDEffect = string.Empty;
               m_ViewModel.TheSwitcherPaneData.MEFollow.BCKDDefaultEffect = "fade";
            }
            
            // Called with EventArgs.Empty, not null, so it refreshes the LiveSet state without
            // resetting TBar.IsTaking.
            LiveSet_InfoChanged(null, EventArgs.Empty);
         }

         // Marks that an ME tab has been opened; TheSwitcherPane_Loaded and OnMEIndexChanged use
         // this flag to decide whether to load or set up state.
         if (Switcher.bMETabOpenedFirstTime == false)
            Switcher.bMETabOpenedFirstTime = true;

         if (Switcher.bFinishedLoading)
         {
            SwitcherOutXmlMsg.StartMinXml();
         }
      }

      /// <summary>
      /// Only a DSK whose T-bar sits at 0 gets a forced look-ahead key preview. Its layer index is
      /// stored in ForcedDSKIndex so DSK_PositioningClosed knows the preview was forced.
      /// </summary>
      private void DSK_PositioningOpened(object sender, EventArgs e)
      {
         string NameOfDsk = ((DskModel)sender).LayerPrefix.ToString();
         int Index = ((DskModel)sender).LayerIndex;
         if (m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(Index) != 0d)
         {
            return;
         }
         
         m_ViewModel.ForcedDSKIndex = Index;
         SwitcherOutXmlMsg.BeginChanges();
         m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview4DskKey(NameOfDsk, Index, true, false, false);
         SwitcherOutXmlMsg.FinishChanges();
      }

      /// <summary>
      /// Keeps the preview when the DSK prefix still appears anywhere in the piped delegate string;
      /// this is a substring test, so "dsk1" also matches inside a longer name that contains it.
      /// Otherwise the look-ahead key is removed, telling the data whether it had been forced, and
      /// ForcedDSKIndex returns to -1.
      /// </summary>
      private void DSK_PositioningClosed(object sender, EventArgs e)
      {
         string CurrentSelectedDSKs = m_ViewModel.GetPipedSelectedDelegates();
         string NameOfDsk = ((DskModel)sender).LayerPrefix.ToString();
         int Index = ((DskModel)sender).LayerIndex;
         if (CurrentSelectedDSKs.Contains(NameOfDsk))
         {
            return;
         }
         
         Shortcuts.Shortcuts.GetShortcuts().GetState(this.SwitcherName + "_" + "delegate");
         SwitcherOutXmlMsg.BeginChanges();
         m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview4DskKey(NameOfDsk, Index, false, m_ViewModel.ForcedDSKIndex != -1, false);
         SwitcherOutXmlMsg.FinishChanges();
         m_ViewModel.ForcedDSKIndex = -1;
      }   

      #region Properties and Misc
      public string RowNamedInputSuffix { get; set; }
      public string RowInputSuffix { get; set; }

      /// <summary>
      /// Builds a new one-element list on each access, so index 0 is the only valid index.
      /// </summary>
      public List<RowOptions_Control> AllRowOptions { get { return new List<RowOptions_Control> {  _rowOptions1 }; } }      

	#region Public Properties
	[System.Diagnostics.DebuggerStepThrough]
	public static Brush GetRowAForeground(DependencyObject obj) { return (Brush)obj.GetValue(RowAForegroundProperty); }
	[System.Diagnostics.DebuggerStepThrough]
	public static void SetRowAForeground(DependencyObject obj, Brush value) { obj.SetValue(RowAForegroundProperty, value); }

	[System.Diagnostics.DebuggerStepThrough]
	public static Brush GetRowBForeground(DependencyObject obj) { return (Brush)obj.GetValue(RowBForegroundProperty); }
	[System.Diagnostics.DebuggerStepThrough]
	public static void SetRowBForeground(DependencyObject obj, Brush value) { obj.SetValue(RowBForegroundProperty, value); }

	[System.Diagnostics.DebuggerStepThrough]
	public static Brush GetRowCForeground(DependencyObject obj) { return (Brush)obj.GetValue(RowCForegroundProperty); }
	[System.Diagnostics.DebuggerStepThrough]
	public static void SetRowCForeground(DependencyObject obj, Brush value) { obj.SetValue(RowCForegroundProperty, value); }

	[System.Diagnostics.DebuggerStepThrough]
	public static Brush GetRowDForeground(DependencyObject obj) { return (Brush)obj.GetValue(RowDForegroundProperty); }
	[System.Diagnostics.DebuggerStepThrough]
	public static void SetRowDForeground(DependencyObject obj, Brush value) { obj.SetValue(RowDForegroundProperty, value); }

	public static eSwitcherPaneType GetSwitcherPaneType(DependencyObject obj) { return (eSwitcherPaneType)obj.GetValue(SwitcherPaneTypeProperty); }
	[System.Diagnostics.DebuggerStepThrough]
	public static void SetSwitcherPaneType(DependencyObject obj, eSwitcherPaneType value) { obj.SetValue(SwitcherPaneTypeProperty, value); }

	[System.Diagnostics.DebuggerStepThrough]
	public static eLayerPrefix GetSwitcherName(DependencyObject obj) { return (eLayerPrefix)obj.GetValue(SwitcherNameProperty); }
	[System.Diagnostics.DebuggerStepThrough]
	public static void SetSwitcherName(DependencyObject obj, eLayerPrefix value) { obj.SetValue(SwitcherNameProperty, value); }

	/// <summary>
	/// The setter always stores the value. After all presets are loaded it either runs the pending
	/// aux undo, which sends the new default, or sends the default to the mix2 output directly.
	/// </summary>
	public string DefaultOutputSource
	{
		get { return _defaultOutputSource; }
		set
		{
			_defaultOutputSource = value;
			if (Switcher.bLoadedAllSwitcherPreset)
			{
				if (_actionAuxXButton != null)
				{
					SetMix2Output2Program();
					return;
				}
				m_ShortCuts.TriggerShortcut("mix2_output_source", _defaultOutputSource);
			}
		}
	}

	public int SwitInpNum { get { return m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber; } }

	public int CompBinNumCol { get { return (int)GetValue(CompBinNumColProperty); } set { SetValue(CompBinNumColProperty, value); } }
	public int CompBinNumRow { get { return (int)GetValue(CompBinNumRowProperty); } set { SetValue(CompBinNumRowProperty, value); } }

	public Brush TBarLighting { get { return (Brush)GetValue(TBarLightingProperty); } set { SetValue(TBarLightingProperty, value); } }
	public Brush TBarLightingTrans { get { return (Brush)GetValue(TBarLightingTransProperty); } set { SetValue(TBarLightingTransProperty, value); } }

	public int VirtualInputIndex { get { return (int)GetValue(VirtualInputIndexProperty); } set { SetValue(VirtualInputIndexProperty, value); } }

	public SwitcherViewType TheSwitcherViewType { get; set; }
	public ITitleEditOwner TitleEditOwner { get { return _titleEditOwner; } set { _titleEditOwner = value; if (Titles_Control != null) { Titles_Control.TitleEditOwner = value; } } }

	public IFTB FTB { get { return null;} }

	public SwitcherConfigurationMode AllowedConfigurationModes { get { return (SwitcherConfigurationMode)GetValue(AllowedConfigurationModesProperty); } set { SetValue(AllowedConfigurationModesProperty, value); } }


	public SwitcherViewModel ViewModel { get { return m_ViewModel; } }
	public ISwitcherViewModel iSwitModel { get { return ViewModel; } }
	public int? MESimInpNum { get { return m_ViewModel.TheSwitcherPaneData.OutSimInpData.SimulatedInputColumnIndex; } }
   #endregion

   public string ShortcutPrefix { get { return m_ViewModel.ShortcutPrefix; } }


   /// <summary>
   /// Null when there is no view model or no DSKs; otherwise the first DSK, which acts as the
   /// background layer.
   /// </summary>
   public IDsk BackgroundDsk {
      get {
                  if (m_ViewModel != null)
                  {
                     if (m_ViewModel.TheSwitcherPaneData.DSKs.Count == 0)
                        return null;

                     IDsk DSKModel = m_ViewModel.TheSwitcherPaneData.DSKs.First();

                     return DSKModel;
         }
               return null;
      }
   }

   /// <summary>
   /// Both properties return a fresh array on each access. OverlayDsks skips the first DSK, so with
   /// three DSKs it has two entries and OverlayDsks[1] is DSKs[2].
   /// </summary>
   public IDsk[] AllDsks {
      get {
                  IDsk[] Dsks = m_ViewModel.TheSwitcherPaneData.DSKs.ToArray();

                  return Dsks;
               }
         }

   public IDsk[] OverlayDsks {
      get {
                  IDsk[] Dsks = m_ViewModel.TheSwitcherPaneData.DSKs.Skip(1).ToArray();

                  return Dsks;
               }
         }


   public IDsk GetDskByIndex(int layerIndex) {
      throw new System.NotImplementedException();
   }


   public System.Xml.Linq.XElement GetXML(int SimInpNum) {
      throw new System.NotImplementedException();
   }

   public void SetTBar(bool holdAtBottom, params KeyValuePair<string, double>[] plist) {
      throw new System.NotImplementedException("This method will eventually be removed and handled on the ViewModel side");
   }

   /// <summary>
   /// Schedules the session save 3000 ms out only when presets and loading are complete, the action
   /// exists, and no tab change, drag, preset load, mode change or PreViz transfer is under way.
   /// StartedSaveOnVirtualIndex then marks a pending save for IsCurrentlySavingPreset and
   /// ForcePresetSaveIfPending.
   /// </summary>
   internal void DeferSaveToPreset()
      {
         if (Switcher.bLoadedAllSwitcherPreset && Switcher.bFinishedLoading && m_DeferSaveToPresetAction != null)
         {
            if (!_ignoreSaveToPreset && !SwitcherViewModel.IsMETabIndexChanging && !m_ViewModel.TheSwitcherPaneData.bDragModeEnabled && !m_ViewModel.TheSwitcherPaneData.IsLoadingPreset && !m_ViewModel.TheSwitcherPaneData.IsModeChanging && !m_ViewModel.IsPreparingToSendPreViz && !m_ViewModel.IsSendingToPreViz && !m_ViewModel.IsTakingFromPreViz)
            {
               m_DeferSaveToPresetAction.Defer (TimeSpan.FromMilliseconds (3000));
               m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex = m_ViewModel.VirtualInputIndex;
            }
         }
      }

   private void ViewModelNotifyToSave(object sender, EventArgs e)
      {
         DeferSaveToPreset();
      }

   /// <summary>
   /// StartedSaveOnVirtualIndex holds -1 when no deferred save is pending.
   /// </summary>
   public bool IsCurrentlySavingPreset()
      {
         return (m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex != -1);
      }

   /// <summary>
   /// Dock animation runs only while the pointer is over the second slide-out; moving anywhere else
   /// clears it.
   /// </summary>
   public void VIMouseMove(object sender, MouseEventArgs e)
      {
         if (PresetDock_Slideout_02.IsMouseOver)
         {
            Preset_Dock.OnPresetBinMouseMove(sender, e);
         }
         else
         {
            Preset_Dock.ClearDockAnim();
         }
      }

   public void VIMouseLeave(object sender, MouseEventArgs e)
      {
         Preset_Dock.ClearDockAnim();
      }

   /// <summary>
   /// Returns without saving while exiting, ignoring saves, loading a preset or changing mode.
   /// Under the lock, the session is serialised with source names. PreViz panes keep an independent
   /// copy in the static field; other panes write it into the memory preset when one is given, save
   /// comp bin items only for a non-new preset, and notify a preset change outside loading, tab
   /// changes and undo/redo echoes.
   /// </summary>
   private void SaveToSessionAndMaybeToMemPreset(MemPreset memPreset, SwitcherViewModel.IsNewPreset inp = SwitcherViewModel.IsNewPreset.No)
      {
         if (m_Exiting || _ignoreSaveToPreset || m_ViewModel.TheSwitcherPaneData.IsLoadingPreset 
            || m_ViewModel.TheSwitcherPaneData.IsModeChanging)
         {
            return;
         }
         lock (m_PresetLock)
         {
            try
            {
               XElement xeSers = m_ViewModel.SaveSession (inp, SimulatedInputData.SaveSourceAsInputName.Yes);

               if (m_ViewModel.SwitcherPaneType == eSwitcherPaneType.PreViz)
               {
                  _fXTransPreviewSimInp = XElement.Parse(xeSers.ToString());
               } else
               {
                  if (memPreset != null) {
                     memPreset.SaveXmlToPreset(xeSers);
                     if (inp == SwitcherViewModel.IsNewPreset.No)
                        m_ViewModel.SaveCompBinItemsForMemPreset(memPreset.Index);

                     if (Switcher.bFinishedLoading && !SwitcherViewModel.IsMETabIndexChanging && !SwitcherViewModel.UndoRedoIgnoreIncDefSave)
                     {                        
                        m_ViewModel.OnPresetChanged();
                     }

                   }
                  
                  // The undo/redo skip flag applies to one save only and is cleared here.
                  if (SwitcherViewModel.UndoRedoIgnoreIncDefSave == true)
                     SwitcherViewModel.UndoRedoIgnoreIncDefSave = false;

               }

               // Reached only when serialisation succeeds; an exception skips this reset and is
               // only written to debug output.
               m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex = -1;
            }
            catch
            {
               FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Could not save Switcher Preset", "UI");
            }
         }        
      }

      /// <summary>
      /// Applies the undo/redo XML with minimal-XML output suppressed, replays the current delegate
      /// look-ahead, then drops the XML so it is applied once.
      /// </summary>
      private void ViewModelUnLoadPreset(object sender, EventArgs e)
      {
         if (m_ViewModel != null && m_ViewModel.xeUndoRedoPreset != null && m_ViewModel.xeUndoRedoPreset.HasElements)
         {
            SwitcherOutXmlMsg.IgnMinXml();
            LoadSwitcherXML(SwitcherViewModel.LoadSwitcherXml.FromUndoRedo, m_ViewModel.xeUndoRedoPreset, true);
            m_ViewModel.ProcessLookAheadCurrentDelegate();
            m_ViewModel.xeUndoRedoPreset = null;
            SwitcherOutXmlMsg.StartMinXml();
         }
      }

      public void ForcePresetSaveIfPending()
      {
         // Runs only when a deferred save is pending; OnMEIndexChanged and the view model's
         // force-save event call it.
         if (Switcher.bFinishedLoading && m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex != -1)
         {
            if (m_DeferSaveToPresetAction != null)
            {
               // A negative delay cancels the pending deferred save; the direct save below
               // writes the session instead.
               m_DeferSaveToPresetAction.Defer(TimeSpan.FromMilliseconds(-1));
            }
            // DirectPresetSave passes a null preset, so the current state is written to the
            // session alone and no memory preset is touched.
            DirectPresetSave();
            m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex = -1;
         }
      }

      private void DirectPresetSave()
      {
         SaveToSessionAndMaybeToMemPreset(null);
      }

      private void ViewModelForcePresetSaveChanged(object sender, EventArgs e)
      {
         ForcePresetSaveIfPending();
      }

      /// <summary>
      /// A missing or empty session is replaced by a fresh state wrapped in an element named after
      /// the switcher. Either way, the first child element is the state that is loaded.
      /// </summary>
      public void LoadSession(SwitcherViewModel.LoadSwitcherXml lsx = SwitcherViewModel.LoadSwitcherXml.FromTCStart)
      {
         XElement xe = m_ViewModel.RetrieveSessionXml();
         if (xe == null || !xe.HasElements)
         {
            string sw = m_ViewModel.SwitcherName.ToString();
            XElement nxe = m_ViewModel.SaveNewStateToPreset(SimulatedInputData.SaveSourceAsInputName.Yes);
            xe = new XElement(sw, nxe);
         }
         LoadSwitcherXML(lsx, xe.Elements().First());
      }

      /// <summary>
      /// PreViz panes turn off color groups, macro logging and the row options' color-group state;
      /// every other pane turns all three back on.
      /// </summary>
      private void SetupColorGroupAndMacroLogging()
      {
         if (m_ViewModel.SwitcherPaneType == eSwitcherPaneType.PreViz)
         {
            // Disable color groups for Current
            FXViewDisableColorGroupsForCurrent();

            // Disable Macro shortcuts logging
            FXViewDisableMacroLogging();

            // Disable Binding for Row State, effectively disabling the Color Group
            for (int i = 0; i < AllRowOptions.Count(); i++)
               AllRowOptions[i].HasColorGroup = false;
         }
         else
         {
            // Enable Color Groups for Current
            FXViewEnableColorGroupsForCurrent();

            // Enable Macro shortcuts logging
            FXViewEnableMacroLogging();

            // Enable Binding for Row State, effectively enabling the Color Group
            for (int i = 0; i < AllRowOptions.Count(); i++)
               AllRowOptions[i].HasColorGroup = true;
         }
      }

      /// <summary>
      /// Focuses the bin combo each time it becomes visible, so it can take keyboard input at once.
      /// </summary>
      private void bimbo_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         if ((bool)e.NewValue == false)
            return;

         BinCombo bimbo = sender as BinCombo;
         if (bimbo != null)
         {
            bimbo.Focusable = true;
            Keyboard.Focus(bimbo);
         }
      }

      /// <summary>
      /// Selection index plus one is the comp bin number, so the first item loads comp bin 1,
      /// inside begin/finish switcher-change shortcuts. The selection is then reset to -1, so
      /// picking the same item again still raises SelectionChanged.
      /// </summary>
      private void BinCombo_SelectionChanged(object sender, EventArgs e)
      {
         ComboBox bimbo = sender as ComboBox;
         if (bimbo != null)
         {
            if (!ignBimboSel)
            {
               int MemPresetIndex = bimbo.SelectedIndex + 1;
               m_ShortCuts.TriggerShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(), true);
               m_ShortCuts.TriggerShortcut(ShortcutPrefix + "_load_compbin", MemPresetIndex);
               m_ShortCuts.TriggerShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(), true);
            }
            ignBimboSel = true;
            bimbo.SelectedIndex = -1;
            ignBimboSel = false;
         }
      }

      private void Preset_Dock_DockOpening(object sender, EventArgs e)
      {
      }

      /// <summary>
      /// Opening the menu snapshots the current state both with and without source names, on the
      /// composition and the pane data, and starts a composition that the closing handler can
      /// abort.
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
      /// A composition still in the Start state when the menu closes is aborted and its snapshots
      /// dropped; selection animation and the pane-level snapshots are cleared in any case.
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

            m_ViewModel.TheSwitcherPaneData.CompDataItems.ForEach(cdi => cdi.AnimateSelection = false);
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
         CompDataItem cdi = sender as CompDataItem;
         if (cdi == null) return;

         m_ShortCuts.TriggerShortcut(ShortcutPrefix + "_save_compbin", cdi.Index);
      }

      /// <summary>
      /// The rename goes to the macro system with the item's index and alias, and a deferred save
      /// keeps the new alias in the session.
      /// </summary>
      private void BinCombo_AliasEdited(object sender)
      {
         CompDataItem cdi = sender as CompDataItem;
         if (cdi == null) return;

         ShortcutEventArgs args = new ShortcutEventArgs { ShortcutName = ShortcutPrefix + "_rename_compbin" };
         args.SetValue("index", cdi.Index);
         args.SetValue("alias", cdi.Alias);
         Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutPrefix + "_rename_compbin", args);
         DeferSaveToPreset();
      }

      private void CompBinItemUpdateRequestChanged(object sender, CompBinItemUpdateRequestEventArgs e)
      {
         CompDataItem cdi = e.cdi;
         SaveToCompBinItem(cdi);
      }

      /// <summary>
      /// The base extra data loader runs only when an "extra_data" element is present.
      /// </summary>
      internal override void LoadExtraData(XElement xeDeserialize)
      {
         if (xeDeserialize.Element("extra_data") != null)
         {
            base.LoadExtraData(xeDeserialize);
         }
      }

      /// <summary>
      /// Rewrites the saved delegate string for this switcher. With pipes, the text before the
      /// first underscore is replaced everywhere by SwitcherName, so "x_dsk1|x_ftb" becomes
      /// "S_dsk1|S_ftb" for name S. Without pipes, only the leading prefix is swapped. The pane
      /// processes the result only when the attribute exists; the view model processes it in both
      /// cases, with an empty express delegate when the attribute is missing.
      /// </summary>
      internal override void LoadExtraData4Delegate(XElement xeDeserialize)
      {
         string del = string.Empty;
         if (xeDeserialize.Element("extra_data").IsXAttributeExistAndNotNull("TransDelegates"))
         {
            del = xeDeserialize.Element("extra_data").Attribute("TransDelegates").Value;

            if (del.Contains('|'))
            {
               string inpStr = del.Substring(0, del.IndexOf('_'));
               del = del.Replace(inpStr, m_ViewModel.SwitcherName.ToString());
            }
            else
            {
               del = m_ViewModel.SwitcherName.ToString() + del.Substring(del.IndexOf('_'));
            }
            del = m_ViewModel.SetEXPRESSDelegate(del);
            ProcessDelegateSelection(del);
         }
         else
         {
            del = m_ViewModel.SetEXPRESSDelegate("");
         }

         m_ViewModel.ProcessDelegateSelection(del);
      }


      #region MemPresetDock

      public bool IsPresetXml { get { return true; } }

      /// <summary>
      /// Saves the session into the preset first, then snapshots a thumbnail to the preset's saved
      /// file.
      /// </summary>
      private void OnMemPresetSave(object sender, MemPresetEventArgs e)
      {
         MemPreset memPreset = e.MemPreset;
         SaveToSessionAndMaybeToMemPreset(memPreset);
         string CompletePath = memPreset.SavedThumbFilename;

         CreateMemPresetThumbnail(memPreset, CompletePath);
      }

      /// <summary>
      /// Main panes snapshot the switcher output with -1 as the source index; other panes snapshot
      /// the UI source of their simulated input. The thumbnail is refreshed on the UI thread when
      /// the snapshot completes.
      /// </summary>
      private void CreateMemPresetThumbnail(MemPreset memPreset, string CompletePath)
      {
         TeeManager.SingletonInstance.TakeSnapshot(IsMain ? Thumbnail.VideoSourceType.Switcher : Thumbnail.VideoSourceType.Ui, IsMain ? -1 : m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber, CompletePath, null, 90, true, true, (_, __, ___, ____) =>
         {
            NetUtilities.InvokeIfNecessary(() => memPreset.RefreshThumbnail());
         }, null);
      }

      /// <summary>
      /// Saving as a new preset skips copying comp bin items into it.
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

      /// <summary>
      /// IsLoadingPreset blocks saves during the load, and ElementAt throws for an index outside
      /// the preset list. A successful load replaces the comp bins from the preset, restores their
      /// aliases and saves the session; a preset still on its default thumbnail is re-snapshotted
      /// about 255 ms later. A load that fails clears the preset.
      /// </summary>
      private void OnSelectMemPresetShortcut(int MemPresetIndex)
      {
         m_ViewModel.TheSwitcherPaneData.IsLoadingPreset = true;
         _currentMemPreset = Preset_Dock.Model.MemPresets.ElementAt(MemPresetIndex);
         XElement xeDeserialize = null;
         if (_currentMemPreset != null)
         {
            if ((xeDeserialize = _currentMemPreset.LoadXmlFromPreset()) != null)
            {
               if (LoadSwitcherXML(SwitcherViewModel.LoadSwitcherXml.FromMemoryPreset, xeDeserialize))
               {
                  m_ViewModel.ClearTheCompBins();
                  m_ViewModel.ImportCompBinItems(MemPresetIndex);
                  m_ViewModel.CopyCompBinItemsToCompMemPresets(m_ViewModel);
                  m_ViewModel.LoadExtraData4CompBinAliases(xeDeserialize);
                  m_ViewModel.SaveSession(SwitcherViewModel.IsNewPreset.No);
                  
                  if (_currentMemPreset.ThumbnailImage.UriSource.AbsoluteUri.Equals(_currentMemPreset.DefaultThumbUri))
                  {
                     Task.Delay(255).ContinueWith(_ => Dispatcher.BeginInvoke((Action)delegate
                     {
                        CreateMemPresetThumbnail(_currentMemPreset, _currentMemPreset.SavedThumbFilename);
                     }));
                  }
               }
               else
               {
                  _currentMemPreset.Clear();
               }
            }
         }
         m_ViewModel.TheSwitcherPaneData.IsLoadingPreset = false;
      }

      #endregion
      #region IVirtualInputsContainer Members

      public IVirtualInputsContainer VirtualInputsContainer { get; set; }

      #endregion

      #region IVirtualInput Members

      public string Title { get; set; }

      /// <summary>
      /// In LiveSet mode the count comes from the line-up info, or 0 when there is none; otherwise
      /// it is 2. Take stops at the available sources, so asking for 2 from the one-element array
      /// yields 1.
      /// </summary>
      IInputSource[] IVirtualInput.ActiveInputSources {
            get {
            int sourcesCount = m_ViewModel.TheSwitcherPaneData.FXMIXModel.Mode == SwitcherConfigurationMode.LiveSet ? (m_ViewModel.TheSwitcherPaneData.LiveSet.First().Info == null ? 0 : m_ViewModel.TheSwitcherPaneData.LiveSet.First().Info.SourcesCount) : 2;

                  return ((IVirtualInput)this).InputSources.Take(sourcesCount).ToArray();
               }
         }

      /// <summary>
      /// Built once with a single source for row 0, labelled with the first row-options label.
      /// </summary>
      IInputSource[] IVirtualInput.InputSources {
            get {
                  if (m_ViewModel != null && _inputSources == null && Entities.Versioning.IsColorGroupEnabled)
                  {
                      _inputSources = new[]{
                        new SwitcherRowInputSource(m_ViewModel.SwitcherName.ToString(), m_RowControls[0] as IUISwitcherRow, AllRowOptions[0].RowLabel, 0),
                     };
                  }
               return _inputSources;
               }
         }

      #endregion

      private void OnTCHDExit(object sender, EventArgs e)
      {
         m_Exiting = true;
      }

      internal override void DisableTakeAndTransitionWhileInEFFECTMode()
      {
      }
      #endregion

      #region Extended KB Bridge
      /// <summary>
      /// The Win32 call fills a 256-byte array with one state byte per virtual-key code.
      /// </summary>
      [DllImport("user32.dll", EntryPoint = "GetKeyboardState", SetLastError = true)]
      static extern bool NativeGetKeyboardState([Out] byte[] keyStates);

      /// <summary>
      /// Checks the buffer before the native call, which writes exactly 256 bytes.
      /// </summary>
      private static bool GetKeyboardState(byte[] keyStates)
      {
         if (keyStates == null)
            throw new ArgumentNullException("keyState");
         if (keyStates.Length != 256)
            throw new ArgumentException("The buffer must be 256 bytes long.", "keyState");
         return NativeGetKeyboardState(keyStates);
      }

      /// <summary>
      /// A failed call or any exception is caught, and the freshly allocated buffer is returned as
      /// the native call left it.
      /// </summary>
      private static byte[] GetKeyboardState()
      {
         byte[] alreadyPressedKeys = new byte[256];
         try
         {
            bool result = GetKeyboardState(alreadyPressedKeys);
            if (!result)
            {
               throw new Win32Exception(Marshal.GetLastWin32Error());
            }
         }
         catch { }
         return alreadyPressedKeys;
      }

      private static bool AnyKeyPressed()
      {
         bool ret = false;
         try
         {
            // Indexes are removed from highest to lowest, so each removal leaves the lower indexes
            // still pointing at their original keys.
            List<byte> keys = GetKeyboardState().ToList();
            keys.RemoveAt(163);       // right control key
            keys.RemoveAt(162);        // Left control key
            keys.RemoveAt(161);      // Right shift key
            keys.RemoveAt(160);         // Left shift key
            keys.RemoveAt(19);
            keys.RemoveAt(18);
            keys.RemoveAt(17);
            keys.RemoveAt(16);
            // After the first eight remaining entries are skipped, a set high bit (0x80) in any
            // state byte means that key is down; any exception yields false.
            ret = keys.Skip(8).Any(state => (state & 0x80) != 0);
         }
         catch { }
         return ret;
      }
      #endregion
   }
}
