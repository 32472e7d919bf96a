/*
 * Holds the static state of the switcher UI and moves switcher XML in both directions. The static
 * constructor picks default sources and builds linked outgoing and incoming SimulatedInputData
 * pairs: one for the main bus and one for each DDR, virtual input, programmable virtual input and
 * preview column. It also wires the shortcut handlers. Construct then creates one
 * SwitcherViewModel per pane. Outgoing edits leave through SendXML, and incoming updates pass
 * through IncomingMessage into the incoming twins. RefreshAlreadyCalled gates both directions, and
 * bLoadedAllSwitcherPreset, set by the first incoming update, gates paging and the page XML built
 * by GetSwitcherXML and UpdatePage.
 */
namespace Components.UI.Switcher {
	using Components.UI.Config;
	using Components.UI.Controls;
	using Components.UI.Controls.Utilities;
	using Components.UI.Services.Interfaces.Entities;
	using Components.UI.Services.Interfaces.Services;
	using Components.UI.Services.Services;
	using Components.UI.Shortcuts;
	using Components.UI.Styles;
	using Components.UI.Switcher.Entities;
	using Components.UI.Switcher.Interfaces.Constants;
	using Components.UI.Switcher.Interfaces.Views;
	using Components.UI.Switcher.Models;
	using Components.UI.VideoControls.Interfaces;
	using Framework.UI;
	using Framework.UI.Video.WebServer;
	using FrameWork.Communication3.CLR;
	using FrameWork.Win32Utilities;
	using ControlsHelper = Components.UI.Controls.ControlsHelper;
	using System;
	using System.Collections;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Text;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Media;
	using System.Xml.Linq;
	using System.Xml.XPath;
	using IShortcutProvider = Components.UI.Services.Interfaces.Entities.IShortcutProvider;


	public partial class Switcher {
		/// <summary>
		/// this list keeps track of the virtual inputs that have changed before and after SwitRow gets changed
		/// </summary>
		private static List<int> VirtualInputsThatSwapped;
		/// <summary>
		/// Per-direction source-change processors, both fetched from ProcessSourceChanges.Instance
		/// in Construct. DoFirstTimeOnly asks the incoming one to replay a Main source change
		/// shortly after the first update arrives.
		/// </summary>
		public static ProcessSourceChanges process_Outgoing_Source_Changes;
		public static ProcessSourceChanges process_Incoming_Source_Changes;
		public static ProcessTally processTallyLights;
		/// <summary>
		/// Created in the static constructor after the design-mode check and exposed read-only
		/// through Buses, so it stays null when that check returns early.
		/// </summary>
		private static BusList m_BusList;
		/// <summary>
		/// Set by SwitcherExit before each view model saves its state; volatile so other threads
		/// see the change without taking a lock.
		/// </summary>
		public static volatile bool bSwitcherExiting = false;
		/// <summary>
		/// Counted once in the static constructor as one FTB, plus the main DSKs, plus a background
		/// and its DSKs for every virtual input column. For example, 4 main DSKs, 4 ME DSKs and 2
		/// virtual inputs give 1 + 4 + 5 * 2 = 15. It keeps its default of 0 when the constructor
		/// returns early in design mode.
		/// </summary>
		public static readonly int iTotalNumberOfDSKs;
		public static readonly int MA_COMP_A;
		public static readonly int MA_COMP_B;
		public static readonly int ME_COMP_A;
		public static readonly int ME_COMP_B;


		/// <summary>
		/// Filled by Construct in pane order: the main pane first, then V1 to V8 as their columns
		/// exist. UpdatePage and GetSwitcherXML read the first entry as the main pane, and
		/// UpdatePage pairs later entries with virtual inputs by position, so this order matters.
		/// The PREVIZ view model is kept apart in PREVIZSwitcherVIewModel.
		/// </summary>
		public static List<SwitcherViewModel> ListOfTheSwitcherViewModels = new List<SwitcherViewModel>();
		/// <summary>
		/// The panes SwitchToPage walks through to tick bank buttons and show the requested button
		/// page.
		/// </summary>
		public static List<ISwticherViewPane> ListOfISwitcherViewPane = new List<ISwticherViewPane>();
		public static List<ISwitcherView> ListOfISwitcherView = new List<ISwitcherView>();

		/// <summary>
		/// Profile specific Colors that is used in the main tabcontrol pane. M & E portion.
		/// </summary>
		public static List<Brush> METabColors = null;

		/// <summary>
		/// Profile specific Colors that is used in the main tabcontrol pane. Coumpositing portion.
		/// </summary>
		public static List<Brush> CPTabColors = null;

		public static Dictionary<eDSK, SwitcherViewModel> eDskToSVModel = new Dictionary<eDSK, SwitcherViewModel>();
		/// <summary>
		/// This is to keep track of which sources switched, since the last time the speed was called.
		/// If this is set to true, cached value of the rate on the Main needs to be synced up with the VI.
		/// </summary>
		private static BitArray SpecialCaseWhereSourcesSwappedAndSpeedNotReturned = new BitArray(4, false);

		public static OnyxButton BtnExpanderUndo;

		public static OnyxButton BtnExpanderRedo;

		/// <summary>
		/// this points to the programmable virtual inputs in AComp SRC 1
		/// </summary>
		public static readonly string DefSourceASource = "";
		/// <summary>
		/// this points to the programmable virtual inputs in BComp SRC 1
		/// </summary>
		public static readonly string DefSourceBSource = "";
		/// <summary>
		/// this points to the first programmable virtual inputs in AComp SRC 2
		/// </summary>
		public static readonly string DefSourceCSource = "";
		/// <summary>
		/// this points to the first programmable virtual inputs in BComp SRC 2
		/// </summary>
		public static readonly string DefSourceDSource = "";
		/// <summary>
		/// this points to the programmable virtual inputs in Overlay 1
		/// </summary>
		public static readonly string DefOvr1Source = "";
		/// <summary>
		/// this points to the programmable virtual inputs in Overlay 2
		/// </summary>
		public static readonly string DefOvr2Source = "";
		/// <summary>
		/// this points to the programmable virtual inputs in Overlay 3
		/// </summary>
		public static readonly string DefOvr3Source = "";
		/// <summary>
		/// this points to the programmable virtual inputs in Overlay 4
		/// </summary>
		public static readonly string DefOvr4Source = "";
		/// <summary>
		/// this points to the programmable virtual inputs in FTB
		/// </summary>
		public static readonly string DefFTBSource = Black;
		/// <summary>
		/// this messages comes with the "Switch Banks 1, 2, or 3" button
		/// </summary>
		public static int GeminiBank = 0;


		/// <summary>
		/// Starts at None, whose value 4 lies past the four page entries of SwitBtnPage.
		/// </summary>
		public static SwitBtnPage SwitcherBtnCurrentPage = SwitBtnPage.None;
        /// <summary>
        /// Receives the annotated switcher XML from UpdatePage under the switcher key.
        /// </summary>
        public static PageDictionary pgDic = new PageDictionary();
        /// <summary>
        /// Filled by VirtualInputSetup with the background, DSK and FTB layers that exist for the
        /// main pane, for each present virtual input and for PREVIZ.
        /// </summary>
        public static List<eDSK> ListOfAvaileDSKs = new List<eDSK>();


		#region properties


		#region properties


		/// <summary>
		/// Read only reference for the buses.
		/// </summary>
		public static BusList Buses {
			get { return m_BusList; }
		}
		public static SourceData XDSourceData { get; set; }
		public static ColumnList TheColumnList {
			get {
				// Fetched from ColumnList.GetColumnList on every read rather than cached in this
				// class.
				return ColumnList.GetColumnList();
			}
		}
		/// <summary>
		/// Holds only the outgoing half of each pair, with the main bus first; the incoming halves
		/// are reached through Twin. Built by SimulatedInputDataSetup.
		/// </summary>
		public static List<SimulatedInputData> ListOfAllOutSimulatedInputData { get; set; }

		public static Dictionary<eSimInpDataType, SimulatedInputData> AllSimulatedInputData {
			get {
				if (ListOfAllOutSimulatedInputData == null)
					return null;

				// Rebuilt on every read. Grouping by SimInpDataType and keeping the first entry of
				// each group means a duplicate type resolves to the earlier list item, instead of
				// throwing as ToDictionary on the raw list would. Code that indexes it several
				// times in a row rebuilds it each time.
				return ListOfAllOutSimulatedInputData.ToLookup(simInpData => simInpData.SimInpDataType).ToDictionary(kv => kv.Key, kv => kv.First());
			}
		}

		/// <summary>
		/// Created by Construct only when a PREVIZ column exists. It is registered for shortcuts on
		/// its own because it is not in ListOfTheSwitcherViewModels.
		/// </summary>
		public static SwitcherViewModel PREVIZSwitcherVIewModel { get; set; }
		public static Visibility MediaPane { get; set; }
		#endregion properties


		#region Events

		/// <summary>
		/// FinishedProcessingMsgs is raised with the direction after outgoing builds, and during
		/// incoming processing before first-time setup. FinishedProcessingMsgs3 is raised for
		/// incoming messages only after that setup.
		/// </summary>
		public static event EventHandler<FinishedProcessingMsgsEventArgs> FinishedProcessingMsgs;
		public static event EventHandler<FinishedProcessingMsgsEventArgs> FinishedProcessingMsgs3;

		/// <summary>
		/// Both are raised by OnSwitcherViewModelsCreated: the first before
		/// IsSwitcherViewModelsCreated is set, the second after.
		/// </summary>
		public static event EventHandler SwitcherViewModelsCreated;
		public static event EventHandler SwitcherViewModelsCreatedCompleted;

		#endregion Events

		#endregion

		/// <summary>
		/// Zero-based bank page last applied by SwitchToPage; it only changes once all presets have
		/// loaded.
		/// </summary>
		public static int CurrentPage {
			get { return _CurrentPage; }
			protected set { _CurrentPage = value; }
		}

		/// <summary>
		/// Read from SwitcherInputs.NumberOfPages in the static constructor; SwitchToPage uses it
		/// as the bound for wrapping or clamping.
		/// </summary>
		public static int NumberOfPages {
			get { return _NumberOfPages; }
			protected set { _NumberOfPages = value; }
		}


		private static int _CurrentPage;
		private static int _NumberOfPages = 1;

		private static ConcurrentDictionary<string, (int switcherInputNumber, int loadEmemForMaMeIndex, string EventTheStamp)> _activatedLoadEmemForMaMeTimeStamp;

		/// <summary>
		/// Ids that wait for a matching id in an incoming update_ids list, each with its switcher
		/// input number, preset index and a tag. TriggerOutgoingSwitcherXmlID adds entries, and
		/// ProcessId publishes and removes them when the id comes back. Created at the end of the
		/// static constructor, so it is null if that constructor returned early.
		/// </summary>
		public static ConcurrentDictionary<string, (int switcherInputNumber, int loadEmemForMaMeIndex, string EventTheStamp)> ActiveLoadEmemForMaMeTimeStamp {
			get =>_activatedLoadEmemForMaMeTimeStamp;
			set => _activatedLoadEmemForMaMeTimeStamp = value;
		}

		public static event EventHandler CrossPointModelSet;

		private static CrosspointModel _CrosspointModel;

		/// <summary>
		/// Every assignment raises CrossPointModelSet with a null sender, even when the same model
		/// is assigned again.
		/// </summary>
		public static CrosspointModel CrosspointModel {
			get { return _CrosspointModel; }
			set {
				_CrosspointModel = value;
				CrossPointModelSet?.Invoke(null, EventArgs.Empty);
			}
		}


		#region debug 
		/// <summary>
		/// set to true if we want to see ths sent and incoming XML messages
		/// </summary>
		internal static bool bPrindOutgoingXML = false;
		internal static bool bPrintIncomingXML = false;
		internal static bool bPrintLoadedSession = false;
		internal static bool bPrintSavedSession = false;
		internal static bool bPringProcessSrcChanges = false;
		internal static bool bPreVizTAKE = false;
		internal static bool DebugSendingXML = false;
		public static bool bPrintAutoPlay = false;
		public static bool bPrintAudioFollow = false;
		internal static bool bPrintColorGroup = false;
		internal static bool PrintCSSwitcherButtons = false;
		
		internal static bool PrintColumnInfo = false;

		internal static bool bPrintOutUndoRedoChange = false;

		internal static bool bPrintLiveSetSetPreview = false;

		/// <summary>
		/// prints on the button border which switcher btn display is on.
		/// </summary>
		internal static bool ShowSwitcherBtnUI = false;

		internal static bool bUITBarValue = false;

		internal static bool bPrintCompBinLiveSet = false;

		/// <summary>
		/// were dealing with an MRE ES version
		/// </summary>
		internal static bool bMRE = false;

		internal static bool RequestedPage = false;

		internal static bool ShowCompBinAction = false;
		internal static bool bPrintDSKsLoadState = false;


		public static bool bStartStopWatch = false;

		/// <summary>
		/// print xml created for the Emulated switcher
		/// </summary>
		public static bool bPrintWebSwitcherXML = false;

		internal static bool IPSourcesExist = false;

		/// <summary>
		/// use this to debug when the comparisson of reference count to total count is greater than 1.  
		/// </summary>
		internal static bool bIgnoreResetRefCount = false;

		public static bool PrintPresetLoading = false;

		#endregion debug

		/// <summary>
		/// allows for adjustable TB brightness
		/// </summary>
		public static double SwitcherTBarBrightness = 1.05;

		/// <summary>
		/// Main and ME DSK counts come from Versioning in the static constructor. They size the
		/// overlay lists in GetSwitcherXML, the fade-to-black slot index in CutToBlack and the
		/// layer list in VirtualInputSetup.
		/// </summary>
		public static int iMain_num_dsks = 0;

		public static int iME_num_dsks = 0;

		/// <summary>
		/// One background T-bar, one per DSK and one fade-to-black; for example, 4 DSKs give 6.
		/// </summary>
		public static int iTotalMainTBars = 0;

		public static int iTotalMETBarsPerSwitcherPane = 0;

		internal static readonly int DEFAULT_DECIMATION_FACTOR = 4;

		internal static readonly int SET_DECIMATION_FACTOR = 1;

		private static SwitcherServer m_SwitcherServer = null;

		/// <summary>
		/// Set once, under objLock, by whichever of SendXMLRefresh or
		/// SwitcherdAskedToBuildXMLStateAndSend runs first. Until then IncomingMessage drops
		/// messages and the parameterless SendXML sends nothing.
		/// </summary>
		public static volatile bool RefreshAlreadyCalled = false;

		public static volatile bool StartCheckingRefCount = false;

		public static volatile bool ModuleRefreshCalled = false;

		public static volatile bool IsSwitcherModuleReady = false;

		public static volatile bool bFinishedLoading = false;

		/// <summary>
		/// Set by DoFirstTimeOnly on the first processed incoming update; SwitchToPage and
		/// UpdatePage do nothing visible until it is true.
		/// </summary>
		public static volatile bool bLoadedAllSwitcherPreset = false;
		
		/// <summary>
		/// Set by the delayed task in DoFirstTimeOnly about 3.3 seconds after the first update,
		/// just before the save-all shortcut is triggered.
		/// </summary>
		public static volatile bool bLoadedAllSwitcherPresetSpecial = false;

		public static volatile bool SwitcherLoaded = false;
		public static bool CompletelyLoaded = false;

		/// <summary>
		/// Maintained by IsBlackenedState. CheckBlackenState stays true until a black state is
		/// seen; once it is false, the next message clears IsBlackState.
		/// </summary>
		public static bool IsBlackState = false;
		public static bool CheckBlackenState = true;

		public static bool IgnorePgrGenKBAlt = false;

		public static Position_Value<double> GPUMemory1 = new Position_Value<double>(0);
		public static Position_Value<double> GPUMemory2 = new Position_Value<double>(0);

		public static bool bMETabOpenedFirstTime = false;

		public static bool IsGeminiConnected = false;

		public static bool IgnoreBanks = false;

		public static SwitcherOutXmlMsg switcher_outgoing_xml_msgs = null;

		public static volatile bool IsSwitcherViewModelsCreated = false;

		public static bool DebugAUTOPLAY = false;

		public static HashSet<string> SurfacesConnected { get; set; } = new HashSet<string>();

		/// <summary>
		/// Command name passed to Xml.Send for every outgoing switcher message.
		/// </summary>
		private const string _switcherCmd = "switcher:command";
		/// <summary>
		/// Root element name given to each incoming message in IncomingMessage and to the snapshot
		/// built by GetSwitcherXML.
		/// </summary>
		private const string _switcherUpd = "switcher_update";

		public const string main_source = "main_source";
		public const string preview_source = "preview_source";
		public const string id = "id";
		public const string update_ids = "update_ids";
		public const string switcher_overlays = "switcher_overlays";
		public const string z_order_position = "z_order_position";
		public const string source = "source";
		public const string tbar = "tbar";
		public const string position = "position";
		public const string speed = "speed";
		public const string _inputs = "inputs";
		public const string simulated_input = "simulated_input";
		public const string simulated_input_number = "simulated_input_number";
		public const string source_a = "source_a";
		public const string source_b = "source_b";
		public const string source_c = "source_c";
		public const string source_d = "source_d";
		public const string overlay = "overlay";

		private const string _current_speed  = "current_speed";
		private const string _slow_speed  = "slow_speed";
		private const string _medium_speed  = "medium_speed";
		private const string _fast_speed  = "fast_speed";
		private const string _iso_label = "iso_label";
		private const string _button_label = "button_label";
		private const string _physical_input_number = "physical_input_number";
		private const string _physical_input = "physical_input";

		public const string effect = "effect";

		public const string btn = "btn - ";

		public const string hyphen = " - ";

		public const string ms = " ms";

		

		public const string SENTOUT = "SENT.OUT"; //trigger every event: xml sent to the calling auto

		public const string RECEIVED = "RECEIVED";  //delay between xml that was sent to calling app then auto back that got processed by UI main.exe level

		public const string BUTTONLIT = "BUTTON.LIT";  

		public const string SW_BTN_PERF = "SW_BTN_PERF";

		public const string THREECROSSES = "+++";

		public const string silent = "silent";

		public const string virtualinputs = "virtualinputs";
		public const string main = "main";
		public const string tbar1 = "tbar1";

		/// <summary>
		/// Separates the id or timestamp parts of the state strings built in ProcessId.
		/// </summary>
		public const char pipe = '|';  // don't change it

		public const char underscore = '_';

		public const string append_delegate = "_delegate";

		public const string mix_effect = "mix_effect";
		public const string switcher = "switcher";
		public const string index = "index";
		public const string first = "1st";
		public const string main_a_row_named_input = "main_a_row_named_input";
		public const string main_a_row = "main_a_row";

        public const string PREVIEW = "PREVIEW";

		public const string ME_PREVIEW = "ME_PREVIEW";

        public const string PREVIZ = "PREVIZ";

        public const string Black = "Black";

        public const string Dot = ".";

		/// <summary>
		/// IsBlackenedState checks these attribute names in this order and stops at the first one
		/// holding a real value. Reordering them changes which attribute decides the black state.
		/// </summary>
		private static List<string> ListXPaths = new List<string>() {main_source, preview_source, source}; // the order here should not change!!


		/// <summary>
		/// Selects every descendant element of the context node that carries any of the three
		/// source attributes.
		/// </summary>
		private const string _main_source_preview_source_source = ".//*[@main_source|@preview_source|@source]";

		/// <summary>
		/// Buffer reused by IsBlackenedState for each attribute value it reads.
		/// </summary>
		private static StringBuilder sbSource = new StringBuilder(7777);

		public const string wait_switcher_update_finish = "wait_switcher_update_finish";

		/// <summary>
		/// Serializes the two one-time refresh methods so that only one of them builds and sends
		/// the full state.
		/// </summary>
		private static object objLock = new object();

		private static List<string> IgnorePrevNum = new List<string>() { "preview_number" };


		/// <summary>
		/// Constructor.  Constructs a switcher class and builds all the lists of switcher sources for ther switcher
		/// pane.
		/// </summary>
		static Switcher() {

			// Errors anywhere in this block are only logged, and the shortcut wiring after the
			// catch still runs. A return inside the block, however, leaves the constructor
			// entirely.
			try {

				// Keeps IsGeminiConnected in step with every GeminiConnect call.
				GeminiChanged += Switcher_GeminiChanged;


				iMain_num_dsks = Components.UI.Switcher.Entities.Versioning.MainNumDSKs;
				iME_num_dsks = Components.UI.Switcher.Entities.Versioning.MENumDSKs;


				// Defaults prefer DDR columns, then hardware inputs, then Black. With two or three
				// columns of the chosen type, sources A and B and overlays 1 and 2 take columns 0
				// and 1, while C and D keep their empty initial value. With four or more columns,
				// C and D take columns 2 and 3.
				if (TheColumnList.GetColumnByType(ColumnType.DDR).Count >= 2) {
					DefSourceASource = TheColumnList.GetColumnByType(ColumnType.DDR).ElementAt(0).Id;
					DefSourceBSource = TheColumnList.GetColumnByType(ColumnType.DDR).ElementAt(1).Id;

					if (TheColumnList.GetColumnByType(ColumnType.DDR).Count >= 4) {
						DefSourceCSource = TheColumnList.GetColumnByType(ColumnType.DDR).ElementAt(2).Id;
						DefSourceDSource = TheColumnList.GetColumnByType(ColumnType.DDR).ElementAt(3).Id;
					}

					DefOvr1Source = TheColumnList.GetColumnByType(ColumnType.DDR).ElementAt(0).Id;
					DefOvr2Source = TheColumnList.GetColumnByType(ColumnType.DDR).ElementAt(1).Id;
				}
				else if (TheColumnList.GetColumnByType(ColumnType.HardwareInput).Count >= 2) {
					DefSourceASource = TheColumnList.GetColumnByType(ColumnType.HardwareInput).ElementAt(0).Id;
					DefSourceBSource = TheColumnList.GetColumnByType(ColumnType.HardwareInput).ElementAt(1).Id;

					if (TheColumnList.GetColumnByType(ColumnType.HardwareInput).Count >= 4) {
						DefSourceCSource = TheColumnList.GetColumnByType(ColumnType.HardwareInput).ElementAt(2).Id;
						DefSourceDSource = TheColumnList.GetColumnByType(ColumnType.HardwareInput).ElementAt(3).Id;
					}

					DefOvr1Source = TheColumnList.GetColumnByType(ColumnType.HardwareInput).ElementAt(0).Id;
					DefOvr2Source = TheColumnList.GetColumnByType(ColumnType.HardwareInput).ElementAt(1).Id;
				}
				else {
					DefSourceASource = Black;
					DefSourceBSource = Black;
					DefSourceCSource = Black;
					DefSourceDSource = Black;
					DefOvr1Source = Black;
					DefOvr2Source = Black;
				}


				// Overlays 3 and 4 prefer the first two frame buffer columns and fall back to
				// hardware inputs. Without frame buffers, they can therefore take the same
				// hardware inputs as overlays 1 and 2.
				if (TheColumnList.GetColumnByType(ColumnType.FrameBuffer).Count >= 2) {
					DefOvr3Source = TheColumnList.GetColumnByType(ColumnType.FrameBuffer).ElementAt(0).Id;
					DefOvr4Source = TheColumnList.GetColumnByType(ColumnType.FrameBuffer).ElementAt(1).Id;
				}
				else if (TheColumnList.GetColumnByType(ColumnType.HardwareInput).Count >= 2) {
					DefOvr3Source = TheColumnList.GetColumnByType(ColumnType.HardwareInput).ElementAt(0).Id;
					DefOvr4Source = TheColumnList.GetColumnByType(ColumnType.HardwareInput).ElementAt(1).Id;
				}
				else {
					DefOvr3Source = Black;
					DefOvr4Source = Black;
				}

				DefFTBSource = Black;

				// Must run before anything reads AllSimulatedInputData. It also needs a column
				// whose data type is PREVIEW; otherwise the dictionary lookup throws and the catch
				// below skips the rest of this block.
				SimulatedInputDataSetup();

				NumberOfPages = SwitcherInputs.NumberOfPages;

				// True when at least one hardware input column is marked as an IP source.
				IPSourcesExist = TheColumnList.Any((col) => col.Type == ColumnType.HardwareInput && col.IsIPSource);

				// Outside a running application, or in the designer, the constructor stops here.
				// The T-bar counts, VirtualInputSetup, the outgoing message builder, Buses,
				// iTotalNumberOfDSKs and the shortcut handlers are never set up, and
				// VirtualInputsThatSwapped and ActiveLoadEmemForMaMeTimeStamp stay null.
				if (System.Windows.Application.Current == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
					return;

				// Ties the helper's error checking to the outgoing XML print flag.
				Components.UI.Controls.ControlsHelper.CheckForAnyErrors = bPrindOutgoingXML;


				iTotalMainTBars = 1 + iMain_num_dsks + 1; //DSKs for main + bkgd + fade to black

				iTotalMETBarsPerSwitcherPane = 1 + iME_num_dsks + 1; //DSKs for each ME + bkgd + fade to black


				// Subscribed here so that raising FinishedLoading through FinishedSwitcherLoading
				// reaches Switcher_FinishedLoading and sets bFinishedLoading.
				FinishedLoading += Switcher_FinishedLoading;

				VirtualInputSetup();


				// The outgoing builder singleton must be constructed before any SendXML or refresh
				// call builds XML from it.
				switcher_outgoing_xml_msgs = SwitcherOutXmlMsg.Instance;

				switcher_outgoing_xml_msgs.Construct();

				m_BusList = new BusList();
				iTotalNumberOfDSKs = 1 + iMain_num_dsks + ((1 + iME_num_dsks) * TheColumnList.Count(col => col.Type == ColumnType.VirtualInput));  //1 FTB + total # of DSKs on each VI

				LazySingleton<ControlSurface>.Instance.ModifierKeyChanged += (o, e) => {
					if (bLoadedAllSwitcherPreset && e.ModifierKey.Equals("alt")) {
						if (o is ControlSurface cs && cs.Alt) { }
					}
				};


				// Runs on the first OnSwitcherViewModelsCreated call to register the view models
				// as shortcut providers.
				SwitcherViewModelsCreated += Switcher_SwitcherViewModelsCreated;

			}
			catch (Exception ex) {
				Utilities.FrameworkDebugOutput(ex.ToString(), "Switcher:Contructor");
				Trace.WriteLine(ex.ToString(), "Switcher:Contructor");
			}

			// Bank selection from the UI shortcut goes to SwitchToPage, while the surface's bank
			// state only updates GeminiBank.
			Shortcuts.GetShortcuts().AttachToShortcut("switcher_ui_bank", HandleSwitcherBank);
			Shortcuts.GetShortcuts().AttachToStateChange("switcher_surface_bank", HandleGeminiCSBanks);

			Shortcuts.GetShortcuts().AttachToShortcut("web_preview_index", HandleWebFollowChanged);

			// Lets other code ask for a completion notice. The shortcut value is an id that is
			// tagged and attached to the main outgoing data, and ProcessId answers when the id
			// returns in an incoming update.
			Shortcuts.GetShortcuts().AttachToShortcut(wait_switcher_update_finish, TriggerOutgoingSwitcherXmlID);

			VirtualInputsThatSwapped = new List<int>();

			// Prepares one stopwatch per column for button timing, keyed by the lower-case column
			// id.
			TheColumnList.ForEach(col => { ControlsHelper.SwitcherButtonTime.TryAdd(col.Id.ToLower(), new Stopwatch()); });

			ActiveLoadEmemForMaMeTimeStamp = new ConcurrentDictionary<string, (int switcherInputNumber, int loadEmemForMaMeIndex, string EventTheStamp)>();


        }

		/// <summary>
		/// Raises SwitcherViewModelsCreated while IsSwitcherViewModelsCreated is still false, which
		/// is what lets Switcher_SwitcherViewModelsCreated register shortcuts. Later calls find the
		/// flag set and skip registration. The Completed event is raised only after the flag is
		/// set.
		/// </summary>
		internal static void OnSwitcherViewModelsCreated() {
			SwitcherViewModelsCreated?.Invoke(null, EventArgs.Empty);
			IsSwitcherViewModelsCreated = true;
			SwitcherViewModelsCreatedCompleted?.Invoke(null, EventArgs.Empty);
		}

		public static event EventHandler NetworkRecorderInitialized;

		public static void OnNetworkRecorderInitialized() {
			NetworkRecorderInitialized?.Invoke(null, EventArgs.Empty);
		}

		private static void Switcher_SwitcherViewModelsCreated(object sender, EventArgs e) {
			if (!IsSwitcherViewModelsCreated) {
				RegisterShortcuts4SwitcherViewModels();
			}
		}

		/// <summary>
		/// We have all the viewmodels now therefore we can register all the svms for shortcuts
		/// </summary>
		private static void RegisterShortcuts4SwitcherViewModels() {
			// One provider registration per pane view model, plus the PREVIZ view model, which
			// Construct keeps outside the list.
			ShortcutsService shortcutsService = new ShortcutsService(Components.UI.Shortcuts.Shortcuts.GetShortcuts());
			ListOfTheSwitcherViewModels.ForEach(svm => {
				shortcutsService.RegisterProvider(svm, true);
			});

			if (PREVIZSwitcherVIewModel != null) {
				shortcutsService.RegisterProvider(PREVIZSwitcherVIewModel, true);
			}
		}

		/// <summary>
		/// Builds linked outgoing and incoming SimulatedInputData: one pair for the main bus with
		/// no column, and one pair per DDR, virtual input, programmable virtual input and preview
		/// column. Each half's Twin points at the other half. Columns keep the outgoing half in
		/// SimInpData, and only outgoing halves go into ListOfAllOutSimulatedInputData, with the
		/// main pair first.
		/// </summary>
		private static void SimulatedInputDataSetup() {
			var outgoingSimInp = new SimulatedInputData(null, ProcessSourceChanges.xml_direction.Outgoing); // main
			var incomingSimInp = new SimulatedInputData(null, ProcessSourceChanges.xml_direction.Incoming);
			outgoingSimInp.Setup();
			incomingSimInp.Setup();
			//swaps out the pointers to each other
			outgoingSimInp.Twin = incomingSimInp;
			incomingSimInp.Twin = outgoingSimInp;

			ListOfAllOutSimulatedInputData = new List<SimulatedInputData>();

			ListOfAllOutSimulatedInputData.Add(outgoingSimInp);

			TheColumnList.ForEach(col => {
				if (col.Type == ColumnType.DDR || col.Type == ColumnType.VirtualInput || col.Type == ColumnType.ProgrammableVirtualInput || col.Type == ColumnType.Previews) {
					col.SimInpData = new SimulatedInputData(col, ProcessSourceChanges.xml_direction.Outgoing);
					var inComingSimInp = new SimulatedInputData(col, ProcessSourceChanges.xml_direction.Incoming);

					col.SimInpData.Twin = inComingSimInp;
					inComingSimInp.Twin = col.SimInpData;

					col.SimInpData.Setup();
					col.SimInpData.Twin.Setup();

					// Programmable virtual inputs also get their own ProgSimulatedInputData.
					if (col.Type == ColumnType.ProgrammableVirtualInput) {
						col.ProgSimInpData =
							new ProgSimulatedInputData();
					}

					ListOfAllOutSimulatedInputData.Add(col.SimInpData);
				}
			});

			// The main pair looks ahead to the preview column's data: outgoing main to outgoing
			// preview, and incoming main to incoming preview through Twin. This must come after
			// the loop, since the preview entry only exists once its column has been processed.
			outgoingSimInp.LookAheadPreview = AllSimulatedInputData[eSimInpDataType.PREVIEW];
			incomingSimInp.LookAheadPreview = AllSimulatedInputData[eSimInpDataType.PREVIEW].Twin;

			SimulatedInputData.PostIncSetup();
		}

		/// <summary>
		/// The newest item sits at the head, and Push drops the oldest item from the tail once
		/// Count exceeds the limit. For example, with a limit of 3, pushing 1, 2, 3 and 4 leaves 4,
		/// 3, 2. Pop and Peek read First, which is null on an empty list, so both throw
		/// NullReferenceException when the list is empty.
		/// </summary>
		public class FixedSizeStack<T> : LinkedList<T> {
			private readonly int _maxSize;
			public FixedSizeStack(int maxSize) {
				_maxSize = maxSize;
			}

			public void Push(T item) {
				AddFirst(item);
				if (this.Count > _maxSize)
					RemoveLast();
			}

			public T Pop() {
				T first = First.Value;
				RemoveFirst();
				return first;
			}

			public T Peek() {
				return First.Value;
			}
		}

		private static void Switcher_GeminiChanged(object sender, GeminiEventArgs e) {
			// Only the Connected value counts as connected; any other value clears the flag.
			IsGeminiConnected = e.GeminiConnected == GeminiEventArgs.Geminis.Connected;
		}


		/// <summary>
		/// Shortcut changed for web_preview_index the source that the Gemini user selected. e.g. a live source on their preview bus
		/// This will set the WEB_FOLLOw to the corresponting column index that was chosen on the preview 
		/// </summary>
		private static void HandleWebFollowChanged(Object obj, ShortcutEventArgs e) {
			// The value is an index into the virtual input columns in list order; for example, 1
			// selects the second one's switcher module id. Indexes at or past the count are
			// ignored, and a negative index makes ElementAt throw.
			var index = (int)e.Value;
			var tmpColList = TheColumnList.GetColumnByType(ColumnType.VirtualInput).Select(col => col.SwitcherModuleId);
			var colList = tmpColList.Concat(new[] {TheColumnList.GetColumnByName(PREVIZ)?.SwitcherModuleId});
			if (index < tmpColList.Count()) {
				// The WEB_FOLLOW change is bracketed by BeginChanges and FinishChanges, like the
				// other outgoing edits in this file, and the chosen id is then stored in the
				// session.
				SwitcherOutXmlMsg.BeginChanges();
				AllSimulatedInputData[eSimInpDataType.WEB_FOLLOW].SourceASource = tmpColList.ElementAt(index);
				SwitcherOutXmlMsg.FinishChanges();
				SessionHandler.GetSessionHandler().SetAttribute("WEB_FOLLOW", tmpColList.ElementAt(index));
			}
		}

		/// <summary>
		/// Does nothing while IgnorePgrGenKBAlt is set. Otherwise it fires the shortcut the static
		/// constructor attaches HandleSwitcherBank to, so the bank number reaches SwitchToPage as
		/// the requested zero-based page.
		/// </summary>
		public static void TriggerSwitcherBank(int ibank) {
			if (IgnorePgrGenKBAlt)
				return;
			string strID = "switcher_ui_bank";
			Shortcuts.GetShortcuts().TriggerShortcut(strID, new ShortcutEventArgs(strID, ibank));
		}

		private static void HandleSwitcherBank(Object obj, ShortcutEventArgs e) {
			SwitchToPage((int)e.Value);
		}

		/// <summary>
		/// State values 1 and 2 map to banks 1 and 2; 3 and every other value, including 0, map to
		/// bank 3.
		/// </summary>
		private static void HandleGeminiCSBanks(Object obj, FeedbackEventArgs e) {
			if ((int)e.Value == 1)
				GeminiBank = 1;
			else if ((int)e.Value == 2)
				GeminiBank = 2;
			else
				GeminiBank = 3;

		}

		/// <summary>
		/// Switch the Switcher UI to a different page.  Used for emulating the triple bank
		/// </summary>
		/// <param name="requestedPage">The page to switch to... Zero based</param>
		/// <param name="wraparound">Should we change NewPage when it gets to end. </param>
		public static void SwitchToPage( int requestedPage, bool wraparound = true )
		{
            // IgnoreBanks stays true while the bank buttons below are ticked, and is cleared
            // before BankChanged is raised.
            IgnoreBanks = true;

			// Out-of-range pages wrap or clamp against NumberOfPages. For example, with 3 pages, 3
			// becomes 0 when wrapping or 2 when clamping, and -1 becomes 2 or 0.
			int NewPage = requestedPage;
			int max = NumberOfPages - 1;

			if ( NewPage > max )
			{
				if ( wraparound == true )
					NewPage = 0;
				else
					NewPage = max;
			}

			else if ( NewPage < 0 )
			{
				if ( wraparound == true )
					NewPage = max;
				else
					NewPage = 0;
			}

            // Nothing is redrawn before the first incoming update has set
            // bLoadedAllSwitcherPreset, or when the page is unchanged. BankChanged below is still
            // raised in both cases.
            if (bLoadedAllSwitcherPreset && CurrentPage != NewPage)
            {
                CurrentPage = NewPage;


                ListOfISwitcherViewPane.ForEach((switcherView) =>
                {
                    // Bank buttons are ticked on main panes, and on simple panes unless the
                    // product type is psAirSpeed. Page 0 or less checks Bank1, page 1 checks Bank2
                    // and page 2 or more checks Bank3, and the shortcut state is set to match.
                    // Missing buttons are skipped.
                    if ((switcherView.TheSwitcherViewType == SwitcherViewType.Main) || ((FrameWork.Versions.CLR.Access.ProductType() != FrameWork.Versions.Base.CLR.ProductType.psAirSpeed) && (switcherView.TheSwitcherViewType == SwitcherViewType.Simple)))
                    {
                        if (NewPage <= 0)
                        {
                            if (switcherView.Bank1 != null)
                                switcherView.Bank1.IsChecked = true;

                            if (switcherView.Bank2 != null)
                                switcherView.Bank2.IsChecked = false;

                            if (switcherView.Bank3 != null)
                                switcherView.Bank3.IsChecked = false;

                            Shortcuts.GetShortcuts().SetState("switcher_ui_bank", 0);
                        }

                        else if (NewPage == 1)
                        {
                            if (switcherView.Bank1 != null)
                                switcherView.Bank1.IsChecked = false;

                            if (switcherView.Bank2 != null)
                                switcherView.Bank2.IsChecked = true;

                            if (switcherView.Bank3 != null)
                                switcherView.Bank3.IsChecked = false;

                            Shortcuts.GetShortcuts().SetState("switcher_ui_bank", 1);
                        }

                        else if (NewPage >= 2)
                        {
                            if (switcherView.Bank1 != null)
                                switcherView.Bank1.IsChecked = false;

                            if (switcherView.Bank2 != null)
                                switcherView.Bank2.IsChecked = false;

                            if (switcherView.Bank3 != null)
                                switcherView.Bank3.IsChecked = true;

                            Shortcuts.GetShortcuts().SetState("switcher_ui_bank", 2);
                        }
                    }

                    // Every pane shows the page, whatever its type; pages 0 to 3 map to Page1 to
                    // Page4 by value.
                    switcherView.ShowSwitcherBtnPage((SwitBtnPage)NewPage);
                } );
            }

            IgnoreBanks = false;

            BankChanged?.Invoke(null, EventArgs.Empty);
		}


		/// <summary>
		/// The exit flag is raised before the view models save, so any code checking
		/// bSwitcherExiting during the save already sees it set.
		/// </summary>
		public static void SwitcherExit() {
			bSwitcherExiting = true;
			ListOfTheSwitcherViewModels.ForEach(switMod => switMod.ExitingSoSaveCurrentState());
		}

		/// <summary>
		/// This changes the mode of the switcher to being connected to a gemini via GPI's
		/// If connected the state of the switcher will match the surface.
		/// </summary>
		public static void GeminiConnect(GeminiEventArgs.Geminis g) {
			// Every Gemini state change goes through GeminiChanged, whose subscriber
			// Switcher_GeminiChanged updates IsGeminiConnected.
			if (GeminiChanged != null) {
				GeminiChanged(null, new GeminiEventArgs(g));
			}
		}


		/// <summary>
		/// Construct all the switcher classes with appropriate lists, views, models, and viewmodels
		/// in this method.
		/// </summary>
		public static void Construct() {
			// Builds the processors first, then one view model per pane, then the server and tally
			// processing, and finally raises the created events.
			process_Outgoing_Source_Changes = ProcessSourceChanges.Instance(ProcessSourceChanges.xml_direction.Outgoing);
			process_Incoming_Source_Changes = ProcessSourceChanges.Instance(ProcessSourceChanges.xml_direction.Incoming);

			// The main pane is index 0, with Main and Preview as its A and B sources and no C or
			// D. Its overlay sources are set after construction and SetupDSKEnums is called next,
			// an order every pane below repeats. Each view model gets
			// Application.Current.MainWindow cast to IShortcutProvider.
			SwitcherViewModel svMain = new SwitcherViewModel(0, eSwitcherPaneType.SwitcherMain, eLayerPrefix.MA, eAllSwitcherSources.Main, eAllSwitcherSources.Preview, eAllSwitcherSources.None, eAllSwitcherSources.None, eDSK.Bkgd, eDSK.Dsk1, eDSK.Dsk2, eDSK.Dsk3, eDSK.Dsk4, eDSK.FTB, (IShortcutProvider)Application.Current.MainWindow);
			//set the actual overlay sources here

			svMain.eDSK1Source = eAllSwitcherSources.Dsk1;
			svMain.eDSK2Source = eAllSwitcherSources.Dsk2;
			svMain.eDSK3Source = eAllSwitcherSources.Dsk3;
			svMain.eDSK4Source = eAllSwitcherSources.Dsk4;

			svMain.SetupDSKEnums();

			ListOfTheSwitcherViewModels.Add(svMain);


			// Panes V1 to V4 are created only for virtual input columns whose ids exist, with the
			// pane index matching the V number.
			if (ColumnList.GetColumnList().GetColumnById("V1") != null) {
				SwitcherViewModel sv1 = new SwitcherViewModel(1, eSwitcherPaneType.SwitcherVI, eLayerPrefix.V1, eAllSwitcherSources.V1_InputA, eAllSwitcherSources.V1_InputB, eAllSwitcherSources.V1_InputC, eAllSwitcherSources.V1_InputD, eDSK.V1_Bkgd, eDSK.V1_Dsk1, eDSK.V1_Dsk2, eDSK.V1_Dsk3, eDSK.V1_Dsk4, eDSK.V1_FTB, (IShortcutProvider)Application.Current.MainWindow);

				//set the actual overlay sources here

				sv1.eDSK1Source = eAllSwitcherSources.V1_Dsk1;
				sv1.eDSK2Source = eAllSwitcherSources.V1_Dsk2;
				sv1.eDSK3Source = eAllSwitcherSources.V1_Dsk3;
				sv1.eDSK4Source = eAllSwitcherSources.V1_Dsk4;

				sv1.SetupDSKEnums();

				ListOfTheSwitcherViewModels.Add(sv1);
			}

			if (ColumnList.GetColumnList().GetColumnById("V2") != null) {
				SwitcherViewModel sv2 = new SwitcherViewModel(2, eSwitcherPaneType.SwitcherVI, eLayerPrefix.V2, eAllSwitcherSources.V2_InputA, eAllSwitcherSources.V2_InputB, eAllSwitcherSources.V2_InputC, eAllSwitcherSources.V2_InputD, eDSK.V2_Bkgd, eDSK.V2_Dsk1, eDSK.V2_Dsk2, eDSK.V2_Dsk3, eDSK.V2_Dsk4, eDSK.V2_FTB, (IShortcutProvider)Application.Current.MainWindow);

				//set the actual overlay sources here

				sv2.eDSK1Source = eAllSwitcherSources.V2_Dsk1;
				sv2.eDSK2Source = eAllSwitcherSources.V2_Dsk2;
				sv2.eDSK3Source = eAllSwitcherSources.V2_Dsk3;
				sv2.eDSK4Source = eAllSwitcherSources.V2_Dsk4;

				sv2.SetupDSKEnums();

				ListOfTheSwitcherViewModels.Add(sv2);
			}

			if (ColumnList.GetColumnList().GetColumnById("V3") != null) {
				SwitcherViewModel sv3 = new SwitcherViewModel(3, eSwitcherPaneType.SwitcherVI, eLayerPrefix.V3, eAllSwitcherSources.V3_InputA, eAllSwitcherSources.V3_InputB, eAllSwitcherSources.V3_InputC, eAllSwitcherSources.V3_InputD, eDSK.V3_Bkgd, eDSK.V3_Dsk1, eDSK.V3_Dsk2, eDSK.V3_Dsk3, eDSK.V3_Dsk4, eDSK.V3_FTB, (IShortcutProvider)Application.Current.MainWindow);

				//set the actual overlay sources here

				sv3.eDSK1Source = eAllSwitcherSources.V3_Dsk1;
				sv3.eDSK2Source = eAllSwitcherSources.V3_Dsk2;
				sv3.eDSK3Source = eAllSwitcherSources.V3_Dsk3;
				sv3.eDSK4Source = eAllSwitcherSources.V3_Dsk4;

				sv3.SetupDSKEnums();

				ListOfTheSwitcherViewModels.Add(sv3);
			}

			if (ColumnList.GetColumnList().GetColumnById("V4") != null) {
				SwitcherViewModel sv4 = new SwitcherViewModel(4, eSwitcherPaneType.SwitcherVI, eLayerPrefix.V4, eAllSwitcherSources.V4_InputA, eAllSwitcherSources.V4_InputB, eAllSwitcherSources.V4_InputC, eAllSwitcherSources.V4_InputD, eDSK.V4_Bkgd, eDSK.V4_Dsk1, eDSK.V4_Dsk2, eDSK.V4_Dsk3, eDSK.V4_Dsk4, eDSK.V4_FTB, (IShortcutProvider)Application.Current.MainWindow);

				//set the actual overlay sources here

				sv4.eDSK1Source = eAllSwitcherSources.V4_Dsk1;
				sv4.eDSK2Source = eAllSwitcherSources.V4_Dsk2;
				sv4.eDSK3Source = eAllSwitcherSources.V4_Dsk3;
				sv4.eDSK4Source = eAllSwitcherSources.V4_Dsk4;

				sv4.SetupDSKEnums();

				ListOfTheSwitcherViewModels.Add(sv4);
			}

			// V5 to V8 are only looked for when there are more than four virtual input columns.
			if (ColumnList.GetColumnList().CountOfType(ColumnType.VirtualInput) > 4) {

				if (ColumnList.GetColumnList().GetColumnById("V5") != null) {
					SwitcherViewModel sv5 = new SwitcherViewModel(5, eSwitcherPaneType.SwitcherVI, eLayerPrefix.V5, eAllSwitcherSources.V5_InputA, eAllSwitcherSources.V5_InputB, eAllSwitcherSources.V5_InputC, eAllSwitcherSources.V5_InputD, eDSK.V5_Bkgd, eDSK.V5_Dsk1, eDSK.V5_Dsk2, eDSK.V5_Dsk3, eDSK.V5_Dsk4, eDSK.V5_FTB, (IShortcutProvider)Application.Current.MainWindow);

					//set the actual overlay sources here

					sv5.eDSK1Source = eAllSwitcherSources.V5_Dsk1;
					sv5.eDSK2Source = eAllSwitcherSources.V5_Dsk2;
					sv5.eDSK3Source = eAllSwitcherSources.V5_Dsk3;
					sv5.eDSK4Source = eAllSwitcherSources.V5_Dsk4;

					sv5.SetupDSKEnums();

					ListOfTheSwitcherViewModels.Add(sv5);
				}

				if (ColumnList.GetColumnList().GetColumnById("V6") != null) {
					SwitcherViewModel sv6 = new SwitcherViewModel(6, eSwitcherPaneType.SwitcherVI, eLayerPrefix.V6, eAllSwitcherSources.V6_InputA, eAllSwitcherSources.V6_InputB, eAllSwitcherSources.V6_InputC, eAllSwitcherSources.V6_InputD, eDSK.V6_Bkgd, eDSK.V6_Dsk1, eDSK.V6_Dsk2, eDSK.V6_Dsk3, eDSK.V6_Dsk4, eDSK.V6_FTB, (IShortcutProvider)Application.Current.MainWindow);

					//set the actual overlay sources here

					sv6.eDSK1Source = eAllSwitcherSources.V6_Dsk1;
					sv6.eDSK2Source = eAllSwitcherSources.V6_Dsk2;
					sv6.eDSK3Source = eAllSwitcherSources.V6_Dsk3;
					sv6.eDSK4Source = eAllSwitcherSources.V6_Dsk4;

					sv6.SetupDSKEnums();

					ListOfTheSwitcherViewModels.Add(sv6);
				}

				if (ColumnList.GetColumnList().GetColumnById("V7") != null) {
					SwitcherViewModel sv7 = new SwitcherViewModel(7, eSwitcherPaneType.SwitcherVI, eLayerPrefix.V7, eAllSwitcherSources.V7_InputA, eAllSwitcherSources.V7_InputB, eAllSwitcherSources.V7_InputC, eAllSwitcherSources.V7_InputD, eDSK.V7_Bkgd, eDSK.V7_Dsk1, eDSK.V7_Dsk2, eDSK.V7_Dsk3, eDSK.V7_Dsk4, eDSK.V7_FTB, (IShortcutProvider)Application.Current.MainWindow);

					//set the actual overlay sources here

					sv7.eDSK1Source = eAllSwitcherSources.V7_Dsk1;
					sv7.eDSK2Source = eAllSwitcherSources.V7_Dsk2;
					sv7.eDSK3Source = eAllSwitcherSources.V7_Dsk3;
					sv7.eDSK4Source = eAllSwitcherSources.V7_Dsk4;

					sv7.SetupDSKEnums();

					ListOfTheSwitcherViewModels.Add(sv7);
				}

				if (ColumnList.GetColumnList().GetColumnById("V8") != null) {
					SwitcherViewModel sv8 = new SwitcherViewModel(8, eSwitcherPaneType.SwitcherVI, eLayerPrefix.V8, eAllSwitcherSources.V8_InputA, eAllSwitcherSources.V8_InputB, eAllSwitcherSources.V8_InputC, eAllSwitcherSources.V8_InputD, eDSK.V8_Bkgd, eDSK.V8_Dsk1, eDSK.V8_Dsk2, eDSK.V8_Dsk3, eDSK.V8_Dsk4, eDSK.V8_FTB, (IShortcutProvider)Application.Current.MainWindow);

					//set the actual overlay sources here

					sv8.eDSK1Source = eAllSwitcherSources.V8_Dsk1;
					sv8.eDSK2Source = eAllSwitcherSources.V8_Dsk2;
					sv8.eDSK3Source = eAllSwitcherSources.V8_Dsk3;
					sv8.eDSK4Source = eAllSwitcherSources.V8_Dsk4;

					sv8.SetupDSKEnums();

					ListOfTheSwitcherViewModels.Add(sv8);
				}
			}

			// PREVIZ takes the index after the last virtual input, for example 5 with four virtual
			// inputs. It is stored apart rather than added to ListOfTheSwitcherViewModels.
			if (ColumnList.GetColumnList().GetColumnById(PREVIZ) != null) {
				var svPreviz = new SwitcherViewModel(
					ColumnList.GetColumnList().CountOfType(ColumnType.VirtualInput) + 1, eSwitcherPaneType.PreViz, eLayerPrefix.PREVIZ,
					eAllSwitcherSources.PREVIZ_InputA, eAllSwitcherSources.PREVIZ_InputB, eAllSwitcherSources.PREVIZ_InputC,
					eAllSwitcherSources.PREVIZ_InputD, eDSK.Previz_Bkgd, eDSK.Previz_Dsk1, eDSK.Previz_Dsk2, eDSK.Previz_Dsk3,
					eDSK.Previz_Dsk4, eDSK.Previz_FTB, (IShortcutProvider)Application.Current.MainWindow) {
					//set the actual overlay sources here
					eDSK1Source = eAllSwitcherSources.PREVIZ_Dsk1,
					eDSK2Source = eAllSwitcherSources.PREVIZ_Dsk2,
					eDSK3Source = eAllSwitcherSources.PREVIZ_Dsk3,
					eDSK4Source = eAllSwitcherSources.PREVIZ_Dsk4
				};

				svPreviz.SetupDSKEnums();

				PREVIZSwitcherVIewModel = svPreviz;
			}

			// The server is created after all view models exist, and OnSwitcherViewModelsCreated
			// runs last so its subscribers see the full list.
			m_SwitcherServer = new SwitcherServer("UI|switcher:response");

			processTallyLights = new ProcessTally();

			OnSwitcherViewModelsCreated();
		}


		public static void SetSwitcherLoaded() {
			// Raises SwitcherLoadedEvent, which sets SwitcherLoaded only when the event has a
			// subscriber.
			OnSwitcherLoadedEvent(EventArgs.Empty);
		}

		/// <summary>
		/// Gets the source of the main switcher pane.
		/// </summary>
		/// <returns>The main source, this is the id of the input and not
		/// its "Iso Label"</returns>
		public static string GetMainSource() {
			// Returns an empty string before SimulatedInputDataSetup has built the data; otherwise
			// the outgoing main A source.
			if (AllSimulatedInputData == null)
				return string.Empty;
			return AllSimulatedInputData[eSimInpDataType.Main].SourceASource;
		}



		/// <summary>
		/// Gets the Preview  source of the main switcher pane.
		/// </summary>
		/// <returns>The Preview source, this is the id of the input and not
		/// its "Iso Label"</returns>
		public static string GetPrevSource() {
			if (AllSimulatedInputData == null)
				return string.Empty;
			// Preview is the B source of the outgoing main data.
			return AllSimulatedInputData[eSimInpDataType.Main].SourceBSource;
		}





		public static event EventHandler<XElement> AIMessageReceived;

		public static void ProcessAIMessage(XElement xmlMsg) {
			AIMessageReceived?.Invoke(null, xmlMsg);
		}

		public static event EventHandler ModuleRefresh;

		private static void OnModuleRefresh(EventArgs e) {
			// Logs and raises only when there are subscribers.
			if (ModuleRefresh != null) {
				Utilities.FrameworkDebugOutput("Switcher Module Refreshed");
				ModuleRefresh(null, EventArgs.Empty);
			}
		}


		public static event EventHandler SwitcherModuleReady;

		internal static void OnSwitcherModuleReady(EventArgs e) {
			// IsSwitcherModuleReady is set only when the event has at least one subscriber, so
			// with none it stays false.
			if (SwitcherModuleReady != null) {
				IsSwitcherModuleReady = true;
				Utilities.FrameworkDebugOutput("Switcher Module Ready");
				SwitcherModuleReady(null, EventArgs.Empty);
			}
		}


		public static event EventHandler SwitcherLoadedEvent;

		private static void OnSwitcherLoadedEvent(EventArgs e) {
			// Likewise, SwitcherLoaded is set only when something listens.
			if (SwitcherLoadedEvent != null) {
				SwitcherLoaded = true;
				SwitcherLoadedEvent(null, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Sends the XML message to PGM
		/// </summary>
		/// <param name="message">String representation of the XML message</param>
		public static void SendXML(string message) {

			// Null or empty messages are dropped.
			if (string.IsNullOrEmpty(message))
				return;

			// Messages naming a main or preview source are parsed first, so malformed XML of that
			// kind throws here before anything is sent. The parsed result is not kept.
			if (message.Contains(Switcher.main_source) || message.Contains(Switcher.preview_source))
				XElement.Parse(message);

			// The message is traced when bPrindOutgoingXML is on, sent under the switcher command
			// name, and the wrapper is disposed when the using block ends.
			using (Xml xmlMsg = new Xml(message)) {
				Trace.WriteLineIf(bPrindOutgoingXML, xmlMsg.GetDataString(), "Outgoing==>" + Environment.NewLine);
				xmlMsg.Send(_switcherCmd);
			}
		}

        internal static void IncomingMessage(XElement xeIncMsg) {

            // Incoming messages are dropped until one of the refresh methods has set
            // RefreshAlreadyCalled.
            if (RefreshAlreadyCalled)
            {
                // Renames the root to the name GetSwitcherXML uses, whatever name the sender
                // chose.
                xeIncMsg.Name = _switcherUpd;
                Trace.WriteLineIf(bPrintIncomingXML, xeIncMsg.ToString(), "<==Incoming" + Environment.NewLine);
    
                // The copy into the incoming twins happens inside a change block. Then come the
                // black check, the first finished event, the one-time setup and the second
                // finished event, in that order. FinishedProcessingMsgs handlers therefore run
                // before first-time setup, and FinishedProcessingMsgs3 handlers after it.
                SwitcherOutXmlMsg.BeginChanges();
                CopyLatest(xeIncMsg);
                SwitcherOutXmlMsg.FinishChanges();

                IsBlackenedState(xeIncMsg);

                OnFinishedProcessingMsgs(new FinishedProcessingMsgsEventArgs(ProcessSourceChanges.xml_direction.Incoming));

                DoFirstTimeOnly();

                OnFinishedProcessingMsgs3(new FinishedProcessingMsgsEventArgs(ProcessSourceChanges.xml_direction.Incoming));
            }
        }

        private static void IsBlackenedState(XElement xeIncMsg)
        {
            // While CheckBlackenState is true, every element carrying a source attribute is
            // scanned. For each element, main_source, preview_source and source are tried in turn:
            // -1 or an empty value means black and the scan continues, while any other value means
            // not black and stops. Example: main_source "-1" with preview_source "3003" ends not
            // black; both "-1" ends black. If the helper reads none of the attributes,
            // IsBlackState is left unchanged.
            if (CheckBlackenState)
            {
                // <switcher main_source="3000" preview_source="3003">
                foreach (var xeSPS in xeIncMsg.XPathSelectElements(_main_source_preview_source_source))
                {
                    foreach (var attr_value in ListXPaths)
                    {
                        if (ControlsHelper.TryGetValueFromAttribute(xeSPS, attr_value, sbSource))
                        {
                            if (ControlsHelper.FastEquals(sbSource.ToString(), "-1"))
                            {
                                IsBlackState = true;
                            }

                            // preview_source doesnt sometimes come back..  just checking to see if there are no values..  probably faster in arguments..
                            else if (sbSource.Length == 0)
                            {
                                IsBlackState = true;
                            }

                            else
                            {
                                IsBlackState = false;
                                break;
                            }
                        }
                    }

                    if (IsBlackState == false)
                        break;
                }

                // Once black has been seen, checking stops, and the next message then clears
                // IsBlackState through the else branch.
                if (IsBlackState)
                    CheckBlackenState = false; // since we saw it when we started..  just want to come  back to this function after we've saved and done other thigns
            }

            else if (IsBlackState)
                IsBlackState = false;
        }

        private static void DoFirstTimeOnly()
        {
            // Runs once, on the first processed incoming update, because bLoadedAllSwitcherPreset
            // is set to true inside this block.
            if (bLoadedAllSwitcherPreset == false)
            {
        
                // About 3.3 seconds later, on a task continuation, the special flag is set and the
                // save-all shortcut is triggered.
                Task.Delay(3333).ContinueWith(x =>
                {
                    bLoadedAllSwitcherPresetSpecial = true; // this enables this SRC handler to end
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("switcher_saveall", new ShortcutEventArgs { ShortcutName = "switcher_saveall" });
                } );


                // Maps stripes to view models. The main data goes under Stripe.main, and each
                // column's data goes under the stripe of its column; data without a matching
                // stripe or view model is skipped.
                ListOfAllOutSimulatedInputData.ForEach(simInpData =>
                {
                    if (simInpData.bIsMain)
                        ProcessSourceChanges.SwitcherViewModelPerStripe.Add(Stripe.main, simInpData.SwitModel);

                    else
                    {
                        var tmp = ProcessSourceChanges.ColumnPerStripe.FirstOrDefault(kv => kv.Value == simInpData.TheeColumn);

                        if (!tmp.IsKeyValuePairDefault() && simInpData.SwitModel != null)
                            ProcessSourceChanges.SwitcherViewModelPerStripe.Add(tmp.Key, simInpData.SwitModel);
                    }
                } );


                // Must be set before UpdatePage, which does nothing while this flag is false.
                bLoadedAllSwitcherPreset = true;

                // Replays a Main source change on the incoming processor after a 355 ms delay.
                DeferOneTimeActionDelay.DoDelayAction<bool>(b => process_Incoming_Source_Changes.TriggerSourceChange(eAllSwitcherSources.Main), false, TimeSpan.FromMilliseconds(355));

                UpdatePage();

                ListOfTheSwitcherViewModels.FirstOrDefault()?.UpdateEffectBingPage();

                // Closes any change blocks still open once first-time setup is done, then raises
                // FirstTasksFinishedEvent.
                SwitcherOutXmlMsg.CloseAllChangesBlocks();

                SetFirstTasksFinishedEvent();
            }
        }

        /// <summary>
        /// Writes an incoming update into the incoming halves. Root attributes, overlays and the
        /// T-bar go to the main twin, and each simulated input goes to its column's twin. Swaps are
        /// tracked in SpecialCaseWhereSourcesSwappedAndSpeedNotReturned, and every virtual index
        /// recorded in VirtualInputsThatSwapped raises SwitcherSwappedEvent at the end.
        /// </summary>
        private static void CopyLatest(XElement xeSource) {
            // Both trackers are reset per message, so they describe only this update.
            VirtualInputsThatSwapped.Clear();
            SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.SetAll(false);

			// Bit 0 is set when main_source differs from the stored incoming value, and bit 1
			// likewise for preview_source. For example, stored 3000/3003 followed by incoming
			// 3003/3000 sets both bits.
			if (xeSource.Attribute(Switcher.main_source) != null) {
                if (AllSimulatedInputData[eSimInpDataType.Main].Twin.SourceASource != xeSource.Attribute(Switcher.main_source).Value) 
                    SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(0, true);

                AllSimulatedInputData[eSimInpDataType.Main].Twin.SourceASource = xeSource.Attribute(Switcher.main_source).Value;
            }

			if (xeSource.Attribute(Switcher.preview_source) != null) {
                if (AllSimulatedInputData[eSimInpDataType.Main].Twin.SourceBSource != xeSource.Attribute(Switcher.preview_source).Value) 
                    SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(1, true);

                AllSimulatedInputData[eSimInpDataType.Main].Twin.SourceBSource = xeSource.Attribute(Switcher.preview_source).Value;
            }
			
            // Each returned id is stored on the main incoming data and checked against the pending
            // ids in ProcessId.
            if (xeSource.Element(update_ids) != null) {
                foreach (XElement xeId in xeSource.Element(update_ids).Elements(Switcher.id)) {

                    string id = xeId.Value;
                    AllSimulatedInputData[eSimInpDataType.Main].Twin.SwitcherXmlId = id;
                    ProcessId(id);

                }
            }

            // Overlay z_order_position n writes DSK slot n + 1. With 4 main DSKs, positions 0 to 3
            // fill slots 1 to 4, and position 4 fills slot 5, the fade-to-black slot CutToBlack
            // uses. Overlays without z_order_position are skipped, and the explicit casts parse
            // numbers by XML rules.
            if (xeSource.Element(switcher_overlays) != null) {
                ControlsHelper.ForEach(xeSource.Element(switcher_overlays).Elements(),
                    xeOverlay => {
                        if (xeOverlay.Attribute(Switcher.z_order_position) != null) {
                            if (xeOverlay.Attribute(Switcher.source) != null)
                                AllSimulatedInputData[eSimInpDataType.Main].Twin.SetDSKSourceByIndex((int)xeOverlay.Attribute(Switcher.z_order_position) + 1, xeOverlay.Attribute(Switcher.source).Value);

                            if (xeOverlay.Element(Switcher.tbar) != null) {
                                if (xeOverlay.Element(Switcher.tbar).Attribute(Switcher.position) != null)
                                    AllSimulatedInputData[eSimInpDataType.Main].Twin.SetDSKTBarPositionByIndex((int)xeOverlay.Attribute(Switcher.z_order_position) + 1, (double)xeOverlay.Element(Switcher.tbar).Attribute(Switcher.position), false);

                                if (xeOverlay.Element(Switcher.tbar).Attribute(Switcher.speed) != null)
                                    AllSimulatedInputData[eSimInpDataType.Main].Twin.SetDSKTBarSpeedByIndex((int)xeOverlay.Attribute(Switcher.z_order_position) + 1, (double)xeOverlay.Element(Switcher.tbar).Attribute(Switcher.speed), false);
                            }
                        }
                    } );
            }

			// A present speed is taken as it stands. When the speed is missing after both main and
			// preview changed, the update counts as a swap of virtual index 0. If the incoming
			// speed is then zero while the outgoing speed is not, the outgoing speed is zeroed
			// silently. The same check runs when the tbar element is missing altogether.
			if (xeSource.Element(Switcher.tbar) != null) {
				if (xeSource.Element(Switcher.tbar).Attribute(Switcher.position) != null) {
					AllSimulatedInputData[eSimInpDataType.Main].Twin.BKGDTBarPositionDbl = (double)(xeSource.Element(Switcher.tbar).Attribute(Switcher.position));
				}

				if (xeSource.Element(Switcher.tbar).Attribute(Switcher.speed) != null) {
					AllSimulatedInputData[eSimInpDataType.Main].Twin.BKGDTBarSpeedDbl = (double)(xeSource.Element(Switcher.tbar).Attribute(Switcher.speed));
				}
                else if (SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(0) && SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(1)) {
                    VirtualInputsThatSwapped.Add(0);
                    SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(2, AllSimulatedInputData[eSimInpDataType.Main].Twin.BKGDTBarSpeedDbl == 0);
                    SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(3, AllSimulatedInputData[eSimInpDataType.Main].BKGDTBarSpeedDbl != 0);

                    if (SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(2) && SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(3)) {
                        AllSimulatedInputData[eSimInpDataType.Main].BKGDTBarSpeedDblSilent = 0d;
                    }
                }
			}
            else if (SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(0) && SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(1)) {
                VirtualInputsThatSwapped.Add(0);
                SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(2, AllSimulatedInputData[eSimInpDataType.Main].Twin.BKGDTBarSpeedDbl == 0);
                SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(3, AllSimulatedInputData[eSimInpDataType.Main].BKGDTBarSpeedDbl != 0);

                if (SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(2) && SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(3)) {
                    AllSimulatedInputData[eSimInpDataType.Main].BKGDTBarSpeedDblSilent = 0d;
                }
            }

            // Each simulated_input is matched to a column by switcher input number, and inputs
            // with no matching column are skipped. For virtual, programmable virtual, preview and
            // DDR columns, the incoming twin receives the values.
            if (xeSource.Element(Switcher._inputs) != null && xeSource.Element(Switcher._inputs).Elements(Switcher.simulated_input).Count() > 0) {
                ControlsHelper.ForEach(xeSource.Element(Switcher._inputs).Elements(Switcher.simulated_input), xeSimInp => {
                        int switNum = (int)xeSimInp.Attribute(Switcher.simulated_input_number);
                        Column col = ColumnList.GetColumnList().GetColumnBySwitcherInputNumber(switNum, SwitcherType.Simulated);
                        if (col != null) {
                            SimulatedInputData simData = null;

                            if (col.Type == ColumnType.VirtualInput)
                                simData = col.SimInpData.Twin;
                            else if (col.Type == ColumnType.ProgrammableVirtualInput)
                                simData = col.SimInpData.Twin;
                            else if (col.Type == ColumnType.Previews)
                                simData = col.SimInpData.Twin;
                            else if (col.Type == ColumnType.DDR)
                                simData = col.SimInpData.Twin;

                            SetSimulatedInputData(xeSimInp, simData);
                        }
                    } );
            }

            // Swap events are raised only after the whole message has been copied, once per
            // recorded virtual index, repeats included.
            if (VirtualInputsThatSwapped.Count > 0)
                VirtualInputsThatSwapped.ForEach(vi => SourcesSwappedForVirtualIndex(vi));
        }

        /// <summary>
        /// Ids that are not pending are ignored. For the completion tag, the state under that same
        /// tag becomes id|timestamp. Otherwise the state key is the lower-case T-bar name plus the
        /// tag, where input 0 means main and any other number means that column's id, and the value
        /// is timestamp|PresetN; for example, preset index 3 ends in Preset3.
        /// </summary>
        private static void ProcessId(string guid) {
            (int, int, string) switcherInputStr;  // the id passed in here should match or something weird happened
            if (ActiveLoadEmemForMaMeTimeStamp.TryGetValue(guid, out switcherInputStr))
            {
				if (ControlsHelper.FastEquals(switcherInputStr.Item3, Switcher.wait_switcher_update_finish)) {
					string strToSend = guid + Switcher.pipe + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");

					Shortcuts.GetShortcuts().SetState(switcherInputStr.Item3, strToSend);
					Trace.WriteLine(strToSend, switcherInputStr.Item3 + ":*");
				} else {
					string strTbar = switcherInputStr.Item1 == 0
						? Switcher.main
						: ColumnList.GetColumnList().GetColumnBySwitcherInputNumber(
							switcherInputStr.Item1, SwitcherType.Simulated).Id;

					string strToSend = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + Switcher.pipe +
									   "Preset" + switcherInputStr.Item2.ToString();

					Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(
						strTbar.ToString().ToLower() + switcherInputStr.Item3, strToSend);

					Trace.WriteLine(strToSend, strTbar.ToLower() + switcherInputStr.Item3 + ":*");
				}

				// The entry is removed once handled, so a repeated id is not answered twice; a
				// failed removal breaks into the debugger.
				if (!ControlsHelper.Remove(ActiveLoadEmemForMaMeTimeStamp, guid)) {
					Debugger.Break();
				}
			}
        }

        /// <summary>
        /// Acts only when the first outgoing data is the main bus, which SimulatedInputDataSetup
        /// puts first. A non-empty id that is not already pending is recorded with input 0 and the
        /// completion tag, then attached to the main data. An id already pending is neither
        /// re-added nor attached again.
        /// </summary>
        private static void TriggerOutgoingSwitcherXmlID(object obj, ShortcutEventArgs e) {
            SimulatedInputData simInpData = ListOfAllOutSimulatedInputData.FirstOrDefault();
            if (simInpData != null && simInpData.bIsMain) {
                string strID = e.Value as string;
                if (strID != null && !string.IsNullOrEmpty(strID) && ActiveLoadEmemForMaMeTimeStamp.TryAdd(strID, new(0, 0, wait_switcher_update_finish))) {
                    simInpData.AddID(strID);
                }
            }
        }

        private static void SetSimulatedInputData(XElement xeSimInp, SimulatedInputData simInpData) {
            // Resets the swap bits for this input. A and B changes count as a swap only while the
            // pane is in Dsk mode, and C and D are copied without any check.
            SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.SetAll(false);
            if (xeSimInp.Element(Switcher.source_a) != null && xeSimInp.Element(Switcher.source_a).Attribute(Switcher.source) != null) {
                if (simInpData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk && simInpData.SourceASource != xeSimInp.Element(Switcher.source_a).Attribute(Switcher.source).Value)
                    SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(0, true);

                simInpData.SourceASource = xeSimInp.Element(Switcher.source_a).Attribute(Switcher.source).Value;
            }

            if (xeSimInp.Element(Switcher.source_b) != null && xeSimInp.Element(Switcher.source_b).Attribute(Switcher.source) != null) {
                if (simInpData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk && simInpData.SourceBSource != xeSimInp.Element(Switcher.source_b).Attribute(Switcher.source).Value)
                    SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(1, true);

                simInpData.SourceBSource = xeSimInp.Element(Switcher.source_b).Attribute(Switcher.source).Value;
            }

            if (xeSimInp.Element(Switcher.source_c) != null && xeSimInp.Element(Switcher.source_c).Attribute(Switcher.source) != null) {
                simInpData.SourceCSource = xeSimInp.Element(Switcher.source_c).Attribute(Switcher.source).Value;
            }

            if (xeSimInp.Element(Switcher.source_d) != null && xeSimInp.Element(Switcher.source_d).Attribute(Switcher.source) != null) {
                simInpData.SourceDSource = xeSimInp.Element(Switcher.source_d).Attribute(Switcher.source).Value;
            }

            // Overlays follow the same z_order_position + 1 slot mapping as in CopyLatest.
            foreach (XElement xeOverlay in xeSimInp.Elements(Switcher.overlay)) {
                if (xeOverlay.Attribute(Switcher.z_order_position) != null) {
                    if (xeOverlay.Attribute(Switcher.source) != null)
                        simInpData.SetDSKSourceByIndex((int)xeOverlay.Attribute(Switcher.z_order_position) + 1, xeOverlay.Attribute(Switcher.source).Value);

                    if (xeOverlay.Element(Switcher.tbar) != null) {
                        if (xeOverlay.Element(Switcher.tbar).Attribute(Switcher.position) != null)
                            simInpData.SetDSKTBarPositionByIndex((int)xeOverlay.Attribute(Switcher.z_order_position) + 1, (double)xeOverlay.Element(Switcher.tbar).Attribute(Switcher.position), false);

                        if (xeOverlay.Element(Switcher.tbar).Attribute(Switcher.speed) != null)
                            simInpData.SetDSKTBarSpeedByIndex((int)xeOverlay.Attribute(Switcher.z_order_position) + 1, (double)xeOverlay.Element(Switcher.tbar).Attribute(Switcher.speed), false);
                    }
                }
            }

            // T-bar values that contain a comma are kept as strings, and others are parsed as
            // doubles. For example, "0.5" goes to BKGDTBarPositionDbl, while "0.2,0.8" goes to
            // BKGDTBarPositionStr. Empty values are ignored.
            if (xeSimInp.Element(Switcher.tbar) != null) {
                if (xeSimInp.Element(Switcher.tbar).Attribute(Switcher.position) != null && ControlsHelper.FastNotEquals(xeSimInp.Element(Switcher.tbar).Attribute(Switcher.position).Value, string.Empty)) {
					if (xeSimInp.Element(Switcher.tbar).Attribute(Switcher.position).Value.Contains(',')) {
						simInpData.BKGDTBarPositionStr = xeSimInp.Element(Switcher.tbar).Attribute(Switcher.position).Value;

					} else {
						simInpData.BKGDTBarPositionDbl = (double)xeSimInp.Element(Switcher.tbar).Attribute(Switcher.position);
					}
				}

				if (xeSimInp.Element(Switcher.tbar).Attribute(Switcher.speed) != null && ControlsHelper.FastNotEquals(xeSimInp.Element(Switcher.tbar).Attribute(Switcher.speed).Value, string.Empty)) {
					if (xeSimInp.Element(Switcher.tbar).Attribute(Switcher.speed).Value.Contains(',')) {
						simInpData.BKGDTBarSpeedStr = xeSimInp.Element(Switcher.tbar).Attribute(Switcher.speed).Value;
					}
					else {
						simInpData.BKGDTBarSpeedDbl = (double)xeSimInp.Element(Switcher.tbar).Attribute(Switcher.speed);
					}

				}

                else if (simInpData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk && SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(0) && SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(1)) {
                    // Reached when no usable speed came with a Dsk-mode swap of A and B. The
                    // input's virtual index, if it has one, is queued for a swap event. The
                    // outgoing twin's speed is zeroed silently when the incoming speed is zero but
                    // the outgoing one is not.
                    if (simInpData.VirtualIndex != null)
                        VirtualInputsThatSwapped.Add(simInpData.VirtualIndex.Value);
                    SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(2, simInpData.BKGDTBarSpeedDbl == 0);
                    SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(3, simInpData.Twin.BKGDTBarSpeedDbl != 0);

                    if (SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(2) && SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(3)) {
						simInpData.Twin.BKGDTBarSpeedDblSilent = 0d; // this is done so we don't see updates before the save.
                    }
                }
            }
            else if (simInpData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk && SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(0) && SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(1)) {
                // Same handling when the input has no tbar element at all.
                if (simInpData.VirtualIndex != null)
                    VirtualInputsThatSwapped.Add(simInpData.VirtualIndex.Value);
                SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(2, simInpData.BKGDTBarSpeedDbl == 0);
                SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Set(3, simInpData.Twin.BKGDTBarSpeedDbl != 0);

                if (SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(2) && SpecialCaseWhereSourcesSwappedAndSpeedNotReturned.Get(3)) {
                    simInpData.Twin.BKGDTBarSpeedDblSilent = 0d; // this is done so we don't see updates before the save.
                }
            }
        }

        /// <summary>
        /// This will send the full XML request for every input type. This should only be used if the 
        /// main UI (that holds the switcher or simulated switcher) is up and the pgmswitcher module is still not up and running.
        /// For example if we cannot connet to the ISO at startup, if we can connect this is not used.
        /// </summary>
        public static void SendXMLRefresh() {
            // The lock and the flag make this method and SwitcherdAskedToBuildXMLStateAndSend a
            // one-time pair: whichever runs first sends the full state, and the other then does
            // nothing.
            lock (objLock) {
                if (!RefreshAlreadyCalled) {
                    Utilities.FrameworkDebugOutput("SETUP SendXMLRefresh Started", "STARTUP");

                    // Set before the echo below, because IncomingMessage ignores messages until
                    // this flag is true.
                    RefreshAlreadyCalled = true;

                    StringBuilder sb = new StringBuilder();
                    sb.Length = 0;

                    // Full state from the outgoing builder; FinishedProcessingMsgs is raised for
                    // the outgoing direction before the send.
                    sb.Append(switcher_outgoing_xml_msgs.BuildAndGetSwitcherUpdate2());

                    OnFinishedProcessingMsgs(new FinishedProcessingMsgsEventArgs(ProcessSourceChanges.xml_direction.Outgoing));

					SendXML(sb.ToString());
					switcher_outgoing_xml_msgs.ClearXML();

                    // Until the module has refreshed, the sent state is fed back through
                    // IncomingMessage as if it had come back. The incoming twins and first-time
                    // setup therefore start from what was sent.
                    if(!ModuleRefreshCalled && sb.Length != 0)
                        IncomingMessage(XElement.Parse(sb.ToString()));

					sb.Length = 0;

                    Utilities.FrameworkDebugOutput("SETUP SendXMLRefresh Completed", "STARTUP");
                }
            }
        }

        public static void SwitcherdAskedToBuildXMLStateAndSend() {
            lock (objLock) {
                if (!RefreshAlreadyCalled) {
                    RefreshAlreadyCalled = true;
                    // The full-state send is bracketed by a change block that is finished
                    // silently. The tee refresh then goes out on a background task, and
                    // ModuleRefresh is raised.
                    SwitcherOutXmlMsg.BeginChanges();

                    StringBuilder sb = new StringBuilder();
                    sb.Append(switcher_outgoing_xml_msgs.BuildAndGetSwitcherUpdate2());


                    SendXML(sb.ToString());

                    SwitcherOutXmlMsg.FinishChangesSilently();

                    SendFrmWrkCom3("pgm_aux_record_tee:command", "<tee_refresh_all/>");

                    switcher_outgoing_xml_msgs.ClearXML();

                    OnModuleRefresh(EventArgs.Empty);

                    sb.Length = 0;
                }
            }
        }

        public static void CutToBlack() {
            // Needs both the outgoing builder and the simulated data. The fade-to-black slot is
            // iMain_num_dsks + 1, for example 5 with 4 DSKs, and it is driven to position 1 at
            // speed 1 within one change block.
            if (switcher_outgoing_xml_msgs != null && AllSimulatedInputData != null) {
                SwitcherOutXmlMsg.BeginChanges();
                AllSimulatedInputData[eSimInpDataType.Main].SetDSKTBarPositionByIndex(iMain_num_dsks + 1, 1d, false);
                AllSimulatedInputData[eSimInpDataType.Main].SetDSKTBarSpeedByIndex(iMain_num_dsks + 1, 1d, false);
                SwitcherOutXmlMsg.FinishChanges();
            }
        }


		/// <summary>
		/// Event that is raised when the user click on a source's menu under "Tools->Input Configuration"
		/// </summary>
		public static event EventHandler<ColumnEventArgs> RequestConfig;

		/// <summary>
		/// Called by any control that wants to show user the rename input dialog triggered by a doulbe click.
		/// </summary>
		/// <param name="col">Input channel to show the rename dialog for</param>
		/// <param name="cntrl">Control that is raising the event showing the rename dialog</param>
		public static void RequestInputConfig(Column col, FrameworkElement cntrl) {
			// Null columns are ignored, and nothing happens without a RequestConfig subscriber;
			// the control is passed as the event sender.
			if (col == null)
				return;
			if (RequestConfig != null) {
				RequestConfig(cntrl, new ColumnEventArgs { Column = col });
			}
		}

		public static void RequestInputConfig(string ColumnName, FrameworkElement cntrl, bool bUseSwitcherNum) {
			if (string.IsNullOrEmpty(ColumnName))
				return;

			int columnNumber = -1;
			Column col;

			// With bUseSwitcherNum, a numeric name is looked up as a column number and anything
			// else as a column name, falling back to the custom long name; for example, "12" looks
			// up column 12. Without it, line breaks become spaces and the custom short name is
			// tried before the long name. A name that matches nothing ends as a null column, which
			// the other overload ignores.
			if (bUseSwitcherNum) {
				if (Int32.TryParse(ColumnName, out columnNumber)) {
					col = TheColumnList.GetColumn(columnNumber);
				}
				else {
					col = TheColumnList.GetColumnByName(ColumnName);
				}
				if (col == null) {
					col = TheColumnList.GetColumnByCustomLongName(ColumnName);
				}
			}
			else {
				col = TheColumnList.GetColumnByCustomShortName(ColumnName.Replace('\n', ' '));

				if (col == null) {
					col = TheColumnList.GetColumnByCustomLongName(ColumnName.Replace('\n', ' '));
				}

			}

			RequestInputConfig(col, cntrl);
		}

		/// <summary>
		/// Renames the audio button.
		/// </summary>
		public static void RenameAudioColumn(FrameworkElement cntrl) {
			// Uses the first audio column, or null when there is none.
			RequestInputConfig(TheColumnList.FirstOrDefault(col => col.Type == ColumnType.Audio), cntrl);
		}

		/// <summary>
		/// Values 0 to 3 equal the zero-based page numbers that SwitchToPage casts to this type.
		/// </summary>
		public enum SwitBtnPage {
			Page1 = 0,
			Page2 = 1,
			Page3 = 2,
			Page4 = 3,
			None = 4,
		}

		public enum eSwitcherCache {
			gpu_ready = 0,
			gpu_cache = 1,
			mem_cache = 2,
			mem_upload = 3,
			error = 4,
			hdd_load = 5,
		}

		public enum previewIncTBarAttrMsg {
			speed = 0,
			position = 1,
		}

		public enum previewIncTBarElemMsg {
			tbar = 0,
			overlay1 = 1,
			overlay2 = 2,
			overlay3 = 3,
			overlay4 = 4,
		}



		/// <summary>
		/// Helper method to raise the event SwitcherEffectLoadedEvent.
		/// </summary>
		/// <param name="eSwitCache">cache location of the effect</param>
		/// <param name="file">the .efx file path</param>
		public static void RaiseEffectLoaded(eSwitcherCache eSwitCache, string file) {
			SwitcherEffectLoaded args = new SwitcherEffectLoaded();
			args.strEFXPath = file;
			args.eSC = eSwitCache;

			if (SwitcherEffectLoadedEvent != null)
				SwitcherEffectLoadedEvent(null, args);

		}


		public static event EventHandler<SwitcherEffectLoaded> SwitcherEffectLoadedEvent;


		public static event EventHandler FinishedLoading;

		public static event EventHandler FirstTasksFinishedEvent;

		/// <summary>
		/// Event that is raised after the switcher UI has been switched to a different bank page
		/// </summary>
		public static event EventHandler BankChanged;

		/// <summary>
		/// Event that is raised when the switcher class links, or undos the wiring for a Gemini surface
		/// </summary>
		public static event EventHandler<GeminiEventArgs> GeminiChanged;


		/// <summary>
		/// Event that is raised when the switcher inputs that changed after a Gemini Button Lit Notify message was received
		/// </summary>
		public static event EventHandler<SwitcherSwappedArgs> SwitcherSwappedEvent;

		/// <summary>
		/// When the switcher sources change for the for the specified virtual index that stands for the row in the
		/// switcher source list, a respective event gets raised.
		/// </summary>
		/// <param name="virtualIndex"></param>
		private static void SourcesSwappedForVirtualIndex(int virtualIndex) {
			// Raised once for each virtual index CopyLatest recorded, with a null sender.
			if (SwitcherSwappedEvent != null) {
				SwitcherSwappedEvent(null, new SwitcherSwappedArgs { VirtualIndex = virtualIndex });
			}
		}

		public static void FinishedSwitcherLoading() {
			SetFinishedLoading();
		}

		private static void SetFinishedLoading() {
			// The static constructor subscribes Switcher_FinishedLoading, so this raise sets
			// bFinishedLoading along with running any other handlers.
			FinishedLoading(null, EventArgs.Empty);
		}

		private static void SetFirstTasksFinishedEvent() {
			if (FirstTasksFinishedEvent != null) {
				FirstTasksFinishedEvent(null, EventArgs.Empty);
			}
		}

		private static void Switcher_FinishedLoading(object sender, EventArgs e) {
			bFinishedLoading = true;
		}

		public static void SendTriggersToScheduler(string schedulerXml) {

			// Wraps the XML in the framework message type, sends it to the scheduler server and
			// disposes the wrapper afterwards.
			using (var XmlEvents = new Xml(schedulerXml.ToString())) {
				XmlEvents.Send("UI|Scheduler:server");
			}

		}

		static object lockme = new object();
		public static void SendXML() {
			// Sends only the pending changes, and only after a refresh method has run and while
			// the builder is not holding XML. An empty change set sends nothing and raises no
			// event. The lock keeps concurrent callers from building changes at the same time.
			lock (lockme) {
				if (RefreshAlreadyCalled && !SwitcherOutXmlMsg.IsHoldingXml) {

					string sXML = switcher_outgoing_xml_msgs.BuildAndGetChanges();
					if (!string.IsNullOrEmpty(sXML)) {
						OnFinishedProcessingMsgs(new FinishedProcessingMsgsEventArgs(ProcessSourceChanges.xml_direction.Outgoing));
						SendXML(sXML);
					}


				}
			}
		}


		public static void SendFrmWrkCom3(string ServerName, string Message) {

			// Copied into locals that the background task captures. The send runs on the thread
			// pool, and the caller neither waits for it nor sees its exceptions.
			var commandName = ServerName;
			var sendMessage = Message;

			Task.Run(() => {
				using (var xmlMsg = new Xml(sendMessage)) {
					xmlMsg.Send(commandName);
				}
			});
		}


		public static void DebuggerBreak() {
		}

		public static void UpdateSwitcherDatalink() {
			foreach (SwitcherViewModel svm in ListOfTheSwitcherViewModels) {

				// Updates every row of every pane view model by row index.
				for (int i = 0; i < svm.ListOfSwitcherRows.Count; i++)//first loop to update the switcherdatalink
					svm.UpdateSwitcherDatalink(i);
			}
		}

		public static bool IsUISwitcherNum(int iSwitcherNum) {
			// Index 0 counts as the main UI pane; any other index is a UI pane only when its
			// column is a virtual input.
			Column col = TheColumnList.GetColumnByColumnIndex(iSwitcherNum);
			return (iSwitcherNum == 0 || (col != null && col.Type == ColumnType.VirtualInput));
		}


		public static SimulatedInputData.SaveSourceAsInputName IsSaveSourceAsInputName() {
			if (!Versioning.SaveSourceAsInputName)
				return SimulatedInputData.SaveSourceAsInputName.No;
			else
				return SimulatedInputData.SaveSourceAsInputName.Yes;
		}

		/// <summary>
		/// Raises the FinishedProcessingMsgs event
		/// </summary>
		/// <param name="arg"></param>
		public static void OnFinishedProcessingMsgs(FinishedProcessingMsgsEventArgs arg) {
			if (FinishedProcessingMsgs != null) {
				FinishedProcessingMsgs(null, arg);
			}
		}

		public static void OnFinishedProcessingMsgs3(FinishedProcessingMsgsEventArgs arg) {
			if (FinishedProcessingMsgs3 != null) {
				FinishedProcessingMsgs3(null, arg);
			}
		}


		private static void VirtualInputSetup() {
			// Builds ListOfAvaileDSKs from eDSK in blocks of six values per pane, with offsets 0,
			// 6, 12 and so on up to 54 for PREVIZ. Each block adds its first value plus as many
			// DSK values as the pane has, and the pane's FTB value is then added by name. For
			// example, with 2 main DSKs the main block adds Bkgd, Dsk1, Dsk2 and FTB. Blocks are
			// added for each existing virtual input up to eight, and the PREVIZ block is always
			// added.
			int viCount = TheColumnList.Count(col => col.Type == ColumnType.VirtualInput);

			ListOfAvaileDSKs.AddRange(ControlsHelper.EnumToList<eDSK>().Take(1 + iMain_num_dsks));
			ListOfAvaileDSKs.Add(eDSK.FTB);

			if (viCount > 0) {
				ListOfAvaileDSKs.AddRange(ControlsHelper.EnumToList<eDSK>().Skip(6).Take(1 + iME_num_dsks));
				ListOfAvaileDSKs.Add(eDSK.V1_FTB);
			}
			if (viCount > 1) {
				ListOfAvaileDSKs.AddRange(ControlsHelper.EnumToList<eDSK>().Skip(12).Take(1 + iME_num_dsks));
				ListOfAvaileDSKs.Add(eDSK.V2_FTB);
			}
			if (viCount > 2) {
				ListOfAvaileDSKs.AddRange(ControlsHelper.EnumToList<eDSK>().Skip(18).Take(1 + iME_num_dsks));
				ListOfAvaileDSKs.Add(eDSK.V3_FTB);
			}
			if (viCount > 3) {
				ListOfAvaileDSKs.AddRange(ControlsHelper.EnumToList<eDSK>().Skip(24).Take(1 + iME_num_dsks));
				ListOfAvaileDSKs.Add(eDSK.V4_FTB);
			}
			if (viCount > 4) {
				ListOfAvaileDSKs.AddRange(ControlsHelper.EnumToList<eDSK>().Skip(30).Take(1 + iME_num_dsks));
				ListOfAvaileDSKs.Add(eDSK.V5_FTB);
			}
			if (viCount > 5) {
				ListOfAvaileDSKs.AddRange(ControlsHelper.EnumToList<eDSK>().Skip(36).Take(1 + iME_num_dsks));
				ListOfAvaileDSKs.Add(eDSK.V6_FTB);
			}
			if (viCount > 6) {
				ListOfAvaileDSKs.AddRange(ControlsHelper.EnumToList<eDSK>().Skip(42).Take(1 + iME_num_dsks));
				ListOfAvaileDSKs.Add(eDSK.V7_FTB);
			}
			if (viCount > 7) {
				ListOfAvaileDSKs.AddRange(ControlsHelper.EnumToList<eDSK>().Skip(48).Take(1 + iME_num_dsks));
				ListOfAvaileDSKs.Add(eDSK.V8_FTB);
			}

			ListOfAvaileDSKs.AddRange(ControlsHelper.EnumToList<eDSK>().Skip(54).Take(1 + iME_num_dsks));
			ListOfAvaileDSKs.Add(eDSK.Previz_FTB);
		}






		public static void UpdatePage() {
			// Publishes the switcher page only after the first incoming update, and only once view
			// models exist.
			if (bLoadedAllSwitcherPreset && ListOfTheSwitcherViewModels.Count > 0) {
				// the event Effects will use to decide what time to display

				Tuple<double, double, double, double> tupleOfDurations = null;
				DskModel dskModel = null;

				// Speeds scale the current DSK model's transition duration: current is the model's
				// speed, slow is twice the duration, medium the duration itself and fast half of
				// it. For example, a duration of 1.5 gives 3, 1.5 and 0.75.
				double Slow = 2;
				double Medium = 1;
				double Fast = 0.5;

				// The lambda reads whichever DSK model dskModel holds at that moment, so the code
				// below reassigns dskModel before each call. It runs through InvokeIfNecessary,
				// and if the tuple is still null after the first call the update ends.
				Func<Tuple<double, double, double, double>> calcDurations = () => tupleOfDurations = new Tuple<double, double, double, double>( dskModel.Transition.Speed, dskModel.Transition.Duration * Slow, dskModel.Transition.Duration * Medium, dskModel.Transition.Duration * Fast);

				// Effect names of the main DSKs. Slots beyond Versioning.MainNumDSKs hold empty
				// strings, so the list has four entries.
				List<string> ListOfMainDSKEffects = new List<string>() {
					ListOfTheSwitcherViewModels.ElementAt(0).TheSwitcherPaneData.OutSimInpData.DSK1Effect,
					(Versioning.MainNumDSKs > 1 ? ListOfTheSwitcherViewModels.ElementAt(0).TheSwitcherPaneData.OutSimInpData.DSK2Effect : string.Empty),
					(Versioning.MainNumDSKs > 2 ? ListOfTheSwitcherViewModels.ElementAt(0).TheSwitcherPaneData.OutSimInpData.DSK3Effect : string.Empty),
					(Versioning.MainNumDSKs > 3 ? ListOfTheSwitcherViewModels.ElementAt(0).TheSwitcherPaneData.OutSimInpData.DSK4Effect : string.Empty)
				};
				SwitcherViewModel switMainMEModel = ListOfTheSwitcherViewModels.First();
				dskModel = switMainMEModel.TheSwitcherPaneData.DSKs.First();

				NetUtilities.InvokeIfNecessary(calcDurations);
				if (tupleOfDurations == null)
					return;

				XElement xml = GetSwitcherXML();


				List<XElement> ListOfElementsToRemove = new List<XElement>();
				// Inputs whose internal name is in this list, or is empty, are removed from the
				// published XML.
				List<string> DismissedSources = new List<string>() { "PRV", "MEPRV", "MEFOLLOW", "FXVIEW", "PRVAUTO"};

				// set the main tbar first
				Action<XElement> applyToLevel1 = (xeLevel1) => {
					// The top-level tbar gets the main background speeds. Under switcher_overlays,
					// each main DSK gets its effect and, where a tbar exists and a DSK model
					// follows, that model's speeds, with DSK model i + 1 serving overlay i. Inputs
					// are handled per virtual input further down.
					if (ControlsHelper.FastEquals(xeLevel1.Name.LocalName, Switcher.tbar)) {
						xeLevel1.SetAttributeValue(_current_speed, tupleOfDurations.Item1);
						xeLevel1.SetAttributeValue(_slow_speed, tupleOfDurations.Item2);
						xeLevel1.SetAttributeValue(_medium_speed, tupleOfDurations.Item3);
						xeLevel1.SetAttributeValue(_fast_speed, tupleOfDurations.Item4);


					} else if (ControlsHelper.FastEquals(xeLevel1.Name.LocalName, Switcher.switcher_overlays)) {
						// Take(MainNumDSKs) leaves the trailing fade-to-black overlay without an
						// effect or speeds.
						ControlsHelper.ForEach(xeLevel1.Elements().Select((x, i) => new { Value = x, Index = i }).Take(Versioning.MainNumDSKs), (overlay) => {
							overlay.Value.SetAttributeValue(Switcher.effect, ListOfMainDSKEffects.ElementAt(overlay.Index));
							if (overlay.Value.Element(Switcher.tbar) != null
							    && overlay.Index + 1 < switMainMEModel.TheSwitcherPaneData.DSKs.Count && switMainMEModel.TheSwitcherPaneData.DSKs.ElementAt(overlay.Index + 1) != null) {
								dskModel = switMainMEModel.TheSwitcherPaneData.DSKs.ElementAt(overlay.Index + 1);
								NetUtilities.InvokeIfNecessary(calcDurations);
								overlay.Value.Element(Switcher.tbar).SetAttributeValue(_current_speed, tupleOfDurations.Item1);
								overlay.Value.Element(Switcher.tbar).SetAttributeValue(_slow_speed, tupleOfDurations.Item2);
								overlay.Value.Element(Switcher.tbar).SetAttributeValue(_medium_speed, tupleOfDurations.Item3);
								overlay.Value.Element(Switcher.tbar).SetAttributeValue(_fast_speed, tupleOfDurations.Item4);
							}
						});
					} else if (ControlsHelper.FastEquals(xeLevel1.Name.LocalName, Switcher._inputs)) {
						// Only simulated inputs whose number belongs to a virtual input column are
						// visited. They are numbered in document order, and the n-th one is paired
						// with view model n + 1, so the XML order must match the pane order
						// Construct built. switMainMEModel and ListOfMainDSKEffects are replaced
						// per ME, which also changes them for the iterations that follow.
						List<int> ListOfMEs = new List<int>(TheColumnList.Where(col => col.Type == ColumnType.VirtualInput).Select(col => col.SwitcherInputNumber.Value));

						ControlsHelper.ForEach(xeLevel1.Elements(Switcher.simulated_input).Where(xeLevel2 => ListOfMEs.Any(me => me == (int)xeLevel2.Attribute(Switcher.simulated_input_number))).Select((x, i) => new { Value = x, Index = i }), (ME) => {
							if (ME.Index + 1 < ListOfTheSwitcherViewModels.Count) {
								switMainMEModel = ListOfTheSwitcherViewModels.Skip(1).ElementAt(ME.Index);

								if (ME.Value.Attributes().Any(attr => ControlsHelper.FastEquals(attr.Name.LocalName, Switcher.effect)))
									ME.Value.SetAttributeValue(Switcher.effect, switMainMEModel.TheSwitcherPaneData.OutSimInpData.BCKDEffect);

								ListOfMainDSKEffects = new List<string>() {
									switMainMEModel.TheSwitcherPaneData.OutSimInpData.DSK1Effect,
									(Versioning.MENumDSKs > 1 ? switMainMEModel.TheSwitcherPaneData.OutSimInpData.DSK2Effect : string.Empty),
									(Versioning.MENumDSKs > 2 ? switMainMEModel.TheSwitcherPaneData.OutSimInpData.DSK3Effect : string.Empty),
									(Versioning.MENumDSKs > 3 ? switMainMEModel.TheSwitcherPaneData.OutSimInpData.DSK4Effect : string.Empty)
								};

								if (ME.Value.Element(Switcher.tbar) != null) {
									dskModel = switMainMEModel.TheSwitcherPaneData.DSKs.ElementAt(0);

									// Dsk-mode panes use the normal scaling. LiveSet panes take
									// the live set's transition speed with 20, 10 and 5 times the
									// duration. Other modes keep whatever tuple the previous
									// calculation left.
									if (switMainMEModel.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
										NetUtilities.InvokeIfNecessary(calcDurations);
									else if (switMainMEModel.SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
										NetUtilities.InvokeIfNecessary(() => tupleOfDurations = new Tuple<double, double, double, double>(switMainMEModel.TheSwitcherPaneData.FXMIXModel.LiveSetModel.TransitionSpeed, dskModel.Transition.Duration * 20, dskModel.Transition.Duration * 10, dskModel.Transition.Duration * 5));

									ME.Value.Element(Switcher.tbar).SetAttributeValue(_current_speed, tupleOfDurations.Item1);
									ME.Value.Element(Switcher.tbar).SetAttributeValue(_slow_speed, tupleOfDurations.Item2);
									ME.Value.Element(Switcher.tbar).SetAttributeValue(_medium_speed, tupleOfDurations.Item3);
									ME.Value.Element(Switcher.tbar).SetAttributeValue(_fast_speed, tupleOfDurations.Item4);
								}

								ControlsHelper.ForEach(ME.Value.Elements(Switcher.overlay).Take(Versioning.MENumDSKs).Select((x, i) => new { Value = x, Index = i }), (overlay) => {
									overlay.Value.SetAttributeValue(Switcher.effect, ListOfMainDSKEffects.ElementAt(overlay.Index));
									if (overlay.Value.Element(Switcher.tbar) != null
									    && overlay.Index + 1 < switMainMEModel.TheSwitcherPaneData.DSKs.Count && switMainMEModel.TheSwitcherPaneData.DSKs.ElementAt(overlay.Index + 1) != null) {
										dskModel = switMainMEModel.TheSwitcherPaneData.DSKs.ElementAt(overlay.Index + 1);
										NetUtilities.InvokeIfNecessary(calcDurations);
										overlay.Value.Element(Switcher.tbar).SetAttributeValue(_current_speed, tupleOfDurations.Item1);
										overlay.Value.Element(Switcher.tbar).SetAttributeValue(_slow_speed, tupleOfDurations.Item2);
										overlay.Value.Element(Switcher.tbar).SetAttributeValue(_medium_speed, tupleOfDurations.Item3);
										overlay.Value.Element(Switcher.tbar).SetAttributeValue(_fast_speed, tupleOfDurations.Item4);
									}
								});
							}
						});
					}
				};



				// The root effect attribute, which GetSwitcherXML adds as a blank, is set to the
				// main background effect.
				if (xml.Attributes().Any(attr => ControlsHelper.FastEquals(attr.Name.LocalName, Switcher.effect)))
					xml.SetAttributeValue(Switcher.effect, ListOfTheSwitcherViewModels.ElementAt(0).TheSwitcherPaneData.OutSimInpData.BCKDEffect);
				ControlsHelper.ForEach(xml.Elements(), applyToLevel1);


				// Every source, main_source and preview_source value is resolved to a column: by
				// column index when numeric, otherwise by internal module id. Resolved values are
				// rewritten to the column id, with the long and short names added as iso_label and
				// button_label; unresolved values stay as they are.
				foreach (var xeColumn in xml.DescendantsAndSelf()) {
					foreach (var attr in xeColumn.Attributes()) {
						if (ControlsHelper.FastEquals(attr.Name.LocalName, Switcher.source) ||
						    ControlsHelper.FastEquals(attr.Name.LocalName, Switcher.main_source) ||
						    ControlsHelper.FastEquals(attr.Name.LocalName, Switcher.preview_source)) {
							if (attr.Value.IsNOTNullOrEmptyOrEmptySpace()) {
								string inputStr = attr.Value;
								int outInt = -1;
								Column input = null;
								if (int.TryParse(inputStr, out outInt)) {
									input =
										ColumnList.GetColumnList().GetColumnByColumnIndex(outInt);
								}
								else {
									input = ColumnList.GetColumnList()
										.GetColumnByInternalSwitcherModuleId(inputStr);
								}


								if (input != null) {
									attr.SetValue(input.Id);
									xeColumn.SetAttributeValue(Switcher._iso_label, input.CustomLongName);
									xeColumn.SetAttributeValue(Switcher._button_label, input.CustomShortName);
								}
							}
						} else if (ControlsHelper.FastEquals(attr.Name.LocalName,
							Switcher.simulated_input_number)) {
							// Input Physical Columns indeces.. need to look up the simulated input based on the physical input..
							// the columns get priority over hardware. there could be an instance where multiple input hardware
							// map to single inputs on the switcher.   such as input A.1 corresponds to switcher input 2.  up the line
							// A.1 could change if the user has switched signal types..   this way we know that switcher input 2
							// == whatever this signal is in the physical world.
							if (attr.Value.IsNOTNullOrEmptyOrEmptySpace()) {
								// A number inside the simulated input list is replaced by that
								// input's internal name when it has one. An input whose internal
								// name is empty or dismissed marks the whole element for removal.
								// Numbers past the end of the list are left alone.
								int index = (int)attr;
								if (index < SwitcherInputs.GetSimulatedInputs().Count) {
									var simInp = SwitcherInputs.GetSimulatedInputs().ElementAt(index);
									if (simInp != null && simInp.InternalName.IsNOTNullOrEmptyOrEmptySpace())
										attr.SetValue(simInp.InternalName);
									if (string.IsNullOrEmpty(simInp.InternalName) ||
									    DismissedSources.Any(name => ControlsHelper.FastEquals(name,
										    simInp.InternalName))) {
										ListOfElementsToRemove.Add(xeColumn);
									}
								}
							}
						} else if (ControlsHelper.FastEquals(attr.Name.LocalName,
									   _physical_input_number) && attr.Value.IsNOTNullOrEmptyOrEmptySpace()) {
							// Physical input numbers are replaced the same way, and the matching
							// column's names are added as labels.
							int index = (int)attr;
							if (index < SwitcherInputs.GetPhysicalInputs().Count) {
								var physInp = SwitcherInputs.GetPhysicalInputs().ElementAt(index);
								if (physInp != null && physInp.InternalName.IsNOTNullOrEmptyOrEmptySpace()) {
									attr.SetValue(physInp.InternalName);
									Column col = Switcher.TheColumnList.GetColumnByName(physInp.InternalName);
									if (col != null) {
										xeColumn.SetAttributeValue(_iso_label, col.CustomLongName);
										xeColumn.SetAttributeValue(_button_label, col.CustomShortName);
									}
								}
							}
						}
					}
				}


				foreach (var elem in ListOfElementsToRemove)
					elem.Remove();

				// The annotated XML is stored as the switcher page text.
				pgDic.UpdatePage(Switcher.switcher, xml.ToString());
			}
		}


		/// <summary>
		/// Builds an unannotated snapshot for UpdatePage. Overlay entries take their source from
		/// the outgoing data and their position and speed from the incoming data, and a null column
		/// means the main pane.
		/// </summary>
		private static XElement GetSwitcherXML() {
			Func<int, Column, XElement> createOverlayXml = (z_index, col) => {

				var oSimInpData = col == null ? AllSimulatedInputData[eSimInpDataType.Main].Twin : col.SimInpData.Twin;

				var dskSourceID = oSimInpData.Twin.GetDSKSourceByIndex(z_index + 1);
				var dskTBarPosition = oSimInpData.GetDSKTBarPositionByIndex(z_index + 1);
				var dskTBarSpeed = oSimInpData.GetDSKSpeedByIndex(z_index + 1);

				return new XElement(Switcher.overlay,
					new XAttribute(Switcher.z_order_position, z_index),
					new XAttribute(Switcher.source, dskSourceID),
					new XElement(Switcher.tbar,
						new XAttribute(Switcher.position, dskTBarPosition),
						new XAttribute(Switcher.speed, dskTBarSpeed)));

			};

			// Background T-bar of a column's incoming data; an unset position or speed is written
			// as 0.
			Func<Column, XElement> createBkgdTBarXml = col => {
				var oSimInpData = col.SimInpData.Twin;

				var bkgdPosition = oSimInpData.BKGDTBarPositionDbl.HasValue ? oSimInpData.BKGDTBarPositionDbl.Value : 0;
				var bkgdSpeed = oSimInpData.BKGDTBarSpeedDbl.HasValue ? oSimInpData.BKGDTBarSpeedDbl.Value : 0;

				return new XElement(Switcher.tbar,
					new XAttribute(Switcher.position, bkgdPosition),
					new XAttribute(Switcher.speed, bkgdSpeed));
			};

			// The letters a, b and c select sources A to C; any other letter yields source D.
			Func<String, Column, XElement> createSourceXml = (source, col) => {
				return new XElement("source_" + source,
					new XAttribute(Switcher.source,
						source == "a"
							? col.SimInpData.Twin.SourceASource
							: source == "b"
								? col.SimInpData.Twin.SourceBSource
								: source == "c"
									? col.SimInpData.Twin.SourceCSource
									: col.SimInpData.Twin.SourceDSource)

				);
			};

			Dictionary<int, XElement> ListOfPhyInps = new Dictionary<int, XElement>();
			// Each physical input gets an entry keyed by its number, with playback speed and
			// position 0.
			Func<int, XElement> createPhyInputs4Save = i => {
				ListOfPhyInps.AddOrUpdate(i, new XElement(_physical_input,
					new XAttribute(_physical_input_number, i),
					new XElement("playback",
						new XAttribute(Switcher.speed, 0d),
						new XAttribute(Switcher.position, 0d)
						)));

				return ListOfPhyInps.Last().Value;

			};

			// Physical inputs are counted over hardware, network, virtual input and frame buffer
			// columns, and numbered from 0.
			int iListOfAllPhyInps = TheColumnList.Count(col =>
			col.Type == ColumnType.HardwareInput || col.Type == ColumnType.Network || col.Type == ColumnType.VirtualInput || col.Type == ColumnType.FrameBuffer);

			// Background sources come from DDR, virtual input and preview columns, and each one
			// becomes a simulated_input entry.
			var ListOfBKGDColumns =
				TheColumnList.Where(col => col.Type == ColumnType.DDR || col.Type == ColumnType.VirtualInput || col.Type == ColumnType.Previews).ToList();

			ListOfPhyInps.Clear();
			foreach (var i in Enumerable.Range(0, iListOfAllPhyInps))
				createPhyInputs4Save(i);

			SwitcherViewModel switMainMEModel = ListOfTheSwitcherViewModels.First();

			// Main overlays take position 0, then 1 to 3 as the DSK count allows, then the
			// fade-to-black overlay at position iMain_num_dsks; for example, 2 DSKs give positions
			// 0, 1 and 2. Null entries are skipped by LINQ to XML. The preview column uses the
			// main DSK count, and other columns use the ME count.
			return new XElement(_switcherUpd,
				new XAttribute(Switcher.main_source, switMainMEModel.TheSwitcherPaneData.OutSimInpData.Twin.SourceASource),
				new XAttribute(Switcher.preview_source, switMainMEModel.TheSwitcherPaneData.OutSimInpData.Twin.SourceBSource),
				new XAttribute(Switcher.effect, " "),

				new XElement(Switcher.tbar,
					new XAttribute(Switcher.position, AllSimulatedInputData[eSimInpDataType.Main].Twin.BKGDTBarPositionDbl),
					new XAttribute(Switcher.speed, AllSimulatedInputData[eSimInpDataType.Main].Twin.BKGDTBarSpeedDbl)
				),

				new XElement(Switcher.switcher_overlays,
					createOverlayXml(0, null), // for the main
					(iMain_num_dsks > 1 ? createOverlayXml(1, null) : null),
					(iMain_num_dsks > 2 ? createOverlayXml(2, null) : null),
					(iMain_num_dsks > 3 ? createOverlayXml(3, null) : null),
					createOverlayXml(iMain_num_dsks, null)
				),

				new XElement(_inputs,
					Enumerable.Range(0, iListOfAllPhyInps).Select(i => ListOfPhyInps[i]),

					ListOfBKGDColumns.Select(
						col =>
							new XElement(simulated_input,
								new XAttribute(Switcher.simulated_input_number, col.SwitcherInputNumber.Value),
								new XAttribute(Switcher.effect, " "),
								createSourceXml("a", col),
								createSourceXml("b", col),
								createSourceXml("c", col),
								createSourceXml("d", col),
								createOverlayXml(0, col),
								(((col.SwitcherInputNumber == Switcher.TheColumnList.GetColumnByName(PREVIEW).SwitcherInputNumber) ? iMain_num_dsks : iME_num_dsks) > 1 ? createOverlayXml(1, col) : null),
								(((col.SwitcherInputNumber == Switcher.TheColumnList.GetColumnByName(PREVIEW).SwitcherInputNumber) ? iMain_num_dsks : iME_num_dsks) > 2 ? createOverlayXml(2, col) : null),
								(((col.SwitcherInputNumber == Switcher.TheColumnList.GetColumnByName(PREVIEW).SwitcherInputNumber) ? iMain_num_dsks : iME_num_dsks) > 3 ? createOverlayXml(3, col) : null),
								createOverlayXml(((col.SwitcherInputNumber == Switcher.TheColumnList.GetColumnByName(PREVIEW).SwitcherInputNumber) ? iMain_num_dsks : iME_num_dsks), col),
								createBkgdTBarXml(col)
								)
						)
					)
			);

		}
	}
}
