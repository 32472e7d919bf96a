/*
 * Declares part of a switcher view model: preset and composition models, deferred UI updates,
 * undo/redo bookkeeping and the XML schema settings used for preset data. Much of the state is
 * static, so every instance shares the same undo/redo stacks, flags, action queue and schema
 * settings. The static constructor fills this shared state once, before any instance exists. Plain
 * flags and the action queue are set first. In the designer it returns early, so the background
 * thread, the schema settings, the deferred flag setters and both stacks stay null there. Any
 * exception is written to debug output and the remaining initialisation is skipped.
 */
using Components.UI.Services.Interfaces.Entities;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Xml.Linq;
using Framework.UI;
using Components.UI.Shortcuts;
using System.ComponentModel;
using Components.UI.FileBrowsers;
using Framework.UI.Localization;
using Framework.UI.Video;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services;
using Components.UI.CG;
using Components.UI.Macros;
using System.Xml;
using System.Windows;
using Components.UI.VideoControls;
using Components.UI.VideoControls.PresetDock;
using Components.UI.VideoControls.Interfaces;
using Components.UI.Switcher.Interfaces.Models;
using System.Xml.Schema;
using System.Xml.XPath;
using Modules2.Replay.WPF;

namespace Components.UI.Switcher
{
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel, IPreviewModeSupport, IShortcutProvider, ISwitcherPane, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Matches the composition bin grid: iCompBinNumColumns times iCompBinNumRows is 4 × 4 =
        /// 16.
        /// </summary>
        public const int NUM_COMP_PRESETS = 16;

        #region Private Members

        #region Static Members

        private const int    _maxTimeForLoadingEmem = 3333;
        /// <summary>
        /// Readonly, so only the static constructor can set it. It is given 75 there before the
        /// design-mode check, so it is set in the designer too.
        /// </summary>
        internal static readonly double SWITCHER_UI_TBAR_PGRBAR_DEFER;
        /// <summary>
        /// A static lock object, so every instance shares the same one.
        /// </summary>
        static object _lockMe3 = new object();
        /// <summary>
        /// Readonly; the static constructor sets it to 2.
        /// </summary>
        internal static readonly int MinLivesetSources;
        public  static readonly int iCompBinNumColumns = 4;
        public  static readonly int iCompBinNumRows    = 4;
        internal bool _ignoreSaveToPreset = false;
        private XElement _xeFXMixModel;
        private Action<int> _onSelectMemPresetShortcutAction;
        private IShortcutsService m_ShortcutsService;
        internal bool IsSwapping = false;
        /// <summary>
        /// Static, so all instances read and write one cache, keyed by an int.
        /// </summary>
        static Dictionary<int, string> _cachedAudioEffectLoadCommands = new Dictionary<int, string>();
        bool m_GardadexModeAlreadyStarted = false;
        bool _DisableLiveSetAndDskModels;
        ColumnList _columnList;
        Components.UI.Shortcuts.Shortcuts shortCuts;
        SwitcherPaneData _switcherPaneData;
        int _virtualInputIndex;
        bool _isLiveSetLegacy = false;
        bool _manuallyLoadedNewLiveSet = false;
        bool _connectedToSwitcherView;

        #endregion Static Members

        #region DeferredActions, Timers, Etc.

        DeferredAction _deferSaveToPresetAction;
        DeferredAction _deferCheckingDragModeEnabled;
        DeferredAction _deferSwitcherUndoRedoSave;
        /// <summary>
        /// Both previous-preset snapshots start as null until something is stored in them.
        /// </summary>
        XElement       _previousSavedPreset = null;
        XElement       _previousSavedSimInp = null;

        #endregion DeferredActions, Timers, Etc.

        #region Switcher UI

        Action       _saveAction;
        bool         _isPresetChanged;
        bool         _isShortCutSaving = false;

        #endregion Switcher UI

        #region Undo/Redo

        /// <summary>
        /// Capacity passed to StackSizeLimited for both UndoStack and RedoStack, so each holds at
        /// most 100 entries.
        /// </summary>
        const int         MAX_UNDO_REDO_STACK_SIZE = 100;

        #endregion Undo/Redo

        #region AUTO and TAKE

        bool _isMain;

        /// <summary>
        /// Nullable, so each of these flags has three states: true, false, or null for not set.
        /// </summary>
        public bool? ShouldBeAutoing;
        public bool? ShouldBeTaking;
        public TakeComplete IsTakeComplete;

        #endregion AUTO and TAKE

        #region Switcher UI Progress Bars

        /// <summary>
        /// One deferred progress-bar updater per bus: background, DSK1 to DSK4 and FTB. Each
        /// carries a double value.
        /// </summary>
        DeferAction<Double>        _deferUpdateBKGDPrgBar;
        DeferAction<Double>        _deferUpdateDSK1PrgBar;
        DeferAction<Double>        _deferUpdateDSK2PrgBar;
        DeferAction<Double>        _deferUpdateDSK3PrgBar;
        DeferAction<Double>        _deferUpdateDSK4PrgBar;
        DeferAction<Double>        _deferUpdateFTBPrgBar;

        #endregion Switcher UI Progress Bars

        #region FX View

        DeferredAction _deferUpdatingFXBingPage;
        bool           _positioningDataChanged;

        #endregion FX View

        bool _isTrackingLiveSet;

        /// <summary>
        /// Holds the single attribute name "z_order_position".
        /// </summary>
        private static List<string> PresetListIgnoreZOrderPos = new List<string>() { "z_order_position" };

        /// <summary>
        /// The seven reader settings are built in the static constructor from embedded schema
        /// resources. They stay null in design mode, or if an earlier step throws.
        /// </summary>
        private static XmlReaderSettings MixModeXRS;
        private static XmlReaderSettings MixModeExcludeXRS;
        private static XmlReaderSettings LiveSetXRS;
        private static XmlReaderSettings LiveSetExcludeXRS;
        private static XmlReaderSettings SimInpXRS;
        private static XmlReaderSettings SimInpExcludeXRS;
        private static XmlReaderSettings SimInpExcludeTBarPosSpdXRS;

        /// <summary>
        /// Written through the KeepBarelyAlive1 deferred action rather than directly.
        /// </summary>
        private static bool Ignore1stPresetChanged = false;

        private Compositions _compositions;
        private MemPresetDockModel _MemPresetDockModel;
        private MemPresetDockModel _CompMemPresetModel;

        /// <summary>
        /// Static colour maps keyed by string and shared by all instances.
        /// </summary>
        private static Dictionary<string, System.Windows.Media.Color> TopColors = new Dictionary<string, System.Windows.Media.Color>();
        private static Dictionary<string, System.Windows.Media.Color> BottomColors = new Dictionary<string, System.Windows.Media.Color>();

        /// <summary>
        /// XPath that selects every descendant of the context node carrying a main_source,
        /// preview_source or source attribute. ListXPaths lists the same three names.
        /// </summary>
        private const string _main_source_preview_source_source = ".//*[@main_source|@preview_source|@source]";
        private static List<string> ListXPaths = new List<string> { "main_source", "preview_source", "source" };

        private const double DoCutIfLessThanOrEqualToFrames = 2d;

        #endregion Private Members

        #region Properties

        public bool? IsAUTOing { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is main.
        /// </summary>
        public bool IsMain
        {
            get
            {
                return _isMain;
            }
            set
            {
                _isMain = value;               
            }
        }
         

        public bool SwitcherViewModelFinishedSetup {get; set;}

        public SimulatedInputData FXViewSimInpData { get; set; }

        /// <summary>
        /// Static, so serialization is guarded by one lock across all instances.
        /// </summary>
        private static object m_SerializationObjectLock = new object();
        public string UndoPresetFilePath { get; private set; }

        public XElement xeUndoRedoPreset { get; internal set; } 

        /// <summary>
        /// These flags are static and shared by every switcher. The static constructor sets the
        /// three booleans to false; SaveUndoIndex is left null.
        /// </summary>
        public static string SaveUndoIndex { get; set; }        
        public static bool AbortUndoRedo { get; set; } 
        public static bool IsUndoRedoSavingAll { get; set; } 
        public static bool IsPreparing4UndoRedoSave { get; set; } 

        public static Action UndoAction { get; set; }
        public static Action RedoAction { get; set; }

        /// <summary>
        /// Undoing and Redoing are changed through DeferUndoing and DeferRedoing. Their setters can
        /// also be called directly.
        /// </summary>
        internal static bool Undoing { get; set; }
        internal static bool Redoing { get; set; }
        internal static bool Saving { get; set; }

        internal static Dictionary<string, string> SwitcherBtnShrtCt2SrcNameMapping { get; set; }


        /// <summary>
        /// Each entry is one snapshot: a dictionary from an int key to an XElement. Both stacks are
        /// capped at MAX_UNDO_REDO_STACK_SIZE entries.
        /// </summary>
        internal static StackSizeLimited<Dictionary<int, XElement>> UndoStack { get; set; }
        internal static StackSizeLimited<Dictionary<int, XElement>> RedoStack { get; set; }

        internal static bool AnyMainMEPresetChanged { get; set; }
         
        /// <summary>
        /// Queue of actions, created before the design-mode check, so it exists even in the
        /// designer.
        /// </summary>
        internal static BlockingCollection<Action> SwitcherUndoRedoSaveMessages { get; set; }
        
        /// <summary>
        /// Remains null in design mode, or if the static constructor throws before starting it.
        /// </summary>
        private static Thread SwitcherUndoRedoSaveThread = null;
        internal static bool UndoRedoAddedToDict { get; set; }
        internal static bool UndoRedoIgnoreIncDefSave { get; set; }
        internal static bool IsMETabIndexChanging { get; set; }

        /// <summary>
        /// Sets Ignore1stPresetChanged at Normal dispatcher priority instead of assigning it
        /// inline.
        /// </summary>
        private static DeferAction<bool> KeepBarelyAlive1 = null;

        private static UndoRedoLastAction LastUndoRedoAction;

        private static UndoRedoSaveState urss;

        /// <summary>
        /// Deferred setters for the Redoing, Undoing and IsUndoRedoSavingAll flags, all at Normal
        /// dispatcher priority.
        /// </summary>
        private static DeferAction<bool> DeferRedoing;
        private static DeferAction<bool> DeferUndoing;
        private static DeferAction<bool> DeferSaving;

        internal FXViewEventArgs.FXViewAction FxViewAction { get; private set; }

        internal List<string> UndoRedoList { get; set; }

        internal XElement FXStartingSimInp { get; set; }
        public bool IsSendingToPreViz { get; set; }
        public bool IsPreparingToSendPreViz { get; set; }
        public bool IsTakingFromPreViz { get; set; }

        public List<ReplayState> ListOfReplays { get; set; }

        /// <summary>
        /// Returns the _compBinCounter list itself, so callers see and can change the same list.
        /// </summary>
        public List<CompBinDumbnailCounter> CompBinCounter { get { return _compBinCounter; } }

        public bool ConnectedToSwitcherView
        {
            // Reads the backing field, not TheSwitcherPaneData.
            get => _connectedToSwitcherView;
            set
            {
                // The chained assignment updates the pane data and the backing field with the same
                // value. The static event then fires on every set, even when the value is
                // unchanged. Because the event is static, its handlers hear from any instance,
                // with this instance as sender.
                TheSwitcherPaneData.ConnectedToSwitcherView = _connectedToSwitcherView = value;
                SwitcherViewModelConnectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Compositions Composition
        {
            get
            {
                return _compositions;
            }
        }

        public MemPresetDockModel MemPresetDockModel
        {
            get
            {
                return _MemPresetDockModel;
            }
        }

        public MemPresetDockModel CompMemPresetModel
        {
            get
            {
                return _CompMemPresetModel;
            }
        }

        public string CopyToPreViz
        {
            get
            {
                // For example, a SwitcherName whose ToString gives "ME1" yields
                // "ME1_copy_to_previz".
                return TheSwitcherPaneData.SwitcherName.ToString() + "_copy_to_previz";
            }
        }

        public string LoadFromPreViz
        {
            get
            {
                // Same pattern as CopyToPreViz, with the suffix "_load_from_previz".
                return TheSwitcherPaneData.SwitcherName.ToString() + "_load_from_previz";
            }
        }

        public List<SwitcherRow> ListOfSwitcherRows { get; set; }

        public LoadSwitcherXml LoadSwitcherXmlStatus { get; set; }

        #endregion Properties

        #region Events

        public event EventHandler<SourceChangeArgs> SourceAChanged;
        public event EventHandler<SourceChangeArgs> SourceBChanged;
        public event EventHandler<TbarGrabbedEventArgs> TbarGrabbed;
        public event EventHandler<ManualTbarGrabbedEventArgs> TBarManuallyGrabbed;
        public event EventHandler NotifyViewToSave;
        public event EventHandler ModeChanged;
        public event EventHandler ForcePresetSaveChanged;
        /// <summary>
        /// Private and static, so only this class can subscribe, and the subscription covers every
        /// instance.
        /// </summary>
        private static event EventHandler SwitcherViewModelConnectedChanged;
        public static event EventHandler<FrmBfrChangedEventArgs> FrmBfrChanged;
        public event EventHandler UnLoadPreset;
        public event EventHandler<UndoRedoChangedEventArgs> UndoRedoChanged;
        public event EventHandler<SimulatedInputNumChangedEventArgs> SwitcherPaneModeChanged;
        public event EventHandler SwitcherPaneConfigurationModeChanged;
        public event EventHandler CompSpeedChanged;
        public event EventHandler BkgdHasTakenChanged;

        # endregion Events

        #region Static Constructor

        /// <summary>
        /// Runs once per process, before the first instance or static member is used.
        /// </summary>
        static SwitcherViewModel()
        {
            try
            {
                SWITCHER_UI_TBAR_PGRBAR_DEFER = 75d;
                MinLivesetSources = 2;
                IsUndoRedoSavingAll = false;
                AbortUndoRedo = false;
                IsPreparing4UndoRedoSave = false;
                SwitcherBtnShrtCt2SrcNameMapping = new Dictionary<string, string>();
                AnyMainMEPresetChanged = false;
                UndoRedoAddedToDict = false;
                UndoRedoIgnoreIncDefSave = false;
                SwitcherUndoRedoSaveMessages = new BlockingCollection<Action>();

                // GetIsInDesignMode needs a DependencyObject, so a throwaway one is created. In
                // the designer everything after this point is skipped.
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                    return;

                // IsBackground keeps this thread from holding the process open at shutdown. It
                // runs ProcessSwitcherUndoRedoSaveMessages at above-normal priority.
                SwitcherUndoRedoSaveThread = new Thread(ProcessSwitcherUndoRedoSaveMessages)
                {
                    Name = "UI.SwitcherUndoRedoSaveMsgs",
                    Priority = ThreadPriority.AboveNormal,
                    IsBackground = true
                };
                SwitcherUndoRedoSaveThread.Start();

                KeepBarelyAlive1 = new DeferAction<bool>(ign => { Ignore1stPresetChanged = ign; }, System.Windows.Threading.DispatcherPriority.Normal, false);

                // Local helper that builds schema-validating settings from a manifest resource. If
                // the resource is missing, the stream is null and no schema is added, but the
                // settings are still returned rather than failing.
                XmlReaderSettings CreateSchemaSettings(string resourceName)
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.ValidationType = ValidationType.Schema;
                    System.IO.Stream schemaStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                    if (schemaStream != null)
                        settings.Schemas.Add(null, XmlReader.Create(schemaStream));
                    return settings;
                }

                // Resource names are the assembly-qualified paths of the embedded .xsd files. Each
                // kind of data has a full schema and an "exclude" variant, and the simulated input
                // data has a third variant.
                MixModeXRS                 = CreateSchemaSettings("Components.UI.Switcher.Schemas.dsk_preset.xsd");
                MixModeExcludeXRS          = CreateSchemaSettings("Components.UI.Switcher.Schemas.dsk_preset_exclude.xsd");
                LiveSetXRS                 = CreateSchemaSettings("Components.UI.Switcher.Schemas.liveset_preset.xsd");
                LiveSetExcludeXRS          = CreateSchemaSettings("Components.UI.Switcher.Schemas.liveset_preset_exclude.xsd");
                SimInpXRS                  = CreateSchemaSettings("Components.UI.Switcher.Schemas.simulated_input.xsd");
                SimInpExcludeXRS           = CreateSchemaSettings("Components.UI.Switcher.Schemas.simulated_input_exclude.xsd");
                SimInpExcludeTBarPosSpdXRS = CreateSchemaSettings("Components.UI.Switcher.Schemas.simulated_input_exclude_tbar_positionspeed.xsd");

                // Each defer wraps a plain assignment, so the flag changes through the dispatcher
                // at Normal priority.
                DeferRedoing = new DeferAction<bool>(redoing => { Redoing = redoing; }, System.Windows.Threading.DispatcherPriority.Normal, false);
                DeferUndoing = new DeferAction<bool>(undoing => { Undoing = undoing; }, System.Windows.Threading.DispatcherPriority.Normal, false);
                DeferSaving  = new DeferAction<bool>(saving  => { IsUndoRedoSavingAll = saving; }, System.Windows.Threading.DispatcherPriority.Normal, false);

                urss = new UndoRedoSaveState();

                // Both stacks are created here with a cap of 100 snapshots. Outside design mode,
                // their only other assignment is through the internal setters.
                RedoStack = new StackSizeLimited<Dictionary<int, XElement>>(MAX_UNDO_REDO_STACK_SIZE);
                UndoStack = new StackSizeLimited<Dictionary<int, XElement>>(MAX_UNDO_REDO_STACK_SIZE);
            }
            catch (Exception ex)
            {
                // The label passed here says SwitcherPaneViewModel even though the class is
                // SwitcherViewModel. Statements after the failing one never run, so later static
                // members can remain null.
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(ex.ToString(), "SwitcherPaneViewModel.ctor");
            }
        }

        #endregion Static Constructor
    }
}
