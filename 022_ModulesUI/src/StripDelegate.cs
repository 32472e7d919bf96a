/*
 * Routes shortcuts pressed on one control panel, either the main virtual-inputs panel or a
 * numbered strip, to every currently selected M/E option, and merges the options' feedback states
 * back into one panel-level state. The constructor subscribes DelegateState and TBarValueState to
 * per-option state names built from Options, so feedback from options arrives in DelegateState.
 * DelegateState combines it: any-on for auto, all-on for take and animate, bitwise intersection
 * for row flags, and agreement checks for named inputs. DelegateShortcut renames each panel
 * shortcut for every selected option, clamps row-toggle values to source counts, lines up
 * transitions and speeds, and runs a DSK-row copy/paste macro through the "_macro_util" state. All
 * shared state lives in the ms_shortcuts store and in static tables filled by the static
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.UI.Shortcuts;
using System.Windows;
using Components.UI.Switcher;
using Components.UI.Config;
using System.Windows.Shapes;
using System.Windows.Controls;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Controls;
using Framework.UI;
using Delegate = Components.UI.Shortcuts.Delegate;

namespace Modules.UI
{
    /// <summary>
    /// Each instance serves one panel identified by Prefix. Its own shortcut names are Prefix plus
    /// the suffixes below, and a per-option name is made by swapping the leading prefix for that
    /// option's prefix or by inserting the option after it.
    /// </summary>
    public sealed class StripDelegate : Delegate
    {
        /// <summary>
        /// Largest gap, in speed units, that LineupSpeed allows between the pivot speed and another
        /// option's projected speed. An option that is farther off is skipped rather than pulled to
        /// the pivot.
        /// </summary>
        private static readonly double SPEED_SNAP_DISTANCE = 0.066d;

        /// <summary>
        /// Suffixes joined to Prefix by the shortcut-name properties further down. The same names,
        /// with the prefix swapped, are what each selected option receives.
        /// </summary>
        private static readonly string _FollowPreviewShortcutSuffix = "_follow_preview";
        private static readonly string _VirtualInputsShortcutSelectSuffix = "_delegate";
        private static readonly string _TakeShortcutSuffix = "_overlay_take";
        private static readonly string _AutoShortcutSuffix = "_overlay_auto";
        private static readonly string _AnimateShortcutSuffix = "_toggle_animate_zoom";
        private static readonly string _SwitchTransitionShortcutSuffix = "_overlay_switch_transition";
        private static readonly string _SelectTransitionShortcutSuffix = "_overlay_select_transition_index";
        private static readonly string _OverlaySpeedShortcutSuffix = "_overlay_adjust_speed";
        private static readonly string _ZoomSpeedShortcutSuffix = "_adjust_zoom";
        private static readonly string _SetMixFXBinIndex = "_set_mix_effect_bin_index";
        private static readonly string _MixFXBinIndex = "_mix_effect_bin_index";
        /// <summary>
        /// Set once in the constructor. A strip lights its own T-bar and any other panel lights
        /// "tbar2". SetTBarLighting overrides this with "tbar1" for the main option on the
        /// virtual-inputs panel.
        /// </summary>
        private readonly string _TBarLightingPrefix;

        /// <summary>
        /// Fixed option list of the main panel, used when there is no strip index. DelegateState
        /// also uses it to keep option-owned "_delegate" names away from the base handler.
        /// </summary>
        private static readonly string[] VirtualInputsOptions = { "v1", "v2", "v3", "v4",
                                                                  "v5", "v6", "v7", "v8",
                                                                  "previz", "main" };

        /// <summary>
        /// Extra options offered only to strip panels. The static constructor replaces this list
        /// when the product reports eight standard outputs.
        /// </summary>
        private static readonly string[] GeminiAdditionalVirtualInputsOptions = { "mix1", "mix2", "mix3", "mix4", "out1", "out2", "out3", "out4", "out5", "out6", "out7", "out8" };

        /// <summary>
        /// Disables each of v1..v8 whose number is higher than the number of M/E columns.
        /// </summary>
        public override string[] DisabledOptions
        {
            get
            {
                List<string> disabledOptions = new List<string>();

                // With three M/E columns the loop adds "v4" through "v8". With eight or more M/E
                // columns it adds nothing, and the result is an empty array.
                int an_numSources = ColumnList.GetColumnList().CountOfType(ColumnType.ME);
                for (int k = 0; k < 8; ++k)
                {
                    if (an_numSources <= k)
                    {
                        disabledOptions.Add("v" + ((k) + 1));
                    }
                }
                return disabledOptions.ToArray();
            }
        }

        /// <summary>
        /// Suffixes that ClientShortcuts joins to Prefix to list the names this panel exposes. A
        /// new panel shortcut that should be reported as a client shortcut needs its suffix here.
        /// </summary>
        private static readonly string[] VirtualInputsShortcuts =
        {
            "_value",
            "_select_delegate",
            "_select_delegate_flags",
            "_select_dskrow_delegate",
            "_select_dskrow_delegate_flags",
            "_select_rowtoggle_ac_delegate",
            "_select_rowtoggle_ac_delegate_flags",
            "_select_rowtoggle_bd_delegate",
            "_select_rowtoggle_bd_delegate_flags",
            "_select_rowtoggle_acbd_delegate",
            "_select_rowtoggle_acbd_delegate_flags",

            "_v1_rowtoggle_ac_delegate",
            "_v1_rowtoggle_ac_delegate_flags",
            "_v1_rowtoggle_bd_delegate",
            "_v1_rowtoggle_bd_delegate_flags",
            "_v2_rowtoggle_ac_delegate",
            "_v2_rowtoggle_ac_delegate_flags",
            "_v2_rowtoggle_bd_delegate",
            "_v2_rowtoggle_bd_delegate_flags",
            "_v3_rowtoggle_ac_delegate",
            "_v3_rowtoggle_ac_delegate_flags",
            "_v3_rowtoggle_bd_delegate",
            "_v3_rowtoggle_bd_delegate_flags",
            "_v4_rowtoggle_ac_delegate",
            "_v4_rowtoggle_ac_delegate_flags",
            "_v4_rowtoggle_bd_delegate",
            "_v4_rowtoggle_bd_delegate_flags",
            "_v5_rowtoggle_ac_delegate",
            "_v5_rowtoggle_ac_delegate_flags",
            "_v5_rowtoggle_bd_delegate",
            "_v5_rowtoggle_bd_delegate_flags",
            "_v6_rowtoggle_ac_delegate",
            "_v6_rowtoggle_ac_delegate_flags",
            "_v6_rowtoggle_bd_delegate",
            "_v6_rowtoggle_bd_delegate_flags",
            "_v7_rowtoggle_ac_delegate",
            "_v7_rowtoggle_ac_delegate_flags",
            "_v7_rowtoggle_bd_delegate",
            "_v7_rowtoggle_bd_delegate_flags",
            "_v8_rowtoggle_ac_delegate",
            "_v8_rowtoggle_ac_delegate_flags",
            "_v8_rowtoggle_bd_delegate",
            "_v8_rowtoggle_bd_delegate_flags",
            "_previz_rowtoggle_ac_delegate",
            "_previz_rowtoggle_ac_delegate_flags",
            "_previz_rowtoggle_bd_delegate",
            "_previz_rowtoggle_bd_delegate_flags",
            "_main_rowtoggle_ac_delegate",
            "_main_rowtoggle_ac_delegate_flags",
            "_main_rowtoggle_bd_delegate",
            "_main_rowtoggle_bd_delegate_flags",

            "_dskrow_select",
            "_dskrow_select_named_input",

            "_load_compbin",
            "_save_compbin",
            "_delete_compbin",
            "_cut_compbin",

            "_comp_preset_focus_select",
            "_comp_preset_select",

            "_load_from_emem",
            "_save_to_emem",
            "_clear_emem",

            "_rowtoggle_ac_row",
            "_rowtoggle_ac_row_named_input",
            "_rowtoggle_bd_row",
            "_rowtoggle_bd_row_named_input",
            "_rowtoggle_acbd_ac_row",
            "_rowtoggle_acbd_ac_row_named_input",
            "_rowtoggle_acbd_bd_row",
            "_rowtoggle_acbd_bd_row_named_input",

            "_a_row",
            "_b_row",
            "_c_row",
            "_d_row",

            "_dsk1_select",
            "_dsk2_select",
            "_dsk3_select",
            "_dsk4_select",
            "_dsk1_select_named_input",
            "_dsk2_select_named_input",
            "_dsk3_select_named_input",
            "_dsk4_select_named_input",
            "_a_row_named_input",
            "_b_row_named_input",
            "_c_row_named_input",
            "_d_row_named_input",

            "_take",
            "_auto",
            "_reversed_auto",

            "_dsk1_reversed_auto",
            "_dsk2_reversed_auto",
            "_dsk3_reversed_auto",
            "_dsk4_reversed_auto",

            "_select_preset",
            "_select_zoom_preset",

            "_toggle_animate_zoom",
            "_switch_transition",
            "_adjust_speed",

            "_dsk1_switch_transition",
            "_dsk1_adjust_speed",
            "_dsk1_speed_next_preset",

            "_zoom_speed_next_preset",
            "_a_position_x_delta_value",
            "_a_position_y_delta_value",

            "_a_scale_x_delta_value",
            "_a_scale_y_delta_value",
            "_a_scale_delta_value",
            "_a_position_reset",
            "_a_scale_reset",

            "_a_rotation_x_delta_value",
            "_a_rotation_y_delta_value",
            "_a_rotation_z_delta_value",
            "_a_rotation_reset",

            "_a_left_delta_value",
            "_a_right_delta_value",
            "_a_up_delta_value",
            "_a_down_delta_value",
            "_a_all_delta_value",
            "_a_crop_reset",

            "_b_position_x_delta_value",
            "_b_position_y_delta_value",

            "_b_scale_x_delta_value",
            "_b_scale_y_delta_value",
            "_b_scale_delta_value",
            "_b_position_reset",
            "_b_scale_reset",

            "_b_rotation_x_delta_value",
            "_b_rotation_y_delta_value",
            "_b_rotation_z_delta_value",
            "_b_rotation_reset",

            "_b_left_delta_value",
            "_b_right_delta_value",
            "_b_up_delta_value",
            "_b_down_delta_value",
            "_b_all_delta_value",
            "_b_crop_reset",

            "_c_position_x_delta_value",
            "_c_position_y_delta_value",

            "_c_scale_x_delta_value",
            "_c_scale_y_delta_value",
            "_c_scale_delta_value",
            "_c_position_reset",
            "_c_scale_reset",

            "_c_rotation_x_delta_value",
            "_c_rotation_y_delta_value",
            "_c_rotation_z_delta_value",
            "_c_rotation_reset",

            "_c_left_delta_value",
            "_c_right_delta_value",
            "_c_up_delta_value",
            "_c_down_delta_value",
            "_c_all_delta_value",
            "_c_crop_reset",

            "_d_position_x_delta_value",
            "_d_position_y_delta_value",

            "_d_scale_x_delta_value",
            "_d_scale_y_delta_value",
            "_d_scale_delta_value",
            "_d_position_reset",
            "_d_scale_reset",

            "_d_rotation_x_delta_value",
            "_d_rotation_y_delta_value",
            "_d_rotation_z_delta_value",
            "_d_rotation_reset",

            "_d_left_delta_value",
            "_d_right_delta_value",
            "_d_up_delta_value",
            "_d_down_delta_value",
            "_d_all_delta_value",
            "_d_crop_reset",

            "_dsk1_take",
            "_dsk1_auto",

            "_dsk1_position_x_delta_value",
            "_dsk1_position_y_delta_value",

            "_dsk1_scale_x_delta_value",
            "_dsk1_scale_y_delta_value",
            "_dsk1_scale_delta_value",
            "_dsk1_position_reset",
            "_dsk1_scale_reset",

            "_dsk1_rotation_x_delta_value",
            "_dsk1_rotation_y_delta_value",
            "_dsk1_rotation_z_delta_value",
            "_dsk1_rotation_reset",

            "_dsk1_left_delta_value",
            "_dsk1_right_delta_value",
            "_dsk1_up_delta_value",
            "_dsk1_down_delta_value",
            "_dsk1_all_delta_value",
            "_dsk1_crop_reset",

            "_dsk2_take",
            "_dsk2_auto",

            "_dsk2_position_x_delta_value",
            "_dsk2_position_y_delta_value",

            "_dsk2_scale_x_delta_value",
            "_dsk2_scale_y_delta_value",
            "_dsk2_scale_delta_value",
            "_dsk2_position_reset",
            "_dsk2_scale_reset",

            "_dsk2_rotation_x_delta_value",
            "_dsk2_rotation_y_delta_value",
            "_dsk2_rotation_z_delta_value",
            "_dsk2_rotation_reset",

            "_dsk2_left_delta_value",
            "_dsk2_right_delta_value",
            "_dsk2_up_delta_value",
            "_dsk2_down_delta_value",
            "_dsk2_all_delta_value",
            "_dsk2_crop_reset",

            "_dsk3_take",
            "_dsk3_auto",

            "_dsk3_position_x_delta_value",
            "_dsk3_position_y_delta_value",

            "_dsk3_scale_x_delta_value",
            "_dsk3_scale_y_delta_value",
            "_dsk3_scale_delta_value",
            "_dsk3_position_reset",
            "_dsk3_scale_reset",

            "_dsk3_rotation_x_delta_value",
            "_dsk3_rotation_y_delta_value",
            "_dsk3_rotation_z_delta_value",
            "_dsk3_rotation_reset",

            "_dsk3_left_delta_value",
            "_dsk3_right_delta_value",
            "_dsk3_up_delta_value",
            "_dsk3_down_delta_value",
            "_dsk3_all_delta_value",
            "_dsk3_crop_reset",

            "_dsk4_take",
            "_dsk4_auto",

            "_dsk4_position_x_delta_value",
            "_dsk4_position_y_delta_value",

            "_dsk4_scale_x_delta_value",
            "_dsk4_scale_y_delta_value",
            "_dsk4_scale_delta_value",
            "_dsk4_position_reset",
            "_dsk4_scale_reset",

            "_dsk4_rotation_x_delta_value",
            "_dsk4_rotation_y_delta_value",
            "_dsk4_rotation_z_delta_value",
            "_dsk4_rotation_reset",

            "_dsk4_left_delta_value",
            "_dsk4_right_delta_value",
            "_dsk4_up_delta_value",
            "_dsk4_down_delta_value",
            "_dsk4_all_delta_value",
            "_dsk4_crop_reset",

            "_ftb_auto",
            "_ftb_blink",

            "_shift_blink",

            "_select_fade",
            "_select_saved_nonfade_transition",

            "_zoom_speed_value",
            "_panx_speed_value",
            "_pany_speed_value",

            "_adjust_zoom",

            "_toggle_reverse",

            "_speed_next_preset",

            "_toggle_mix_effect_mode",

            "_a_switch_color_group",
            "_b_switch_color_group",
            "_c_switch_color_group",
            "_d_switch_color_group",
            "_dskrow_switch_color_group",

            "_dsk1_switch_color_group",
            "_dsk2_switch_color_group",
            "_dsk3_switch_color_group",
            "_dsk4_switch_color_group",

            "_a_select_color_group",
            "_b_select_color_group",
            "_c_select_color_group",
            "_d_select_color_group",
            "_dskrow_select_color_group",

            "_dsk1_select_color_group",
            "_dsk2_select_color_group",
            "_dsk3_select_color_group",
            "_dsk4_select_color_group",

            "_a_toggle_color_group",
            "_b_toggle_color_group",
            "_c_toggle_color_group",
            "_d_toggle_color_group",
            "_dskrow_toggle_color_group",

            "_dsk1_toggle_color_group",
            "_dsk2_toggle_color_group",
            "_dsk3_toggle_color_group",
            "_dsk4_toggle_color_group",

            "_copy_to_previz",

            "_load_from_previz",

            "_set_mix_effect_bin_index",

            "_ac_switch_color_group",
            "_bd_switch_color_group",

        };

        /// <summary>
        /// Keyed by an M/E's source count. First holds the AC row-toggle flag values allowed at
        /// that count and Second holds the BD values. The rowtoggle branches of DelegateShortcut
        /// replace a disallowed value with the first entry of the list. Only counts 2, 3 and 4 have
        /// entries, and the lookups index the dictionary directly with the count read from the pane
        /// data.
        /// </summary>
        private static Dictionary<long, Pair<List<long>, List<long>>> m_DictSourceCountRowToggleABCD = new Dictionary<long, Pair<List<long>, List<long>>>()
        {
            {2, new Pair<List<long>, List<long>>(){First = new List<long>(){1},                    Second =new List<long>(){1} } },
            {3, new Pair<List<long>, List<long>>(){First = new List<long>(){1, 2, 3}, Second =new List<long>(){1} } },
            {4, new Pair<List<long>, List<long>>(){First = new List<long>(){1, 2, 3}, Second =new List<long>(){1, 2, 3} } }
        };

        private static string[] _stripes_prefix = { "strip1", "strip2", "strip3", "strip4" };

        /// <summary>
        /// Maps a DSK row bit (1, 2, 4, 8) to its "_dskN" name segment.
        /// ProcessDskNameInputStateChange uses it to read each option's per-DSK named input, so
        /// mask 4 reads "_dsk3_select_named_input".
        /// </summary>
        private static Dictionary<int, string> dictDskRow = new Dictionary<int, string>();

        private const string _underscore = "_";

        /// <summary>
        /// Maps an option prefix to its source count. UpdateDictSourceCountPerMaMe rebuilds it
        /// before each use in the row-toggle paths, so it follows the current pane data.
        /// </summary>
        private Dictionary<string, int> m_DictSourceCountPerMaMe;

        private string _Prefix;

        /// <summary>
        /// Built on the first read of ClientShortcuts and then kept. A later change to Prefix does
        /// not rebuild it.
        /// </summary>
        private string[] _ClientShortcuts;

        /// <summary>
        /// Set by HandleFollowPreviewChanged and read by HandlePreviewRowChanged. When true, the
        /// panel selects whichever option becomes the preview row.
        /// </summary>
        private bool m_followsPreview = false;

        #region Local Variables

        /// <summary>
        /// Null for the main virtual-inputs panel and set for strip panels. It decides which list
        /// Options returns, whether FollowPreviewShortcut exists, and which subscriptions the
        /// constructor makes.
        /// </summary>
        private int? _StripIndex;

        #endregion //Local Variables

        #region Constructors

        /// <summary>
        /// Runs once, before any instance is built. It swaps in the wider strip-only option list
        /// when the product setting reads 8, and it fills dictDskRow.
        /// </summary>
        static StripDelegate()
        {
            string numStandardOutputs = FrameWork.Versions.CLR.Access.Setting("/product/num_standard_outputs");
            int standardOutputsCount = 0;
            // A missing or non-numeric setting leaves the count at 0, which keeps the default
            // list.
            int.TryParse(numStandardOutputs, out standardOutputsCount);
            if (standardOutputsCount == 8)
            {
                // Eight outputs give mix1..mix8 plus out1..out4, which is twelve entries, the same
                // count as the default list.
                GeminiAdditionalVirtualInputsOptions = new string[] { "mix1", "mix2", "mix3", "mix4", "mix5", "mix6", "mix7", "mix8", "out1", "out2", "out3", "out4" };
            }

            // Keys are single bits, so one DSK mask value maps straight to one DSK name segment.
            dictDskRow.Add(1, "_dsk1");
            dictDskRow.Add(2, "_dsk2");
            dictDskRow.Add(4, "_dsk3");
            dictDskRow.Add(8, "_dsk4");
        }

        /// <summary>
        /// The base receives Prefix + "_delegate" as the state name that carries the current
        /// selection.
        /// </summary>
        public StripDelegate(string prefix, int? stripIndex = null) : base(prefix, prefix + _VirtualInputsShortcutSelectSuffix)
        {

            // "virtualinputs" for the main panel, and "strip#" for the others.
            Prefix = prefix;

            // Only prefixes beginning with "strip" keep their own T-bar prefix.
            _TBarLightingPrefix = Prefix.StartsWith("strip") ? Prefix : "tbar2";

            // Options reads _StripIndex and the loop below enumerates Options, so the index must
            // be stored before that point.
            _StripIndex = stripIndex;

            base.Init();

            // Filled before any subscription, so the row-toggle handlers have source counts from
            // the first event.
            UpdateDictSourceCountPerMaMe();

            // Starts empty. The TBar "_value" branch of DelegateShortcut walks this list and
            // drives only entries whose Prefix is a selected option.
            TransDelegates = new List<TransitionDelegate>();

            SelectionChanged += OnSelectionChanged;

            // For each option, subscribe to the per-option state names whose changes DelegateState
            // merges into panel state. For example, with m_delegatePrefix equal to the prefix
            // "virtualinputs" and option "v1", the first two names become "v1_delegate" and
            // "v1_delegate_flags".
            foreach (string option in Options)
            {

                string shortcutName = DelegateStringExtension.ReplaceFirst(prefix + _VirtualInputsShortcutSelectSuffix, m_delegatePrefix, option);
                ms_shortcuts.AttachToStateChange(shortcutName, DelegateState);
                shortcutName = DelegateStringExtension.ReplaceFirst(prefix + _VirtualInputsShortcutSelectSuffix + "_flags", m_delegatePrefix, option);
                ms_shortcuts.AttachToStateChange(shortcutName, DelegateState);

                // The main panel subscribes the DSK-row, rowtoggle and TBar names for all of its
                // options. A strip subscribes them only for options that are not in the Gemini
                // extras list.
                if (!(_StripIndex != null && GeminiAdditionalVirtualInputsOptions.Contains(option)))
                {
                    // These names insert the option after the panel prefix, for example
                    // "virtualinputs_v1_dskrow_delegate". They match the names DelegateShortcut
                    // produces when it replaces "select" with the option.
                    shortcutName = prefix + "_" + option + "_dskrow_delegate";
                    ms_shortcuts.AttachToStateChange(shortcutName, DelegateState);

                    shortcutName = prefix + "_" + option + "_rowtoggle_ac_delegate";
                    ms_shortcuts.AttachToStateChange(shortcutName, DelegateState);

                    shortcutName = prefix + "_" + option + "_rowtoggle_bd_delegate";
                    ms_shortcuts.AttachToStateChange(shortcutName, DelegateState);

                    shortcutName = DelegateStringExtension.ReplaceFirst(prefix + "_rowtoggle_acbd_delegate", m_delegatePrefix, option);
                    ms_shortcuts.AttachToStateChange(shortcutName, DelegateState);

                    // TBar shortcuts.
                    TBarOptions.ForEach(tbarOption =>
                    {
                        // The name is the option followed by a TBar suffix, for example
                        // "v1_background_value" or "main_dsk2_value". Changes to it go to
                        // TBarValueState for T-bar lighting.
                        ms_shortcuts.AttachToStateChange(option + tbarOption, TBarValueState);
                    });

                    // Background index and fade states are tracked only for the "main" option on
                    // the main panel.
                    if (_StripIndex == null && option.Equals("main"))
                    {
                        shortcutName = DelegateStringExtension.ReplaceFirst(prefix + "_background_select_index", m_delegatePrefix, option);
                        ms_shortcuts.AttachToStateChange(shortcutName, DelegateState);
                        shortcutName = DelegateStringExtension.ReplaceFirst(prefix + "_background_select_fade", m_delegatePrefix, option);
                        ms_shortcuts.AttachToStateChange(shortcutName, DelegateState);
                    }
                }
                
            }
            // Strips also take the mix-effect bin index shortcut, which the
            // "_mix_effect_bin_index" branch of DelegateShortcut handles.
            if (_StripIndex != null)
            {
                var shortcutName = prefix + _MixFXBinIndex;
                ms_shortcuts.AttachToShortcut(shortcutName, DelegateShortcut);
            }

            // Returns at once on strips, because FollowPreviewShortcut is null there.
            PrepareFollowPreview();

            // Only strip panels listen for Gemini connection changes.
            if(Prefix.StartsWith("strip"))
            Components.UI.Switcher.Switcher.GeminiChanged += Switcher_GeminiChanged;

            // A change of the panel's selection re-lights the T-bar and refreshes the row flags in
            // HandleSelectionChanged.
            ms_shortcuts.AttachToStateChange(Prefix + _VirtualInputsShortcutSelectSuffix, HandleSelectionChanged);
            ms_shortcuts.AttachToShortcut(Prefix + "_delegate_overlays", DelegateShortcut);
        }
        #endregion //Constructors

        /// <summary>
        /// TBar value suffixes. The constructor joins each one to an option to form the names that
        /// TBarValueState watches.
        /// </summary>
        public readonly string[] TBarOptions = new string[]
        {
            "_background_value",
            "_dsk1_value",
            "_dsk2_value",
            "_dsk3_value",
            "_dsk4_value"
        };

        /// <summary>
        /// Maps a color group name, as a named-input shortcut may send it, to the index that the
        /// "_select_color_group" shortcuts take. The lookup is case-sensitive.
        /// </summary>
        private Dictionary<string, int> _colorGroupTranslations = new Dictionary<string, int>
        {
            ["fx"] = 0,
            ["gold"] = 1,
            ["blue"] = 2,
            ["red"] = 3
        };

        /// <summary>
        /// Filled lazily by SetTBarLighting with the M/E columns followed by PREVIZ. It is loaded
        /// only while empty, so column changes made after the first load are not picked up.
        /// </summary>
        private List<Column> MEList = new List<Column>();

        /// <summary>
        /// Hooks the follow-preview shortcut and replays the stored session value through it, so
        /// the flag is restored when the panel is built.
        /// </summary>
        private void PrepareFollowPreview()
        {
            if (string.IsNullOrEmpty(FollowPreviewShortcut))
            {
                return;
            }

            Shortcuts.GetShortcuts().AttachToShortcut(FollowPreviewShortcut, HandleFollowPreviewChanged);

            string storedFollowsPreview = SessionHandler.GetSessionHandler().GetAttribute(FollowPreviewShortcut, "virtual_inputs_delegate");
            // A missing or empty stored value means false. A stored value of "True" turns
            // following on.
            var followPreview = !string.IsNullOrEmpty(storedFollowsPreview) && bool.Parse(storedFollowsPreview);

            var args = new ShortcutEventArgs
            {
                ShortcutName = FollowPreviewShortcut,
                Value = followPreview,
            };
            // The trigger reaches HandleFollowPreviewChanged, attached just above, which sets
            // m_followsPreview, the shortcut state and the session attribute.
            Shortcuts.GetShortcuts().TriggerShortcut(FollowPreviewShortcut, args, ShortcutProcessing.All);
        }

        private void UpdateDictSourceCountPerMaMe()
        {
            // Rebuilt from scratch on each call. Two view models with the same ShortcutPrefix
            // would make ToDictionary throw.
            m_DictSourceCountPerMaMe =
                Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.ToDictionary(switModel => switModel.ShortcutPrefix,
                                                                                           switModel => switModel.TheSwitcherPaneData.SourcesCount);
        }

        /// <summary>
        /// Null on strips, which turns follow-preview off there. On the main panel the name is
        /// Prefix + "_follow_preview".
        /// </summary>
        public string FollowPreviewShortcut => _StripIndex != null ? null : Prefix + _FollowPreviewShortcutSuffix;

        public string VirtualInputsShortcutSelect => Prefix + _VirtualInputsShortcutSelectSuffix;

        public string TakeShortcut => Prefix + _TakeShortcutSuffix;

        public string AutoShortcut => Prefix + _AutoShortcutSuffix;

        public string AnimateShortcut => Prefix + _AnimateShortcutSuffix;

        public string SwitchTransitionShortcut => Prefix + _SwitchTransitionShortcutSuffix;

        public string SelectTransitionShortcut => Prefix + _SelectTransitionShortcutSuffix;

        public string OverlaySpeedShortcut => Prefix + _OverlaySpeedShortcutSuffix;

        public string ZoomSpeedShortcut => Prefix + _ZoomSpeedShortcutSuffix;

        #region Event Handling

        public List<TransitionDelegate> TransDelegates
        {
            get;
            set;
        }

        private void Switcher_GeminiChanged(object sender, GeminiEventArgs e)
        {
            if (Prefix.StartsWith("strip"))
            {
                var isConnected = e.GeminiConnected;
            }
        }

        private void OnSelectionChanged(object sender, DelegateSelectionChangedArgs e)
        {
        }

        /// <summary>
        /// After the base sends its states, the first selected option's stored row selection is
        /// copied into the panel. Each option visited copies its long "_delegate_flags" into the
        /// panel's "_select_delegate_flags".
        /// </summary>
        protected override void SendStates()
        {
            base.SendStates();
            foreach (DelegateOption selectedOption in SelectedOptions)
            {
                object stateFlag = ms_shortcuts.GetState(selectedOption.Prefix + "_delegate_flags");
                if (stateFlag is long id_selectdelegate)
                {
                    ms_shortcuts.SetState(Prefix + "_select_delegate_flags", id_selectdelegate);
                }

                string stateSelectedMAME = ms_shortcuts.GetState(selectedOption.Prefix + "_select_delegate") as string;
                if (stateSelectedMAME != null)
                {
                    ms_shortcuts.SetState(Prefix + "_select_delegate", stateSelectedMAME);
                    // The loop stops at the first option that has a "_select_delegate" string, so
                    // later options cannot overwrite the copied row.
                    return;
                }
            }
        }

        /// <summary>
        /// Routes one panel shortcut to the selected options. Branch order matters because the
        /// tests are prefix and suffix matches. The "_select_*" families are tested first,
        /// per-option rowtoggle flag names are then dropped, and the rest are matched by exact name
        /// or by suffix. Anything left unmatched goes to the base class.
        /// </summary>
        protected sealed override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            // this is an exception, necessary for shortcuts to define color groups by name
            if (e.ShortcutName.Contains("_row_named_input") && _colorGroupTranslations.ContainsKey(e.Value as string))
            {
                // For example, "virtualinputs_a_row_named_input" carrying "gold" becomes
                // "virtualinputs_a_select_color_group" carrying 1. The renamed event continues
                // down the branches below and, matching none of them, reaches the base handler.
                e.Value = _colorGroupTranslations[e.Value as string];
                e.ShortcutName = e.ShortcutName.Replace("_row_named_input", "_select_color_group");
            }

            // This also matches "_select_delegate_flags". Replacing Prefix + "_select" with the
            // option turns "virtualinputs_select_delegate_flags" into "v1_delegate_flags".
            if (e.ShortcutName.StartsWith(Prefix + "_select_delegate"))
            {
                foreach (DelegateOption selectedOption in SelectedOptions)
                {
                    string delegateShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, Prefix + "_select", selectedOption.Prefix);
                    // Each option gets its own clone, so renaming one copy does not change the
                    // name seen by the other options.
                    ShortcutEventArgs delegateEventArgs = e.Clone();
                    delegateEventArgs.ShortcutName = delegateShortcut;
                    delegateEventArgs.CreatedByDelegate = true;

                    // Delegated is set on the original event as soon as any option receives a
                    // copy. An empty selection leaves it unchanged.
                    e.Delegated = true;
                    ms_shortcuts.TriggerShortcut(delegateShortcut, delegateEventArgs, ShortcutProcessing.OnlyListeners, e.IsLogged);
                }
            }
            else if (e.ShortcutName.StartsWith(Prefix + "_select_dskrow_delegate"))
            {
                // When everything is OK, proceed.
                Action<bool> f_DelegateDskRowShortcut = (breakAt1st) =>
                {
                    foreach (DelegateOption selectedOption in SelectedOptions)
                    {
                        // Replacing the first "select" turns
                        // "virtualinputs_select_dskrow_delegate" into
                        // "virtualinputs_v1_dskrow_delegate", which is the per-option name the
                        // constructor subscribes.
                        string delegateShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, "select", selectedOption.Prefix);
                        ShortcutEventArgs delegateEventArgs = e.Clone();
                        delegateEventArgs.ShortcutName = delegateShortcut;
                        delegateEventArgs.CreatedByDelegate = true;

                        e.Delegated = true;
                        ms_shortcuts.TriggerShortcut(delegateShortcut, delegateEventArgs, ShortcutProcessing.OnlyListeners, e.IsLogged);

                        // With breakAt1st set, only the first selected option receives the press.
                        if (breakAt1st) { break; }
                    }
                };

                // Macro is in progress?
                {
                    // The three blocks below drive the DSK-row macro held as an int in Prefix +
                    // "_macro_util". In mode -1, pressing the row whose value equals the stored
                    // DSK-row flags starts a copy (mode 0), and that press is not delegated.
                    object stateMacro = ms_shortcuts.GetState(Prefix + "_macro_util");
                    if (stateMacro is int macroMode)
                        if (macroMode == -1)
                        {
                            object state;

                            state = ms_shortcuts.GetState(Prefix + "_select_dskrow_delegate_flags");
                            if (state is long value_Delegate)
                            {
                                object eValue;
                                eValue = e.Value;
                                // The stored flags must be a long and the pressed value an int.
                                // Both must be equal, for example 2 and 2, to start the copy.
                                if (eValue is int eValueInt && (int)value_Delegate == eValueInt)
                                {
                                    var args = new ShortcutEventArgs();
                                    args.SetValue("macro_mode", 0); // 0 stands for "START Copy."
                                    args.SetValue("dskkeyrow", e.Value);
                                    args.ShortcutName = Prefix + "_macro_util";
                                    ms_shortcuts.TriggerShortcut(args.ShortcutName, args, ShortcutProcessing.OnlyListeners);

                                    return;
                                }
                            }
                        }
                }

                // Macro is aborted?
                {
                    // In mode 0, a value that is a single bit sends mode 1 with that row and
                    // delegates only to the first selected option. A value is a single bit when
                    // its log2 is a whole number: 4 gives 2 and passes, 6 gives about 2.58 and
                    // does not.
                    object stateMacro = ms_shortcuts.GetState(Prefix + "_macro_util");
                    if (stateMacro is int macroMode)
                        if (macroMode == 0 && Math.Truncate(Math.Log((int)e.Value, 2d)) == Math.Log((int)e.Value, 2d))
                        {
                            var args = new ShortcutEventArgs();
                            args.SetValue("macro_mode", 1); // 1 stands for "OK Paste."
                            args.SetValue("dskkeyrow", e.Value);
                            args.ShortcutName = Prefix + "_macro_util";
                            ms_shortcuts.TriggerShortcut(args.ShortcutName, args, ShortcutProcessing.OnlyListeners);

                            f_DelegateDskRowShortcut(true); return;
                        }
                }

                // Macro levels down to -1.
                {
                    // Any other int mode is first reset to -1, and then the press goes to all
                    // selected options. When the state is not an int, none of the three blocks
                    // acts and the press is delegated normally.
                    object stateMacro = ms_shortcuts.GetState(Prefix + "_macro_util");
                    if (stateMacro is int macroMode)
                        if (macroMode != -1)
                        {
                            var args = new ShortcutEventArgs();
                            args.SetValue("macro_mode", -1); // -1 stands for "Bottom Line."
                            args.SetValue("dskkeyrow", e.Value);
                            args.ShortcutName = Prefix + "_macro_util";
                            ms_shortcuts.TriggerShortcut(args.ShortcutName, args, ShortcutProcessing.OnlyListeners);
                        }
                }

                f_DelegateDskRowShortcut(false);
            }
            else if (e.ShortcutName.StartsWith(Prefix + "_select_rowtoggle_acbd_delegate"))
            {
                // Source counts are refreshed so the clamp below uses the current pane data.
                UpdateDictSourceCountPerMaMe();
                foreach (DelegateOption selectedOption in SelectedOptions)
                {
                    string delegateShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, Prefix + "_select", selectedOption.Prefix);
                    ShortcutEventArgs delegateEventArgs = e.Clone();
                    delegateEventArgs.ShortcutName = delegateShortcut;
                    delegateEventArgs.CreatedByDelegate = true;

                    // e.Value must be a boxed int for the cast. An option whose prefix is missing
                    // from the source-count map gets the value unchanged. Example: a 2-source M/E
                    // allows only 1, so a value of 2 is sent to it as 1.
                    if (m_DictSourceCountPerMaMe.TryGetValue(selectedOption.Prefix, out var outVal) && !m_DictSourceCountRowToggleABCD[outVal].First.Contains((long)(int)e.Value))
                    {
                        delegateEventArgs.Value = m_DictSourceCountRowToggleABCD[outVal].First.First();
                    }

                    e.Delegated = true;
                    ms_shortcuts.TriggerShortcut(delegateShortcut, delegateEventArgs, ShortcutProcessing.OnlyListeners, e.IsLogged);
                }
            }
            else if (e.ShortcutName.StartsWith(Prefix + "_select_rowtoggle_ac_delegate"))
            {
                UpdateDictSourceCountPerMaMe();
                foreach (DelegateOption selectedOption in SelectedOptions)
                {
                    // Unlike the acbd branch, only "select" is replaced here. The result is
                    // "virtualinputs_v1_rowtoggle_ac_delegate", which matches the per-option name
                    // subscribed in the constructor.
                    string delegateShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, "select", selectedOption.Prefix);
                    ShortcutEventArgs delegateEventArgs = e.Clone();
                    delegateEventArgs.ShortcutName = delegateShortcut;
                    delegateEventArgs.CreatedByDelegate = true;

                    if (m_DictSourceCountPerMaMe.TryGetValue(selectedOption.Prefix, out var outVal) && !m_DictSourceCountRowToggleABCD[outVal].First.Contains((long)(int)e.Value))
                    {
                        delegateEventArgs.Value = m_DictSourceCountRowToggleABCD[outVal].First.First();
                    }

                    e.Delegated = true;
                    ms_shortcuts.TriggerShortcut(delegateShortcut, delegateEventArgs, ShortcutProcessing.OnlyListeners, e.IsLogged);
                }
            }
            else if (e.ShortcutName.StartsWith(Prefix + "_select_rowtoggle_bd_delegate"))
            {
                UpdateDictSourceCountPerMaMe();
                foreach (DelegateOption selectedOption in SelectedOptions)
                {
                    string delegateShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, "select", selectedOption.Prefix);
                    ShortcutEventArgs delegateEventArgs = e.Clone();
                    delegateEventArgs.ShortcutName = delegateShortcut;
                    delegateEventArgs.CreatedByDelegate = true;

                    // BD values are checked against Second. A 3-source M/E allows only 1, so a
                    // value of 3 is sent to it as 1, while a 4-source M/E accepts 1, 2 and 3.
                    if (m_DictSourceCountPerMaMe.TryGetValue(selectedOption.Prefix, out var outVal) && !m_DictSourceCountRowToggleABCD[outVal].Second.Contains((long)(int)e.Value))
                    {
                        delegateEventArgs.Value = m_DictSourceCountRowToggleABCD[outVal].Second.First();
                    }

                    e.Delegated = true;
                    ms_shortcuts.TriggerShortcut(delegateShortcut, delegateEventArgs, ShortcutProcessing.OnlyListeners, e.IsLogged);
                }
            }
            else if (!((e.ShortcutName.EndsWith("_rowtoggle_ac_delegate_flags")) || (e.ShortcutName.EndsWith("_rowtoggle_bd_delegate_flags"))))
            {
                // Only names outside the two per-option rowtoggle flag suffixes reach this block.
                // Names ending in those suffixes get no branch and no base call.
                if (e.ShortcutName == SwitchTransitionShortcut)
                {
                    // A negative int steps left. Any other value, including null or a non-int,
                    // steps right.
                    bool goLeft = e.Value is int && (int)e.Value < 0;
                    LineupEffectSelection(sender, e, goLeft);
                }
                else if (e.ShortcutName == OverlaySpeedShortcut)
                {
                    // Overlay and zoom speed adjustments are both lined up across options by
                    // LineupSpeed.
                    LineupSpeed(sender, e);
                }
                else if (e.ShortcutName == ZoomSpeedShortcut)
                {
                    LineupSpeed(sender, e);
                }
                else if (e.ShortcutName == this.AutoShortcut || e.ShortcutName == this.TakeShortcut || e.ShortcutName == this.AnimateShortcut)
                {
                    // A null value means toggle. The selection is driven toward one common state
                    // instead of flipping each option.
                    if (e.Value == null)
                    {
                        // The scan sets three values. isEveryAuto stays true unless some option's
                        // state is false. isSomeAuto becomes true on any state that is not a bool
                        // false. isSomeCut becomes true when any option's take state is false.
                        bool isEveryAuto = true;
                        bool isSomeAuto = false;
                        bool isSomeCut = false;

                        foreach (DelegateOption selected in SelectedOptions)
                        {
                            string strCut = DelegateStringExtension.ReplaceFirst(TakeShortcut, m_delegatePrefix, selected.Prefix);
                            object stateCut = ms_shortcuts.GetState(strCut);
                            if (stateCut is bool && ((bool)stateCut) == false)
                                isSomeCut = true;

                            string shortcutName = DelegateStringExtension.ReplaceFirst(e.ShortcutName, m_delegatePrefix, selected.Prefix);
                            object state = ms_shortcuts.GetState(shortcutName);
                            if (state is bool && ((bool)state) == false)
                                isEveryAuto = false;
                            else
                                isSomeAuto = true;

                        }

                        foreach (DelegateOption selected in SelectedOptions)
                        {
                            string shortcutName = DelegateStringExtension.ReplaceFirst(e.ShortcutName, m_delegatePrefix, selected.Prefix);
                            object state = ms_shortcuts.GetState(shortcutName);

                            // A missing or non-bool state counts as off. Each forwarded copy
                            // carries the inverse of that option's current state.
                            bool b_state = state is bool && (bool)state;

                            ShortcutEventArgs selectionEventArgs = e.Clone();
                            selectionEventArgs.ShortcutName = shortcutName;
                            selectionEventArgs.CreatedByDelegate = true;
                            selectionEventArgs.Value = !b_state;

                            // Take and animate are sent only to options whose state equals
                            // isEveryAuto. Example with take states true and false: isEveryAuto is
                            // false, so only the false option is toggled and both end true. The
                            // next press finds all true and turns every option off.
                            bool all_state = isEveryAuto;

                            // Auto is compared against isSomeAuto instead. While any option runs
                            // auto, only the running ones are toggled off. When none runs, options
                            // whose take is on are skipped if some other option's take is off.
                            if (e.ShortcutName == AutoShortcut)
                            {
                                all_state = isSomeAuto;
                                if (!isSomeAuto)
                                {
                                    string strCut = DelegateStringExtension.ReplaceFirst(TakeShortcut, m_delegatePrefix, selected.Prefix);
                                    object stateCut = ms_shortcuts.GetState(strCut);
                                    bool b_stateCut = stateCut is bool && (bool)stateCut;

                                    if (isSomeCut && b_stateCut)
                                        continue;
                                }
                            }

                            if (all_state == b_state)
                            {
                                e.Delegated = true;
                                ms_shortcuts.TriggerShortcut(shortcutName, selectionEventArgs, true);
                            }
                        }
                    }

                    else
                    {
                        // A non-null value is an explicit setting and is left to the base handler.
                        base.DelegateShortcut(sender, e);
                    }
                }

                #region TRANSITION Handling delegation

                else if (e.ShortcutName.FastEquals(Prefix + "_value", true))
                {
                    // BeginChanges and FinishChanges bracket all the T-bar updates below so they
                    // go out as one batch.
                    Components.UI.Switcher.SwitcherOutXmlMsg.BeginChanges();

                    TBarState[] tbarStates = null;

                    foreach (TransitionDelegate transDel in TransDelegates)
                    {
                        // Only transition delegates of selected options are driven by the incoming
                        // value, which must be a boxed double.
                        if (SelectedOptions.Any(sel => (sel.Prefix.FastEquals(transDel.Prefix))))
                        {
                            if (transDel.SwitcherViewModel != null)
                                if (transDel.SwitcherViewModel.TheSwitcherPaneData != null)
                                    if (transDel.SwitcherViewModel.TheSwitcherPaneData.OutSimInpData != null)
                                        if (transDel.SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.BkgdDelegated)
                                        {
                                            // When the background is delegated and in Ross mode,
                                            // the pane is prepared and switched before the T-bar
                                            // value is processed.
                                            if (transDel.SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.IsInRossMode)
                                            {
                                                transDel.SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.PrepareDelegatesInRegularModeAndRossMode(false);
                                                transDel.SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.SetRossModeForTakingOFF();
                                            }
                                        }

                            // The second argument is true when the sender is named "external" or
                            // "flex", compared without regard to case.
                            transDel.ProcessSurfaceTBarValue((double)e.Value,
                                                             string.Equals(e.SenderName, "external", StringComparison.OrdinalIgnoreCase) ||
                                                             string.Equals(e.SenderName, "flex", StringComparison.OrdinalIgnoreCase));
                            // The first driven delegate's T-bar state becomes the reference for
                            // the unselected delegates.
                            if (tbarStates == null)
                                tbarStates = transDel.GetTBarState;
                        }

                    }
                    // Unselected delegates are synced to that reference. If no delegate was
                    // driven, the reference stays null.
                    foreach (TransitionDelegate transDel in TransDelegates)
                    {
                        if (!SelectedOptions.Any(sel => (sel.Prefix.FastEquals(transDel.Prefix))))
                            transDel.SyncTbarStates(tbarStates);
                    }

                    Components.UI.Switcher.SwitcherOutXmlMsg.FinishChanges();

                }

                #endregion TRANSITION Handling delegation

                // Comp Bin and MEM shortcuts. 
                // MAE requires these shortcuts have the corresponding M/E as a suffix.
                else if (e.ShortcutName.EndsWith("_compbin") ||
                        e.ShortcutName.EndsWith("_emem"))
                {
                    // Sent only to the alphabetically first selected option, despite the variable
                    // name. With "v2" and "v1" selected, only "v1" receives it.
                    var dsk = SelectedOptions.Select(delOpt => delOpt.Prefix).ToList();
                    dsk.Sort();

                    string lastDskPrefix = dsk.First();

                    string shortcutName = DelegateStringExtension.ReplaceFirst(e.ShortcutName, m_delegatePrefix, lastDskPrefix);
                    ShortcutEventArgs delegateEventArgs = e.Clone();
                    delegateEventArgs.ShortcutName = shortcutName;
                    delegateEventArgs.CreatedByDelegate = true;
                    e.Delegated = true;
                    ms_shortcuts.TriggerShortcut(shortcutName, delegateEventArgs, ShortcutProcessing.OnlyListeners, e.IsLogged);
                }
                else if (e.ShortcutName.EndsWith(_SetMixFXBinIndex) && e.Value != null)
                {
                    // Names ending in "_set_mix_effect_bin_index" also end in
                    // "_mix_effect_bin_index". This earlier branch keeps them out of the bin-index
                    // branch further down.
                    var dsk = SelectedOptions.Select(delOpt => delOpt.Prefix).ToList();
                    dsk.Sort();

                    string lastDskPrefix = dsk.First();

                    int valueBackground = e.ShortcutName.EndsWith("_background_select_fade") ? 0 : (int)e.Value;
                }
                else if (e.ShortcutName.EndsWith("_ac_switch_color_group") && e.Value != null)
                {
                    // The panel's stored acbd flags pick the target rows: 1 sends to the A row, 2
                    // to the C row, and 3 to both. When no flags are stored, nothing is sent.
                    int? acbdFlags = (int?)ms_shortcuts.GetState(Prefix + "_select_rowtoggle_acbd_delegate_flags");
                    if (acbdFlags.HasValue)
                    {
                        foreach (DelegateOption selectedOption in SelectedOptions)
                        {
                            if (acbdFlags == 1 || acbdFlags == 3)
                            {
                                DelegateColorGroupShortcut(e, selectedOption, "ac", "a");
                            }
                            if (acbdFlags == 2 || acbdFlags == 3)
                            {
                                DelegateColorGroupShortcut(e, selectedOption, "ac", "c");
                            }
                        }
                    }
                }
                else if (e.ShortcutName.EndsWith("_bd_switch_color_group") && e.Value != null)
                {
                    // The same flags pick between the B row (1), the D row (2) or both (3) for a
                    // BD color-group switch.
                    int? acbdFlags = (int?)ms_shortcuts.GetState(Prefix + "_select_rowtoggle_acbd_delegate_flags");
                    if (acbdFlags.HasValue)
                    {
                        foreach (DelegateOption selectedOption in SelectedOptions)
                        {
                            if (acbdFlags == 1 || acbdFlags == 3)
                            {
                                DelegateColorGroupShortcut(e, selectedOption, "bd", "b");
                            }
                            if (acbdFlags == 2 || acbdFlags == 3)
                            {
                                DelegateColorGroupShortcut(e, selectedOption, "bd", "d");
                            }
                        }
                    }
                }
                else if (e.ShortcutName.EndsWith(_MixFXBinIndex) && e.Value != null)
                {
                    // As with Comp Bin, only the alphabetically first selected option is used.
                    var dsk = SelectedOptions.Select(delOpt => delOpt.Prefix).ToList();
                    dsk.Sort();

                    // Get the first M/E of the alphabetically sorted
                    // M/E shortcut selections.
                    string lastDskPrefix = dsk.First();

                    string name = string.Empty;

                    ShortcutEventArgs MixEffectEventArgs = e.Clone();
                    MixEffectEventArgs.ShortcutName = name;
                    MixEffectEventArgs.CreatedByDelegate = true;
                    e.Delegated = true;

                    // That option's "_delegate" state holds its selected rows separated by '|'.
                    // Only the first entry is used to choose the target name.
                    object lastSelRowObj = ms_shortcuts.GetState(lastDskPrefix + _VirtualInputsShortcutSelectSuffix);

                    if (lastSelRowObj != null && e.Value is int)
                    {
                        var previouList = ((string)lastSelRowObj).Split('|').FirstOrDefault();

                        int idDSKGBin = (int)e.Value;

                        if (previouList != null)
                        {
                            // Index 0 selects the fade with a null value, and any other index
                            // selects that index. Example: first entry "main_background" with 0
                            // goes to "main_background_select_fade", and with 3 goes to
                            // "main_background_select_index" carrying 3.
                            if (previouList.StartsWith("main_background"))
                            {
                                if (idDSKGBin == 0)
                                {
                                    name = "main_background_select_fade";
                                    MixEffectEventArgs.Value = null;
                                }
                                else
                                {
                                    name = "main_background_select_index";
                                }
                            }
                            else if (previouList.Contains("background"))
                            {
                                // Other background entries send the index to the option's own
                                // "_set_mix_effect_bin_index" name.
                                name = lastDskPrefix + _SetMixFXBinIndex;
                            }
                            else
                            {
                                // For a row entry, the fade or index shortcut name is the entry
                                // followed by "_select_fade" or "_select_index".
                                if (idDSKGBin == 0)
                                {
                                    name = previouList + "_select_fade";
                                    MixEffectEventArgs.Value = null;
                                }
                                else
                                {
                                    name = previouList + "_select_index";
                                }
                            }

                            ms_shortcuts.TriggerShortcut(name, MixEffectEventArgs, ShortcutProcessing.OnlyListeners, e.IsLogged);
                        }
                    }

                    // Go Back to the last BackGround Type.
                    int valueBackground = e.ShortcutName.EndsWith("_background_select_fade") ? 0 : (int)e.Value;
                    // The index is stored as this panel's Gemini effect state through
                    // ProductSurfaceDelegate. The cast on the line above needs e.Value to be an
                    // int.
                    ProductSurfaceDelegate.SetGeminiEffectState(Prefix, valueBackground);
                }
                else if (e.ShortcutName.EndsWith("_delegate_overlays"))
                {
                    foreach (DelegateOption selectedOption in SelectedOptions)
                    {
                        // Each selected option receives the overlay shortcut under its own prefix.
                        string selectMEShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, m_delegatePrefix, selectedOption.Prefix);
                        ShortcutEventArgs selectMEEventArgs = e.Clone();
                        selectMEEventArgs.ShortcutName = selectMEShortcut;
                        selectMEEventArgs.CreatedByDelegate = true;

                        e.Delegated = true;
                        ms_shortcuts.TriggerShortcut(selectMEShortcut, selectMEEventArgs, ShortcutProcessing.OnlyListeners, e.IsLogged);
                    }
                }
                else if (e.ShortcutName.EndsWith("_rowtoggle_ac_row_named_input") || e.ShortcutName.EndsWith("_rowtoggle_bd_row_named_input"))
                {
                    // The switcher begin and finish shortcuts bracket the per-option triggers so
                    // the switcher sees them as one change.
                    ms_shortcuts.TriggerShortcut(Delegate.SWITCHER_BEGIN_CHANGES,
                                            new ShortcutEventArgs(Delegate.SWITCHER_BEGIN_CHANGES, null),
                                            ShortcutProcessing.OnlyListeners,
                                            false);

                    if (DelegateStringExtension.StartsWithPrefix(e.ShortcutName, m_delegatePrefix))
                    {
                        foreach (DelegateOption selectedOption in SelectedOptions)
                        {
                            // The option is inserted after the panel prefix rather than replacing
                            // it. With m_delegatePrefix "virtualinputs",
                            // "virtualinputs_rowtoggle_ac_row_named_input" becomes
                            // "virtualinputs_v1_rowtoggle_ac_row_named_input".
                            string simpleShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, m_delegatePrefix, m_delegatePrefix + "_" + selectedOption.Prefix);
                            ShortcutEventArgs simpleEventArgs = e.Clone();
                            simpleEventArgs.ShortcutName = simpleShortcut;
                            simpleEventArgs.CreatedByDelegate = true;

                            e.Delegated = true;
                            ms_shortcuts.TriggerShortcut(simpleShortcut, simpleEventArgs, ShortcutProcessing.OnlyListeners, e.IsLogged);
                        }
                    }

                    ms_shortcuts.TriggerShortcut(Delegate.SWITCHER_FINISH_CHANGES,
                                            new ShortcutEventArgs(Delegate.SWITCHER_FINISH_CHANGES, null),
                                            ShortcutProcessing.OnlyListeners,
                                            false);
                }
                else if (e.ShortcutName.EndsWith("_dskrow_select_named_input"))
                {
                    ms_shortcuts.TriggerShortcut(Delegate.SWITCHER_BEGIN_CHANGES,
                                            new ShortcutEventArgs(Delegate.SWITCHER_BEGIN_CHANGES, null),
                                            ShortcutProcessing.OnlyListeners,
                                            false);

                    if (DelegateStringExtension.StartsWithPrefix(e.ShortcutName, m_delegatePrefix))
                    {
                        foreach (DelegateOption selectedOption in SelectedOptions)
                        {
                            // Same insertion as the rowtoggle branch, for example
                            // "virtualinputs_v1_dskrow_select_named_input".
                            string simpleShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, m_delegatePrefix, m_delegatePrefix + "_" + selectedOption.Prefix);
                            ShortcutEventArgs simpleEventArgs = e.Clone();
                            simpleEventArgs.ShortcutName = simpleShortcut;
                            simpleEventArgs.CreatedByDelegate = true;

                            e.Delegated = true;
                            ms_shortcuts.TriggerShortcut(simpleShortcut, simpleEventArgs, ShortcutProcessing.OnlyListeners, e.IsLogged);
                        }
                    }

                    ms_shortcuts.TriggerShortcut(Delegate.SWITCHER_FINISH_CHANGES,
                                            new ShortcutEventArgs(Delegate.SWITCHER_FINISH_CHANGES, null),
                                            ShortcutProcessing.OnlyListeners,
                                            false);
                }
                else
                {
                    base.DelegateShortcut(sender, e);
                }
            }
        }

        /// <summary>
        /// Builds the name for one option and one row. The prefix is swapped first, then each
        /// occurrence of rowPair is replaced with row, so "virtualinputs_ac_switch_color_group" for
        /// v1 and row "c" becomes "v1_c_switch_color_group" when m_delegatePrefix is the panel
        /// prefix. The replacement is global, so any other occurrence of those letters in the name
        /// changes too.
        /// </summary>
        private void DelegateColorGroupShortcut(ShortcutEventArgs e, DelegateOption selectedOption, string rowPair, string row)
        {
            string colorGroupShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, m_delegatePrefix, selectedOption.Prefix).Replace(rowPair, row);
            ShortcutEventArgs colorGroupEventArgs = e.Clone();
            colorGroupEventArgs.ShortcutName = colorGroupShortcut;
            colorGroupEventArgs.CreatedByDelegate = true;

            e.Delegated = true;
            ms_shortcuts.TriggerShortcut(colorGroupShortcut, colorGroupEventArgs, ShortcutProcessing.OnlyListeners, e.IsLogged);
        }

        /// <summary>
        /// Merges one option's feedback into panel state. The first segment of the incoming name is
        /// swapped for Prefix, so "v1_overlay_take" becomes "virtualinputs_overlay_take". The part
        /// from the first underscore on, here "_overlay_take", is compared so that the check does
        /// not depend on which option sent it.
        /// </summary>
        protected sealed override void DelegateState(object sender, FeedbackEventArgs e)
        {
            string shortcutPrefixReplaced = DelegateStringExtension.ReplaceFirst(e.ShortcutName, e.ShortcutName.Split('_')[0], Prefix);
            string endsWith = e.ShortcutName.Substring(e.ShortcutName.IndexOf('_'));

            #region relevants on Transition

            // These suffixes are built the same way. They equal the static suffixes only when
            // Prefix itself contains no underscore.
            string autoSurfix = AutoShortcut.Substring(AutoShortcut.IndexOf('_'));
            string takeSurfix = TakeShortcut.Substring(TakeShortcut.IndexOf('_'));
            string animSurfix = AnimateShortcut.Substring(AnimateShortcut.IndexOf('_'));

            // First segment of the panel's current selection string. The ac and bd branches use it
            // to ignore names that do not belong to the selection.
            string selectionSurfix = (string)(object)ms_shortcuts.GetState(Prefix + "_delegate");
            if (!string.IsNullOrEmpty(selectionSurfix))
            {
                selectionSurfix = selectionSurfix.Split('_')[0];
            }

            if ((endsWith == autoSurfix) || (endsWith == takeSurfix) || (endsWith == animSurfix))
            {
                bool allState = true;
                bool someState = false;

                // With nothing selected, take and animate show as off.
                if (SelectedOptions.Count() == 0) allState = false;

                foreach (DelegateOption selected in SelectedOptions)
                {
                    string shortcutName = DelegateStringExtension.ReplaceFirst(e.ShortcutName, e.ShortcutName.Split('_')[0], selected.Prefix);
                    object state = ms_shortcuts.GetState(shortcutName);
                    // A bool true, or a string that parses as true, counts as on.
                    if ((state is bool && ((bool)state) == true) || (state is string && !string.IsNullOrEmpty(state as string) && bool.Parse(state as string)))
                    {
                        someState = true;
                    }
                    else
                    {
                        allState = false;
                    }
                }

                // Auto shows on when any selected option runs it, while take and animate show on
                // only when all do. Example: v1 on and v2 off give auto on and take off.
                if (endsWith == autoSurfix)
                {
                    ms_shortcuts.SetState(shortcutPrefixReplaced, someState);
                }
                else
                {
                    ms_shortcuts.SetState(shortcutPrefixReplaced, allState);
                }
            }
            else if (e.ShortcutName.EndsWith("_rowtoggle_acbd_delegate"))
            {
                // The acbd flags of the selected options must be stored as boxed ints here.
                List<int> flags = new List<int>();
                foreach (var option in SelectedOptions)
                {
                    object stateFlag = ms_shortcuts.GetState(option.Prefix + "_rowtoggle_acbd_delegate" + "_flags");
                    if (stateFlag != null)
                    {
                        flags.Add((int)stateFlag);
                    }
                }

                // When all selected options agree, their common value is published. Disagreement,
                // or no stored flags at all, publishes 1.
                if (flags.Distinct().Count() == 1)
                {
                    ms_shortcuts.SetState(Prefix + "_select_rowtoggle_acbd_delegate_flags", flags.First());
                }
                else
                {
                    ms_shortcuts.SetState(Prefix + "_select_rowtoggle_acbd_delegate_flags", 1); // A|C is specified as a neutral state.
                }

            }
            else if (e.ShortcutName.EndsWith("_rowtoggle_ac_delegate"))
            {
                if (!string.IsNullOrEmpty(selectionSurfix) && selectionSurfix.All(option => !e.ShortcutName.StartsWith(Prefix + "_" + option)))
                {
                    return;
                }

                // Publishes the flags stored under the incoming name plus "_flags" as the panel's
                // AC select flags. The value is taken on the first selected option that the
                // source-count map knows, and stays 0 if no option qualifies.
                long intersectedRowSelState = 0;
                long incomingDelegateFlag = 0;

                UpdateDictSourceCountPerMaMe();

                foreach (var option in SelectedOptions)
                {
                    object stateMAMERowSel = ms_shortcuts.GetState(option.Prefix + "_delegate_flags");
                    // The incoming flags name depends only on the event, so each loop pass reads
                    // the same value.
                    object stateTransIncoming = ms_shortcuts.GetState(e.ShortcutName + "_flags");

                    if (stateMAMERowSel is long && intersectedRowSelState == 0)
                    {
                        intersectedRowSelState = (long)stateMAMERowSel;
                    }
                    else if (stateMAMERowSel is long)
                    {
                        intersectedRowSelState &= (long)stateMAMERowSel;
                    }


                    if (stateTransIncoming is long && incomingDelegateFlag == 0)
                    {
                        if (m_DictSourceCountPerMaMe.ContainsKey(option.Prefix))
                        {
                            incomingDelegateFlag = (long)stateTransIncoming;
                        }
                    }
                    else if (stateMAMERowSel is long && stateTransIncoming is int && m_DictSourceCountPerMaMe.TryGetValue(option.Prefix, out var outVal))
                    {
                        if (m_DictSourceCountRowToggleABCD[outVal].First.Contains((int)stateTransIncoming))
                        {
                            incomingDelegateFlag &= (int)stateTransIncoming;
                        }
                        else
                        {
                            incomingDelegateFlag = m_DictSourceCountRowToggleABCD[outVal].First.First();
                        }
                    }
                }
                ms_shortcuts.SetState(Prefix + "_select_rowtoggle_ac_delegate_flags", incomingDelegateFlag);
            }
            else if (e.ShortcutName.EndsWith("_rowtoggle_bd_delegate"))
            {
                if (!string.IsNullOrEmpty(selectionSurfix) && selectionSurfix.All(option => !e.ShortcutName.StartsWith(Prefix + "_" + option)))
                {
                    return;
                }

                // Same procedure as the AC branch, published as the panel's BD select flags.
                long intersectedRowSelState = 0;
                long incomingDelegateFlag = 0;

                UpdateDictSourceCountPerMaMe();

                foreach (var option in SelectedOptions)
                {
                    object stateMAMERowSel = ms_shortcuts.GetState(option.Prefix + "_delegate_flags");
                    object stateTransIncoming = ms_shortcuts.GetState(e.ShortcutName + "_flags");

                    if (stateMAMERowSel is long && intersectedRowSelState == 0)
                    {
                        intersectedRowSelState = (long)stateMAMERowSel;
                    }
                    else if (stateMAMERowSel is long)
                    {
                        intersectedRowSelState &= (long)stateMAMERowSel;
                    }

                    if (stateTransIncoming is long && incomingDelegateFlag == 0)
                    {
                        if (m_DictSourceCountPerMaMe.ContainsKey(option.Prefix))
                        {
                            incomingDelegateFlag = (long)stateTransIncoming;
                        }
                    }
                    else if (stateMAMERowSel is long && stateTransIncoming is int && m_DictSourceCountPerMaMe.TryGetValue(option.Prefix, out var outVal))
                    {
                        if (m_DictSourceCountRowToggleABCD[outVal].First.Contains((int)stateTransIncoming))
                        {
                            incomingDelegateFlag &= (int)stateTransIncoming;
                        }
                        else
                        {
                            incomingDelegateFlag = m_DictSourceCountRowToggleABCD[outVal].First.First();
                        }
                    }

                }
                ms_shortcuts.SetState(Prefix + "_select_rowtoggle_bd_delegate_flags", incomingDelegateFlag);
            }
            else if (e.ShortcutName.EndsWith("_a_row_named_input"))
            {
                // Rows A and C share the AC flags with masks 1 and 2, and rows B and D share the
                // BD flags the same way.
                var F = "_rowtoggle_ac_delegate_flags";
                var V = "_rowtoggle_ac_row_named_input";
                var M = 1;

                ProcessABCDRowNamedInputStateChange(e, F, V, M);
            }
            else if (e.ShortcutName.EndsWith("_b_row_named_input"))
            {
                var F = "_rowtoggle_bd_delegate_flags";
                var V = "_rowtoggle_bd_row_named_input";
                var M = 1;

                ProcessABCDRowNamedInputStateChange(e, F, V, M);
            }
            else if (e.ShortcutName.EndsWith("_c_row_named_input"))
            {
                var F = "_rowtoggle_ac_delegate_flags";
                var V = "_rowtoggle_ac_row_named_input";
                var M = 2;

                ProcessABCDRowNamedInputStateChange(e, F, V, M);
            }
            else if (e.ShortcutName.EndsWith("_d_row_named_input"))
            {
                var F = "_rowtoggle_bd_delegate_flags";
                var V = "_rowtoggle_bd_row_named_input";
                var M = 2;

                ProcessABCDRowNamedInputStateChange(e, F, V, M);
            }
            else if (e.ShortcutName.EndsWith("_rowtoggle_ac_row_named_input") || e.ShortcutName.EndsWith("_rowtoggle_bd_row_named_input"))
            {

            }
            else if (e.ShortcutName.EndsWith("_dsk1_select_named_input"))
            {
                // If macro is in progress... do nothing.
                object state = ms_shortcuts.GetState(Prefix + "_macro_util");
                // Macro modes 0 and above count as in progress. Mode -1, or a state that is not an
                // int, lets the update through.
                if (state is int macroMode && macroMode >= 0) { return; }

                // DSK masks are single bits (1, 2, 4, 8), tested with a bitwise AND in
                // ProcessDskNameInputStateChange.
                var F = "_dskrow_delegate_flags";
                var V = "_dskrow_select_named_input";
                var M = 1;

                ProcessDskNameInputStateChange(e, F, V, M);
            }
            else if (e.ShortcutName.EndsWith("_dsk2_select_named_input"))
            {
                // If macro is in progress... do nothing.
                object state = ms_shortcuts.GetState(Prefix + "_macro_util");
                if (state is int macroMode && macroMode >= 0) { return; }

                var F = "_dskrow_delegate_flags";
                var V = "_dskrow_select_named_input";
                var M = 2;

                ProcessDskNameInputStateChange(e, F, V, M);
            }

            else if (e.ShortcutName.EndsWith("_dsk3_select_named_input"))
            {
                // If macro is in progress... do nothing.
                object state = ms_shortcuts.GetState(Prefix + "_macro_util");
                if (state is int macroMode && macroMode >= 0) { return; }

                var F = "_dskrow_delegate_flags";
                var V = "_dskrow_select_named_input";
                var M = 4;

                ProcessDskNameInputStateChange(e, F, V, M);
            }
            else if (e.ShortcutName.EndsWith("_dsk4_select_named_input"))
            {
                // If macro is in progress... do nothing.
                object state = ms_shortcuts.GetState(Prefix + "_macro_util");
                if (state is int macroMode && macroMode >= 0) { return; }

                var F = "_dskrow_delegate_flags";
                var V = "_dskrow_select_named_input";
                var M = 8;

                ProcessDskNameInputStateChange(e, F, V, M);
            }
            else if (e.ShortcutName.EndsWith("_dskrow_select_named_input"))
            {

            }
            #endregion

            else if (e.ShortcutName.StartsWith(Prefix) && e.ShortcutName.EndsWith("_dskrow_delegate"))
            {
                // Intersects the DSK-row flags of the selected options. The first long value seeds
                // the result, each later one is ANDed in, and a zero result is reseeded by the
                // next value. Example: 5 and 4 give 4, while 1 then 2 give 0 and a following 8
                // gives 8.
                long intersectedRowSelState = 0;

                UpdateDictSourceCountPerMaMe();

                foreach (var option in SelectedOptions)
                {
                    object state = ms_shortcuts.GetState(Prefix + "_" + option.Prefix + "_dskrow_delegate" + "_flags");
                    if (state is long && intersectedRowSelState == 0)
                    {
                        intersectedRowSelState = (long)state;
                    }
                    else if (state is long)
                    {
                        intersectedRowSelState &= (long)state;
                    }
                }

                // Published with triggerAnyway set, even when the value is unchanged.
                ms_shortcuts.SetState(Prefix + "_select_dskrow_delegate_flags", intersectedRowSelState, triggerAnyway: true);
            }
            else if (e.ShortcutName.EndsWith("_delegate_flags") && !(e.ShortcutName.Contains("dskrow")))
            {
                // Runs when the incoming name starts with a selected option's prefix. Any stops at
                // the first match, so the lambda leaves that option's prefix in selected.
                long intersectedRowSelState = 0;
                string selected = string.Empty;
                if (SelectedOptions.Any(sel => e.ShortcutName.StartsWith(selected = sel.Prefix)))
                {
                    UpdateDictSourceCountPerMaMe();

                    // An int or a long value is taken as the flags. Any other value leaves them at
                    // 0.
                    var e_Value = e.Value;
                    if (e_Value is int e_ValueInt)
                    {
                        intersectedRowSelState = e_ValueInt;
                    }
                    else if (e.Value is long e_ValueLong)
                    {
                        intersectedRowSelState = e_ValueLong;
                    }

                    object state;

                    state = ms_shortcuts.GetState(Prefix + "_select_delegate_flags");
                    // The panel flags are written when they differ from the stored value or when
                    // nothing is stored yet.
                    if ((state is long select_delegate_flags && intersectedRowSelState != select_delegate_flags) || state == null)
                    {
                        ms_shortcuts.SetState(Prefix + "_select_delegate_flags", intersectedRowSelState);
                    }

                    // Store the last row selected among MEs.
                    string storedRow = ms_shortcuts.GetState(Prefix + "_select_delegate") as string;
                    // Records this option as the panel's last selected row.
                    if ((storedRow != null && storedRow.FastNotEquals(selected)) || ms_shortcuts.GetState(Prefix + "_select_delegate") == null)
                    {
                        ms_shortcuts.SetState(Prefix + "_select_delegate", selected);
                    }

                    if (e.ShortcutName.EndsWith("_delegate"))
                    {
                        SetTBarLightingOnTransDelChange((string)e.Value);
                    }


                }
            }
            else if (!e.ShortcutName.StartsWith(Prefix + "_delegate"))
            {
                // Option-owned "_delegate" names such as "v1_delegate" are kept from the base
                // handler, and so are names starting with Prefix + "_delegate".
                if (!(VirtualInputsOptions.Any(option => e.ShortcutName.StartsWith(option)) && e.ShortcutName.EndsWith("_delegate")))
                {
                    base.DelegateState(sender, e);
                }
            }
        }

        /// <summary>
        /// Sets the panel's DSK named input only when all selected options agree on both the DSK
        /// bit and the name. The mask picks the DSK, and dictDskRow maps it to the per-option name.
        /// </summary>
        private void ProcessDskNameInputStateChange(FeedbackEventArgs e, string _dskrow_delegate_flags, string _dskrow_select_named_input, int _flag)
        {
            // The incoming option is the first segment of the name. Events from options that are
            // not selected change nothing.
            string incoming_delegate_prefix = e.ShortcutName.Split('_').FirstOrDefault();
            if (SelectedOptions.Any(sel => sel.Prefix.Equals(incoming_delegate_prefix)))
            {
                if (SelectedOptions.Count() == 1)
                {
                    DelegateOption isFoundSelected = SelectedOptions.FirstOrDefault();
                    if (isFoundSelected != null && incoming_delegate_prefix.FastEquals(isFoundSelected.Prefix))
                    {
                        object stateFlag = ms_shortcuts.GetState(Prefix + "_" + isFoundSelected.Prefix + _dskrow_delegate_flags);
                        // With a single selection, the stored flags must be a boxed long. The name
                        // is copied when the DSK bit is set: flags 6 pass with mask 2 but fail
                        // with mask 1.
                        if (stateFlag != null && ((long)stateFlag & _flag) == _flag)
                        {
                            ms_shortcuts.SetState(Prefix + _dskrow_select_named_input, e.Value);
                        }
                    }
                }
                else
                {
                    // With several options selected, flags are gathered from all of them and names
                    // only from the options other than the sender.
                    List<long> flags = new List<long>();
                    List<string> names = new List<string>();
                    foreach (var selectedOption in SelectedOptions)
                    {
                        long? stateFlag = (long?)ms_shortcuts.GetState(Prefix + "_" + selectedOption.Prefix + _dskrow_delegate_flags);
                        if (stateFlag != null)
                        {
                            flags.Add((long)stateFlag);
                        }
                        if (incoming_delegate_prefix.FastNotEquals(selectedOption.Prefix))
                        {
                            // For example, mask 4 reads each other option's
                            // "_dsk3_select_named_input".
                            string stateName = (string)ms_shortcuts.GetState(selectedOption.Prefix + _dskrow_select_named_input.Replace("_dskrow", dictDskRow[_flag]));
                            if (!string.IsNullOrEmpty(stateName))
                            {
                                names.Add(stateName);
                            }
                        }
                    }

                    if (flags.Count > 0 && names.Count > 0)
                    {
                        // The name is kept only when every flag has the bit and every gathered
                        // name equals the lowercased incoming value. Otherwise the panel's name is
                        // cleared. If either list is empty, nothing is written.
                        if (flags.TrueForAll((flag) => (flag & _flag) == _flag) && names.TrueForAll((name) => name.Equals(((string)e.Value).ToLower())))
                        {
                            ms_shortcuts.SetState(Prefix + _dskrow_select_named_input, e.Value);
                        }
                        else
                        {
                            ms_shortcuts.SetState(Prefix + _dskrow_select_named_input, "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same agreement rule as the DSK version, but a row matches when its flags equal the mask
        /// or equal 3, rather than when a bit is set.
        /// </summary>
        private void ProcessABCDRowNamedInputStateChange(FeedbackEventArgs e, string _rowtoggle_acbd_delegate_flags, string _rowtoggle_acbd_row_named_input, int _flag)
        {
            // Just update when the corresponding A or B selected is found,
            // preventing the unexpected States in the VirtualInputs state cache.
            string incomingDelegatedMaMe = e.ShortcutName.Split('_')[0];
            if (SelectedOptions.Any(sel => sel.Prefix.Equals(incomingDelegatedMaMe)))
            {
                if (SelectedOptions.Count() == 1)
                {
                    DelegateOption isFoundSelected = SelectedOptions.FirstOrDefault();
                    if (isFoundSelected != null && incomingDelegatedMaMe.FastEquals(isFoundSelected.Prefix))
                    {
                        // Checking -- whether the corresponding delegate is fine?
                        object stateFlag = ms_shortcuts.GetState(Prefix + "_" + isFoundSelected.Prefix + _rowtoggle_acbd_delegate_flags);
                        // For example, mask 2 (C row) accepts flags 2 or 3 but not 1.
                        if (stateFlag != null && ((long)stateFlag == _flag || (long)stateFlag == /* Both Toggled */ 3))
                        {
                            ms_shortcuts.SetState(Prefix + _rowtoggle_acbd_row_named_input,
                                            e.Value,
                                            triggerAnyway: true);
                        }
                    }
                }
                else
                {
                    List<long> flags = new List<long>();
                    List<string> names = new List<string>();
                    foreach (DelegateOption selectedOption in SelectedOptions)
                    {
                        long? stateFlag = (long?)ms_shortcuts.GetState(Prefix + "_" + selectedOption.Prefix + _rowtoggle_acbd_delegate_flags);

                        if (stateFlag != null)
                        {
                            flags.Add((long)stateFlag);
                        }

                        if (incomingDelegatedMaMe.FastNotEquals(selectedOption.Prefix))
                        {
                            // Each other option's name is read by replacing the sender's prefix in
                            // the incoming name with that option's prefix.
                            string stateName = (string)ms_shortcuts.GetState(e.ShortcutName.Replace(incomingDelegatedMaMe, selectedOption.Prefix));
                            if (!string.IsNullOrEmpty(stateName))
                            {
                              names.Add(stateName);
                            }
                        }
                    }

                    if ((flags.Count > 0) && (names.Count > 0))
                    {
                        // Unlike the DSK version, names are compared to the value with the case
                        // unchanged.
                        if (flags.TrueForAll((flag) => flag == _flag || flag == /* Both Toggled */ 3) && names.TrueForAll((name) => name.Equals((string)e.Value)))
                        {
                            ms_shortcuts.SetState(Prefix + _rowtoggle_acbd_row_named_input, e.Value);
                        }
                        else
                        {
                            ms_shortcuts.SetState(Prefix + _rowtoggle_acbd_row_named_input, "");
                        }
                    }
                }
            }

        }

        private void HandleSelectionChanged(object sender, FeedbackEventArgs e)
        {
            // A value without '|' names one row. Multi-row selections skip this method.
            if (e.Value != null && e.Value is string && !((string)e.Value).Contains('|')) // An individual transition row is selected.
            {
                var key00 = ((string)e.Value).Split('_')[0];
                // That row's "_delegate" state holds the delegate list used to re-light the T-bar.
                var keyPrefix = ms_shortcuts.GetState(key00 + "_delegate");
                if (keyPrefix != null)
                {
                    SetTBarLightingOnTransDelChange((string)keyPrefix);
                }

                // After all switcher presets have loaded, the stored AC, BD and DSK-row flags for
                // the row are re-triggered so listeners refresh. The names have the form
                // "virtualinputs_v1_rowtoggle_ac_delegate_flags".
                if (Components.UI.Switcher.Switcher.bLoadedAllSwitcherPreset)
                {
                    string switcherRowIndex = (string)e.Value;

                    string keyerDLG = Prefix + "_" + switcherRowIndex + "_rowtoggle_ac_delegate_flags";
                    object state_keyer = ms_shortcuts.GetState(keyerDLG);
                    if (state_keyer != null)
                        ms_shortcuts.TriggerShortcut(keyerDLG, state_keyer);

                    string auxDLG = Prefix + "_" + switcherRowIndex + "_rowtoggle_bd_delegate_flags";
                    object state_aux = ms_shortcuts.GetState(auxDLG);
                    if (state_aux != null)
                        ms_shortcuts.TriggerShortcut(auxDLG, state_aux);

                    // Dsk Preset Selection Row
                    string dskrowDLG = Prefix + "_" + switcherRowIndex + "_dskrow_delegate_flags";
                    object state_dskrow = ms_shortcuts.GetState(dskrowDLG);
                    if (state_dskrow != null)
                        ms_shortcuts.TriggerShortcut(dskrowDLG, state_dskrow);
                }

            }
        }

        private void SetTBarLightingOnTransDelChange(string delegates)
        {
            // Uses the first entry of the '|' list plus "_value", so "v2|v3" reads "v2_value".
            // Nothing is lit unless that state is a double.
            string shortcutName = delegates.Split('|')[0] + "_value";
            double? state;
            state = ms_shortcuts.GetState(shortcutName) as double?;
            if (state != null)
            {
                SetTBarLighting(shortcutName, state.Value, delegates);
            }
        }

        private void TBarValueState(object sender, FeedbackEventArgs e)
        {
            // The option is the first segment of the T-bar name. Lighting needs that option's
            // "_delegate" string, and e.Value must be a double.
            string mame = e.ShortcutName.Split('_')[0];
            object mc = ms_shortcuts.GetState(mame + "_delegate");
            if (mc != null)
            {
                SetTBarLighting(e.ShortcutName, (double)e.Value, (string)mc);
            }
        }

        private void SetTBarLighting(string shortcutName, double value, string current_delegates)
        {
            // An empty selection lights nothing.
            if (SelectedOptions.Count() < 1) return;

            DelegateOption currentSelection = SelectedOptions.First();

            if (currentSelection != null && !string.IsNullOrEmpty(shortcutName) && !string.IsNullOrEmpty(current_delegates))
            {
                double set_value = value;

                var MAMEName = shortcutName.Split('_')[0];

                // Lights only when the name belongs to the first delegate entry and its option is
                // the first selected option, compared ordinally.
                if (shortcutName.StartsWith((current_delegates).Split('|')[0]) &&
                    string.CompareOrdinal(currentSelection.Prefix, MAMEName) == 0)
                {
                    if (MEList.Count == 0)
                    {
                        MEList = ColumnList.GetColumnList().GetColumnByType(ColumnType.ME);
                        MEList.Add( ColumnList.GetColumnList().GetColumnByName("PREVIZ") );
                    }
                    // The index is 1-based, and an option missing from the list gives 0. With two
                    // M/E columns and then PREVIZ, "previz" gives 3, compared without regard to
                    // case.
                    int me_index = MEList.FindIndex(col => string.Compare(col.Id, MAMEName,true) == 0) + 1;

                    //Resolve the M/E Number to the Appropriate Tbar
                    SwitcherViewModel.SetTbarLighting(
                        Prefix.Equals("virtualinputs") && MAMEName.Equals("main") ?
                        "tbar1" : _TBarLightingPrefix, current_delegates, set_value,me_index);
                }
            }
        }

        #endregion //Event Handling

        #region StateManipulation

        public string Prefix
        {
            get
            {
                return _Prefix;
            }
            set
            {
                _Prefix = value;
            }
        }

        #endregion //StateManipulation

        public override string[] Options
        {
            get
            {
                List<string> options = new List<string>();

                // A strip lists main, each M/E column id lowercased, previz, then the Gemini
                // extras. The main panel uses the fixed list.
                if (_StripIndex != null)
                {
                    options.Add("main");
                    ColumnList.GetColumnList().GetColumnByType(ColumnType.ME).ForEach(col => options.Add(col.Id.ToLower()));
                    options.Add("previz");

                    options.AddRange(GeminiAdditionalVirtualInputsOptions);
                }
                else
                {
                    options.AddRange(VirtualInputsOptions);
                }

                return options.ToArray();
            }
        }

        public override string[] ClientShortcuts
        {
            get
            {
                if (_ClientShortcuts == null)
                {
                    // Example: Prefix "strip1" turns "_take" into "strip1_take".
                    _ClientShortcuts = VirtualInputsShortcuts.Select(suffix => Prefix + suffix).ToArray();
                }
                return _ClientShortcuts;
            }
        }

        public override void HandlePreviewRowChanged(string newPreviewColumnName)
        {
            // The name is lowercased to match the lowercased option names. The preview row is
            // selected only when following is on, the name is an option, and it is not already
            // selected.
            string newPreviewName = newPreviewColumnName.ToLower();
            bool isAlreadySelected = false;
            foreach (DelegateOption selected in SelectedOptions)
            {
                if (selected.Prefix == newPreviewName)
                {
                    isAlreadySelected = true;
                }
            }

            if (m_followsPreview && Options.Contains(newPreviewName) && !(isAlreadySelected))
            {
                SelectDelegate(newPreviewName);
            }
        }

        /// <summary>
        /// Only bool values on the main panel apply. Any other value, including null, is ignored.
        /// </summary>
        private void HandleFollowPreviewChanged(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is bool))
            {
                return;
            }

            if (Prefix != "virtualinputs")
            {
                return;
            }

            bool followPreview = (bool)e.Value;
            // A sender named "external" ignores the sent bool and flips the current setting.
            if (e.SenderName != null && e.SenderName.ToLower() == "external")
            {
                followPreview = !m_followsPreview;
            }

            m_followsPreview = followPreview;
            Shortcuts.GetShortcuts().SetState(FollowPreviewShortcut, m_followsPreview);

            // The new setting is saved to the session, and PrepareFollowPreview reads it back when
            // a panel is next built.
            SessionHandler.GetSessionHandler().SetAttribute(FollowPreviewShortcut, m_followsPreview.ToString(), "virtual_inputs_delegate", false);
        }

        /// <summary>
        /// Lines up transition effects across the selection. Only options sitting at the extreme
        /// effect index in the stepping direction receive the step, so mismatched options are
        /// brought together.
        /// </summary>
        private void LineupEffectSelection(object sender, ShortcutEventArgs e, bool goLeft)
        {
            if (DelegateStringExtension.StartsWithPrefix(e.ShortcutName, m_delegatePrefix))
            {
                int maxIndex = int.MinValue;
                int minIndex = int.MaxValue;

                foreach (DelegateOption selectedOption in SelectedOptions)
                {
                    string stateEffectShortcut = DelegateStringExtension.ReplaceFirst(SelectTransitionShortcut, m_delegatePrefix, selectedOption.Prefix);

                    int effectIndex = -1; //This can occur if we select a transition that isn't bound to anything. There will be no state. Don't want to throw an exception for that.
                    object effectIndexObj = ms_shortcuts.GetState(stateEffectShortcut);
                    if (effectIndexObj is int)
                    {
                        effectIndex = (int)effectIndexObj;
                    }

                    if (effectIndex < minIndex)
                    {
                        minIndex = effectIndex;
                    }

                    if (effectIndex > maxIndex)
                    {
                        maxIndex = effectIndex;
                    }
                }

                foreach (DelegateOption selectedOption in SelectedOptions)
                {
                    string delegateShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, m_delegatePrefix, selectedOption.Prefix);
                    string stateEffectShortcut = DelegateStringExtension.ReplaceFirst(SelectTransitionShortcut, m_delegatePrefix, selectedOption.Prefix);

                    int effectIndex = -1; //This can occur if we select a transition that isn't bound to anything. There will be no state. Don't want to throw an exception for that.
                    object effectIndexObj = ms_shortcuts.GetState(stateEffectShortcut);
                    if (effectIndexObj is int)
                    {
                        effectIndex = (int)effectIndexObj;
                    }

                    // Going right steps only the options at the lowest index, and going left steps
                    // only those at the highest. Example: indices 2, 5 and 5 going right step only
                    // the option at 2.
                    if ((goLeft ? maxIndex : minIndex) == effectIndex)
                    {
                        ShortcutEventArgs delegateEventArgs = e.Clone();
                        delegateEventArgs.ShortcutName = delegateShortcut;
                        delegateEventArgs.CreatedByDelegate = true;
                        e.Delegated = true;
                        ms_shortcuts.TriggerShortcut(delegateShortcut, delegateEventArgs, true);
                    }
                }
            }
        }


        /// <summary>
        /// Forwards a speed delta so that the selected options converge on one speed. The first
        /// option sets a pivot equal to its speed plus the delta. Each later option close enough to
        /// the pivot gets the delta that lands it exactly on the pivot.
        /// </summary>
        private void LineupSpeed(object sender, ShortcutEventArgs e)
        {
            double pivotSpeed = double.MinValue;

            if (DelegateStringExtension.StartsWithPrefix(e.ShortcutName, m_delegatePrefix))
            {
                foreach (DelegateOption selectedOption in SelectedOptions)
                {
                    string delegateShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, m_delegatePrefix, selectedOption.Prefix);
                    string effectShortcut = DelegateStringExtension.ReplaceFirst(e.ShortcutName, m_delegatePrefix, selectedOption.Prefix);

                    double speedVal = double.MinValue;
                    double speecDif = double.MinValue;

                    object speed = ms_shortcuts.GetState(effectShortcut);

                    if (e.Value is String)
                    {
                        // A string delta is converted to a double once, and e.Value is rewritten
                        // in place, so later clones carry the converted number.
                        e.Value = (object)FixedConvert.ToDouble(e.Value);
                    }

                    if (speed is double)
                    {
                        speedVal = (double)speed;
                    }

                    if (speed is double && e.Value is double)
                    {
                        speecDif = (double)speed + (double)e.Value;
                    }

                    // While the pivot is negative, which includes its starting value and the case
                    // where the first option has no double speed, each option reseeds it and is
                    // forwarded with the unchanged delta.
                    if (pivotSpeed < 0 && speedVal >= double.MinValue)
                    {
                        pivotSpeed = speecDif;
                    }
                    else if (pivotSpeed >= 0 && speedVal >= double.MinValue)
                    {
                        // Example: first speed 0.5 and delta 0.1 give a pivot of 0.6. Next speed
                        // 0.55 projects 0.65, which is within 0.066 of the pivot, so it is sent
                        // 0.05 and lands on 0.6. Since e.Value is now 0.05, a following option at
                        // 0.3 projects 0.35 and is skipped.
                        var finalCalculatedSpeed = pivotSpeed - speedVal;
                        if (Math.Abs(pivotSpeed - speecDif) > SPEED_SNAP_DISTANCE)
                        {
                            continue;
                        }

                        e.Value = finalCalculatedSpeed;
                    }

                    ShortcutEventArgs delegateEventArgs = e.Clone();
                    delegateEventArgs.ShortcutName = delegateShortcut;
                    delegateEventArgs.CreatedByDelegate = true;
                    e.Delegated = true;

                    ms_shortcuts.TriggerShortcut(delegateShortcut, delegateEventArgs, true);
                }
            }
        }
    }
}
