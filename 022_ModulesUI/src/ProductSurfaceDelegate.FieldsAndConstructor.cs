/*
 * Builds the lookup tables and start-up wiring that connect the shared Shortcuts hub to the Gemini
 * and other control surfaces. The static-looking tables map row types to the shortcut names each
 * row accepts, and map A/B/C/D rows to layer numbers, layer flags and row-toggle names. The
 * constructor runs once per instance. It seeds the surface state cache and registers many named
 * shortcut and state-change handlers. It then forces record-replay, macro-util and select-input
 * states to sentinel values and builds the strip-to-GeminiSurface mapping. It also hooks column
 * name changes so the LCDs are refreshed, and restores each stripe's bank from the session.
 * Handlers attached here fire only for shortcut names spelled exactly as given, so renaming a
 * shortcut elsewhere needs the matching string changed here.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.LiveStory;
using Components.UI.Macros;
using static Components.UI.Macros.Macros;
using Components.UI.Publishing;
using Components.UI.Record;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.WindowedControls;
using FrameWork.Versions.CLR;
using FrameWork.Versions.Base.CLR;
using Framework.Licensing;
using Framework.UI;
using Modules.UI.Shortcut_Delegates.StripMacroUtil;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Windows;
using Modules2.Replay.WPF;

namespace Modules.UI
{
    public partial class ProductSurfaceDelegate
    {
        /// <summary>
        /// Twenty row type names: main and virtual-input rows with their DSK rows, then four strips
        /// each with plain, DSK, mix and out variants. Only the first twelve have an entry in
        /// _supportedShortcuts; the _mix and _out names have none.
        /// </summary>
        protected string[] _rowTypes = new string[] { "main_dskrow",
                                              "main",
                                              "virtualinputs_dskrow",
                                              "virtualinputs",
                                              "strip1",
                                              "strip2",
                                              "strip3",
                                              "strip4",
                                              "strip1_dskrow",
                                              "strip2_dskrow",
                                              "strip3_dskrow",
                                              "strip4_dskrow",
                                              "strip1_mix",
                                              "strip2_mix",
                                              "strip3_mix",
                                              "strip4_mix",
                                              "strip1_out",
                                              "strip2_out",
                                              "strip3_out",
                                              "strip4_out", };

        /// <summary>
        /// Forty per-strip names, grouped by suffix: v1 to v8, then main, then previz, each
        /// repeated for strip1 to strip4, so 10 suffixes times 4 strips.
        /// </summary>
        protected string[] _rowTypesI = new string[] { "strip1_v1",
                                              "strip2_v1",
                                              "strip3_v1",
                                              "strip4_v1",
                                              "strip1_v2",
                                              "strip2_v2",
                                              "strip3_v2",
                                              "strip4_v2",
                                              "strip1_v3",
                                              "strip2_v3",
                                              "strip3_v3",
                                              "strip4_v3",
                                              "strip1_v4",
                                              "strip2_v4",
                                              "strip3_v4",
                                              "strip4_v4",
                                              "strip1_v5",
                                              "strip2_v5",
                                              "strip3_v5",
                                              "strip4_v5",
                                              "strip1_v6",
                                              "strip2_v6",
                                              "strip3_v6",
                                              "strip4_v6",
                                              "strip1_v7",
                                              "strip2_v7",
                                              "strip3_v7",
                                              "strip4_v7",
                                              "strip1_v8",
                                              "strip2_v8",
                                              "strip3_v8",
                                              "strip4_v8",
                                              "strip1_main",
                                              "strip2_main",
                                              "strip3_main",
                                              "strip4_main",
                                              "strip1_previz",
                                              "strip2_previz",
                                              "strip3_previz",
                                              "strip4_previz",};

        /// <summary>
        /// Maps a row type to the shortcut suffixes it supports. DSK rows allow only select. Main
        /// adds toggle_livematte and toggle_procamp to the A/B rows. Virtualinputs has 13 entries,
        /// the 11 a strip has plus the two rowtoggle_acbd ones. Keys are case-sensitive because the
        /// default comparer is used. A row type missing here, such as strip1_mix, fails TryGetValue
        /// and throws on the indexer.
        /// </summary>
        protected Dictionary<string, List<string>> _supportedShortcuts = new Dictionary<string, List<string>>
        {
            {
                "main_dskrow", new List<string>
                {
                    "select"
                }
            },
            {
                "main", new List<string>
                {
                    "a_row",
                    "b_row",
                    "toggle_livematte",
                    "toggle_procamp"
                }
            },
            {
                "virtualinputs_dskrow", new List<string>
                {
                    "select"
                }
            },
            {
                "virtualinputs", new List<string>
                {
                    "a_row",
                    "b_row",
                    "c_row",
                    "d_row",
                    "dsk1_select",
                    "dsk2_select",
                    "dsk3_select",
                    "dsk4_select",
                    "dskrow_select",
                    "rowtoggle_ac_row",
                    "rowtoggle_bd_row",
                    "rowtoggle_acbd_ac_row",
                    "rowtoggle_acbd_bd_row"
                }
            },
            {
                "strip1", new List<string>
                {
                    "a_row",
                    "b_row",
                    "c_row",
                    "d_row",
                    "dsk1_select",
                    "dsk2_select",
                    "dsk3_select",
                    "dsk4_select",
                    "dskrow_select",
                    "rowtoggle_ac_row",
                    "rowtoggle_bd_row"
                }
            },
            {
                "strip2", new List<string>
                {
                    "a_row",
                    "b_row",
                    "c_row",
                    "d_row",
                    "dsk1_select",
                    "dsk2_select",
                    "dsk3_select",
                    "dsk4_select",
                    "dskrow_select",
                    "rowtoggle_ac_row",
                    "rowtoggle_bd_row"
                }
            },
            {
                "strip3", new List<string>
                {
                    "a_row",
                    "b_row",
                    "c_row",
                    "d_row",
                    "dsk1_select",
                    "dsk2_select",
                    "dsk3_select",
                    "dsk4_select",
                    "dskrow_select",
                    "rowtoggle_ac_row",
                    "rowtoggle_bd_row"
                }
            },
            {
                "strip4", new List<string>
                {
                    "a_row",
                    "b_row",
                    "c_row",
                    "d_row",
                    "dsk1_select",
                    "dsk2_select",
                    "dsk3_select",
                    "dsk4_select",
                    "dskrow_select",
                    "rowtoggle_ac_row",
                    "rowtoggle_bd_row"
                }
            },
            {
                "strip1_dskrow", new List<string>
                {
                    "select"
                }
            },
            {
                "strip2_dskrow", new List<string>
                {
                    "select"
                }
            },
            {
                "strip3_dskrow", new List<string>
                {
                    "select"
                }
            },
            {
                "strip4_dskrow", new List<string>
                {
                    "select"
                }
            }
        };

        /// <summary>
        /// Translates a colour group name to a number: fx 0, gold 1, blue 2, red 3. The lookup is
        /// case-sensitive, so "Gold" is not found.
        /// </summary>
        protected Dictionary<string, int> _colorGroupTranslations = new Dictionary<string, int>
        {
            { "fx", 0 },
            { "gold", 1 },
            { "blue", 2 },
            { "red", 3 }
        };
        #region Fields

        /// <summary>
        /// Sixteen bits, all false at start, one per position. Indexes outside 0 to 15 throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private BitArray arrPtzAutoFocus = new BitArray(16);

        private BitArray arrPtzAutoIris = new BitArray(16);

        /// <summary>
        /// Private lock targets; being private, no outside code can take these locks and block this
        /// class.
        /// </summary>
        private object objGemini = new object();

        private object lockMe = new object();
        private object lockSrcsToLcd = new object();

        /// <summary>
        /// LEDs per row by surface type: 3 for gemini, 2 for geminijr. Unlike the HashSets below,
        /// this lookup is case-sensitive.
        /// </summary>
        private Dictionary<string, int> dictSurfNumLedsPerRow = new Dictionary<string, int>() { { "gemini", 3 }, { "geminijr", 2 } };

        /// <summary>
        /// Surface-name sets compare case-insensitively, so "TCS" and "tcs" count as one entry and
        /// Add of either returns false the second time.
        /// </summary>
        protected HashSet<string> _connectedSurfaces = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        protected HashSet<string> _startupConnectedSurfaces = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        protected HashSet<string> _connectedSurfacesByName = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Filled in the constructor with eight product names; membership is tested
        /// case-insensitively.
        /// </summary>
        protected HashSet<string> _productsWithNoGeminiBank3Surface = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        protected Dictionary<string, string> _surfaceNameTranslations = new Dictionary<string, string>();

        /// <summary>
        /// Surface modifier state read by the constructor's NameChanged handler and deferred macro
        /// action (Mem, Comp, DlgtStripe, Macro, MacroJr); ModifierKeyChanged on it is hooked to
        /// ChooseEventHandler.
        /// </summary>
        private ControlSurface _cS = LazySingleton<ControlSurface>.Instance;
        //30 characters plus everything else is more than enough
        private StringBuilder Panel0LcdString = new StringBuilder(80);
        /// <summary>
        /// Initial capacity only; a StringBuilder grows past 80 characters if more is appended.
        /// </summary>
        private StringBuilder Panel1LcdString = new StringBuilder(80);
        private StringBuilder Panel2LcdString = new StringBuilder(80);

        /// <summary>
        /// Keyed by surface type; empty at construction, so the deferred macro LCD action below
        /// does nothing until _gemini or _geminiJR entries are added.
        /// </summary>
        private Dictionary<string, ControlSurfaceLCDPanels> _cSLCDPanelsPerGeminiType = new Dictionary<string, ControlSurfaceLCDPanels>();

        // This is the stripe to geminisurface mapping:
        private Dictionary<string, List<GeminiSurface>> GeminiSurfacesPerStrip = new Dictionary<string, List<GeminiSurface>>();

        /// <summary>
        /// The shared shortcut hub all handlers in the constructor register on.
        /// </summary>
        private Shortcuts m_shortKuts = Shortcuts.GetShortcuts();
        /// <summary>
        /// A field initializer can reference only static or constant members, so _a_row and the
        /// other names used here and in the tables below are static or const. The array holds the
        /// four row names and four DSK select names.
        /// </summary>
        private string[] _source_middle = new string[] { _a_row, _b_row, _c_row, _d_row, _dsk1_select, _dsk2_select, _dsk3_select, _dsk4_select };
        private string _named_input_suffix = "_named_input";

        private string _main = "main";
        private string _delegate = "_delegate";
        private string _row = "_row";

        private string _gemini_bank_prefix = "_bank_";
        private string _dskrow_select_suffix = "_dskrow_select";
        private string _cS_PROG_row = " CS PROG row: ";
        /// <summary>
        /// Concurrent dictionary, so entries can be added and read from several threads without an
        /// outer lock.
        /// </summary>
        private ConcurrentDictionary<string, HashSet<string>> m_GeminiMacroNamesPerGeminiTypePIPEdStripe = new ConcurrentDictionary<string, HashSet<string>>();

        /// <summary>
        /// Rows A and B are layer 1, rows C and D are layer 2.
        /// </summary>
        private Dictionary<string, long> rowLayerIndex = new Dictionary<string, long>()
        {
            { _a_row, 1 },
            { _b_row, 1 },
            { _c_row, 2 },
            { _d_row, 2 }
        };
        /// <summary>
        /// A and C share the AC layer-select suffix, B and D share the BD suffix, so each layer
        /// pair is told apart by flag rather than by index.
        /// </summary>
        private Dictionary<string, string> rowLayerflag = new Dictionary<string, string>()
        {
            { _a_row, _ac_layer_select_suffix },
            { _b_row, _bd_layer_select_suffix },
            { _c_row, _ac_layer_select_suffix },
            { _d_row, _bd_layer_select_suffix },
        };
        /// <summary>
        /// Each DSK select is a distinct single bit, so selections combine with OR: DSK1 and DSK3
        /// together give 0x1 | 0x4 = 0x5, and a bit is tested with AND.
        /// </summary>
        private Dictionary<string, long> dskSelectedflag = new Dictionary<string, long>()
        {
            { _dsk1_select, 0x0000001 },
            { _dsk2_select, 0x0000002 },
            { _dsk3_select, 0x0000004 },
            { _dsk4_select, 0x0000008 }
        };
        /// <summary>
        /// Same A/C and B/D pairing as rowLayerflag, giving the row-toggle shortcut suffix for each
        /// row.
        /// </summary>
        private Dictionary<string, string> rowToggle = new Dictionary<string, string>()
        {
            { _a_row, "_rowtoggle_ac_row" },
            { _b_row, "_rowtoggle_bd_row" },
            { _c_row, "_rowtoggle_ac_row" },
            { _d_row, "_rowtoggle_bd_row" },
        };
        #endregion Fields
        /// <summary>
        /// All field initializers, including the ones declared after this constructor such as
        /// _shortcutFilter, MixOutShortCuts and _mameMacroUtilHelper, have already run when this
        /// body starts, so they are non-null here.
        /// </summary>
        public ProductSurfaceDelegate()
        {
            // Per-surface-type state, seeded with empty inner dictionaries for the two Gemini
            // types. TryAdd on a fresh dictionary succeeds unless _gemini and _geminiJR are equal.
            _surfaceStateCache = new ConcurrentDictionary<string, Dictionary<string, int>>();
            _surfaceStateCache.TryAdd(_gemini, new Dictionary<string, int>());
            _surfaceStateCache.TryAdd(_geminiJR, new Dictionary<string, int>());

            m_shortKuts.SurfaceOledRequest += SurfaceOledRequest;

            // Registers the translator instance on the hub; it is the same object later code sees
            // through _shortcutFilter.
            m_shortKuts.AddFilter(_shortcutFilter);

            //subscribe to surface connected shortcuts
            m_shortKuts.AttachToShortcut("surface_connected", OnSurfaceConnected);
            // Connect, connect-info and disconnect shortcuts drive surface tracking; the global
            // bank and the four per-strip bank shortcuts all go to one handler.
            m_shortKuts.AttachToShortcut("surface_connected_info", OnSurfaceConnectedInfo);
            m_shortKuts.AttachToShortcut("surface_disconnected", OnSurfaceDisconnected);
            m_shortKuts.AttachToShortcut("switcher_surface_bank", OnSurfaceBankChanged);
            m_shortKuts.AttachToShortcut("strip1_switcher_surface_bank", OnSurfaceBankChanged);
            m_shortKuts.AttachToShortcut("strip2_switcher_surface_bank", OnSurfaceBankChanged);
            m_shortKuts.AttachToShortcut("strip3_switcher_surface_bank", OnSurfaceBankChanged);
            m_shortKuts.AttachToShortcut("strip4_switcher_surface_bank", OnSurfaceBankChanged);
            
            // One macro-util handler for all four strips; their states are forced to -1 further
            // down.
            m_shortKuts.AttachToShortcut("strip1_macro_util", OnSurfaceMacroUtilChanged);
            m_shortKuts.AttachToShortcut("strip2_macro_util", OnSurfaceMacroUtilChanged);
            m_shortKuts.AttachToShortcut("strip3_macro_util", OnSurfaceMacroUtilChanged);
            m_shortKuts.AttachToShortcut("strip4_macro_util", OnSurfaceMacroUtilChanged);

            m_shortKuts.AttachToShortcut("surface_macro", OnSurfaceMacroChanged);
            m_shortKuts.AttachToShortcut("surface_delete_macro", OnSurfaceDeleteMacroChanged);
            // All four delete-gesture state changes share one handler, so it must tell them apart
            // by the shortcut it receives.
            m_shortKuts.AttachToStateChange("surface_delete_macro_primate_gesture", MacroGestureDeleted);
            m_shortKuts.AttachToStateChange("surface_delete_macro_secondary_gesture", MacroGestureDeleted);
            m_shortKuts.AttachToStateChange("surface_delete_macro_alternate_gesture", MacroGestureDeleted);
            m_shortKuts.AttachToStateChange("surface_delete_macro_secondary_alternate_gesture", MacroGestureDeleted);
            // Select-input shortcuts for several surface families; their states are set to 255
            // near the end of the constructor.
            m_shortKuts.AttachToShortcut("gemini_bank_strip2_dskrow_select_input", OnSelectInputChanged);
            m_shortKuts.AttachToShortcut("gemini_bank_strip4_dskrow_select_input", OnSelectInputChanged);            
            m_shortKuts.AttachToShortcut("tc1l_select_input", OnSelectInputChanged);
            m_shortKuts.AttachToShortcut("cs8000_select_input", OnSelectInputChanged);
            m_shortKuts.AttachToShortcut("cs850_select_input", OnSelectInputChanged);
            m_shortKuts.AttachToShortcut("cs450_select_input", OnSelectInputChanged);
            m_shortKuts.AttachToShortcut("tcs_a_select_input", OnSelectInputChanged);
            m_shortKuts.AttachToShortcut("tcs_b_select_input", OnSelectInputChanged);
            
            m_shortKuts.AttachToStateChange("surface_macro", OnSurfaceMacroStateChanged);
            // For each stripe prefix, attaches two state-change and two shortcut handlers, for
            // example strip1_delegate, strip1_delegate_flags_dummy and strip1_delegate_flags.
            _stripes_prefix.ForEach(strip =>
            {
                m_shortKuts.AttachToStateChange(strip + _delegate, GeminiDelegateStateChanged2);
                m_shortKuts.AttachToShortcut(strip + "_delegate_flags_dummy", GeminiDelegateShortcutChanged);
                m_shortKuts.AttachToShortcut(strip + "_delegate_flags", GeminiDelegateShortcutChanged);
                m_shortKuts.AttachToStateChange(strip + "_delegate_flags", GeminiDelegateStateChanged);
            });

            // When a surface is already current at construction, it is handled now instead of
            // waiting for a surface_connected shortcut. This runs before the record-replay
            // handlers, the GeminiSurface objects and the strip mapping below are set up, so
            // anything it reads that is set later in this constructor still holds its earlier
            // value.
            if (!string.IsNullOrEmpty(m_shortKuts.CurrentSurfaceName))
            {
                HandleSurfaceConnected(m_shortKuts.CurrentSurfaceName, false);
            }

            // Forty-eight record-replay names: 12 surface/bank targets times play, play_x2dur,
            // select and select_x2dur. Play variants go to one handler and select variants to
            // another.
            m_shortKuts.AttachToShortcut("gemini_bank_strip1_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("gemini_bank_strip3_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("geminijr_bank_strip1_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("tc1l_bank1_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("tc1l_bank2_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs8000_bank1_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs8000_bank2_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs850_bank1_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs850_bank2_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs450_bank1_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs450_bank2_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("tcs_record_replay_add_play", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("gemini_bank_strip1_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("gemini_bank_strip3_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("geminijr_bank_strip1_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("tc1l_bank1_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("tc1l_bank2_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs8000_bank1_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs8000_bank2_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs850_bank1_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs850_bank2_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs450_bank1_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("cs450_bank2_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("tcs_record_replay_add_play_x2dur", OnRecordReplayAddPlayChanged);
            m_shortKuts.AttachToShortcut("gemini_bank_strip1_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("gemini_bank_strip3_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("geminijr_bank_strip1_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("tc1l_bank1_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("tc1l_bank2_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs8000_bank1_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs8000_bank2_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs850_bank1_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs850_bank2_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs450_bank1_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs450_bank2_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("tcs_record_replay_add_select", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("gemini_bank_strip1_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("gemini_bank_strip3_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("geminijr_bank_strip1_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("tc1l_bank1_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("tc1l_bank2_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs8000_bank1_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs8000_bank2_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs850_bank1_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs850_bank2_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs450_bank1_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("cs450_bank2_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);
            m_shortKuts.AttachToShortcut("tcs_record_replay_add_select_x2dur", OnRecordReplayAddSelectChanged);

            // Joystick delegate handlers are registered only when the product type is TCS; other
            // products never receive these callbacks.
            if (Access.ProductType() == ProductType.ProductType_TCS)
            {
                m_shortKuts.AttachToShortcut("tcs_joystick_delegate_flags", OnTcsJoystickDelegateChanged);
                m_shortKuts.AttachToStateChange("joystick_delegate_flags", TcsJoystickDelegateStateChanges);

            }
            // The same 48 record-replay states are set to -1 after their handlers are attached, in
            // the same target order as the attach list.
            m_shortKuts.SetState("gemini_bank_strip1_record_replay_add_play", -1);
            m_shortKuts.SetState("gemini_bank_strip3_record_replay_add_play", -1);
            m_shortKuts.SetState("geminijr_bank_strip1_record_replay_add_play", -1);
            m_shortKuts.SetState("tc1l_bank1_record_replay_add_play", -1);
            m_shortKuts.SetState("tc1l_bank2_record_replay_add_play", -1);
            m_shortKuts.SetState("cs8000_bank1_record_replay_add_play", -1);
            m_shortKuts.SetState("cs8000_bank2_record_replay_add_play", -1);
            m_shortKuts.SetState("cs850_bank1_record_replay_add_play", -1);
            m_shortKuts.SetState("cs850_bank2_record_replay_add_play", -1);
            m_shortKuts.SetState("cs450_bank1_record_replay_add_play", -1);
            m_shortKuts.SetState("cs450_bank2_record_replay_add_play", -1);
            m_shortKuts.SetState("tcs_record_replay_add_play", -1);
            m_shortKuts.SetState("gemini_bank_strip1_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("gemini_bank_strip3_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("geminijr_bank_strip1_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("tc1l_bank1_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("tc1l_bank2_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("cs8000_bank1_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("cs8000_bank2_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("cs850_bank1_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("cs850_bank2_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("cs450_bank1_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("cs450_bank2_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("tcs_record_replay_add_play_x2dur", -1);
            m_shortKuts.SetState("gemini_bank_strip1_record_replay_add_select", -1);
            m_shortKuts.SetState("gemini_bank_strip3_record_replay_add_select", -1);
            m_shortKuts.SetState("geminijr_bank_strip1_record_replay_add_select", -1);
            m_shortKuts.SetState("tc1l_bank1_record_replay_add_select", -1);
            m_shortKuts.SetState("tc1l_bank2_record_replay_add_select", -1);
            m_shortKuts.SetState("cs8000_bank1_record_replay_add_select", -1);
            m_shortKuts.SetState("cs8000_bank2_record_replay_add_select", -1);
            m_shortKuts.SetState("cs850_bank1_record_replay_add_select", -1);
            m_shortKuts.SetState("cs850_bank2_record_replay_add_select", -1);
            m_shortKuts.SetState("cs450_bank1_record_replay_add_select", -1);
            m_shortKuts.SetState("cs450_bank2_record_replay_add_select", -1);
            m_shortKuts.SetState("tcs_record_replay_add_select", -1);
            m_shortKuts.SetState("gemini_bank_strip1_record_replay_add_select_x2dur", -1);
            m_shortKuts.SetState("gemini_bank_strip3_record_replay_add_select_x2dur", -1);
            m_shortKuts.SetState("geminijr_bank_strip1_record_replay_add_select_x2dur", -1);
            m_shortKuts.SetState("tc1l_bank1_record_replay_add_select_x2dur", -1);
            m_shortKuts.SetState("tc1l_bank2_record_replay_add_select_x2dur", -1);
            m_shortKuts.SetState("cs8000_bank1_record_replay_add_select_x2dur", -1);
            m_shortKuts.SetState("cs8000_bank2_record_replay_add_select_x2dur", -1);
            m_shortKuts.SetState("cs850_bank1_record_replay_add_select_x2dur", -1);
            m_shortKuts.SetState("cs850_bank2_record_replay_add_select_x2dur", -1);
            m_shortKuts.SetState("cs450_bank1_record_replay_add_select_x2dur", -1);
            m_shortKuts.SetState("cs450_bank2_record_replay_add_select_x2dur", -1);
            m_shortKuts.SetState("tcs_record_replay_add_select_x2dur", -1);

            // Macro-util state for each of the four strips starts at -1.
            m_shortKuts.SetState("strip1_macro_util",-1);
            m_shortKuts.SetState("strip2_macro_util",-1);
            m_shortKuts.SetState("strip3_macro_util",-1);
            m_shortKuts.SetState("strip4_macro_util",-1);

            // Starts watching procamp and live-matte changes.
            WatchProcampAndLiveMatteChanges();

            // Four surface descriptors. gemini23 covers strip3 and strip4, while the other three
            // cover strip1 and strip2.
            gemini26 = new GeminiSurface("CS-gemini_26", "strip1", "strip2");
            gemini23 = new GeminiSurface("CS-gemini_23", "strip3", "strip4");
            gemini = new GeminiSurface("CS-gemini", "strip1", "strip2");
            geminijr = new GeminiSurface("CS-gemini_Jr", "strip1", "strip2");

            // strip1 and strip2 each get a list holding gemini26, gemini and geminijr; strip3 and
            // strip4 get only gemini23. Each strip gets its own List, though the surface objects
            // are shared.
            GeminiSurfacesPerStrip.Add("strip1", new List<GeminiSurface> { gemini26, gemini, geminijr });
            GeminiSurfacesPerStrip.Add("strip2", new List<GeminiSurface> { gemini26, gemini, geminijr });
            GeminiSurfacesPerStrip.Add("strip3", new List<GeminiSurface> { gemini23 });
            GeminiSurfacesPerStrip.Add("strip4", new List<GeminiSurface> { gemini23 });


            // Eight products are marked as having no Gemini bank 3 surface.
            _productsWithNoGeminiBank3Surface.Add("TC1");
            _productsWithNoGeminiBank3Surface.Add("TCS");
            _productsWithNoGeminiBank3Surface.Add("XD410");
            _productsWithNoGeminiBank3Surface.Add("XD460");
            _productsWithNoGeminiBank3Surface.Add("XDMINI");
            _productsWithNoGeminiBank3Surface.Add("XDMINISDI");
            _productsWithNoGeminiBank3Surface.Add("XD860");
            _productsWithNoGeminiBank3Surface.Add("XD8000");

            // Each mix-out name key goes through RemoveWhitespace and ToLower. Keys starting with
            // _mix get the first crosspoint suffix; all others get the second. The result is
            // appended to MixOutShortCuts, and a state-change handler is attached to that
            // just-added name via Last(). A List keeps duplicates, so two keys that normalize
            // alike add and attach twice.
            TheMixOutNames.Select(KV => KV.Key.RemoveWhitespace().ToLower()).ToList().ForEach(mixout => {
                var crosspoint = mixout.StartsWith(_mix) ? _stripe_output_crosspoint_suffix[0] : _stripe_output_crosspoint_suffix[1];
                MixOutShortCuts.Add(mixout + crosspoint);
                m_shortKuts.AttachToStateChange(MixOutShortCuts.Last(), HandleMixOutStateChanges);
            });


            // Picks one LCD refresh from the modifier flags in priority order: Mem, then Comp,
            // then DlgtStripe, Macro and MacroJr, otherwise the source names. Only the first true
            // flag's branch runs. For example, with Comp and Macro both set, only ShowMaMEComps is
            // called.
            Action<object, EventArgs> NameChanged = (sender, args) => {
                if (_cS.Mem)
                    ShowMemPresets();
                else if (_cS.Comp)
                {
                    ShowMaMEComps();
                }
                else if ( _cS.DlgtStripe)
                {
                    // The DSK key row is cleared before the names are sent.
                    ClearOutDskKeyRow();
                    SendMAMEnames();
                }
                else if (_cS.Macro)
                    SendUIMacroNamesToGeminiLCDs(false);
                else if (_cS.MacroJr)
                    SendUIMacroNamesToGeminiLCDs(true);
                else
                {
                    SendSourcesToLcds();
                    // Fallback branch also runs the macro-util check with an empty name and the
                    // values 0 and 333.
                    _mameMacroUtilHelper.MaMeMacroUtilCheck("",0,333);
                }
            };
            // Hooks both name-change events on every column in the list at this point; columns
            // added to the list later are not hooked here.
            ColumnList.GetColumnList().ForEach(col =>
            {
                col.ShortNameChanged += new EventHandler((sender, args) =>
                {
                    NameChanged.Invoke(sender, args);
                });
                col.UseExternalNameForLongNameChanged += new EventHandler<StringChangedEventArgs>((sender, args) =>
                {
                    NameChanged.Invoke(sender, args);
                });
            });
            _cS.ModifierKeyChanged += ChooseEventHandler;
            // The global surface bank starts at 1 before GeminiDisplay runs.
            m_shortKuts.SetState("switcher_surface_bank", 1);
            GeminiDisplay();
            _stripes_prefix.ForEach(strip =>
            {
                m_shortKuts.AttachToShortcut(strip + "_grab_still", HandleStripeGrabStillsShortcut);

            });
            // Deferred LCD refresh for macro names. If Macro is set and gemini panels exist, they
            // are blanked and the full-width names are sent. Otherwise, if MacroJr is set and
            // geminijr panels exist, the Jr panels are used. When Macro is set but no gemini
            // panels exist, nothing is sent, because the MacroJr branch is an else.
            DeferSendUIMacroNamesToGeminiLCDs = DeferredAction.Create(() =>
            {

                if (_cS.Macro)
                {
                    if (_cSLCDPanelsPerGeminiType.TryGetValue(_gemini, out var xxx))
                    {
                        xxx.BlankAllLCDs();
                        SendUIMacroNamesToGeminiLCDs(false, true);
                    };
                }
                else if (_cS.MacroJr && _cSLCDPanelsPerGeminiType.TryGetValue(_geminiJR, out var yyy))
                {
                    yyy.BlankAllLCDs();
                    SendUIMacroNamesToGeminiLCDs(true, true);
                }
            });
            // Application.Current or its MainWindow can be null, for example outside a running WPF
            // application or before the window exists; then Closing is not hooked at all.
            if (Application.Current is not null &&
                Application.Current.MainWindow is not null)
            {
                Application.Current.MainWindow.Closing += MainWindow_Closing;
            }
            // Select-input states start at 255, set after their handlers were attached above.
            m_shortKuts.SetState("gemini_bank_strip2_dskrow_select_input", 255);
            m_shortKuts.SetState("gemini_bank_strip4_dskrow_select_input", 255);
            m_shortKuts.SetState("tc1l_select_input", 255);
            m_shortKuts.SetState("cs8000_select_input", 255);
            m_shortKuts.SetState("cs850_select_input", 255);
            m_shortKuts.SetState("cs450_select_input", 255);
            m_shortKuts.SetState("tcs_a_select_input", 255);
            m_shortKuts.SetState("tcs_b_select_input", 255);
            // Restores each stripe that has a bank entry. A non-empty session value stripe +
            // "_bank" replaces StripeBank, and an empty or missing one keeps the current value.
            foreach (var stripe in _stripes_prefix)
            {
                if (dictGeminiBankPerStripe.TryGetValue(stripe, out GeminiSurfaceBankPerStripe bankperstripe))
                {
                    var bankstr = SessionHandler.GetSessionHandler().GetAttribute(stripe + "_bank");
                    if (!string.IsNullOrEmpty(bankstr))
                        bankperstripe.StripeBank = bankstr.ToInteger();

                    // Without individual strip support, the stripe is always treated as on the
                    // global bank, whatever the session says.
                    var isGlobalBankStr = !Versioning.GeminiIndividualStripSupport ? true.ToString() : SessionHandler.GetSessionHandler().GetAttribute(stripe + "_is_global_bank");

                    if (!Versioning.GeminiIndividualStripSupport)
                    {
                        isGlobalBankStr = "True";
                    }

                    // Boolean.TryParse writes false on any value it cannot parse, so a value such
                    // as "yes" makes the stripe non-global. An empty value leaves IsGlobalBank
                    // unchanged.
                    if (!string.IsNullOrEmpty(isGlobalBankStr))
                        Boolean.TryParse(isGlobalBankStr, out bankperstripe.IsGlobalBank);
                    
                    // A stripe on its own bank publishes that bank number; a global one publishes
                    // -1 for its per-stripe bank shortcut, for example
                    // strip2_switcher_surface_bank.
                    if (!bankperstripe.IsGlobalBank)
                    {
                        m_shortKuts.SetState(stripe + "_switcher_surface_bank", bankperstripe.StripeBank);
                    }
                    else
                    {
                        m_shortKuts.SetState(stripe + "_switcher_surface_bank", -1);
                    }
                }
            }

            // Deferred wrapper so HandleCntrlAlt can be scheduled rather than run inline.
            _deferUpdatingCntrlAlt = DeferredAction.Create(() => HandleCntrlAlt());

            InputHandler.TriggerGestureFiredIII += InputHandler_TriggerGestureFiredIII;
        }

        /// <summary>
        /// Reused text buffers held per instance. Every caller shares the same builder, so two
        /// threads building in the same one at once would interleave their text.
        /// </summary>
        private StringBuilder _sbDelegateShortCut = new StringBuilder();
        private StringBuilder _sbDelegateState = new StringBuilder();
        private StringBuilder _sbStripDelegateState = new StringBuilder();
        private StringBuilder _sbShortCut = new StringBuilder();
        private StringBuilder _sbState = new StringBuilder();
        private StringBuilder _sbLayerFlagShortCut = new StringBuilder();
        private StringBuilder _sbDskDelegateSelectShortCUt = new StringBuilder();
        private StringBuilder _sbGeminiBankShortcut = new StringBuilder();
        
        private StringBuilder sbMixOutShortcut = new StringBuilder();
        private StringBuilder sbMixOutName = new StringBuilder();
        /// <summary>
        /// Filled once by the constructor with the normalized mix-out state names it attached
        /// handlers to.
        /// </summary>
        private List<string> MixOutShortCuts = new List<string>();
        
        private ShortcutTranslator _shortcutFilter = new ShortcutTranslator();
        /// <summary>
        /// Selected input names start empty, not null.
        /// </summary>
        private string _selected_input_1 = string.Empty;
        private string _selected_input_2 = string.Empty;

        private MaMeMacroUtilHelper _mameMacroUtilHelper = new MaMeMacroUtilHelper();

        private DebounceDispatcher debounceRSCTimer = new DebounceDispatcher();
    }
}
