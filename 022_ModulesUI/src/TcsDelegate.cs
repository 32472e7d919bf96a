/*
 * Takes shortcuts from the "tcs" control surface and re-raises them for each currently selected
 * switcher option (main, v1 to v4, audio), swapping the tcs prefix for the option's prefix. It
 * also keeps the surface's transition-delegate flags and its A/B row VU-meter masks in step with
 * the shared static ms_shortcuts state store. When an option's delegate list or tcs_delegate_flags
 * changes, it rebuilds a background/dsk1/dsk2 bit mask and mirrors it under tcs names. Setting
 * AudioMixer builds the VU meter bridge, the audio delegate and the DSK source delegate that the
 * handlers later read, so it has to happen before those shortcuts arrive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Components.UI.AudioMixer;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Modules.UI.Shortcut_Delegates.VUMetersToSurface;
using Delegate = Components.UI.Shortcuts.Delegate;

namespace Modules.UI
{
	public class TcsDelegate : Delegate
	{
		private static readonly string Prefix = "tcs";
		private static readonly string delegateName = "tcs_delegate";
		private TransitionDelegate _TransitionDelegateOnMain;
		private List<TransitionDelegate> _TransitionDelegatesOnMes = new List<TransitionDelegate>();

		/// <summary>
		/// Order matters: OnStateTcsTransDelegateChanged turns a flag value into an index here, so
		/// bit 0 is main and bit 5 (value 32) is audio.
		/// </summary>
		private static readonly string[] TCSptions = new string[6] { "main", "v1", "v2", "v3", "v4", "audio" };

		public override string[] Options => TCSptions;

		/// <summary>
		/// Possible suffixes of all the shortcuts supported by this delegate
		/// </summary>
		private static readonly string[] Suffixes = new string[32]
		{
			"_a_row_named_input",
			"_b_row_named_input",
			"_dsk1_select",
			"_dsk2_select",
			"_dsk1_select_named_input",
			"_dsk2_select_named_input",
			"_dsk_select_named_input",
			"_take",
			"_background_take",
			"_dsk1_take",
			"_dsk2_take",
			"_ftb_take",
			"_auto",
			"_background_auto",
			"_dsk1_auto",
			"_dsk2_auto",
			"_ftb_auto",
			"_reversed_auto",
			"_transition_delegate_flags",
			"_transition_delegate",
			"_audio",
			"_phones",
			"_master",
			"_toggle_master",
			"_toggle_phones",
			"_toggle_joystick",
			"_value",
			"_load_compbin",
			"_save_compbin",
			"_delete_compbin",
			"_master_mute",
			"_phones_solo"
		};

		/// <summary>
		/// Builds 34 names: "tcs" joined to each of the 32 suffixes, plus the two volume knob
		/// names.
		/// </summary>
		public override string[] ClientShortcuts
		{
			get
			{
				List<string> shortcuts = new List<string>();
				string[] suffixes = Suffixes;
				foreach (string suffix in suffixes)
				{
					shortcuts.Add(Prefix + suffix);
				}
				shortcuts.Add("tcs_master_volume_knob");
				shortcuts.Add("tcs_phones_volume_knob");
				return shortcuts.ToArray();
			}
		}

		public TransitionDelegate TransitionDelegateOnMain
		{
			get
			{
				return _TransitionDelegateOnMain;
			}
			set
			{
				_TransitionDelegateOnMain = value;
			}
		}

		public List<TransitionDelegate> TransitionDelegatesOnMes
		{
			get
			{
				return _TransitionDelegatesOnMes;
			}
			set
			{
				_TransitionDelegatesOnMes = value;
			}
		}

		private IAudioMixer _audioMixer;

		public IAudioMixer AudioMixer
		{
			get
			{
				return _audioMixer;
			}
			// Each assignment replaces all three helper objects with new instances. The VU bridge
			// and the audio delegate get the new mixer, and the audio delegate shares the new VU
			// bridge. TcsDskSrcDel stays null until the first assignment, and the DSK select
			// branch of DelegateShortcut reads it directly.
			set
			{
				_audioMixer = value;
				VUMeterToCntrlSurf = new VUMeterToCS();
				VUMeterToCntrlSurf.AudioMixer = value;
				TCSAudioDel = new TcsAudioDelegate();
				TCSAudioDel.AudioMixer = value;
				TCSAudioDel.VUMeterToCntrlSurf = VUMeterToCntrlSurf;
				TcsDskSrcDel = new TcsDskSrcDelegate();
			}
		}

		public VUMeterToCS VUMeterToCntrlSurf { get; set; }

		public TcsAudioDelegate TCSAudioDel { get; set; }

		public TcsDskSrcDelegate TcsDskSrcDel { get; set; }

		/// <summary>
		/// We have to bring back the state of all switcher btns once vu ticking is over
		/// </summary>
		private const int _TIMER = 155;

		/// <summary>
		/// Subscribes to the state of every "&lt;option&gt;_delegate" list, to the control-surface
		/// change notifications and to tcs_delegate_flags, all routed to this instance.
		/// </summary>
		public TcsDelegate()
			: base(Prefix, delegateName)
		{
			string[] tCSptions = TCSptions;
			foreach (string arg in tCSptions)
			{
				Delegate.ms_shortcuts.AttachToStateChange($"{arg}_delegate", OnShortcutSwitcherDelegateChanged);
			}
			Delegate.ms_shortcuts.AttachToShortcut("cs_tcs_preset_changed", DelegateShortcut);
			Delegate.ms_shortcuts.AttachToShortcut("cs_tcs_stripe_changed", DelegateShortcut);
			Delegate.ms_shortcuts.AttachToShortcut("cs_ptz_sel_changed", DelegateShortcut);
			Delegate.ms_shortcuts.AttachToShortcut("cs_alt_changed", DelegateShortcut);
			Delegate.ms_shortcuts.AttachToShortcut("cs_shift_changed", DelegateShortcut);
			Delegate.ms_shortcuts.AttachToShortcut("cs_tcs_joystick_btn_changed", DelegateShortcut);
			Delegate.ms_shortcuts.AttachToStateChange("tcs_delegate_flags", OnStateTcsTransDelegateChanged);
			Init();
		}

		/// <summary>
		/// Dispatches on the shortcut name with EndsWith or Equals tests checked in order, so the
		/// first matching test decides the branch. Most tcs_ shortcuts are re-raised once for each
		/// selected option.
		/// </summary>
		protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
		{
			if (e.ShortcutName.EndsWith("_a_row_named_input"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_b_row_named_input"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_dsk_select_named_input"))
			{
				// With no DSK selected, the shortcut is dropped. When both are selected, dsk1
				// wins.
				if (!TcsDskSrcDel.IsDsk1Selected && !TcsDskSrcDel.IsDsk2Selected)
				{
					return;
				}
				string arg = (TcsDskSrcDel.IsDsk1Selected ? "dsk1" : "dsk2");
				foreach (DelegateOption selectedOption in base.SelectedOptions)
				{
					string shortcutName = $"{selectedOption.Prefix}_{arg}_select_named_input";
					ShortcutEventArgs shortcutEventArgs = e.Clone();
					shortcutEventArgs.ShortcutName = shortcutName;
					shortcutEventArgs.CreatedByDelegate = true;
					ms_shortcuts.TriggerShortcut(shortcutName, shortcutEventArgs);
				}
			}
			else if (e.ShortcutName.EndsWith("_take"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_background_take"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_dsk1_take"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_dsk2_take"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_ftb_take"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_auto"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_background_auto"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_dsk1_auto"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_dsk2_auto"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_ftb_auto"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_reversed_auto"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_transition_delegate_flags"))
			{
				// Passing "tcs_transition" as the prefix drops the "transition" word as well, so
				// tcs_transition_delegate_flags becomes, for option v1, v1_delegate_flags.
				PerformDelegateAction(e, Prefix + "_transition");
			}
			else if (e.ShortcutName.EndsWith("_transition_delegate") || e.ShortcutName.EndsWith("_audio") || e.ShortcutName.EndsWith("_phones") || e.ShortcutName.EndsWith("_master") || e.ShortcutName.EndsWith("_toggle_master") || e.ShortcutName.EndsWith("_toggle_phones") || e.ShortcutName.EndsWith("_toggle_joystick"))
			{
			}
			else if (e.ShortcutName.EndsWith("_value"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.Equals("cs_tcs_preset_changed"))
			{
				// Every selected option, audio included, gets _open_compbin when the value is
				// "true" and _close_compbin for any other string.
				if (e.Value is string presetOpened)
				{
					DelegateOption[] selectedOptions = base.SelectedOptions.ToArray();
					foreach (DelegateOption delegateOption in selectedOptions)
					{
						string optionPrefix = delegateOption.Prefix;
						if (presetOpened.Equals("true"))
						{
							ms_shortcuts.TriggerShortcut(optionPrefix + "_open_compbin");
						}
						else
						{
							ms_shortcuts.TriggerShortcut(optionPrefix + "_close_compbin");
						}
					}
				}
			}
			else if (e.ShortcutName.EndsWith("_load_compbin"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_save_compbin"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.EndsWith("_delete_compbin"))
			{
				PerformDelegateAction(e, Prefix);
			}
			else if (e.ShortcutName.Equals("cs_tcs_stripe_changed"))
			{
				// Releasing the stripe restores bank 0 row states, but only when some non-audio
				// option is selected.
				if (e.Value is string stripeChanged && stripeChanged.Equals("false") && base.SelectedOptions.Any((DelegateOption selectedOption) => selectedOption.Prefix != "audio"))
				{
					SetTcsRowStates(0);
				}
			}
			else if (e.ShortcutName.Equals("cs_ptz_sel_changed"))
			{
				if (e.Value is string ptzSelectionChanged && ptzSelectionChanged.Equals("false") && base.SelectedOptions.Any((DelegateOption selectedOption) => selectedOption.Prefix != "audio"))
				{
					SetTcsRowStates(0);
				}
			}
			else if (e.ShortcutName.Equals("cs_alt_changed"))
			{
				// "true" shows bank 1 row states and "false" shows bank 0. Both need a non-audio
				// option to be selected.
				if (e.Value is string altChanged)
				{
					if (altChanged.Equals("true"))
					{
						if (base.SelectedOptions.Any((DelegateOption selectedOption) => selectedOption.Prefix != "audio"))
						{
							SetTcsRowStates(1);
						}
					}
					else if (altChanged.Equals("false") && base.SelectedOptions.Any((DelegateOption selectedOption) => selectedOption.Prefix != "audio"))
					{
						SetTcsRowStates(0);
					}
				}
			}
			else if (e.ShortcutName.Equals("cs_shift_changed"))
			{
				if (e.Value is string shiftChanged && !shiftChanged.Equals("true"))
				{
					shiftChanged.Equals("false");
				}
			}
			else if (e.ShortcutName.Equals("cs_tcs_joystick_btn_changed"))
			{
				// Only "false" gets through. After 55 ms, a continuation on the task scheduler
				// sends joystick_position_z with the value 128.
				if (e.Value is string joystickButtonChanged && !joystickButtonChanged.Equals("true") && joystickButtonChanged.Equals("false"))
				{
					Task.Delay(55).ContinueWith(delegate
					{
						ms_shortcuts.TriggerShortcut("joystick_position_z", 128);
					});
				}
			}
			else if (e.ShortcutName.EndsWith("_master_mute"))
			{
				// String.Replace swaps every "master", so tcs_master_mute is re-raised as
				// tcs_audio_mute. The phones_solo branch below does the same with "phones".
				ms_shortcuts.TriggerShortcut(e.ShortcutName.Replace("master", "audio"));
			}
			else if (e.ShortcutName.EndsWith("_phones_solo"))
			{
				ms_shortcuts.TriggerShortcut(e.ShortcutName.Replace("phones", "audio"));
			}
		}

		/// <summary>
		/// Lights the surface's A and B row meters for the given bank. If the bank is not in
		/// ListOfInputSwitcherBtnOrder, nothing changes.
		/// </summary>
		private void SetTcsRowStates(int bank)
		{
			if (!SwitcherInputs.ListOfInputSwitcherBtnOrder.TryGetValue(bank, out var bankOrder))
			{
				return;
			}
			DelegateOption[] selectedOptions = base.SelectedOptions.ToArray();
			foreach (DelegateOption delegateOption in selectedOptions)
			{
				// Audio options have no A/B rows. When several video options are selected, the
				// last one's values are written last.
				if (delegateOption.Prefix == "audio")
				{
					continue;
				}
				string shortcutName = delegateOption.Prefix + "_a_row_named_input";
				object state = ms_shortcuts.GetState(shortcutName);
				if (state is string aRowInput)
				{
					// The mask is one-hot: an input at position 3 in the bank order gives 2^3 = 8.
					// A name missing from the bank gives -1, and 2^-1 = 0.5 casts to 0, so no
					// meter bit is set.
					int aRowPosition = bankOrder.FindIndex((string s) => s.Equals(aRowInput, StringComparison.OrdinalIgnoreCase));
					ms_shortcuts.SetState("tcs_a_vu_meter", (int)Math.Pow(2.0, aRowPosition), string.Empty, echo: true);
					ms_shortcuts.SetState("tcs_a_row_named_input", aRowInput, string.Empty, echo: true);
				}
				shortcutName = delegateOption.Prefix + "_b_row_named_input";
				state = ms_shortcuts.GetState(shortcutName);
				if (state is string bRowInput)
				{
					int bRowPosition = bankOrder.FindIndex((string s) => s.Equals(bRowInput, StringComparison.OrdinalIgnoreCase));
					ms_shortcuts.SetState("tcs_b_vu_meter", (int)Math.Pow(2.0, bRowPosition), string.Empty, echo: true);
					ms_shortcuts.SetState("tcs_b_row_named_input", bRowInput, string.Empty, echo: true);
				}
			}
		}

		/// <summary>
		/// After _TIMER (155 ms), this re-applies the A and B meter masks from the stored integer
		/// row positions of the main virtual inputs. Values that are not int are skipped.
		/// </summary>
		private static void BringBackMaMESwitBtnStates()
		{
			Task.Delay(_TIMER).ContinueWith(delegate
			{
				object state = ms_shortcuts.GetState("tcs_main_virtualinputs_a_row");
				if (state is int aRowPosition)
				{
					ms_shortcuts.SetState("tcs_a_vu_meter", (int)Math.Pow(2.0, aRowPosition), string.Empty, echo: true);
				}
				state = ms_shortcuts.GetState("tcs_main_virtualinputs_b_row");
				if (state is int bRowPosition)
				{
					ms_shortcuts.SetState("tcs_b_vu_meter", (int)Math.Pow(2.0, bRowPosition), string.Empty, echo: true);
				}
			});
		}

		/// <summary>
		/// Re-raises e once for each selected option. It works on a clone whose name has prefix
		/// replaced through ReplaceFirst, so with option v1, tcs_take becomes v1_take. It sets
		/// CreatedByDelegate so receivers can tell the copy from a direct press.
		/// </summary>
		private void PerformDelegateAction(ShortcutEventArgs e, string prefix)
		{
			// Taking a snapshot with ToArray keeps the loop independent of changes to
			// SelectedOptions made by the triggered shortcuts.
			DelegateOption[] selectedOptions = base.SelectedOptions.ToArray();
			foreach (DelegateOption delegateOption in selectedOptions)
			{
				string shortcutName = e.ShortcutName.ReplaceFirst(prefix, delegateOption.Prefix);
				ShortcutEventArgs shortcutEventArgs = e.Clone();
				shortcutEventArgs.ShortcutName = shortcutName;
				shortcutEventArgs.CreatedByDelegate = true;
				ms_shortcuts.TriggerShortcut(shortcutName, shortcutEventArgs);
			}
		}

		/// <summary>
		/// Stores an int or long value as state under the shortcut's own name. Values of any other
		/// type are ignored.
		/// </summary>
		private void OnShortcutDelegateFlagsChanged(object sender, ShortcutEventArgs e)
		{
			if (e.Value is int intFlags)
			{
				ms_shortcuts.SetState(e.ShortcutName, intFlags);
			}
			else if (e.Value is long longFlags)
			{
				ms_shortcuts.SetState(e.ShortcutName, longFlags);
			}
		}

		/// <summary>
		/// Runs when any "&lt;option&gt;_delegate" list changes. It rebuilds the tcs transition
		/// flags only if the list's option is currently selected. Null, empty or non-string values
		/// are ignored.
		/// </summary>
		private void OnShortcutSwitcherDelegateChanged(object sender, FeedbackEventArgs e)
		{
			if (string.IsNullOrEmpty(e.ShortcutName) || !(e.Value is string delegateList) || string.IsNullOrEmpty(delegateList))
			{
				return;
			}
			List<string> ListOfTransDel = new List<string> { "background", "dsk1", "dsk2" };
			string[] entries = delegateList.Split('|').ToArray();
			int flags = 0;
			// The owning option is read from the first entry: "v1_background_take|v1_dsk1_take"
			// gives key v1.
			string key = entries[0].Split('_')[0];
			foreach (string entry in entries)
			{
				// Each entry adds the bit of the first underscore-separated word found among
				// background (1), dsk1 (2) and dsk2 (4). The example list above gives 1 + 2 = 3. A
				// word that repeats across entries is added again.
				string word = (from find in entry.Split('_')
					where ListOfTransDel.Any((string p) => find == p)
					select find).FirstOrDefault();
				int bit = ListOfTransDel.IndexOf(word);
				if (!string.IsNullOrEmpty(word) && bit != -1)
				{
					flags += (int)Math.Pow(2.0, bit);
				}
			}
			DelegateOption[] selectedOptions = base.SelectedOptions.ToArray();
			foreach (DelegateOption delegateOption in selectedOptions)
			{
				if (key.Equals(delegateOption.Prefix))
				{
					ms_shortcuts.SetState(Prefix + "_transition_delegate_flags", flags);
					// Replace swaps every occurrence of the key, turning the example into
					// "tcs_background_take|tcs_dsk1_take".
					ms_shortcuts.SetState(Prefix + "_transition_delegate", delegateList.Replace(key, Prefix));
				}
			}
		}

		/// <summary>
		/// Runs when tcs_delegate_flags changes. It converts the flag value to an option through
		/// its base-2 logarithm, for example 4 to index 2 ("v2"). Non-powers of two round down (6
		/// gives 2), and values of types other than int or long leave the index at -1.
		/// </summary>
		private void OnStateTcsTransDelegateChanged(object sender, FeedbackEventArgs e)
		{
			int optionIndex = -1;
			switch (e.Value)
			{
			case long longFlag:
				optionIndex = (int)Math.Log(longFlag, 2.0);
				break;
			default:
				if (!(e.Value is int intFlag))
				{
					break;
				}
				{
					optionIndex = (int)Math.Log(intFlag, 2.0);
					break;
				}
			}
			if (optionIndex == -1 || optionIndex < 0 || optionIndex >= TCSptions.Count())
			{
				return;
			}
			string option = TCSptions[optionIndex];
			// Delegating to audio starts master VU ticking on both tcs meter rows. It opens the
			// source selector popup only once all switcher presets are loaded, and marks audio as
			// delegated without touching the transition flags.
			if (option.Equals("audio"))
			{
				if (VUMeterToCntrlSurf != null)
				{
					VUMeterToCntrlSurf.StartVUTicking("master", "tcs_a_vu_meter", "tcs_b_vu_meter", 16, true);
				}
				if (Components.UI.Switcher.Switcher.bLoadedAllSwitcherPreset)
				{
					ms_shortcuts.TriggerShortcut("tcs_audio_source_selector_popup", true);
				}
				TcsAudioDelegate.IsAudioDelegated = true;
				return;
			}
			// Before presets are loaded, the virtual-inputs delegation index is recorded on
			// TcsMAMEBarViewModel.
			if (!Components.UI.Switcher.Switcher.bLoadedAllSwitcherPreset)
			{
				TcsMAMEBarViewModel.SetVirtualInputsDelFlag(optionIndex);
			}
			// Resets the audio delegate to its "master" bit, for example 4 if master is at index
			// 2. It sends -1 when TcsAudioDelegate.TCSptions is null, and 2^-1 casts to 0 when
			// "master" is absent.
			int? masterIndex = TcsAudioDelegate.TCSptions?.IndexOf("master");
			ms_shortcuts.TriggerShortcut("tcs_audio_delegate_flags", masterIndex.HasValue ? ((int)Math.Pow(2.0, masterIndex.Value)) : (-1));
			if (VUMeterToCntrlSurf != null)
			{
				VUMeterToCntrlSurf.StopCurrentVUTicking();
			}
			TcsAudioDelegate.IsAudioDelegated = false;
			// Unlike OnShortcutSwitcherDelegateChanged, this rebuilds the tcs transition flags
			// from the chosen option's stored list whether or not that option is selected. It uses
			// the same bit rules, and the option name is replaced by "tcs" in the mirrored list.
			string key = option + "_delegate";
			if (ms_shortcuts.GetState(key) is string delegateList)
			{
				List<string> ListOfTransDel = new List<string> { "background", "dsk1", "dsk2" };
				string[] entries = delegateList.Split('|').ToArray();
				int flags = 0;
				foreach (string entry in entries)
				{
					string word = (from find in entry.Split('_')
						where ListOfTransDel.Any((string p) => find == p)
						select find).FirstOrDefault();
					int bit = ListOfTransDel.IndexOf(word);
					if (!string.IsNullOrEmpty(word) && bit != -1)
					{
						flags += (int)Math.Pow(2.0, bit);
					}
				}
				ms_shortcuts.SetState(Prefix + "_transition_delegate_flags", flags);
				Trace.WriteLine(flags, "RECEIVED " + Prefix + "_transition_delegate_flags");
				ms_shortcuts.SetState(Prefix + "_transition_delegate", delegateList.Replace(option, Prefix));
			}
		}
	}
}
