/*
 * Drives one set of "main_mes" transition shortcuts that a rotary switches between two targets:
 * option 0 "main" and option 1 "virtualinputs". OnSelectionChanged publishes which target is
 * active, copies that target's flags into the shared select-flags state and syncs the
 * virtual-inputs flags. DelegateShortcut rewrites incoming main_mes shortcuts to the active
 * target's names. It also spreads T-bar values to the TransitionDelegate objects held in
 * TransitionDelegateOnMain and TransitionDelegatesOnMes. Overlay shortcuts are fanned out to the
 * selected options before the base class handles the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Delegate = Components.UI.Shortcuts.Delegate;

namespace Modules.UI
{
    public class MainTransitionDelegate : Delegate
    {
        public MainTransitionDelegate()
            : base(Prefix, ShortcutSelect, true)
        {
            // Instance is set before Init, and each new construction replaces it with the newest
            // object.
            Instance = this;
            Init();

            // Mirrors main_delegate_flags into the select-flags state only while the rotary is on
            // "main". In position 1, OnSelectionChanged copies virtualinputs_select_delegate_flags
            // instead.
            Shortcuts.GetShortcuts().AttachToStateChange("main_delegate_flags", (sender, e) =>
            {
                if (RotaryIndex != 0)
                    return;
                Shortcuts.GetShortcuts().SetState("main_mes_select_delegate_flags", e.Value);
            });
        }

        public static readonly string ShortcutSelect = "main_mes_delegate";

        public static readonly string Prefix = "main_mes";

        public static MainTransitionDelegate Instance { get; private set; }

        /// <summary>
        /// The array order defines the rotary index, "main" as 0 and "virtualinputs" as 1, which
        /// every RotaryIndex test in this class assumes.
        /// </summary>
        public override string[] Options
        {
            get
            {
                return new[] { "main", "virtualinputs" };
            }
        }

        public override string[] ClientShortcuts
        {
            get
            {
                return new[] { "main_mes_select_delegate_flags",
                               "main_mes_value", 
                               "main_mes_take", 
                               "main_mes_auto", 
                               "main_mes_reversed_auto", 
                               "main_mes_dsk1_take", 
                               "main_mes_dsk1_auto", 
                               "main_mes_dsk2_take", 
                               "main_mes_dsk2_auto", 
                               "main_mes_dsk3_take", 
                               "main_mes_dsk3_auto", 
                               "main_mes_dsk4_take", 
                               "main_mes_dsk4_auto", 
                               "main_mes_ftb_auto",
                               "main_mes_select_fade", 
                               "main_mes_select_saved_nonfade_transition", 
                               "main_mes_switch_transition", 
                               "main_mes_adjust_speed", 
                               "main_mes_speed_next_preset", 
                               "main_mes_toggle_reverse", 
                               "main_mes_toggle_autoreverse", 
                               "main_mes_a_switch_color_group", 
                               "main_mes_b_switch_color_group",
                               "copy_main_mes_to_previz",
                               "copy_previz_to_main_mes",
                               "main_mes_delegate_overlays",
                               "main_mes_set_rotary_manually"};
            }
        }

        /// <summary>
        /// Null until assigned from outside. While it is null, main_mes_value is not handled here
        /// and goes straight to the base class.
        /// </summary>
        private TransitionDelegate _TransitionDelegateOnMain = null;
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

        
        private List<TransitionDelegate> _TransitionDelegatesOnMes = new List<TransitionDelegate>();
        public List<TransitionDelegate> TransitionDelegatesOnMes
        {
            get { return _TransitionDelegatesOnMes; }
            set { _TransitionDelegatesOnMes = value; }
        }

        protected override void OnSelectionChanged(IEnumerable<DelegateOption> oldSelection, IEnumerable<DelegateOption> newSelection)
        {
            Shortcuts sc = Shortcuts.GetShortcuts();

            // The flags value is a single bit for the rotary index: index 0 gives 2^0 = 1 and
            // index 1 gives 2^1 = 2.
            sc.SetState("main_mes_delegate", RotaryIndex == 0 ? "main" : "virtualinputs");
            sc.SetState("main_mes_delegate_flags", (int)Math.Pow(2, RotaryIndex));
            object selectedFlags = sc.GetState(RotaryIndex == 0 ? "main_delegate_flags" : "virtualinputs_select_delegate_flags");
            sc.SetState("main_mes_select_delegate_flags", selectedFlags);


            // When virtualinputs_delegate holds no string state, the virtual-input sync below is
            // skipped entirely.
            string selectedView = Delegate.ms_shortcuts.GetState("virtualinputs_delegate") as string;

            if (selectedView != null)
            {
                int mainOption = 0;
                int virtualInputOption = -1;
                // In position 1, a view of "main" maps to option "v1"; any other view maps to the
                // option of the same name. IndexOf returns -1 when the name is absent, which skips
                // the flag update.
                if (RotaryIndex == 1)
                {
                    if (selectedView.Equals("main"))
                    {
                        virtualInputOption = VirtualInputsDelegate.VirtualInputsOptions.ToList().IndexOf("v1");
                    }
                    else
                    {
                        virtualInputOption = VirtualInputsDelegate.VirtualInputsOptions.ToList().IndexOf(selectedView);
                    }
                }
                else
                {
                    // Back on "main", follow_preview is triggered only once
                    // Switcher.bLoadedAllSwitcherPresetSpecial is set.
                    if (Switcher.bLoadedAllSwitcherPresetSpecial)
                    {
                        sc.TriggerShortcut("follow_preview", true);
                    }
                }
                
                if(mainOption == 0 && virtualInputOption != -1)
                {
                    object virtualInputsMode = Delegate.ms_shortcuts.GetState("virtualinputs_delegate_flags");
                    // The flags are re-sent only when the stored state is a long. The new value is
                    // a single bit, so option 2 gives 2^2 = 4.
                    if(virtualInputsMode is long)
                    {
                        long v = (long)Math.Pow(2, virtualInputOption);
                        sc.TriggerShortcut("virtualinputs_delegate_flags", v);
                    }
                }
            }
            

            base.OnSelectionChanged(oldSelection, newSelection);
        }

        protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            
            // A manual rotary change needs an int value, a rotary delegate and a different index.
            // The event still passes through the checks below and reaches the base handler.
            if (e.ShortcutName.Equals("main_mes_set_rotary_manually"))
            {
                if (e.Value is int)
                {
                    int index = (int)e.Value;
                    if (IsRotary && index != RotaryIndex)
                    {
                        this.RotaryIndex = index;
                        this.SelectDelegate(index);
                    }
                }
            }
            
            bool isMainDelegateSelected = false;
            // Option prefixes are compared without regard to case, so "Main" also counts as the
            // main option being selected.
            foreach (var selectedOption in SelectedOptions)
            {
                if (string.Equals("main", selectedOption.Prefix, StringComparison.OrdinalIgnoreCase))
                {
                    isMainDelegateSelected = true;
                    break;
                }
            }

            if (string.Compare(e.ShortcutName, "main_mes_select_delegate_flags", true) == 0)
            {
                // The select-flags shortcut is renamed to the active target's flags shortcut and
                // re-triggered with Handle. The early return keeps it from reaching the base
                // handler.
                e.ShortcutName = RotaryIndex == 0 ? "main_delegate_flags" : "virtualinputs_select_delegate_flags";
                Shortcuts.GetShortcuts().TriggerShortcut(e.ShortcutName, e, ShortcutProcessing.Handle, e.IsLogged);
                return;
            }
            else if (e.ShortcutName.Equals("copy_main_mes_to_previz"))
            {
                // The copy shortcuts are renamed on e itself and re-triggered with logging forced
                // on. e then carries the new name into base.DelegateShortcut at the end.
                e.ShortcutName = RotaryIndex == 0 ? "copy_main_to_previz" : "copy_me_to_previz";
                Shortcuts.GetShortcuts().TriggerShortcut(e.ShortcutName, e, ShortcutProcessing.Handle, true);
            }
            else if (e.ShortcutName.Equals("copy_previz_to_main_mes"))
            {
                e.ShortcutName = RotaryIndex == 0 ? "copy_previz_to_main" : "copy_previz_to_me";
                Shortcuts.GetShortcuts().TriggerShortcut(e.ShortcutName, e, ShortcutProcessing.Handle, true);
            }
            else if (TransitionDelegateOnMain != null && string.Equals(e.ShortcutName, "main_mes_value", StringComparison.OrdinalIgnoreCase))
            {
                // double.MinValue remains only when the value is neither a double nor a string. A
                // string that fails to parse yields 0, because TryParse sets its out value to 0.
                double value = double.MinValue;
                if (e.Value.GetType() == typeof(double))
                {
                    value = (double)e.Value;
                }
                else if (e.Value.GetType() == typeof(string))
                {
                    double.TryParse((String)e.Value, out value);
                }

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("tbar: " + value.ToString(), "TBAR");

                // A "flex" sender moves the main transition and every ME transition with the flag
                // true. Otherwise, if main is selected only the ME transitions move, and if it is
                // not only the main transition moves, both with false.
                if (string.Equals(e.SenderName, "flex", StringComparison.OrdinalIgnoreCase))
                {
                    TransitionDelegateOnMain.ProcessTbarChangedWithoutMe(value, true);
                    foreach (TransitionDelegate td in _TransitionDelegatesOnMes)
                    {
                        td.ProcessTbarChangedWithoutMe(value, true);
                    }
                }
                else if (isMainDelegateSelected)
                {
                    foreach (TransitionDelegate td in _TransitionDelegatesOnMes)
                    {
                        td.ProcessTbarChangedWithoutMe(value, false);
                    }
                }
                else
                {
                    TransitionDelegateOnMain.ProcessTbarChangedWithoutMe(value, false);
                }
            }
            else if (e.ShortcutName.EndsWith("_delegate_overlays"))
            {
                foreach (var selectedOption in SelectedOptions)
                {
                    // Each selected option gets its own clone with the delegate prefix swapped for
                    // the option prefix. For example, "main_mes_delegate_overlays" becomes
                    // "main_delegate_overlays" for option "main".
                    string replacedShortcut = e.ShortcutName.ReplaceFirst(m_delegatePrefix, selectedOption.Prefix);
                    ShortcutEventArgs newArgs = e.Clone();
                    newArgs.ShortcutName = replacedShortcut;
                    newArgs.CreatedByDelegate = true;
                    e.Delegated = true;
                    Delegate.ms_shortcuts.TriggerShortcut(replacedShortcut, newArgs, ShortcutProcessing.Handle, e.IsLogged);
                }
            }

            base.DelegateShortcut(sender, e);
        }
    }
}
