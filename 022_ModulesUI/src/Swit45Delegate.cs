/*
 * Fans shortcuts fired on one switcher prefix out to each selected switcher option (main and v1 to
 * v8), and mirrors state from the first selected option back onto that prefix. The constructor
 * subscribes to per-option row, delegate and ftb_blink states and to the overlay select child
 * states, and each change reruns SendStates. SendStates copies the first selected option's
 * delegate mode into the Prefix_transition_delegate states, publishes the selection bitmask and
 * prefix list, and copies one matching overlay selection into the Prefix toprow states.
 * DelegateShortcut works the other way: it renames incoming Prefix shortcuts through the parallel
 * Suffixes and SwitcherSuffixes tables and retriggers them per selected option, and it passes
 * T-bar values to unselected transition delegates. Blink state is forwarded through a throttling
 * dispatcher.
 */
using Components.UI.Shortcuts;
using FrameWork.Win32Utilities;
using System.Collections.Generic;
using System;
using System.Linq;
using Components.UI.Controls.Utilities;
using System.Windows.Threading;

namespace Modules.UI
{
    public class Swit45Delegate : Components.UI.Shortcuts.Delegate
    {
        /// <summary>
        /// Both defaults are replaced by the constructor arguments; Prefix is the stem from which
        /// every client-side shortcut name here is built.
        /// </summary>
        private readonly string Prefix = "swit45";
        private readonly string delegateName = "swit45_delegate";
        /// <summary>
        /// Placeholder token carried by SwitcherSuffixes[0]; DelegateShortcut replaces it with
        /// dsk1_select or dsk2_select depending on which overlays the transition delegate mode
        /// names.
        /// </summary>
        private static readonly string overlaySelectSuffix = "%overlay_select%";

        /// <summary>
        /// Parallel to SwitcherSuffixes: entry i here is renamed to entry i there, so both arrays
        /// must keep the same length (21) and order. Order also matters for matching, since
        /// DelegateShortcut takes the first suffix found and "_transition_delegate_flags" must come
        /// before "_transition_delegate". Entry 0 is the toprow target that SendStates writes.
        /// </summary>
        private static readonly string[] Suffixes = new string[]
        {
            "_toprow", "_a_row", "_b_row",                                                          //group1
            "_take", "_auto",                                                                       //group2
            "_background_take", "_dsk1_take", "_dsk2_take", "_ftb_take",                            //group3
            "_background_auto", "_dsk1_auto", "_dsk2_auto", "_ftb_auto", "_reversed_auto",         //group4
            "_transition_delegate_flags", "_transition_delegate",                                   //group5
            "_switch_transition", "_adjust_speed", "_toggle_reverse", "_speed_next_preset", "_value",    //group6
        };

        /// <summary>
        /// Switcher-side forms of Suffixes, for example "_toprow" becomes "_%overlay_select%" and
        /// "_transition_delegate" becomes "_delegate".
        /// </summary>
        private static readonly string[] SwitcherSuffixes = new string[]
        {
            $"_{overlaySelectSuffix}", "_a_row", "_b_row",                                          //group1
            "_take", "_auto",                                                                       //group2
            "_background_take", "_dsk1_take", "_dsk2_take", "_ftb_take",                            //group3
            "_background_auto", "_dsk1_auto", "_dsk2_auto", "_ftb_auto", "_reversed_auto",         //group4
            "_delegate_flags", "_delegate",                                                         //group5
            "_switch_transition", "_adjust_speed", "_toggle_reverse", "_speed_next_preset", "_value",     //group6
        };

        /// <summary>
        /// Yields 21 suffixes times two plus the two overlay names, 44 in all, for example
        /// swit45_take and swit45_take_named_input.
        /// </summary>
        public override string[] ClientShortcuts
        {
            get
            {
                List<string> shortcuts = new List<string>();
                foreach (string suffix in Suffixes)
                {
                    shortcuts.Add(Prefix + suffix);
                    shortcuts.Add(Prefix + suffix + "_named_input");
                }
                shortcuts.Add($"{Prefix}_overlay_take");
                shortcuts.Add($"{Prefix}_overlay_auto");
                return shortcuts.ToArray();
            }
        }
        public override string[] Options => Swit45Options;

        /// <summary>
        /// Each of these nine prefixes gets row, delegate and ftb_blink subscriptions in the
        /// constructor, and each is also the first segment of the ChildStates names.
        /// </summary>
        private static readonly string[] Swit45Options = new string[] { "main", "v1", "v2", "v3", "v4", "v5", "v6", "v7", "v8" };

        /// <summary>
        /// When this is null, DelegateShortcut skips T-bar forwarding entirely, including for the
        /// entries of TransitionDelegatesOnMes.
        /// </summary>
        private TransitionDelegate _TransitionDelegateOnMain;
        public TransitionDelegate TransitionDelegateOnMain
        {
            get => _TransitionDelegateOnMain;
            set => _TransitionDelegateOnMain = value;
        }

        /// <summary>
        /// On each Prefix_value shortcut, only entries whose Prefix is not among the selected
        /// option prefixes are told of the new T-bar value.
        /// </summary>
        private List<TransitionDelegate> _TransitionDelegatesOnMes = new List<TransitionDelegate>();
        public List<TransitionDelegate> TransitionDelegatesOnMes
        {
            get => _TransitionDelegatesOnMes;
            set => _TransitionDelegatesOnMes = value;
        }

        private static readonly string[] OverlayPrefixes = new string[] { "dsk1", "dsk2" };
        /// <summary>
        /// The 19 names sit in every third slot (indices 0, 3, up to 54) with nulls between, and
        /// the constructor and SendStates skip the null slots. The first underscore segment of each
        /// name is an option prefix, which SendStates compares with the first selected option.
        /// </summary>
        private static readonly string[] ChildStates = new string[]
        {
            "main_dsk1_select_named_input", null, null,
            "main_dsk2_select_named_input", null, null,
            "main_fx_select_named_input", null, null,
            "v1_dsk1_select_named_input", null, null,
            "v1_dsk2_select_named_input", null, null,
            "v2_dsk1_select_named_input", null, null,
            "v2_dsk2_select_named_input", null, null,
            "v3_dsk1_select_named_input", null, null,
            "v3_dsk2_select_named_input", null, null,
            "v4_dsk1_select_named_input", null, null,
            "v4_dsk2_select_named_input", null, null,
            "v5_dsk1_select_named_input", null, null,
            "v5_dsk2_select_named_input", null, null,
            "v6_dsk1_select_named_input", null, null,
            "v6_dsk2_select_named_input", null, null,
            "v7_dsk1_select_named_input", null, null,
            "v7_dsk2_select_named_input", null, null,
            "v8_dsk1_select_named_input", null, null,
            "v8_dsk2_select_named_input"
        };

        private DebounceDispatcher FTBBLinkThrottle = new DebounceDispatcher();

        /// <summary>
        /// Subscriptions are attached before Init runs; every subscribed state leads to SendStates
        /// except ftb_blink, which goes to OnFTBBlinkStateChanged.
        /// </summary>
        public Swit45Delegate(string delegatePrefix, string delegateShortcut)
            : base(delegatePrefix, delegateShortcut)
        {
            Prefix = delegatePrefix;
            delegateName = delegateShortcut;

            foreach (string option in Swit45Options)
            {
                ms_shortcuts.AttachToStateChange($"{option}_a_row", OnStateChange);
                ms_shortcuts.AttachToStateChange($"{option}_b_row", OnStateChange);
                ms_shortcuts.AttachToStateChange($"{option}_delegate", OnStateChange);
                ms_shortcuts.AttachToStateChange($"{option}_ftb_blink", OnFTBBlinkStateChanged);
            }
            foreach (string child in ChildStates)
                if (child != null)
                    ms_shortcuts.AttachToStateChange(child, OnStateChange);
            Init();
        }

        protected virtual void OnStateChange(object sender, FeedbackEventArgs e) => SendStates();

        protected override void SendStates()
        {
            string activeShortcut = ms_shortcuts.GetState(delegateName) as string;
            // Copies the mode of the first selected option, for example v2 selected sets
            // Prefix_transition_delegate from v2_delegate; with nothing selected the previous
            // values stay.
            if (SelectedOptions.Count() > 0)
            {
                ms_shortcuts.SetState($"{Prefix}_transition_delegate", ms_shortcuts.GetState($"{SelectedOptions.First().Prefix}_delegate"));
                ms_shortcuts.SetState($"{Prefix}_transition_delegate_flags", ms_shortcuts.GetState($"{SelectedOptions.First().Prefix}_delegate_flags"));
            }
            // Without a known mode the method returns before the disabled handling and before
            // base.SendStates.
            if (ms_shortcuts.GetState($"{Prefix}_transition_delegate") == null) return;
            // A disabled delegate publishes an empty selection: flags 0 and the name "none".
            if (Disabled)
            {
                ms_shortcuts.SetState(m_delegateFlaggedSelectShortcut, 0);
                ms_shortcuts.SetState(m_delegateShortcut, "none");
                return;
            }

            // Bit i is set for option i, so options 0 and 2 selected give 1 + 4 = 5; the selected
            // prefixes are joined with "|" for the delegate shortcut.
            int selectionFlags = 0;
            for (int i = 0; i < m_optionList.Count(); ++i)
                if (m_optionList[i].IsSelected)
                    selectionFlags += (int)Math.Pow(2, i);
            ms_shortcuts.SetState(m_delegateFlaggedSelectShortcut, selectionFlags, "Delegate", broadcast: false);
            ms_shortcuts.SetState(m_delegateShortcut, string.Join("|", SelectedPrefixes.ToArray()), "Delegate", broadcast: false);
            if (SelectedOptions.Count() > 0)
            {
                // Holds the target bits already written, so only one child state fills each
                // target.
                int delegateOptions = 0;
                for (int i = 0; i < ChildStates.Count(); i++)
                {
                    string childState = ChildStates[i];
                    if (!string.IsNullOrEmpty(childState))
                    {
                        // Every non-null child sits at a multiple of 3, so index is 0, shiftValue
                        // is 2 and the target is Prefix plus Suffixes[0], "_toprow". Once one
                        // child is enabled, bit 2 is set and the remaining children are passed
                        // over.
                        int index = i % 3;
                        int shiftValue = (int)Math.Pow(2d, (index + 1));
                        if ((delegateOptions & shiftValue) == 0)
                        {
                            bool enabled = false;
                            DelegateOption opt = SelectedOptions.First();
                            string values = ms_shortcuts.GetState($"{Prefix}_transition_delegate") as string;
                            // These are substring tests on the copied mode string, and a null mode
                            // gives false for all three.
                            bool switcher_background = values != null && values.Contains("background");
                            bool switcher_dsk1 = values != null && values.Contains("dsk1");
                            bool switcher_dsk2 = values != null && values.Contains("dsk2");
                            bool dsklinkstate = childState.Contains("a_row") || childState.Contains("b_row");
                            string childLogicalName = childState.Split('_')[0];
                            // Covers both overlays: the child's dsk type must appear in the mode
                            // and the child must belong to the first selected option; for example
                            // option v3 with a mode containing dsk2 links
                            // v3_dsk2_select_named_input.
                            bool dsk1_link = ((childState.Contains("dsk1") && switcher_dsk1 ||
                                             childState.Contains("dsk2") && switcher_dsk2) ||
                                            dsklinkstate) && opt.Prefix.Equals(childLogicalName);
                            // main_fx links only when the mode names none of background, dsk1 or
                            // dsk2, whichever option is selected.
                            bool mainfx_link = childState.Equals("main_fx_select_named_input")
                                                       && !switcher_background
                                                       && !switcher_dsk1 && !switcher_dsk2;
                            if (dsk1_link || mainfx_link) enabled = true;
                            if (enabled)
                            {
                                // The bit is set before the value check, so a child with a null
                                // value still blocks later children from the target.
                                delegateOptions += shiftValue;

                                FeedbackEventArgs dest = new FeedbackEventArgs();
                                dest.Value = ms_shortcuts.GetState(childState);
                                if (dest.Value != null)
                                {
                                    dest.ShortcutName = $"{Prefix}{Suffixes[index]}_named_input";
                                    dest.SenderName = "Delegate.SendStates";
                                    ms_shortcuts.SetState(dest.ShortcutName, dest.Value, dest.SenderName, broadcast: false);
                                    if (dsk1_link)
                                    {
                                        // For overlay links it also copies the state without
                                        // "_named_input", for example v3_dsk2_select into
                                        // Prefix_toprow; main_fx copies only the named input.
                                        dest.Value = ms_shortcuts.GetState(childState.Replace("_named_input", string.Empty));
                                        if (dest.Value != null)
                                        {
                                            dest.ShortcutName = $"{Prefix}{Suffixes[index]}";
                                            dest.SenderName = "Delegate.SendStates";
                                            ms_shortcuts.SetState(dest.ShortcutName, dest.Value, dest.SenderName, broadcast: false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Base processing runs only after the Prefix mirror states have been written.
            base.SendStates();
        }

        private void OnFTBBlinkStateChanged(object sender, FeedbackEventArgs e)
        {
            // Reacts only to the ftb_blink of a selected option, and ignores values that are not
            // bool.
            foreach (DelegateOption opt in SelectedOptions)
            {
                if (e.ShortcutName.Equals(opt.Prefix + "_ftb_blink"))
                {
                    bool blink;
                    object tmpValue = e.Value;
                    if (tmpValue is bool)
                    {
                        blink = (bool)tmpValue;
                        SendBlinkStates(blink);
                    }
                }
            }
        }

        protected void SendBlinkStates(bool IsBlink)
        {
            //throttle ftb_blink state updates
            FTBBLinkThrottle.Throttle(555, (parm) =>
            {
                ms_shortcuts.SetState($"{Prefix}_ftb_blink", IsBlink);
            });
        }

        protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            if (TransitionDelegateOnMain != null)
            {
                if (String.Equals(e.ShortcutName, Prefix + $"_value", StringComparison.OrdinalIgnoreCase))
                {
                    // The value stays MinValue for types other than double or string, and a failed
                    // string parse leaves 0 through TryParse.
                    double newTbarValue = double.MinValue;
                    if (e.Value.GetType() == typeof(System.Double))
                    {
                        newTbarValue = (double)e.Value;
                    }
                    else if (e.Value.GetType() == typeof(System.String))
                    {
                        double.TryParse((string)e.Value, out newTbarValue);
                    }
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"tbar: {newTbarValue}", "TBAR");

                    // Only unselected delegates get ProcessTbarChangedWithoutMe here; selected
                    // options receive the value through the retriggered Prefix_value below, for
                    // example swit45_value becomes v1_value.
                    foreach (TransitionDelegate transdelegate in _TransitionDelegatesOnMes)
                    {
                        if (!SelectedOptions.Select(opt => opt.Prefix).Contains(transdelegate.Prefix))
                            transdelegate.ProcessTbarChangedWithoutMe(newTbarValue, false);
                    }

                    if (!SelectedOptions.Select(opt => opt.Prefix).Contains(TransitionDelegateOnMain.Prefix))
                        TransitionDelegateOnMain.ProcessTbarChangedWithoutMe(newTbarValue, false);
                }
            }

            // Matching on Prefix plus suffix keeps swit45_background_take from matching "_take".
            for (int i = 0; i < Suffixes.Count(); i++)
            {
                if (e.ShortcutName.Contains($"{Prefix}{Suffixes[i]}"))
                {
                    foreach (DelegateOption opt in SelectedOptions)
                    {
                        // For example swit45_transition_delegate_flags with option v2 becomes
                        // v2_transition_delegate_flags and then v2_delegate_flags. A trailing
                        // _named_input survives, so swit45_take_named_input becomes
                        // v2_take_named_input.
                        string newShortcut = e.ShortcutName.ReplaceFirst(Prefix, opt.Prefix);
                        newShortcut = newShortcut.Replace(Suffixes[i], SwitcherSuffixes[i]);

                        // Toprow names land here, for example swit45_toprow_named_input becomes
                        // main_%overlay_select%_named_input and then main_dsk1_select_named_input
                        // when the mode contains dsk1. Both overlays fire if the mode names both,
                        // and none fire if it names neither.
                        if (newShortcut.Contains(overlaySelectSuffix))
                        {
                            string switcherMode = ms_shortcuts.GetState($"{Prefix}_transition_delegate") as string;
                            foreach (string suffix in OverlayPrefixes)
                            {
                                if (switcherMode != null && switcherMode.Contains(suffix))
                                {
                                    string dskShortcut = newShortcut.Replace(overlaySelectSuffix, suffix + "_select");
                                    var dskEvent = e.Clone();
                                    dskEvent.ShortcutName = dskShortcut;
                                    // The clone marks the retriggered event as created by a
                                    // delegate; the original event is left unchanged.
                                    dskEvent.CreatedByDelegate = true;
                                    ms_shortcuts.TriggerShortcut(dskShortcut, dskEvent, ShortcutProcessing.Special);
                                }
                            }
                        }
                        else
                        {
                            var newEvent = e.Clone();
                            newEvent.ShortcutName = newShortcut;
                            newEvent.CreatedByDelegate = true;
                            ms_shortcuts.TriggerShortcut(newShortcut, newEvent, ShortcutProcessing.Special);
                        }
                    }
                    // Only the first suffix found is used, so "_transition_delegate_flags" is not
                    // sent again as a "_transition_delegate" name.
                    break;
                }
                else if (e.ShortcutName.Contains($"_overlay_take") || e.ShortcutName.Contains($"_overlay_auto"))
                {
                    foreach (DelegateOption opt in SelectedOptions)
                    {
                        string newShortcut = e.ShortcutName.ReplaceFirst(m_delegatePrefix, opt.Prefix);
                        var newEvent = e.Clone();
                        newEvent.ShortcutName = newShortcut;
                        newEvent.CreatedByDelegate = true;
                        ms_shortcuts.TriggerShortcut(newShortcut, newEvent, ShortcutProcessing.Special);
                    }
                    // No suffix matches an overlay take or auto, so it is sent once, not once
                    // per suffix.
                    break;
                }
            }
        }
    }
}
