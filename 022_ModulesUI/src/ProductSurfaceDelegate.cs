/*
 * Builds shared lookup tables for a Gemini control surface. The static constructor reads the
 * standard and crosspoint output counts from product settings and fills TheMixOutNames with "MIX
 * n" and "OUT n" entries. Network output labels and crosspoint model display names then overwrite
 * those defaults. It then counts Aux columns to choose 16 or 24 virtual input slots and passes all
 * the counts to SetupVirtualInputDelegates4GeminiCS. Instance fields hold the current product
 * names, SurfaceBank-keyed lookup lists, a concurrent surface state cache and fixed key fragments.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Components.UI.Controls;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;

using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.Network.Output;
using Modules2.Replay.WPF;

namespace Modules.UI
{
    public partial class ProductSurfaceDelegate
    {
        #region Declarations
        protected const Int32 MaxNumStrips = 4;
        protected const Int32 NumSourcesPerLed = 8;
        protected const Int32 NumLedsPerRow = 3;
        /// <summary>
        /// Sets the width of _blank_ddr_lcd, so a blank LCD line is 80 spaces.
        /// </summary>
        protected const Int32 MaxTextPerLed = 80;
        private bool _signalRSCdisconnected = false;
        protected Dictionary<SurfaceBank, List<String>> _lookupDictionary  = null;
        protected Dictionary<SurfaceBank, List<String>> _defLookupDictionary  = null;
        protected String _currentProduct = "tv";
        protected String _surfaceProduct = "TV";
        /// <summary>
        /// The setter only writes the field when the value changes and raises nothing, so assigning
        /// the same value has no effect.
        /// </summary>
        public bool SignalRSCdisconnected
        {
            set
            {
                if(_signalRSCdisconnected != value)
                {
                    _signalRSCdisconnected = value;
                }
            }
            get
            {
                return _signalRSCdisconnected;
            }
        }
        protected bool _HasFailedDueToMissingSurface = false;
        protected bool _IsInitialized = false;
        /// <summary>
        /// Concurrent map from a string key to a name-to-integer table. It starts null, and nothing
        /// here creates it.
        /// </summary>
        protected ConcurrentDictionary<String, Dictionary<String, Int32>> _surfaceStateCache = null;
        /// <summary>
        /// These four prefixes match the keys of dictGeminiBankPerStripe, one per strip, up to
        /// MaxNumStrips.
        /// </summary>
        static String[] _stripes_prefix = { "strip1", "strip2", "strip3", "strip4" };
        static String _ac_layer_select_suffix = "_select_rowtoggle_ac_delegate_flags";
        static String _bd_layer_select_suffix = "_select_rowtoggle_bd_delegate_flags";
        static String dskDelegateSelect = "_select_dskrow_delegate_flags";
        static String _rowtoggle_ac_row_named_input = "_rowtoggle_ac_row_named_input";
        static String _rowtoggle_bd_row_named_input = "_rowtoggle_bd_row_named_input";
        static String _dskrow_select_named_input = "_dskrow_select_named_input";
        static String _a_row = "_a_row";
        static String _b_row = "_b_row";
        static String _c_row = "_c_row";
        static String _d_row = "_d_row";
        static String _dsk1_select = "_dsk1_select";
        static String _dsk2_select = "_dsk2_select";
        static String _dsk3_select = "_dsk3_select";
        static String _dsk4_select = "_dsk4_select";

        private SurfaceBank _surfBank;
        private GeminiSurface gemini26;
        private GeminiSurface gemini23;
        private GeminiSurface gemini;
        private GeminiSurface geminijr;

        private const String _emptyField = "     ";
        private const String _pipe = "|";
        private const string _gemini = "gemini";
        private const string _geminiJR = "geminijr";
        /// <summary>
        /// Built from MaxTextPerLed at type initialization, so changing that constant changes this
        /// blank line's length.
        /// </summary>
        private static readonly String _blank_ddr_lcd = new String(' ', MaxTextPerLed);

        /// <summary>
        /// Static, so one connection flag is shared by every instance.
        /// </summary>
        public static Boolean GeminiConnected = false;

        public DeferredAction DeferSendUIMacroNamesToGeminiLCDs;
        
        public static Framework.UI.Video.Network.Output.Configuration cpNetworkOutputConfiguration = new Framework.UI.Video.Network.Output.Configuration("Network.Output.configuration");

        /// <summary>
        /// Holds twelve names, the four mixes first and then eight outputs, each group in
        /// descending order.
        /// </summary>
        public static readonly string[] _stripe_mix_out_middle = { "mix4", "mix3", "mix2", "mix1", "out8", "out7", "out6","out5","out4","out3","out2","out1"};
        private static readonly string[] _stripe_output_crosspoint_suffix = { "_output_source", "_crosspoint_source" };

        private static readonly string _underline = "_";
        private static readonly string _mix = "mix";

        /// <summary>
        /// Uses a case-insensitive comparer, so "program" also maps to "prog". All four color
        /// entries map to "fx", so a surface name cannot be mapped back to a single UI name.
        /// </summary>
        public static Dictionary<String, String> dictUI2SurfaceMappings = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase)
        {
            { "Program", "prog" }
            ,{ "program_clean", "progc" }
            ,{ "Preview", "prev" }
            ,{ "color:0", "fx" }
            ,{ "color:1", "fx" }
            ,{ "color:2", "fx" }
            ,{ "color:3", "fx" }
            ,{ "MIX 1", "mix1" }
            ,{ "MIX 2", "mix2" }
            ,{ "MIX 3", "mix3" }
            ,{ "MIX 4", "mix4" }
        };

        //The Dictionary of mapping from strip number to its respective chained bank for sending Macro names to Surface LCDs
        private static Dictionary<string, GeminiSurfaceBankPerStripe> dictGeminiBankPerStripe = new Dictionary<string, GeminiSurfaceBankPerStripe>()
        {
            { "strip1", new GeminiSurfaceBankPerStripe() },
            { "strip2", new GeminiSurfaceBankPerStripe() },
            { "strip3", new GeminiSurfaceBankPerStripe() },
            { "strip4", new GeminiSurfaceBankPerStripe() }
        };
        
        /// <summary>
        /// Keys compare case-insensitively. The static constructor fills the table and a
        /// CrossPointModelSet handler keeps updating it.
        /// </summary>
        public static Dictionary<String, String> TheMixOutNames = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);

        private static readonly string _MixFXBinIndex = "_mix_effect_bin_index";

        //Declare and init Virtual Inputs Dictionary for CS to know its location in relation to Gemini OUT #
        public static Dictionary<int, int> VirtualInputsDelegatesCSLocation4Gemini = null;
        /// <summary>
        /// These tables start null but are replaced with empty dictionaries in the static
        /// constructor before any other use of the type.
        /// </summary>
        public static Dictionary<int, int> VIsDelegatesCSLocation4GeminiMAMEsPreviz = null;
        public static Dictionary<int, int> VIsDelegatesCSLocation4GeminiMIX = null;
        public static Dictionary<int, int> VIsDelegatesCSLocation4GeminiOUT = null;

        private const string _get_selected_input_1 = "geminijoysticklayer1_select_input";
        private const string _get_selected_input_2 = "geminijoysticklayer2_select_input";

        /// <summary>
        /// Ten options: eight numbered virtual inputs followed by "previz" and "main".
        /// </summary>
        public static readonly string[] VirtualInputsOptions = new string[] { "v1", "v2", "v3", "v4", "v5", "v6", "v7", "v8", "previz", "main" };
        private bool _exiting = false;
        private DeferredAction _deferUpdatingCntrlAlt;
        private int rsc_ping_intervale;
        #endregion
        #region Methods
        /// <summary>
        /// Runs once, before the first use of the type, so every instance sees the same tables.
        /// </summary>
        static ProductSurfaceDelegate()
        {
            VirtualInputsDelegatesCSLocation4Gemini = new Dictionary<int, int>();
            VIsDelegatesCSLocation4GeminiMAMEsPreviz = new Dictionary<int, int>();
            VIsDelegatesCSLocation4GeminiMIX = new Dictionary<int, int>();
            VIsDelegatesCSLocation4GeminiOUT = new Dictionary<int, int>();
            
            var numstda = FrameWork.Versions.CLR.Access.Setting("/product/num_standard_outputs");
            var numStdOutputs = 0;
            // If parsing fails, numStdOutputs stays 0 and no MIX entries are added. A setting of
            // "4" adds "MIX 1" to "MIX 4", each mapped to itself.
            int.TryParse(numstda, out numStdOutputs);
            Enumerable.Range(0, numStdOutputs).ForEach(outIndex => TheMixOutNames.AddOrUpdate("MIX " + (outIndex + 1).ToString(), "MIX " + (outIndex + 1).ToString()));

            // Only outputs whose Id matches a current MIX value are considered, so their labels
            // replace the default names.
            foreach (var output in cpNetworkOutputConfiguration.Outputs.Where(output => TheMixOutNames.Values.Any(mix => mix.FastEquals(output.Id))))
            {
                // A null, empty or whitespace-only label leaves the default "MIX n" name in place.
                if (!String.IsNullOrEmpty(output.Label) &&
                    !String.IsNullOrWhiteSpace(output.Label))
                {
                    TheMixOutNames.AddOrUpdate(output.Id, output.Label);
                }
            };

            // Counted before the OUT entries are added, so it covers only the MIX-side entries.
            var numStdMix = TheMixOutNames.Count;

            var numcpa = FrameWork.Versions.CLR.Access.Setting("/product/num_crosspoint_outputs");
            var numCPOutputs = 0;
            int.TryParse(numcpa, out numCPOutputs);
            // Same pattern as the MIX entries. A crosspoint count of "8" adds "OUT 1" to "OUT 8".
            Enumerable.Range(0, numCPOutputs).ForEach(outIndex => TheMixOutNames.AddOrUpdate("OUT " + (outIndex + 1).ToString(), "OUT " + (outIndex + 1).ToString()));

            // Runs each time a crosspoint model is set. Row indexes are zero-based, so row 0
            // updates "OUT 1" with that row's display name.
            Components.UI.Switcher.Switcher.CrossPointModelSet += (s, e) =>
            {
                Components.UI.Switcher.Switcher.CrosspointModel.Rows.ForEach(cpMod => TheMixOutNames.AddOrUpdate("OUT " + (cpMod.Index + 1).ToString(), cpMod.DisplayName));
            };

            var numAuxs = ColumnList.GetColumnList().GetColumnByType(ColumnType.Aux).Count;

            // Only exactly eight Aux columns select 24 slots. Any other count, such as 4 or 10,
            // selects 16.
            if (numAuxs == 8)
            {
                //Total of 24 VI's # for Gemini
                var indexMax = 24;
                SetupVirtualInputDelegates4GeminiCS(numStdMix, numCPOutputs, numAuxs, indexMax);
            }
            else
            {
                //Total of 16 VI's # for Gemini
                var indexMax = 16;

                SetupVirtualInputDelegates4GeminiCS(numStdMix, numCPOutputs, numAuxs, indexMax);
            }
        }
        #endregion
    }
}
