/*
 * Fans shortcut events from one delegate bus out to whichever virtual-input and mix-effect buses
 * are currently selected, and folds the selected buses' feedback back into one combined state for
 * the delegate's own controls. Incoming shortcuts go through DelegateShortcut, which renames each
 * event for every selected option and re-triggers it, sometimes clamping values or triggering only
 * some buses. Feedback arrives through DelegateState, which merges the per-bus states (any, all,
 * or a bitwise AND of flags) and publishes them under this delegate's prefix. T-bar moves are
 * applied to the selected TransitionDelegates, and the others are synced to the same T-bar state,
 * with T-bar lighting recomputed from the first listed delegate. The constructor wires all of
 * these state and shortcut subscriptions, so Prefix and the strip index must be set before they
 * are registered.
 */
#region USING_DIRECTIVES
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Framework.UI;
using Framework.UI.Localization;

#endregion

namespace Modules.UI
{
	/// <summary>
	/// Works in two modes: a strip delegate (stripIndex given) offers main, the PIP columns, previz
	/// and the extra mix/out buses, while the non-strip delegate offers a fixed list of v1-v8,
	/// previz and main.
	/// </summary>
	public sealed class VirtualInputsDelegate : Components.UI.Shortcuts.Delegate
	{
		#region PRIVATE MEMBERS

		/// <summary>
		/// Suffixes appended to an option prefix to name its T-bar value states, e.g. "v1" +
		/// "_dsk2_value" gives "v1_dsk2_value"; each one is subscribed to TBarValueState.
		/// </summary>
		public readonly string[] TBarOptions = { "_background_value", "_dsk1_value", "_dsk2_value", "_dsk3_value", "_dsk4_value" };
		/// <summary>
		/// Largest gap, in speed units, at which a selected bus is pulled onto the first bus's new
		/// speed in LineupSpeed; buses further away are left alone.
		/// </summary>
		private static readonly double SPEED_SNAP_DISTANCE = 0.066;

		/// <summary>
		/// Shared state holding the AC/BD row-toggle flag (1, 2 or 3) that the ac and bd
		/// color-group switches read to decide which rows to drive.
		/// </summary>
		private const string _virtualinputs_select_rowtoggle_acbd_delegate_flags = "virtualinputs_select_rowtoggle_acbd_delegate_flags";
		/// <summary>
		/// Lighting target passed to SetTbarLighting: the prefix itself for strip delegates,
		/// otherwise "tbar2".
		/// </summary>
		private readonly string _TBarLightingPrefix;
		private const string _underscore = "_";
		/// <summary>
		/// Maps each switcher view model's ShortcutPrefix to its source count; rebuilt before every
		/// row-toggle clamp so source changes are picked up.
		/// </summary>
		private Dictionary<string, int> m_DictSourceCountPerMaMe;
		private bool m_followsPreview;
		/// <summary>
		/// Null for the non-strip delegate; when set, it switches Options to the strip list and
		/// turns off follow-preview.
		/// </summary>
		private int? _StripIndex;
		/// <summary>
		/// Keyed by source count (2, 3 or 4); First lists the AC row-toggle values allowed for that
		/// count and Second the BD values, and the first entry of each list is the fallback when a
		/// requested value is not allowed.
		/// </summary>
		private static Dictionary<long, Pair<List<long>, List<long>>> m_DictSourceCountRowToggleABCD = new Dictionary<long, Pair<List<long>, List<long>>> { { 2, new Pair<List<long>, List<long>>() { First = new List<long>() { 1 }, Second = new List<long>() { 1 } } }, { 3, new Pair<List<long>, List<long>>() { First = new List<long>() { 1, 2, 3 }, Second = new List<long>() { 1 } } }, { 4, new Pair<List<long>, List<long>>() { First = new List<long>() { 1, 2, 3 }, Second = new List<long>() { 1, 2, 3 } } } };

		/// <summary>
		/// Named color groups accepted as a named-input value, converted to the index used by the
		/// "_select_color_group" shortcuts.
		/// </summary>
		private Dictionary<string, int> _colorGroupTranslations = new Dictionary<string, int> { { "fx", 0 }, { "gold", 1 }, { "blue", 2 }, { "red", 3 } };

		private List<string> ListOfABCD = new List<string>() { "_a_", "_b_", "_c_", "_d_" };

		#region SHORTCUT_SUFFIX_STRINGS

		private static readonly string _FollowPreviewShortcutSuffix = "_follow_preview";
		private static readonly string _VirtualInputsShortcutSelectSuffix = "_delegate";

		#region OVERLAY_SHORTCUT_SUFFIX_PARTS
		private static readonly string _TakeShortcutSuffix = "_overlay_take";
		private static readonly string _AutoShortcutSuffix = "_overlay_auto";
		private static readonly string _AnimateShortcutSuffix = "_toggle_animate_zoom";
		private static readonly string _SwitchTransitionShortcutSuffix = "_overlay_switch_transition";
		private static readonly string _SelectTransitionShortcutSuffix = "_overlay_select_transition_index";
		private static readonly string _OverlaySpeedShortcutSuffix = "_overlay_adjust_speed";
		private static readonly string _ZoomSpeedShortcutSuffix = "_adjust_zoom";
		#endregion

		#region GEMINI
		private static readonly string _SetMixFXBinIndex = "_set_mix_effect_bin_index";
		private static readonly string _MixFXBinIndex = "_mix_effect_bin_index";
		#endregion
		#endregion
		#region KNOWN_SUFFIXED_COLLECTIONS
		/// <summary>
		/// Option list used when no strip index is given; v1-v8 are further narrowed by
		/// DisabledOptions to the available PIP columns.
		/// </summary>
		public static readonly string[] VirtualInputsOptions = { "v1", "v2", "v3", "v4", "v5", "v6", "v7", "v8", "previz", "main" };
		/// <summary>
		/// Extra mix and output buses offered only to strip delegates; the constructor skips the
		/// row, dsk and T-bar subscriptions for them.
		/// </summary>
		private static readonly string[] GeminiAdditionalVirtualInputsOptions = { "mix1", "mix2", "mix3", "mix4", "out1", "out2", "out3", "out4", "out5", "out6", "out7", "out8" };
		/// <summary>
		/// Every suffix here becomes a client shortcut of this delegate when joined to Prefix in
		/// ClientShortcuts.
		/// </summary>
		private static readonly string[] VirtualInputsShortcuts = { "_value", "_select_delegate", "_select_delegate_flags", "_select_dskrow_delegate", "_select_dskrow_delegate_flags", "_select_rowtoggle_ac_delegate", "_select_rowtoggle_ac_delegate_flags", "_select_rowtoggle_bd_delegate", "_select_rowtoggle_bd_delegate_flags", "_select_rowtoggle_acbd_delegate", "_select_rowtoggle_acbd_delegate_flags", "_dskrow_select", "_dskrow_select_named_input", "_load_compbin", "_cut_compbin", "_save_compbin", "_delete_compbin", "_comp_preset_focus_select", "_comp_preset_select", "_load_from_emem", "_save_to_emem", "_clear_emem", "_rowtoggle_ac_row", "_rowtoggle_ac_row_named_input", "_rowtoggle_bd_row", "_rowtoggle_bd_row_named_input", "_rowtoggle_acbd_ac_row", "_rowtoggle_acbd_ac_row_named_input", "_rowtoggle_acbd_bd_row", "_rowtoggle_acbd_bd_row_named_input", "_a_row", "_b_row", "_c_row", "_d_row", "_dsk1_select", "_dsk2_select", "_dsk3_select", "_dsk4_select", "_dsk1_select_named_input", "_dsk2_select_named_input", "_dsk3_select_named_input", "_dsk4_select_named_input", "_a_row_named_input", "_b_row_named_input", "_c_row_named_input", "_d_row_named_input", "_take", "_auto", "_reversed_auto", "_dsk1_reversed_auto", "_dsk2_reversed_auto", "_dsk3_reversed_auto", "_dsk4_reversed_auto", "_select_preset", "_select_zoom_preset", "_toggle_animate_zoom", "_switch_transition", "_adjust_speed", "_dsk1_switch_transition", "_dsk1_adjust_speed", "_dsk1_speed_next_preset", "_zoom_speed_next_preset", "_a_position_x_delta_value", "_a_position_y_delta_value", "_a_scale_x_delta_value", "_a_scale_y_delta_value", "_a_scale_delta_value", "_a_position_reset", "_a_scale_reset", "_a_rotation_x_delta_value", "_a_rotation_y_delta_value", "_a_rotation_z_delta_value", "_a_rotation_reset", "_a_left_delta_value", "_a_right_delta_value", "_a_up_delta_value", "_a_down_delta_value", "_a_all_delta_value", "_a_crop_reset", "_b_position_x_delta_value", "_b_position_y_delta_value", "_b_scale_x_delta_value", "_b_scale_y_delta_value", "_b_scale_delta_value", "_b_position_reset", "_b_scale_reset", "_b_rotation_x_delta_value", "_b_rotation_y_delta_value", "_b_rotation_z_delta_value", "_b_rotation_reset", "_b_left_delta_value", "_b_right_delta_value", "_b_up_delta_value", "_b_down_delta_value", "_b_all_delta_value", "_b_crop_reset", "_c_position_x_delta_value", "_c_position_y_delta_value", "_c_scale_x_delta_value", "_c_scale_y_delta_value", "_c_scale_delta_value", "_c_position_reset", "_c_scale_reset", "_c_rotation_x_delta_value", "_c_rotation_y_delta_value", "_c_rotation_z_delta_value", "_c_rotation_reset", "_c_left_delta_value", "_c_right_delta_value", "_c_up_delta_value", "_c_down_delta_value", "_c_all_delta_value", "_c_crop_reset", "_d_position_x_delta_value", "_d_position_y_delta_value", "_d_scale_x_delta_value", "_d_scale_y_delta_value", "_d_scale_delta_value", "_d_position_reset", "_d_scale_reset", "_d_rotation_x_delta_value", "_d_rotation_y_delta_value", "_d_rotation_z_delta_value", "_d_rotation_reset", "_d_left_delta_value", "_d_right_delta_value", "_d_up_delta_value", "_d_down_delta_value", "_d_all_delta_value", "_d_crop_reset", "_dsk1_take", "_dsk1_auto", "_dsk1_position_x_delta_value", "_dsk1_position_y_delta_value", "_dsk1_scale_x_delta_value", "_dsk1_scale_y_delta_value", "_dsk1_scale_delta_value", "_dsk1_position_reset", "_dsk1_scale_reset", "_dsk1_rotation_x_delta_value", "_dsk1_rotation_y_delta_value", "_dsk1_rotation_z_delta_value", "_dsk1_rotation_reset", "_dsk1_left_delta_value", "_dsk1_right_delta_value", "_dsk1_up_delta_value", "_dsk1_down_delta_value", "_dsk1_all_delta_value", "_dsk1_crop_reset", "_dsk2_take", "_dsk2_auto", "_dsk2_position_x_delta_value", "_dsk2_position_y_delta_value", "_dsk2_scale_x_delta_value", "_dsk2_scale_y_delta_value", "_dsk2_scale_delta_value", "_dsk2_position_reset", "_dsk2_scale_reset", "_dsk2_rotation_x_delta_value", "_dsk2_rotation_y_delta_value", "_dsk2_rotation_z_delta_value", "_dsk2_rotation_reset", "_dsk2_left_delta_value", "_dsk2_right_delta_value", "_dsk2_up_delta_value", "_dsk2_down_delta_value", "_dsk2_all_delta_value", "_dsk2_crop_reset", "_dsk3_take", "_dsk3_auto", "_dsk3_position_x_delta_value", "_dsk3_position_y_delta_value", "_dsk3_scale_x_delta_value", "_dsk3_scale_y_delta_value", "_dsk3_scale_delta_value", "_dsk3_position_reset", "_dsk3_scale_reset", "_dsk3_rotation_x_delta_value", "_dsk3_rotation_y_delta_value", "_dsk3_rotation_z_delta_value", "_dsk3_rotation_reset", "_dsk3_left_delta_value", "_dsk3_right_delta_value", "_dsk3_up_delta_value", "_dsk3_down_delta_value", "_dsk3_all_delta_value", "_dsk3_crop_reset", "_dsk4_take", "_dsk4_auto", "_dsk4_position_x_delta_value", "_dsk4_position_y_delta_value", "_dsk4_scale_x_delta_value", "_dsk4_scale_y_delta_value", "_dsk4_scale_delta_value", "_dsk4_position_reset", "_dsk4_scale_reset", "_dsk4_rotation_x_delta_value", "_dsk4_rotation_y_delta_value", "_dsk4_rotation_z_delta_value", "_dsk4_rotation_reset", "_dsk4_left_delta_value", "_dsk4_right_delta_value", "_dsk4_up_delta_value", "_dsk4_down_delta_value", "_dsk4_all_delta_value", "_dsk4_crop_reset", "_ftb_auto", "_ftb_blink", "_shift_blink", "_select_fade", "_select_saved_nonfade_transition", "_zoom_speed_value", "_panx_speed_value", "_pany_speed_value", "_adjust_zoom", "_toggle_reverse", "_speed_next_preset", "_toggle_mix_effect_mode", "_a_switch_color_group", "_b_switch_color_group", "_c_switch_color_group", "_d_switch_color_group", "_dskrow_switch_color_group", "_dsk1_switch_color_group", "_dsk2_switch_color_group", "_dsk3_switch_color_group", "_dsk4_switch_color_group", "_a_select_color_group", "_b_select_color_group", "_c_select_color_group", "_d_select_color_group", "_dskrow_select_color_group", "_dsk1_select_color_group", "_dsk2_select_color_group", "_dsk3_select_color_group", "_dsk4_select_color_group", "_a_toggle_color_group", "_b_toggle_color_group", "_c_toggle_color_group", "_d_toggle_color_group", "_dskrow_toggle_color_group", "_dsk1_toggle_color_group", "_dsk2_toggle_color_group", "_dsk3_toggle_color_group", "_dsk4_toggle_color_group", "_copy_to_previz", "_load_from_previz", "_set_mix_effect_bin_index", "_ac_switch_color_group", "_bd_switch_color_group", "_background_tbar_pos_reset" };
		#endregion
		#endregion

		#region PUBLIC PROPERTIES

		/// <summary>
		/// Disables each of v1-v8 whose number exceeds the PIP column count; with 3 PIP columns, v4
		/// to v8 are returned.
		/// </summary>
		public override string[] DisabledOptions
		{
			get
			{
				List<string> disabledOptions = new List<string>();
				int countOfPips = ColumnList.GetColumnList().CountOfType(Components.UI.Switcher.Interfaces.Constants.ColumnType.PIP);
				for (int i = 0; i < 8; i++)
				{
					if (countOfPips <= i)
						disabledOptions.Add($"v{i + 1}");
				}

				return disabledOptions.ToArray();
			}
		}

		/// <summary>
		/// Null for strip delegates, which makes PrepareFollowPreview skip the follow-preview
		/// setup.
		/// </summary>
		public string FollowPreviewShortcut
		{
			get
			{
				if (_StripIndex != null)
					return null;
				return Prefix + _FollowPreviewShortcutSuffix;
			}
		}

		public string VirtualInputsShortcutSelect
		{
			get { return Prefix + _VirtualInputsShortcutSelectSuffix; }
		}

		public string TakeShortcut
		{
			get { return Prefix + _TakeShortcutSuffix; }
		}

		public string AutoShortcut
		{
			get { return Prefix + _AutoShortcutSuffix; }
		}

		public string AnimateShortcut
		{
			get { return Prefix + _AnimateShortcutSuffix; }
		}

		public string SwitchTransitionShortcut
		{
			get { return Prefix + _SwitchTransitionShortcutSuffix; }
		}

		public string SelectTransitionShortcut
		{
			get { return Prefix + _SelectTransitionShortcutSuffix; }
		}

		public string OverlaySpeedShortcut
		{
			get { return Prefix + _OverlaySpeedShortcutSuffix; }
		}

		public string ZoomSpeedShortcut
		{
			get { return Prefix + _ZoomSpeedShortcutSuffix; }
		}

		/// <summary>
		/// TransitionDelegates that receive T-bar values; matched to selected options by comparing
		/// their Prefix with the option prefix.
		/// </summary>
		public List<TransitionDelegate> TransDelegates { get; set; }

		#endregion

		#region INITIALIZATION

		/// <summary>
		/// The base gets prefix + "_delegate" as its select shortcut name, e.g. "virtualinputs"
		/// gives "virtualinputs_delegate".
		/// </summary>
		public VirtualInputsDelegate(string prefix, int? stripIndex = null)
			: base(prefix, $"{prefix}{_VirtualInputsShortcutSelectSuffix}")
		{
			Prefix = prefix;

			// Strip prefixes light their own T-bar; all other prefixes use "tbar2", except the
			// main bus of "virtualinputs" in SetTBarLighting.
			_TBarLightingPrefix = Prefix.StartsWith("strip") ? Prefix : "tbar2";

			// Assigned before Init and the subscription loop because Options,
			// FollowPreviewShortcut and the Gemini checks all read it.
			_StripIndex = stripIndex;

			Init();

			UpdateDictSourceCountPerMaMe();

			TransDelegates = new List<TransitionDelegate>();

			SelectionChanged += OnSelectionChanged;

			string valueState = $"{prefix}_delegate";
			ms_shortcuts.AttachToStateChange(valueState, DelegateState);
			// Each subscription name is built by replacing the base delegate prefix in a
			// "{prefix}_..." name with the option, so every option's delegate and flag feedback
			// lands in DelegateState.
			foreach (string option in Options)
			{
				string attachState = $"{prefix}_delegate".ReplaceFirst(m_delegatePrefix, option);
				ms_shortcuts.AttachToStateChange(attachState, DelegateState);

				attachState = $"{prefix}_delegate_flags".ReplaceFirst(m_delegatePrefix, option);
				ms_shortcuts.AttachToStateChange(attachState, DelegateState);

				// Row, dsk and T-bar subscriptions are made for every non-strip option, but for
				// strips only when the option is not one of the extra mix/out buses.
				if (_StripIndex == null || (!GeminiAdditionalVirtualInputsOptions.Contains(option)))
				{
					attachState = $"{prefix}_dskrow_delegate".ReplaceFirst(m_delegatePrefix, option);
					ms_shortcuts.AttachToStateChange(attachState, DelegateState);

					attachState = $"{prefix}_rowtoggle_ac_delegate".ReplaceFirst(m_delegatePrefix, option);
					ms_shortcuts.AttachToStateChange(attachState, DelegateState);

					attachState = $"{prefix}_rowtoggle_bd_delegate".ReplaceFirst(m_delegatePrefix, option);
					ms_shortcuts.AttachToStateChange(attachState, DelegateState);

					attachState = $"{prefix}_rowtoggle_acbd_delegate".ReplaceFirst(m_delegatePrefix, option);
					ms_shortcuts.AttachToStateChange(attachState, DelegateState);

					// Runs regardless of whether the bus is in preview, so the T-bar lighting
					// keeps following value changes.
					TBarOptions.ForEach(tbarOption => ms_shortcuts.AttachToStateChange(option + tbarOption, TBarValueState)); // this happens even when we are in preview, so that the TBars update while we're in preview

					// Background index and fade feedback is followed only for the non-strip
					// delegate's main bus.
					if (_StripIndex == null && option.Equals("main"))
					{
						attachState = $"{prefix}_background_select_index".ReplaceFirst(m_delegatePrefix, option);
						ms_shortcuts.AttachToStateChange(attachState, DelegateState);

						attachState = $"{prefix}_background_select_fade".ReplaceFirst(m_delegatePrefix, option);
						ms_shortcuts.AttachToStateChange(attachState, DelegateState);
					}
				}
			}
			if (_StripIndex != null)
			{
				// strip gets bin changes from gemini so
				// no need to attach the other parts of the dsk
				string shortcutName = $"{prefix}{_MixFXBinIndex}";
				// Routes the bin index shortcut into DelegateShortcut's "_mix_effect_bin_index"
				// branch.
				ms_shortcuts.AttachToShortcut(shortcutName, DelegateShortcut);
			}

			PrepareFollowPreview();
			if (Prefix.StartsWith("strip"))
			{
				// Strip delegates also subscribe to Gemini connection changes.
				Components.UI.Switcher.Switcher.GeminiChanged += Switcher_GeminiChanged;
			}


			// Selection changes of this delegate refresh the T-bar lighting from the newly
			// selected bus's current value.
			ms_shortcuts.AttachToStateChange($"{Prefix}_delegate", HandleSelectionChanged);
			ms_shortcuts.AttachToShortcut($"{Prefix}_delegate_overlays", DelegateShortcut);
		}

		/// <summary>
		/// Registers HandleFollowPreviewChanged and then triggers the shortcut once so the initial
		/// follow-preview state is applied through the same handler.
		/// </summary>
		private void PrepareFollowPreview()
		{
			if (!string.IsNullOrEmpty(FollowPreviewShortcut))
			{
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(FollowPreviewShortcut, HandleFollowPreviewChanged);

				SessionHandler sh = SessionHandler.GetSessionHandler();

				// The start value is the literal "True", so the first trigger carries true.
				string follow = "True";
				bool value = (string.IsNullOrEmpty(follow)) ? false : bool.Parse(follow);

				ShortcutEventArgs args = new ShortcutEventArgs { ShortcutName = FollowPreviewShortcut, Value = value };
				// Sequential processing makes the handler run before the constructor continues.
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(FollowPreviewShortcut, args, ShortcutProcessing.Sequential);
			}
		}

		#endregion INITIALIZATION

		/// <summary>
		/// ToDictionary throws if two view models share a ShortcutPrefix, so prefixes are expected
		/// to be unique.
		/// </summary>
		private void UpdateDictSourceCountPerMaMe()
		{

			m_DictSourceCountPerMaMe = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.ToDictionary(
				switModel => switModel.ShortcutPrefix,
				switModel => switModel.TheSwitcherPaneData.SourcesCount);
		}

		private void Switcher_GeminiChanged(object sender, GeminiEventArgs e)
		{
			if (Prefix.StartsWith("strip"))
			{
				_ = e.GeminiConnected;
			}
		}

		private void OnSelectionChanged(object sender, DelegateSelectionChangedArgs e)
		{
		}

		#region Delegates

		/// <summary>
		/// Gets or sets the prefix.
		/// </summary>
		/// <value>The prefix.</value>
		private string _Prefix;
		/// <summary>
		/// Set first in the constructor; every shortcut-name property and the T-bar lighting target
		/// are built from it.
		/// </summary>
		public string Prefix
		{
			get { return _Prefix; }
			set { _Prefix = value; }
		}
		/// <summary>
		/// Rebuilt on every read from the current column list, so PIP columns added or removed
		/// later change the strip option list.
		/// </summary>
		public override string[] Options
		{
			get
			{
				int numberOfPips = ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.PIP).Count;
				List<string> options = new List<string>();
				if (_StripIndex != null)
				{
					options.Add("main");
					// PIP column ids are lowercased so they match the lowercase names used by
					// HandlePreviewRowChanged and the shortcut states.
					ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.PIP).ForEach(col => options.Add(col.Id.ToLower()));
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

		private string[] _ClientShortcuts;

		/// <summary>
		/// Built once, from the Prefix at the first read, and the cached array is reused
		/// afterwards.
		/// </summary>
		public override string[] ClientShortcuts
		{
			get
			{
				if (_ClientShortcuts == null)
				{
					_ClientShortcuts = VirtualInputsShortcuts.Select(suffix => Prefix + suffix).ToArray();
				}
				return _ClientShortcuts;
			}
		}

		/// <summary>
		/// Selects the new preview column as a delegate option only when follow-preview is on, the
		/// lowercased name is a valid option and it is not already selected, e.g. "V2" becomes
		/// "v2".
		/// </summary>
		public override void HandlePreviewRowChanged(string newPreviewColumnName)
		{
			string newColumnNameLower = newPreviewColumnName.ToLower();

			bool alreadySelected = false;
			foreach (DelegateOption opt in SelectedOptions)
			{
				if (opt.Prefix == newColumnNameLower)
				{
					alreadySelected = true;
				}
			}

			if (m_followsPreview && Options.Contains(newColumnNameLower) && !alreadySelected)
			{
				SelectDelegate(newColumnNameLower);
			}
		}

		/// <summary>
		/// Updates the follow-preview flag, mirrors it to the UI state and stores it as a session
		/// attribute; non-bool values and prefixes other than "virtualinputs" are ignored.
		/// </summary>
		private void HandleFollowPreviewChanged(object sender, ShortcutEventArgs e)
		{
			if (!(e.Value is bool))
				return;

			if (Prefix != "virtualinputs")
				return;

			bool followPreview = (bool)e.Value;

			// state may have been set by preset / external command
			if (e.SenderName != null && e.SenderName.ToLower() == "external")
			{
				followPreview = !m_followsPreview;
			}

			m_followsPreview = followPreview;

			// force ui to change
			Components.UI.Shortcuts.Shortcuts sc = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
			sc.SetState(FollowPreviewShortcut, m_followsPreview);
			SessionHandler.GetSessionHandler().SetAttribute(FollowPreviewShortcut, m_followsPreview.ToString(), "virtual_inputs_delegate", false);
		}

		/// <summary>
		/// Triggers the switch-transition shortcut only on the selected buses whose selected
		/// transition index is at the edge of the group: the highest index when stepping left, the
		/// lowest when stepping right, with -1 for buses that have no int state; with indices 2, 5,
		/// 5 and goLeft, only the two buses at 5 move.
		/// </summary>
		private void LineupEffectSelection(object sender, ShortcutEventArgs e, bool goLeft)
		{
			if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
			{
				// Start at the opposite extremes so the first bus read sets both bounds; with no
				// selected options nothing matches and nothing is triggered.
				int maxIndex = Int32.MinValue;
				int minIndex = Int32.MaxValue;

				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);
					string selectStateName = SelectTransitionShortcut.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);
					int value = -1;
					object indexFromState = ms_shortcuts.GetState(selectStateName);
					if (indexFromState is int)
						value = (int)indexFromState;

					if (value < minIndex)
						minIndex = value;

					if (value > maxIndex)
						maxIndex = value;
				}

				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					string stateName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);
					string selectStateName = SelectTransitionShortcut.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);

					int value = -1;
					object indexFromState = ms_shortcuts.GetState(selectStateName);
					if (indexFromState is int)
						value = (int)indexFromState;

					// Buses that do not share the extreme index are left untouched, so repeated
					// steps bring the outliers into line before the whole group moves.
					int compareToIndex = goLeft ? maxIndex : minIndex;
					if (compareToIndex == value)
					{
						ShortcutEventArgs mea = e.Clone();
						mea.ShortcutName = stateName;
						mea.CreatedByDelegate = true;
						e.Delegated = true;
						ms_shortcuts.TriggerShortcut(stateName, mea, true);
					}
				}
			}
		}

		/// <summary>
		/// Applies a speed delta so selected buses snap together: the first bus's current speed
		/// plus the delta becomes the reference, and each later bus within SPEED_SNAP_DISTANCE of
		/// it is sent the delta that lands it exactly on the reference, while buses further away
		/// are skipped. With the first at 0.50, delta 0.10 (ref 0.60) and a second at 0.55, the
		/// second's candidate is 0.65, 0.05 away, so it gets 0.05.
		/// </summary>
		private void LineupSpeed(object sender, ShortcutEventArgs e)
		{
			double refPosition = double.MinValue;

			if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
			{
				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					string stateName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);
					string selectStateName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);

					double wantedCurVal = double.MinValue;
					double wantedNewPos = double.MinValue;

					object curSpeedState = ms_shortcuts.GetState(selectStateName);

					// String values, e.g. from external commands, are converted to double before
					// the arithmetic below.
					if (e.Value is string)
						e.Value = FixedConvert.ToDouble(e.Value);

					if (curSpeedState is double)
						wantedCurVal = (double)curSpeedState;

					if (curSpeedState is double && e.Value is double)
						wantedNewPos = (double)curSpeedState + (double)e.Value;

					// While refPosition is negative (initially double.MinValue, or after a
					// negative new position), the current bus becomes the reference and gets the
					// original delta.
					if (refPosition < 0 && wantedCurVal >= double.MinValue)
					{
						refPosition = wantedNewPos;
					}
					else if (refPosition >= 0 && wantedCurVal >= double.MinValue)
					{
						double newDelta = refPosition - wantedCurVal;

						if (Math.Abs(refPosition - wantedNewPos) > SPEED_SNAP_DISTANCE)
						{
							continue;
						}

						// e.Value itself is overwritten, so later buses compute their candidate
						// position from the previous bus's corrected delta rather than the
						// original one.
						e.Value = newDelta;
					}

					ShortcutEventArgs mea = e.Clone();
					mea.ShortcutName = stateName;
					mea.CreatedByDelegate = true;
					e.Delegated = true;
					ms_shortcuts.TriggerShortcut(stateName, mea, true);
				}
			}
		}

		/// <summary>
		/// Dispatches by shortcut name: select and row shortcuts are re-triggered on each selected
		/// bus, speed and transition steps go through the lineup helpers, take/auto/animate toggles
		/// are reconciled across buses, T-bar values go to the transition delegates, and anything
		/// unmatched falls to the base delegate.
		/// </summary>
		protected sealed override void DelegateShortcut(object sender, ShortcutEventArgs e)
		{
			// A color-group name given as a named-input row value is converted into the matching
			// "_select_color_group" shortcut with its index, e.g. "gold" becomes 1.
			if (e.ShortcutName.Contains("_row_named_input") && _colorGroupTranslations.ContainsKey(e.Value as string))
			{
				e.Value = _colorGroupTranslations[e.Value as string];
				e.ShortcutName = e.ShortcutName.Replace("_row_named_input", "_select_color_group");
			}

			if (e.ShortcutName.StartsWith(Prefix + "_select_delegate"))
			{
				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					// Replacing Prefix + "_select" with the option renames e.g.
					// "virtualinputs_select_delegate" to "v1_delegate" for a selected v1.
					string shortcutName = e.ShortcutName.ReplaceFirst(Prefix + "_select", delegateOption.Prefix);
					ShortcutEventArgs mea = e.Clone();
					mea.ShortcutName = shortcutName;
					mea.CreatedByDelegate = true;
					e.Delegated = true;
					ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
				}
			}
			else if (e.ShortcutName.StartsWith(Prefix + "_select_dskrow_delegate"))
			{
				// forward the delegated bus to our tallied delegate buses
				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					string shortcutName = e.ShortcutName.ReplaceFirst(Prefix + "_select", delegateOption.Prefix);
					ShortcutEventArgs mea = e.Clone();
					mea.ShortcutName = shortcutName;
					mea.CreatedByDelegate = true;
					e.Delegated = true;
					ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
				}
			}
			else if (e.ShortcutName.StartsWith(Prefix + "_select_rowtoggle_acbd_delegate"))
			{
				// Refreshed first so the clamp below uses each bus's current source count.
				UpdateDictSourceCountPerMaMe();
				// forward the delegated bus to our tallied delegate buses
				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					string shortcutName = e.ShortcutName.ReplaceFirst(Prefix + "_select", delegateOption.Prefix);
					ShortcutEventArgs mea = e.Clone();
					mea.ShortcutName = shortcutName;
					mea.CreatedByDelegate = true;
					int countPerMaMe;
					// A row-toggle value not allowed for the bus's source count is replaced by the
					// first allowed one; with 3 sources AC accepts 1-3, so 2 passes unchanged.
					if (m_DictSourceCountPerMaMe.TryGetValue(delegateOption.Prefix, out countPerMaMe) && !m_DictSourceCountRowToggleABCD[countPerMaMe].First.Contains((int)e.Value))
					{
						mea.Value = m_DictSourceCountRowToggleABCD[countPerMaMe].First.First();
					}
					e.Delegated = true;
					ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
				}
			}
			else if (e.ShortcutName.StartsWith(Prefix + "_select_rowtoggle_ac_delegate"))
			{
				UpdateDictSourceCountPerMaMe();
				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					string shortcutName = e.ShortcutName.ReplaceFirst(Prefix + "_select", delegateOption.Prefix);
					ShortcutEventArgs mea = e.Clone();
					mea.ShortcutName = shortcutName;
					mea.CreatedByDelegate = true;
					int countPerMaMe;
					if (m_DictSourceCountPerMaMe.TryGetValue(delegateOption.Prefix, out countPerMaMe) && !m_DictSourceCountRowToggleABCD[countPerMaMe].First.Contains((int)e.Value))
					{

						mea.Value = m_DictSourceCountRowToggleABCD[countPerMaMe].First.First();
					}
					e.Delegated = true;
					ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
				}
			}
			else if (e.ShortcutName.StartsWith(Prefix + "_select_rowtoggle_bd_delegate"))
			{
				UpdateDictSourceCountPerMaMe();
				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					string shortcutName = e.ShortcutName.ReplaceFirst(Prefix + "_select", delegateOption.Prefix);
					ShortcutEventArgs mea = e.Clone();
					mea.ShortcutName = shortcutName;
					mea.CreatedByDelegate = true;
					int countPerMaMe;
					// BD uses the Second list; with 3 sources only 1 is allowed, so a requested 2
					// is sent as 1.
					if (m_DictSourceCountPerMaMe.TryGetValue(delegateOption.Prefix, out countPerMaMe) && !m_DictSourceCountRowToggleABCD[countPerMaMe].Second.Contains((int)e.Value))
					{
						mea.Value = m_DictSourceCountRowToggleABCD[countPerMaMe].Second.First();
					}
					e.Delegated = true;
					ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
				}
			}
			else if (e.ShortcutName == SwitchTransitionShortcut)
			{
				// A negative int step means moving left; anything else, including non-int values,
				// counts as moving right.
				bool goLeft = (e.Value is int && (int)e.Value < 0);
				LineupEffectSelection(null, e, goLeft);
			}
			else if (e.ShortcutName == OverlaySpeedShortcut)
			{
				LineupSpeed(null, e);
			}
			else if (e.ShortcutName == ZoomSpeedShortcut)
			{
				LineupSpeed(null, e);
			}
			else if (e.ShortcutName == AutoShortcut || e.ShortcutName == TakeShortcut || e.ShortcutName == AnimateShortcut)
			{
				// A null value means a toggle press: the buses are reconciled instead of each
				// simply flipping, while valued events go to the base delegate.
				if (e.Value == null)
				{
					// forceAuto stays true only if no bus reports false; smartAuto turns true if
					// any bus is not false; smartTake turns true if any bus's take state is false.
					bool forceAuto = true;
					bool smartAuto = false;
					bool smartTake = false;

					foreach (DelegateOption delegateOption in SelectedOptions)
					{
						string tStateName = TakeShortcut.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);
						object tState = ms_shortcuts.GetState(tStateName);

						if (tState is bool && (bool)tState == false)
							smartTake = true;

						string stateName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);
						object state = ms_shortcuts.GetState(stateName);
						if (state is bool && (bool)state == false)
							forceAuto = false;
						else
							smartAuto = true;
					}

					foreach (DelegateOption delegateOption in SelectedOptions)
					{
						string stateName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);
						object state = ms_shortcuts.GetState(stateName);
						bool boolState = state is bool && (bool)state;

						ShortcutEventArgs mea = e.Clone();
						mea.ShortcutName = stateName;
						mea.CreatedByDelegate = true;
						// Each triggered bus is sent the inverse of its own state, so it flips.
						mea.Value = !boolState;

						// For take and animate, when every bus is on, the on buses are triggered
						// (turned off); otherwise only the off buses are triggered, e.g. take on
						// v1 and off v2 triggers just v2 with true.
						bool tempAuto = forceAuto;
						if (e.ShortcutName == AutoShortcut)
						{
							// For auto, if any bus is running, the running ones are triggered; if
							// none is, the idle ones are started, except buses whose take is on
							// while another bus's take is off.
							tempAuto = smartAuto;

							if (!smartAuto)
							{
								string tStateName = TakeShortcut.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);
								object tState = ms_shortcuts.GetState(tStateName);
								bool boolTState = tState is bool && (bool)tState;

								if (smartTake && boolTState)
									continue;
							}
						}

						if (tempAuto == boolState)
						{
							e.Delegated = true;
							ms_shortcuts.TriggerShortcut(stateName, mea, true);
						}
					}
				}
				else
				{
					base.DelegateShortcut(sender, e);
				}
			}
			else if (e.ShortcutName.Equals(Prefix + "_value"))
			{
				// The T-bar updates are bracketed by BeginChanges and FinishChanges so they are
				// grouped together.
				Components.UI.Switcher.SwitcherOutXmlMsg.BeginChanges();

				TBarState[] tbs = null;
				foreach (TransitionDelegate transDel in TransDelegates)
				{
					if (SelectedOptions.Any(sel => sel.Prefix.FastEquals(transDel.Prefix)))
					{
						// A background delegate that is in gardadex mode is first put back into
						// regular delegate handling before the T-bar value is applied.
						if (transDel.SwitcherViewModel != null &&
							transDel.SwitcherViewModel.TheSwitcherPaneData != null &&
							transDel.SwitcherViewModel.TheSwitcherPaneData.OutSimInpData != null &&
							transDel.SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.BkgdDelegated &&
							transDel.SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.IsInGardadexMode)
						{
							transDel.SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.PrepareDelegatesInRegularModeAndGardadexMode(false);
							transDel.SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.SetGardadexModeForTakingOFF();
						}
						// The flag passed along is true when the sender is "external" or "flex",
						// compared case-insensitively.
						transDel.ProcessSurfaceTBarValue(
							(double)e.Value,
							string.Equals(e.SenderName, "external", StringComparison.OrdinalIgnoreCase) ||
							string.Equals(e.SenderName, "flex", StringComparison.OrdinalIgnoreCase)
							);
						// The first selected transition delegate's T-bar state becomes the
						// reference; it stays null if no transition delegate is selected.
						if (tbs == null)
							tbs = transDel.GetTBarState;
					}
				}

				foreach (TransitionDelegate transDel in TransDelegates)
				{
					// Transition delegates that are not selected are synced to the reference state
					// instead of receiving the raw value.
					if (!SelectedOptions.Any(sel => sel.Prefix.FastEquals(transDel.Prefix)))
					{
						transDel.SyncTbarStates(tbs);
					}
				}
				Components.UI.Switcher.SwitcherOutXmlMsg.FinishChanges();
			}
			else if (e.ShortcutName.EndsWith("_compbin") || e.ShortcutName.EndsWith("_emem"))
			{
				// Comp bin and E-MEM shortcuts go to one bus only: the first selected prefix after
				// sorting, e.g. "main" out of v3, main, v1.
				List<string> filteredOption = SelectedOptions.Select(delOpt => delOpt.Prefix).ToList();
				if (filteredOption.Count > 0)
				{
					filteredOption.Sort();
					string firstOption = filteredOption.First();
					string shortcutName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, firstOption);
					ShortcutEventArgs mea = e.Clone();
					mea.ShortcutName = shortcutName;
					mea.CreatedByDelegate = true;
					e.Delegated = true;
					ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
				}
			}
			else if (e.ShortcutName.EndsWith(_SetMixFXBinIndex) && e.Value != null) // value is the index to switch to
			{
				List<string> filteredOption = SelectedOptions.Select(delOpt => delOpt.Prefix).ToList();
				if (filteredOption.Count > 0)
				{
					filteredOption.Sort();
					// use first option
					string firstOption = filteredOption.First();
					if (!e.ShortcutName.EndsWith("_background_select_fade"))
					{
						int newIndex = (int)e.Value;
					}
				}
			}
			else if (e.ShortcutName.EndsWith("_ac_switch_color_group") && e.Value != null) // value is the color group to switch to
			{
				// Flag 1 drives row a, 2 drives row c and 3 drives both, e.g.
				// "v1_ac_switch_color_group" becomes "v1_a_switch_color_group" and/or
				// "v1_c_switch_color_group".
				int? flag = (int?)ms_shortcuts.GetState(_virtualinputs_select_rowtoggle_acbd_delegate_flags);
				if (flag != null)
				{
					string shortcutName = string.Empty;
					foreach (DelegateOption delegateOption in SelectedOptions)
					{
						if (flag == 1 || flag == 3)
						{
							shortcutName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix).Replace("ac", "a");
							ShortcutEventArgs mea = e.Clone();
							mea.ShortcutName = shortcutName;
							mea.CreatedByDelegate = true;
							e.Delegated = true;
							ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
						}
						if (flag == 2 || flag == 3)
						{
							shortcutName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix).Replace("ac", "c");
							ShortcutEventArgs mea = e.Clone();
							mea.ShortcutName = shortcutName;
							mea.CreatedByDelegate = true;
							e.Delegated = true;
							ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
						}
					}
				}
			}
			else if (e.ShortcutName.EndsWith("_bd_switch_color_group") && e.Value != null) // value is the color group to switch to
			{
				// Same flag handling for the b and d rows, e.g. "v1_bd_switch_color_group" becomes
				// "v1_b_..." and/or "v1_d_...".
				int? flag = (int?)ms_shortcuts.GetState(_virtualinputs_select_rowtoggle_acbd_delegate_flags);
				if (flag != null)
				{
					string shortcutName = string.Empty;
					foreach (DelegateOption delegateOption in SelectedOptions)
					{
						if (flag == 1 || flag == 3)
						{
							shortcutName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix).Replace("bd", "b");
							ShortcutEventArgs mea = e.Clone();
							mea.ShortcutName = shortcutName;
							mea.CreatedByDelegate = true;
							e.Delegated = true;
							ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
						}
						if (flag == 2 || flag == 3)
						{
							shortcutName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix).Replace("bd", "d");
							ShortcutEventArgs mea = e.Clone();
							mea.ShortcutName = shortcutName;
							mea.CreatedByDelegate = true;
							e.Delegated = true;
							ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
						}
					}
				}
			}
			else if (e.ShortcutName.EndsWith(_MixFXBinIndex) && e.Value != null) // value is the index to switch to
			{
				List<string> filteredOption = SelectedOptions.Select(delOpt => delOpt.Prefix).ToList();
				filteredOption.Sort();
				// use first option
				string firstOption = filteredOption.FirstOrDefault();
				string shortcutName = string.Empty;
				ShortcutEventArgs mea = e.Clone();
				mea.ShortcutName = shortcutName;
				mea.CreatedByDelegate = true;
				e.Delegated = true;
				// Reads the first sorted selected bus's "_delegate" state, whose first
				// '|'-separated entry names the shortcut the bin index is routed to.
				object shortcutActual = ms_shortcuts.GetState($"{firstOption}{_VirtualInputsShortcutSelectSuffix}");
				if (firstOption != null && shortcutActual != null && e.Value is int)
				{
					string actualShortcut = ((string)shortcutActual).Split('|').FirstOrDefault();
					int newIndex = (int)e.Value;
					if (actualShortcut != null)
					{
						// Index 0 selects the fade with a null value and other indices select by
						// index; a background that is not the main one goes to the bus's
						// set-bin-index shortcut instead.
						if (actualShortcut.StartsWith("main_background"))
						{
							if (newIndex == 0)
							{
								shortcutName = "main_background_select_fade";
								mea.Value = null;
							}
							else
							{
								shortcutName = "main_background_select_index";
							}
						}
						else if (actualShortcut.Contains("background"))
						{
							shortcutName = $"{firstOption}{_SetMixFXBinIndex}";
						}
						else
						{
							if (newIndex == 0)
							{
								shortcutName = $"{actualShortcut}_select_fade";
								mea.Value = null;
							}
							else
							{
								shortcutName = $"{actualShortcut}_select_index";
							}
						}
						mea.ShortcutName = shortcutName;
						ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
					}
				}
				int effectState = e.ShortcutName.EndsWith("_background_select_fade") ? 0 : (int)e.Value;
				// The index is also reported as the Gemini effect state under this delegate's
				// prefix.
				ProductSurfaceDelegate.SetGeminiEffectState(Prefix, effectState);
			}
			else if (e.ShortcutName.EndsWith("_delegate_overlays"))
			{
				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					string shortcutName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, delegateOption.Prefix);
					ShortcutEventArgs mea = e.Clone();
					mea.ShortcutName = shortcutName;
					mea.CreatedByDelegate = true;
					e.Delegated = true;
					ms_shortcuts.TriggerShortcut(shortcutName, mea, ShortcutProcessing.AfterRevisit, e.IsLogged);
				}
			}
			else
			{
				base.DelegateShortcut(sender, e);
			}
		}

		/// <summary>
		/// Merges per-bus feedback into this delegate's own states: an any/all vote for take, auto
		/// and animate, agreement of row-toggle flags, the single-selection flag copy, and bitwise
		/// AND of the bus and row flags.
		/// </summary>
		protected sealed override void DelegateState(object sender, FeedbackEventArgs e)
		{
			// The first '_' segment is swapped for Prefix, e.g. "v1_overlay_auto" becomes
			// "virtualinputs_overlay_auto", and end keeps "_overlay_auto" for comparison.
			string stateName = e.ShortcutName.ReplaceFirst(e.ShortcutName.Split('_')[0], Prefix);
			string end = e.ShortcutName.Substring(e.ShortcutName.IndexOf('_'));

			string autoEnd = AutoShortcut.Substring(AutoShortcut.IndexOf('_'));
			string takeEnd = TakeShortcut.Substring(TakeShortcut.IndexOf('_'));
			string animateEnd = AnimateShortcut.Substring(AnimateShortcut.IndexOf('_'));
			if (end == autoEnd || end == takeEnd || end == animateEnd)
			{
				bool all = true;
				bool any = false;

				// With no selection, all starts false, so take and animate read off.
				if (SelectedOptions.Count() == 0)
					all = false;

				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					string bindingState = e.ShortcutName.ReplaceFirst(e.ShortcutName.Split('_')[0], delegateOption.Prefix);
					object state = ms_shortcuts.GetState(bindingState);
					// A bus counts as on for a bool true or a non-empty string that parses as
					// true.
					if (state is bool && (bool)state || (state is string && !string.IsNullOrEmpty((string)state) && bool.Parse((string)state)))
						any = true;
					else
						all = false;
				}

				// Auto lights when any bus is running; take and animate only when all selected
				// buses are on.
				if (end == autoEnd)
					ms_shortcuts.SetState(stateName, any);
				else
					ms_shortcuts.SetState(stateName, all);
			}
			else if (e.ShortcutName.EndsWith("_rowtoggle_acbd_delegate"))
			{
				List<int> ints = new List<int>();
				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					object rowtoggleFlag = ms_shortcuts.GetState($"{delegateOption.Prefix}_rowtoggle_acbd_delegate_flags");
					if (rowtoggleFlag != null)
						ints.Add((int)rowtoggleFlag);
				}
				// The shared flag is published only when every bus agrees; disagreement, or no bus
				// with a flag, publishes 1.
				if (ints.Distinct().Count() == 1)
					ms_shortcuts.SetState($"{Prefix}_select_rowtoggle_acbd_delegate_flags", ints.First());
				else
					ms_shortcuts.SetState($"{Prefix}_select_rowtoggle_acbd_delegate_flags", 1);
			}
			else if (e.ShortcutName == $"{Prefix}_delegate")
			{
				// With exactly one bus selected, its AC/BD row-toggle flag is copied into the
				// shared flag state read by the color-group switches.
				if (SelectedOptions.Count() == 1)
				{
					foreach (DelegateOption delegateOption in SelectedOptions)
					{
						int? rowtoggleFlag = (int?)ms_shortcuts.GetState($"{delegateOption.Prefix}_rowtoggle_acbd_delegate_flags");
						if (rowtoggleFlag != null)
							ms_shortcuts.SetState(_virtualinputs_select_rowtoggle_acbd_delegate_flags, rowtoggleFlag);
					}
				}

				base.DelegateState(sender, e);
			}
			else if (e.ShortcutName.Contains("_delegate") || e.ShortcutName.Contains("_a_row"))
			{
				long flags_acbd = 0,
					flags_dsk = 0,
					flags_ac = 0,
					flags_bd = 0;

				// 1111 - ABCD
				// 1100 - AC
				// 0011 - BD
				// 0001 - A, etc.
				UpdateDictSourceCountPerMaMe();
				// Flags are combined over the selected buses: the first long value seeds each
				// total and later ones are ANDed in, so 1100 and 0100 give 0100; an int acbd flag
				// replaces the total outright.
				foreach (DelegateOption delegateOption in SelectedOptions)
				{
					object acbdBusDelegateFlag = ms_shortcuts.GetState($"{delegateOption.Prefix}_delegate_flags");
					object dskBusDelegateFlag = ms_shortcuts.GetState($"{delegateOption.Prefix}_dskrow_delegate_flags");
					object delegateRowBusACToggleFlag = ms_shortcuts.GetState($"{delegateOption.Prefix}_rowtoggle_ac_delegate_flags");
					object delegateRowBusBDToggleFlag = ms_shortcuts.GetState($"{delegateOption.Prefix}_rowtoggle_bd_delegate_flags");

					if (acbdBusDelegateFlag is int)
					{
						int mirror = (int)acbdBusDelegateFlag;
						flags_acbd = mirror;
					}
					else if (acbdBusDelegateFlag is long && flags_acbd == 0)
					{
						flags_acbd = (long)acbdBusDelegateFlag;
					}
					else if (acbdBusDelegateFlag is long)
					{
						flags_acbd &= (long)acbdBusDelegateFlag;
					}
					if (dskBusDelegateFlag is long && flags_dsk == 0)
					{
						flags_dsk = (long)dskBusDelegateFlag;
					}
					else if (dskBusDelegateFlag is long)
					{
						flags_dsk &= (long)dskBusDelegateFlag;
					}
					// The AC and BD row flags are first clamped to the values allowed for the
					// bus's source count, falling back to the first allowed value.
					if (delegateRowBusACToggleFlag is long && flags_ac == 0)
					{
						int countPerMaMe;
						if (m_DictSourceCountPerMaMe.TryGetValue(delegateOption.Prefix, out countPerMaMe))
						{
							if (m_DictSourceCountRowToggleABCD[countPerMaMe].First.Contains((long)delegateRowBusACToggleFlag))
							{
								flags_ac = (long)delegateRowBusACToggleFlag;
							}
							else
							{
								flags_ac = m_DictSourceCountRowToggleABCD[countPerMaMe].First.First();
							}

						}
					}
					else if (acbdBusDelegateFlag is long && delegateRowBusACToggleFlag is long)
					{
						int countPerMaMe;
						if (m_DictSourceCountPerMaMe.TryGetValue(delegateOption.Prefix, out countPerMaMe))
						{
							if (m_DictSourceCountRowToggleABCD[countPerMaMe].First.Contains((long)delegateRowBusACToggleFlag))
							{
								flags_ac &= (long)delegateRowBusACToggleFlag;
							}
							else
							{
								flags_ac = m_DictSourceCountRowToggleABCD[countPerMaMe].First.First();
							}
						}
					}
					if (delegateRowBusBDToggleFlag is long && flags_bd == 0)
					{
						int countPerMaMe;
						if (m_DictSourceCountPerMaMe.TryGetValue(delegateOption.Prefix, out countPerMaMe))
						{
							if (m_DictSourceCountRowToggleABCD[countPerMaMe].Second.Contains((long)delegateRowBusBDToggleFlag))
							{
								flags_bd = (long)delegateRowBusBDToggleFlag;
							}
							else
							{
								flags_bd = m_DictSourceCountRowToggleABCD[countPerMaMe].Second.First();
							}
						}
					}
					else if (acbdBusDelegateFlag is long && delegateRowBusBDToggleFlag is long)
					{
						int countPerMaMe;
						if (m_DictSourceCountPerMaMe.TryGetValue(delegateOption.Prefix, out countPerMaMe))
						{
							if (m_DictSourceCountRowToggleABCD[countPerMaMe].Second.Contains((long)delegateRowBusBDToggleFlag))
							{
								flags_bd &= (long)delegateRowBusBDToggleFlag;
							}
							else
							{
								flags_bd = m_DictSourceCountRowToggleABCD[countPerMaMe].Second.First();
							}
						}
					}
				}

				ms_shortcuts.SetState($"{Prefix}_select_delegate_flags", flags_acbd);
				ms_shortcuts.SetState($"{Prefix}_select_dskrow_delegate_flags", flags_dsk);
				ms_shortcuts.SetState($"{Prefix}_select_rowtoggle_ac_delegate_flags", flags_ac);
				ms_shortcuts.SetState($"{Prefix}_select_rowtoggle_bd_delegate_flags", flags_bd);

				if (e.ShortcutName.Contains("_a_row"))
				{
					// comp.mix ME is reporting its state here instead of in _acbd_delegate_
					// ambiguous however inclusive in the above method (at least for now...)
					// otherwise this will not be switched to dirty as needed
					base.DelegateState(sender, e);
				}

				// A changed "_delegate" value carries the new delegate list, which drives the
				// T-bar lighting update.
				if (e.ShortcutName.EndsWith("_delegate"))
				{
					SetTBarLightingOnTransDelChange((string)e.Value);
				}
			}
			else
			{
				base.DelegateState(sender, e);
			}
		}

		/// <summary>
		/// Takes the bus named by the first '_' segment of the new selection value, reads its
		/// "_delegate" state and relights the T-bar from it.
		/// </summary>
		private void HandleSelectionChanged(object sender, FeedbackEventArgs e)
		{
			if (e.Value != null && e.Value is string)
			{
				string member = ((string)e.Value).Split('_')[0];
				string otherValue = member + "_delegate";

				object state = ms_shortcuts.GetState(otherValue);

				if (state != null)
					SetTBarLightingOnTransDelChange((string)state);
			}
		}

		/// <summary>
		/// Looks up the T-bar value of the first delegate in the '|'-separated list, e.g. "v1|v3"
		/// reads "v1_value", and lights only when that state is a double.
		/// </summary>
		private void SetTBarLightingOnTransDelChange(string delegates)
		{
			string key = delegates.Split('|')[0] + "_value";

			double? j = null;
			double? i;
			// casting null is failure and null makes HasValue return false
			if ((i = ms_shortcuts.GetState(key) as double?) != null && (j = i) != null)
			{
				SetTBarLighting(key, j.Value, delegates);
			}
		}

		/// <summary>
		/// Called for every option T-bar value state; the bus named before the first '_' supplies
		/// its "_delegate" list for SetTBarLighting.
		/// </summary>
		private void TBarValueState(object sender, FeedbackEventArgs e)
		{
			string member = e.ShortcutName.Split('_')[0];
			string otherValue = member + "_delegate";

			object state = ms_shortcuts.GetState(otherValue);

			if (state != null)
				SetTBarLighting(e.ShortcutName, (double)e.Value, (string)state);
		}

		/// <summary>
		/// Lights the T-bar only for a value that belongs to the first delegate in the list and to
		/// the first selected option; other buses' T-bar changes are ignored.
		/// </summary>
		private void SetTBarLighting(string shortcutName, double value, string current_delegates)
		{
			if (SelectedOptions.Count() < 1)
				return;

			DelegateOption lastSelectedOption = SelectedOptions.First();
			if (lastSelectedOption != null && !string.IsNullOrEmpty(shortcutName) && !string.IsNullOrEmpty(current_delegates))
			{
				double tbarVal = value;
				string MAMEName = shortcutName.Split('_')[0];
				if (shortcutName.StartsWith(current_delegates.Split('|')[0]) && string.CompareOrdinal(lastSelectedOption.Prefix, MAMEName) == 0)
				{
					List<Components.UI.Switcher.Column> cols = ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.PIP);
					cols.Add(ColumnList.GetColumnList().GetColumnByName("PREVIZ"));
					// The T-bar number is the 1-based position of the bus among the PIP columns
					// followed by PREVIZ, matched case-insensitively; a bus not found gives 0.
					int tbarNum = cols.Where(mes => mes != null).ToList().FindIndex(col => string.Compare(col.Id, MAMEName, true) == 0) + 1;
					// The "virtualinputs" delegate's main bus always lights "tbar1"; everything
					// else uses _TBarLightingPrefix.
					Components.UI.Switcher.SwitcherViewModel.SetTbarLighting(Prefix.Equals("virtualinputs") && MAMEName.Equals("main") ? "tbar1" : _TBarLightingPrefix, current_delegates, tbarVal, tbarNum);
				}
			}
		}

		#endregion
	}
}
