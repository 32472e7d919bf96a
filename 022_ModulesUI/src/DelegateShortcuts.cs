/*
 * Defines two shortcut delegates that fan one row-toggle shortcut out to a set of per-row option
 * shortcuts and mirror their states back. A triggered delegate shortcut is rewritten once for each
 * selected option and re-triggered between switcher begin/finish notifications. State changes on
 * option shortcuts flow back through DelegateState, which updates the delegate-level shortcut.
 * SendStates publishes the selection as a bit mask and a '|'-joined prefix list. The Gemini
 * variant splits rows into AC and BD halves, selects options by row-group flags and persists those
 * flags in the session on exit.
 */
namespace Modules.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using Components.UI.Config;
    using Components.UI.Shortcuts;

    /// <summary>
    /// Delegate whose options are copies of its prefix with the row name swapped, and whose client
    /// shortcuts are the row, named-input and color-group shortcuts under that prefix.
    /// </summary>
    public sealed class RowToggleDelegate : Components.UI.Shortcuts.Delegate
    {
        private string m_Prefix;
        private string[] m_Options;
        private string m_RowName;
        /// <summary>
        /// True when the prefix starts with "strip"; option shortcut names then lose their leading
        /// underscore-separated segment before states are read.
        /// </summary>
        private bool m_IsGemini;
        public string Prefix
        {
            get { return m_Prefix; }
        }
        /// <summary>
        /// Replace swaps every occurrence of the row name, so prefix "p1_a" with row name "a" and
        /// options {"a","b"} yields {"p1_a","p1_b"}.
        /// </summary>
        public string[] RowToggleOptions
        {
            get
            {
                List<string> options = new List<string>();
                foreach(var option in m_Options)
                {
                    options.Add(Prefix.Replace(m_RowName, option));
                }

                return options.ToArray();
            }
        }

        public string[] RowToggleShortcuts
        {
            get
            {
                return new string[]
                {
                    Prefix + "_row",
                    Prefix + "_row_named_input",
                    Prefix + "_select_color_group"
                };
            }
        }


        public RowToggleDelegate(string prefix, string[] options, string rowName) :base(prefix, prefix + "_delegate")
        {
            m_Prefix = prefix;
            m_Options = options;
            m_RowName = rowName;
            m_IsGemini = m_Prefix.StartsWith("strip");
            Init();
        }

        /// <summary>
        /// Publishes the selection and pushes the first selected option's current states through
        /// DelegateState, so the delegate-level shortcuts show them right away.
        /// </summary>
        protected override void SendStates()
        {
            // A disabled delegate reports an empty mask and the literal selection "none" instead
            // of real values.
            if (Disabled)
            {
                ms_shortcuts.SetState(m_delegateFlaggedSelectShortcut, 0);

                ms_shortcuts.SetState(m_delegateShortcut, "none");
                
                return;
            }

            // Bit i stands for option i: with options 0 and 2 selected the mask is 1 + 4 = 5.
            var flags = 0L;
            for (int i = 0; i < m_optionList.Count; i++)
            {
                if (m_optionList[i].IsSelected)
                {
                    flags += (long)Math.Pow(2, i);
                }
            }

            //invalid flags, means we are in the initialization process
            if (flags == long.MinValue || flags == long.MaxValue)
                return;


            ms_shortcuts.SetState(m_delegateFlaggedSelectShortcut, flags, "Delegate", true);

            ms_shortcuts.SetState(m_delegateShortcut, string.Join("|", SelectedPrefixes.ToArray()), "Delegate", true);



            // only need to feedback if we have selected options
            if (SelectedOptions.Count() > 0)
            {
                foreach (string clientShortcut in ClientShortcuts)
                {
                    // need prefix of first item
                    string shortcutName = clientShortcut.ReplaceFirst(m_delegatePrefix, SelectedOptions.First().Prefix);
                    string gemphiLocalShortcutName = null;

                    if (m_IsGemini)
                    {
                        string profile = shortcutName.Split('_').FirstOrDefault();
                        gemphiLocalShortcutName = shortcutName.ReplaceFirst(profile + "_", "");
                    }

                    FeedbackEventArgs feedback = new FeedbackEventArgs
                    {
                        Value = ms_shortcuts.GetState(gemphiLocalShortcutName??shortcutName)
                    };

                    // Only non-null states are fed back, so a missing option state leaves the
                    // delegate shortcut unchanged.
                    if (feedback.Value != null)
                    {
                        feedback.ShortcutName = shortcutName;
                        feedback.SenderName = "Delegate.SendStates";

                        DelegateState(this, feedback);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the delegate-level name from an option shortcut, then sets it to the shared
        /// state of all selected options, or to a neutral value when they differ.
        /// </summary>
        protected override void DelegateState(object sender, FeedbackEventArgs e)
        {
            // if there are no selected options, just ignore the data
            if (DisableDelegateState || SelectedOptions.Count() <= 0)
                return;

            string client = e.ShortcutName;
            // When several selected prefixes match, the last one wins.
            foreach (DelegateOption option in SelectedOptions)
            {
                if (e.ShortcutName.StartsWith(option.Prefix))
                    client = e.ShortcutName.ReplaceFirst(option.Prefix, m_delegatePrefix);
            }

            // no matches
            // just return
            if (client == e.ShortcutName)
                return;

            bool passed = true;
            object first = null;
            string gemphiLocalShortcutName = null;
            // first just see if all the selected options are equal
            foreach (DelegateOption option in SelectedOptions)
            {
                string shortcutName = client.ReplaceFirst(m_delegatePrefix, option.Prefix);

                if (m_IsGemini)
                {
                    string profile = shortcutName.Split('_').FirstOrDefault();
                    gemphiLocalShortcutName = shortcutName.ReplaceFirst(profile + "_", "");
                }

                // A null state leaves first unset, so the next option's state becomes the
                // reference.
                if (first == null)
                {
                    // get state of first
                    first = ms_shortcuts.GetState(gemphiLocalShortcutName ?? shortcutName);
                    continue;
                }

                var current = ms_shortcuts.GetState(gemphiLocalShortcutName ?? shortcutName);

                // must be same type
                if (!first.Equals(current))
                {
                    passed = false;
                    break;
                }
            }

            var senderController = sender as ShortcutHandlerPair;
            object valueToSet = null;
            // Mixed states give -1 for ints and "" for strings; any other type gives null. For
            // example, states 3 and 3 give 3, and 3 and 5 give -1.
            if (first is int) valueToSet = -1;
            else if (first is string) valueToSet= "";

            // Strip delegates and forced-update senders always force the write.
            ms_shortcuts.SetState(client, passed ? first : valueToSet, null, m_IsGemini || senderController?.IsForcedUpdate == true);
        }

        /// <summary>
        /// Re-triggers the delegate shortcut once per selected option, synchronously, between the
        /// switcher begin and finish shortcuts.
        /// </summary>
        protected sealed override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            ms_shortcuts.TriggerShortcut(SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(SWITCHER_BEGIN_CHANGES,null));
            if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
            {
                var isGemini = e.ShortcutName.StartsWith("strip");
                foreach (DelegateOption option in SelectedOptions)
                {
                    string newShortcut = e.ShortcutName.ReplaceFirst(m_delegatePrefix, option.Prefix);

                    if (isGemini)
                    {
                        string profile = newShortcut.Split('_').FirstOrDefault();
                        newShortcut = newShortcut.ReplaceFirst(profile + "_", "");
                    }

                    // Sending a color group that the target already has turns the value into -1.
                    // Because e.Value itself changes, later options in the loop also receive -1.
                    if (newShortcut.Contains("color_group"))
                    {
                        var currentValue = Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState(newShortcut);
                        if (currentValue is int && e.Value is int && (int)currentValue == (int)e.Value)
                            e.Value = -1;
                    }

                    // Each option gets its own clone marked CreatedByDelegate. The original is
                    // flagged Delegated.
                    ShortcutEventArgs args = e.Clone();
                    args.ShortcutName = newShortcut;
                    args.CreatedByDelegate = true;
                    e.Delegated = true;
                    ms_shortcuts.TriggerShortcut(newShortcut, args, ShortcutProcessing.Synchronous, e.IsLogged);
                }
            }
            ms_shortcuts.TriggerShortcut(SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(SWITCHER_FINISH_CHANGES, null));
        }

        public override string[] Options { get { return RowToggleOptions; } }

        public override string[] ClientShortcuts { get { return RowToggleShortcuts; } }
    }

    /// <summary>
    /// Gemini row delegate: its client shortcuts come in AC and BD pairs. Options are selected in
    /// row groups (A/B or C/D), and option state changes feed the matching AC or BD shortcut.
    /// </summary>
    public sealed class GeminiRowToggleDelegate : Components.UI.Shortcuts.Delegate
    {
        private string m_Prefix;
        private string[] m_Options;
        private string m_RowName;
        /// <summary>
        /// Key 1 is the flag for rows "_a" and "_b"; key 2 is the flag for rows "_c" and "_d".
        /// </summary>
        private Dictionary<int, List<string>> RowsDelegateMappings;
        /// <summary>
        /// Maps a per-row named-input suffix to the combined AC or BD named-input suffix: rows a
        /// and c go to AC, rows b and d go to BD.
        /// </summary>
        private Dictionary<string, string> RowMapping;
        /// <summary>
        /// Keys are the prefix's first two characters plus the row suffix. Values are the AC/BD
        /// markers searched for in client shortcut names.
        /// </summary>
        private Dictionary<string, string> RowMapping2;
        /// <summary>
        /// Fields are assigned before Init because Init reads Options and ClientShortcuts, which
        /// use them.
        /// </summary>
        public GeminiRowToggleDelegate(string prefix, string[] options, string rowName) : base(prefix, prefix + "_delegate")
        {
            m_Prefix = prefix;
            m_Options = options;
            m_RowName = rowName;
            Init();
        }
        public string Prefix
        {
            get { return m_Prefix; }
        }
        public string[] RowToggleOptions
        {
            get
            {
                List<string> options = new List<string>();
                foreach (var option in m_Options)
                {
                    options.Add(Prefix.Replace(m_RowName, option));
                }

                return options.ToArray();
            }
        }

        public string[] RowToggleShortcuts
        {
            get
            {
                return new string[]
                {
                    Prefix + "_ac_row",
                    Prefix + "_bd_row",
                    Prefix + "_ac_row_named_input",
                    Prefix + "_bd_row_named_input",
                    Prefix + "_ac_select_color_group",
                    Prefix + "_bd_select_color_group",
                };
            }
        }

        #region Internals

        /// <summary>
        /// Builds the row maps before options are added and flags restored, since SendStates, which
        /// SelectDelegateFlags calls, reads them.
        /// </summary>
        private void Init()
        {
            RowsDelegateMappings = new Dictionary<int, List<string>>()
            { { 1, new List<string>() { "_a", "_b" } }, { 2, new List<string>() { "_c", "_d" } } };

            RowMapping = new Dictionary<string, string>()
            {
                { "_a_row_named_input", "_rowtoggle_acbd_ac_row_named_input" },
                { "_b_row_named_input", "_rowtoggle_acbd_bd_row_named_input" },
                { "_c_row_named_input", "_rowtoggle_acbd_ac_row_named_input" },
                { "_d_row_named_input", "_rowtoggle_acbd_bd_row_named_input" }
            };

            RowMapping2 = new Dictionary<string, string>()
            {
                { Prefix.Substring(0, 2) + "_a", "_rowtoggle_acbd_ac" },
                { Prefix.Substring(0, 2) + "_b", "_rowtoggle_acbd_bd" },
                { Prefix.Substring(0, 2) + "_c", "_rowtoggle_acbd_ac" },
                { Prefix.Substring(0, 2) + "_d", "_rowtoggle_acbd_bd"}
            };

            // The flags shortcut name is the delegate shortcut name plus "_flags". Triggering it
            // selects row groups through HandleSelectDelegateFlags.
            m_delegateFlaggedSelectShortcut = m_delegateShortcut + "_flags";
            ms_shortcuts.AttachToShortcut(m_delegateFlaggedSelectShortcut, HandleSelectDelegateFlags);

            AddDelegateOptions(Options);

            foreach (string clientShortcut in ClientShortcuts)
            {
                ms_shortcuts.AttachToShortcut(clientShortcut, DelegateShortcut);

                if (DisableDelegateState) continue;

                foreach (string option in Options)
                {
                    // The anchor is the delegate prefix plus three characters. With that prefix
                    // equal to Prefix, "P_ac_row" has anchor "P_ac" and becomes option + "_row".
                    string shortcutAnchor = clientShortcut.Substring(0, m_delegatePrefix.Length + 3);
                    string shortcutName = clientShortcut.ReplaceFirst(shortcutAnchor, option);
                    ms_shortcuts.AttachToStateChange(shortcutName, DelegateState);
                }
            }

            SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;

            // Restores the flags saved by OnTCHDExit under "delegates", defaulting to 1 (the A/B
            // rows). A non-numeric stored value makes Convert.ToInt32 throw.
            var val = SessionHandler.GetSessionHandler().GetAttribute(m_delegateFlaggedSelectShortcut, "delegates");
            if (!string.IsNullOrEmpty(val))
                SelectDelegateFlags(Convert.ToInt32(val));
            else
                SelectDelegateFlags(1);
        }

        /// <summary>
        /// Accepts the flags as an int or a numeric string. Null arguments and other value types
        /// are ignored.
        /// </summary>
        protected sealed override void HandleSelectDelegateFlags(object sender, ShortcutEventArgs e)
        {
            if (e == null || e.Value == null)
            {
                return;
            }

            if (e.Value.GetType() == typeof(int) || e.Value.GetType() == typeof(int))
            {
                SelectDelegateFlags((int)e.Value);
            }
            else if (e.Value is string)
            {
                SelectDelegateFlags(Convert.ToInt32((string)e.Value));
            }
        }

        protected sealed override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            ms_shortcuts.TriggerShortcut(SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(SWITCHER_BEGIN_CHANGES, null));
            if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
            {
                //handling partial delegate - duplicate operation on AC&BD level respectively
                foreach (DelegateOption selectedOption in SelectedOptions)
                {
                    // Reads the two letters after the delegate prefix and its separator ("ac" or
                    // "bd"). An option takes part when its prefix ends with either letter, so
                    // "P_ac_row" reaches "xx_a" and "xx_c" but not "xx_b".
                    if (e.ShortcutName
                        .Substring(m_delegatePrefix.Length + 1, 2)
                        .ToCharArray().Any(ch => selectedOption.Prefix.EndsWith(ch.ToString())))
                    {
                        string anchor = e.ShortcutName.Substring(0, m_delegatePrefix.Length + 3);
                        string newShortcut = e.ShortcutName.ReplaceFirst(anchor, selectedOption.Prefix);

                        // Same color-group rule as the row delegate: resending the current group
                        // sends -1, and the changed e.Value carries over to later options.
                        if (newShortcut.Contains("color_group"))
                        {
                            var currentValue = Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState(newShortcut);
                            if (currentValue is int && e.Value is int && (int)currentValue == (int)e.Value)
                                e.Value = -1;
                        }

                        ShortcutEventArgs args = e.Clone();
                        args.ShortcutName = newShortcut;
                        args.CreatedByDelegate = true;
                        e.Delegated = true;
                        ms_shortcuts.TriggerShortcut(newShortcut, args, ShortcutProcessing.Synchronous, e.IsLogged);
                    }
                }
            }
            ms_shortcuts.TriggerShortcut(SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(SWITCHER_FINISH_CHANGES, null));
        }

        /// <summary>
        /// Copies a changed per-row named-input state onto the matching AC/BD shortcut. Only the
        /// first selected option whose prefix matches the name is used.
        /// </summary>
        protected sealed override void DelegateState(object sender, FeedbackEventArgs e)
        {
            // if there are no selected options, just ignore the data
            if (DisableDelegateState || SelectedOptions.Count() <= 0)
                return;

            string client = e.ShortcutName;

            //handling partial delegate - only update AC or BD value on selected levels
            foreach (DelegateOption option in SelectedOptions)
            {
                if (e.ShortcutName.StartsWith(option.Prefix))
                {
                    var isPreviz = option.Prefix.StartsWith("previz");
                    // Drops the two-character profile, or "previz" (six characters), so
                    // "s1_a_row_named_input" gives "_a_row_named_input". That maps to
                    // "_rowtoggle_acbd_ac_row_named_input", and the name becomes
                    // "s1_rowtoggle_acbd_ac_row_named_input".
                    var fullRowName = e.ShortcutName.Substring(isPreviz ? 6 : 2);
                    var previewRow = string.Empty;
                    // Rows missing from RowMapping, such as non-named-input shortcuts, stop the
                    // search without writing anything.
                    if (!RowMapping.TryGetValue(fullRowName, out previewRow)) break;
                    client = e.ShortcutName.Replace(fullRowName, previewRow);
                    ms_shortcuts.SetState(client, e.Value, null, true);
                    return;
                }
            }
        }

        #endregion Internals

        #region Overrides

        /// <summary>
        /// Reports which row group is fully selected (1 for A and B, 2 for C and D, null when
        /// neither), then copies each selected option's named input onto its AC/BD client shortcut.
        /// </summary>
        protected sealed override void SendStates()
        {
            int? flags = default;
            foreach (var map in RowsDelegateMappings)
            {
                if (map.Key == 1)
                {
                    // First and Last pick the two options ending in the group's row suffixes.
                    // First throws if no option ends with them.
                    var options = m_optionList.Where(opt => map.Value.Any(row => opt.Prefix.EndsWith(row)));
                    //when keys for both 'A' & 'B' rows are pressed
                    if (options.First().IsSelected && options.Last().IsSelected) flags = 1;
                }
                else if (map.Key == 2)
                {
                    var options = m_optionList.Where(opt => map.Value.Any(row => opt.Prefix.EndsWith(row)));
                    //when keys for both 'C' & 'D' rows are pressed
                    if (options.First().IsSelected && options.Last().IsSelected) flags = 2;
                }
                else
                {
                    // Only keys 1 and 2 are present in RowsDelegateMappings.
                    flags = -1;
                }
            }

            ms_shortcuts.SetState(m_delegateFlaggedSelectShortcut, flags, "Delegate", true);
            ms_shortcuts.SetState(m_delegateShortcut, string.Join("|", SelectedPrefixes.ToArray()), "Delegate", true);
            foreach (var option in SelectedOptions)
            {
                string mappingKey = string.Empty;
                // Option "s1_a" maps to "_rowtoggle_acbd_ac". That marker matches a client
                // shortcut such as "s1_rowtoggle_acbd_ac_row_named_input", which then receives the
                // state of "s1_a_row_named_input".
                if (RowMapping2.TryGetValue(option.Prefix, out mappingKey))
                {
                    foreach (var clientShortcut in ClientShortcuts)
                    {
                        if (clientShortcut.Contains(mappingKey) && clientShortcut.EndsWith("_named_input"))
                        {
                            string namedInputShortcut = option.Prefix + "_row_named_input";
                            var feedback = new FeedbackEventArgs()
                            {
                                ShortcutName = clientShortcut,
                                Value = ms_shortcuts.GetState(namedInputShortcut),
                                SenderName = "Delegate.SendStates"
                            };
                            if (feedback.Value != null)
                            {
                                ms_shortcuts.SetState(feedback.ShortcutName, feedback.Value, feedback.SenderName, true);
                            }
                        }
                    }
                }
            }
        }

        #endregion Overrides

        #region InterfaceImplementations

        public override string[] Options { get { return RowToggleOptions; } }

        public override string[] ClientShortcuts { get { return RowToggleShortcuts; } }

        #endregion InterfaceImplementations

        #region Gemini Specifics

        /// <summary>
        /// Selects the single option at index and deselects all others. An out-of-range index
        /// clears the selection. Options whose prefix contains "empty" cannot be chosen, and
        /// unavailable options stay unselected.
        /// </summary>
        public void SelectDelegate(int index)
        {
            if (Disabled) return;

            // Copied with ToList before any change, so OnSelectionChanged receives the selection
            // as it was.
            var prevSelection = SelectedOptions.ToList();

            if (index >= 0 && index < m_optionList.Count)
            {
                if (m_optionList[index].Prefix.Contains("empty")) return;
            }

            for (int i = 0; i < m_optionList.Count; i++)
            {
                m_optionList[i].IsSelected = (index == i) && AvailableOptions.Contains(m_optionList[i]);

                // A selected option that cannot be multi-selected is made the sole selection
                // through SelectOptionSolo, and the loop ends there.
                if(m_optionList[i].IsSelected && !m_optionList[i].CanBeMultiSelected)
                {
                    SelectOptionSolo(m_optionList[i]);
                    break;
                }
            }

            var newSelection = SelectedOptions;
            SendStates();
            OnSelectionChanged(prevSelection, newSelection);
        }

        /// <summary>
        /// Selects whole row groups from a flag value. Zero flags or a disabled delegate change
        /// nothing.
        /// </summary>
        public void SelectDelegateFlags(long flags)
        {
            if (flags == 0) return;

            if (Disabled) return;

            var prevSelection = SelectedOptions.ToList();

            // The flags are accepted only if some available, non-"empty" option i has bit 2^i set.
            // For example, flags 1 needs option 0 to qualify.
            bool isValidFlags = false;
            for (int i = 0; i < m_optionList.Count; i++)
            {
                if (AvailableOptions.Contains(m_optionList[i]))
                {
                    var indexFlag = (int)Math.Pow(2, i);

                    if ((flags & indexFlag) == indexFlag)
                    {
                        if (m_optionList[i].Prefix.Contains("empty"))
                            continue;
                        isValidFlags = true;
                        break;
                    }
                }
            }

            if (isValidFlags)
            {
                // Levels 0 and 1 test flags 1 and 2, which are the RowsDelegateMappings keys.
                // Flags 1 selects the available "_a"/"_b" options and deselects the rest; flags 2
                // does the same for "_c"/"_d".
                for (int level = 0; level < 2; level++)
                {
                    for (int i = 0; i < m_optionList.Count; i++)
                    {
                        if (AvailableOptions.Contains(m_optionList[i]))
                        {
                            var indexFlag = (int)Math.Pow(2, level);
                            List<string> options = null;
                            if ((flags & indexFlag) == indexFlag && RowsDelegateMappings.TryGetValue(indexFlag, out options))
                            {
                                m_optionList[i].IsSelected = options.Any(del => m_optionList[i].Prefix.EndsWith(del))
                                                                    && !m_optionList[i].Prefix.Contains("empty");
                            }
                        }
                    }
                }

                var newSelection = SelectedOptions;
                SendStates();
            }
        }

        /// <summary>
        /// Marks exactly this option as selected, but only when it is available; otherwise the
        /// selection is left untouched.
        /// </summary>
        private void SelectOptionSolo(DelegateOption optionToSelect)
        {
            if (!AvailableOptions.Contains(optionToSelect)) return;

            foreach (var option in m_optionList)
            {
                if (option == optionToSelect)
                {
                    option.IsSelected = true;
                }
                else
                {
                    option.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Saves the current flags as a string under "delegates" so Init can restore them. Nothing
        /// is saved without a running application or in design mode, or when the flags state is not
        /// an int.
        /// </summary>
        private void OnTCHDExit(object sender, EventArgs e)
        {
            if (Application.Current == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
                return;

            var selection = ms_shortcuts.GetState(m_delegateFlaggedSelectShortcut);

            if (selection is int) SessionHandler.GetSessionHandler().SetAttribute(m_delegateFlaggedSelectShortcut,
                ((int)selection).ToString(), "delegates", false);
        }

        #endregion Gemini Specifics
    }
}
