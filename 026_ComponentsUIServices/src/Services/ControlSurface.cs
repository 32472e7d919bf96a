/*
 * Tracks the on/off state of control-surface modifier keys and mode flags. The constructor
 * subscribes to named shortcuts from Shortcuts.GetShortcuts(), and each handler passes the
 * shortcut's value as a string to SetModifierKey along with a fixed key name. SetModifierKey turns
 * the string into a bool, updates the matching instance property and, for some keys, the matching
 * static field, then raises ModifierKeyChanged. When Ctrl, Alt and Shift stop being held together,
 * it also calls HandleOledRequest on the shortcuts object.
 */
using Components.UI.Controls.Utilities;
using Components.UI.Services.Interfaces.Services;
using System;

namespace Components.UI.Services.Services
{
	using Components.UI.Shortcuts;

	public class LazyControlSurface: LazySingleton<ControlSurface>
	{
	}

	public class ControlSurface : IControlSurface
	{
		/// <summary>
		/// Static copies of some of the instance flags, written by SetModifierKey together with
		/// Ctrl, Shift, Alt, Macro, MacroJr, SelectInput and the four Tcs properties. Comp, Mem,
		/// DlgtStripe, the stripe effect flags and Keypad2Lock have no static copy.
		/// </summary>
		public static bool IsShift;
		public static bool IsCtrl;
		public static bool IsAlt;
		public static bool IsMacro;
		public static bool IsMacroJr;
		public static bool IsSelectInput;
		public static bool IsTcsStripe;
		public static bool IsTcsPreset;
		public static bool IsTcsReplay;
		public static bool IsTcsJoystickBtn;
		public bool Ctrl { get; private set; }

		public bool Shift { get; private set; }

		public bool Alt { get; private set; }

		public bool Macro { get; private set; }

		public bool MacroJr { get; private set; }

		/// <summary>
		/// Raised at the end of every SetModifierKey call with the key name and the parsed value,
		/// even when the value did not change or the key name matched no case.
		/// </summary>
		public event EventHandler<ModifierKeyChangedEventArgs> ModifierKeyChanged;

		public bool Comp { get; private set; }

		public bool Mem { get; private set; }

		public bool DlgtStripe { get; private set; }

		/// <summary>
		/// This property and the flags below it have public setters, so code outside this class can
		/// change them without raising ModifierKeyChanged.
		/// </summary>
		public bool Stripe1ShwFX { get; set; }

		public bool Stripe2ShwFX { get; set; }

		public bool Stripe3ShwFX { get; set; }

		public bool Stripe4ShwFX { get; set; }

		public bool Keypad2Lock { get; set; }

		public bool SelectInput { get; set; }

		public bool TcsStripe { get; set; }

		public bool TcsPreset { get; set; }

		public bool TcsReplay { get; set; }

		public bool TcsJoystickBtn { get; set; }

		/// <summary>
		/// Read-only alias for Keypad2Lock.
		/// </summary>
		public bool Lock => Keypad2Lock;

		/// <summary>
		/// Each shortcut name maps to the key string that SetModifierKey switches on; for example,
		/// cs_ptz_sel_changed updates SelectInput through select_input. A value that is not a
		/// string reaches SetModifierKey as null.
		/// </summary>
		public ControlSurface()
		{
			Shortcuts.GetShortcuts().AttachToShortcut("cs_ctrl_changed", (sender, e) => { SetModifierKey("ctrl", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_shift_changed", (sender, e) => { SetModifierKey("shift", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_alt_changed", (sender, e) => { SetModifierKey("alt", e.Value as string); });

			Shortcuts.GetShortcuts().AttachToShortcut("cs_macro_changed", (sender, e) => { SetModifierKey("macro", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_macro_changed_jr", (sender, e) => { SetModifierKey("macroJr", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_comp_changed", (sender, e) => { SetModifierKey("comp", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_mem_changed", (sender, e) => { SetModifierKey("mem", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_dlgt_stripe_changed", (sender, e) => { SetModifierKey("dlgt_stripe", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_strip1_show_effects", (sender, e) => { SetModifierKey("strip1_show_effects", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_strip2_show_effects", (sender, e) => { SetModifierKey("strip2_show_effects", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_strip3_show_effects", (sender, e) => { SetModifierKey("strip3_show_effects", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_strip4_show_effects", (sender, e) => { SetModifierKey("strip4_show_effects", e.Value as string); });

			Shortcuts.GetShortcuts().AttachToShortcut("cs_keypad2_lock_changed", (sender, e) => { SetModifierKey("geminikeypad2_lock", e.Value as string); });
			
			Shortcuts.GetShortcuts().AttachToShortcut("cs_ptz_sel_changed", (sender, e) => { SetModifierKey("select_input", e.Value as string); });


			Shortcuts.GetShortcuts().AttachToShortcut("cs_tcs_stripe_changed", (sender, e) => { SetModifierKey("tcs_stripe", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_tcs_preset_changed", (sender, e) => { SetModifierKey("tcs_preset", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_tcs_replay_changed", (sender, e) => { SetModifierKey("tcs_replay", e.Value as string); });
			Shortcuts.GetShortcuts().AttachToShortcut("cs_tcs_joystick_btn_changed", (sender, e) => { SetModifierKey("tcs_joystick_btn", e.Value as string); });
		}

		private void SetModifierKey(string modifierKey, string value)
		{
			// Only "true" or "false", in any letter case, are recognised. Null or any other text,
			// such as "1", leaves isMkeyOn null, and it is then treated as false below.
			bool? isMkeyOn = null;

			if (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) == true)
			{
				isMkeyOn = true;
			}
			else if (string.Equals(value, "false", StringComparison.OrdinalIgnoreCase) == true)
			{
				isMkeyOn = false;
			}

			var inputValue = isMkeyOn ?? false;

			// Whether Ctrl, Alt and Shift are all held is captured before the switch, so that a
			// release can be detected afterwards.
			var oldState = Ctrl && Alt && Shift;

			switch (modifierKey)
			{
				case "ctrl":
					// Each case writes only when the value differs, so repeating a value leaves
					// both the property and any static copy untouched.
					if (Ctrl != inputValue)
					{
						Ctrl = IsCtrl = inputValue;
					}
					break;

				case "shift":
					if (Shift != inputValue)
					{
						Shift = IsShift = inputValue;
					}
					break;

				case "alt":
					if (Alt != inputValue)
					{
						Alt = IsAlt = inputValue;
					}
					break;

				case "macro":
					if (Macro != inputValue)
					{
						Macro = IsMacro = inputValue;
					}
					break;

				case "macroJr":
					if (MacroJr != inputValue)
					{
						MacroJr = IsMacroJr = inputValue;
					}
					break;

				case "comp":
					if (Comp != inputValue)
					{
						Comp = inputValue;
					}
					break;

				case "mem":
					if (Mem != inputValue)
					{
						Mem = inputValue;
					}
					break;

				case "dlgt_stripe":
					if (DlgtStripe != inputValue)
					{
						DlgtStripe = inputValue;
					}
					break;

				case "strip1_show_effects":
					if (Stripe1ShwFX != inputValue)
					{
						Stripe1ShwFX = inputValue;
					}
					break;

				case "strip2_show_effects":
					if (Stripe2ShwFX != inputValue)
					{
						Stripe2ShwFX = inputValue;
					}
					break;

				case "strip3_show_effects":
					if (Stripe3ShwFX != inputValue)
					{
						Stripe3ShwFX = inputValue;
					}
					break;

				case "strip4_show_effects":
					if (Stripe4ShwFX != inputValue)
					{
						Stripe4ShwFX = inputValue;
					}
					break;

				case "geminikeypad2_lock":
					if (Keypad2Lock != inputValue)
					{
						Keypad2Lock = inputValue;
					}
					break;

				case "select_input":
					if (SelectInput != inputValue)
					{
                        SelectInput = IsSelectInput = inputValue;
					}
					break;

				case "tcs_stripe":
					if (TcsStripe != inputValue) {
                        TcsStripe = IsTcsStripe = inputValue;
					}
					break;

				case "tcs_preset":
					if (TcsPreset != inputValue) {
                        TcsPreset = IsTcsPreset = inputValue;
					}
					break;

				case "tcs_replay":
					if (TcsReplay != inputValue) {
                        TcsReplay = IsTcsReplay = inputValue;
					}
					break;

				case "tcs_joystick_btn":
					if (TcsJoystickBtn != inputValue) {
                        TcsJoystickBtn = IsTcsJoystickBtn = inputValue;
					}
					break;
			}

			var newState = Ctrl && Alt && Shift;

			// Fires only on the transition out of the three-key combination. With Ctrl, Alt and
			// Shift all true, a "false" for shift gives oldState true and newState false, so
			// HandleOledRequest runs. Pressing the third key, or releasing a second one, does not
			// run it.
			if (oldState == true && newState == false)
			{
				Shortcuts.GetShortcuts().HandleOledRequest();
			}

			ModifierKeyChanged?.Invoke(this, new ModifierKeyChangedEventArgs(modifierKey, inputValue));
		}
	}
}
