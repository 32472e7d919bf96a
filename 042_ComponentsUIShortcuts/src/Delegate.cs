/*
 * Fans one "delegate" shortcut out to one or more selected target prefixes. A subclass supplies
 * Options (the target prefixes) and ClientShortcuts (names starting with m_delegatePrefix), then
 * calls Init, which registers the options and attaches the selection, flags and client handlers.
 * When a client shortcut fires, DelegateShortcut triggers it again once per selected option with
 * the prefix swapped. DelegateState runs the other way and folds the options' states back onto the
 * delegate name. The selection can be set by a pipe-separated name string, by a bit mask or by
 * rotary stepping. SendStates publishes it as both the mask and the name string, and
 * SessionHandler keeps it across exit and Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using Components.UI.Config;

namespace Components.UI.Shortcuts
{
    public abstract class Delegate
    {
        public abstract string[] Options { get; }

        /// <summary>
        /// Static and shared by every Delegate instance; it is filled in when the type is first
        /// used.
        /// </summary>
        protected static Shortcuts ms_shortcuts = Shortcuts.GetShortcuts();

        public event EventHandler<DelegateSelectionChangedArgs> SelectionChanged;

        /// <summary>
        /// While true, every Select method returns without changing anything, and SendStates
        /// publishes 0 and "none".
        /// </summary>
        protected bool Disabled = false;

        /// <summary>
        /// Prefixes listed here are left out of AvailableOptions, so they cannot be chosen by name,
        /// index or flags.
        /// </summary>
        public virtual string[] DisabledOptions
        {
            get
            {
                return new string[0];
            }
        }
        /// <summary>
        /// AddDelegateOption checks the lowercased prefix against this list, so entries must be
        /// lowercase to match.
        /// </summary>
        public virtual string[] ExcludeFromMultiSelect
        {
            get
            {
                return new string[0];
            }
        }
        
        public abstract string[] ClientShortcuts { get; }

        public virtual void HandlePreviewRowChanged(string newPreviewColumnName)
        {
            
        }

        protected string m_delegatePrefix;
        protected string m_delegateShortcut;
        protected string m_delegateFlaggedSelectShortcut;

        /// <summary>
        /// DelegateShortcut triggers these before and after the forwarded shortcuts, so listeners
        /// can treat the forwarded calls as one batch.
        /// </summary>
        public readonly static string SWITCHER_BEGIN_CHANGES = "switcher_begin_changes";
        public readonly static string SWITCHER_FINISH_CHANGES = "switcher_finish_and_send_changes";

        public virtual bool DisableDelegateState { get { return false; } }
        public virtual bool DisableJoystickDelegate { get; set; }
        
        /// <summary>
        /// A rotary delegate moves to the next option on each select shortcut, and its flags
        /// shortcut handler is never attached.
        /// </summary>
        public bool IsRotary { get; private set; }
        public int RotaryIndex { get; protected set; }
         
        protected Delegate(string delegatePrefix, string delegateShortcut)
            : this(delegatePrefix, delegateShortcut, false)
        {
        }
        
        protected List<DelegateOption> m_optionList = new List<DelegateOption>();
        /// <summary>
        /// Only stores values; the subclass must call Init afterwards, because Init reads the
        /// abstract Options and ClientShortcuts.
        /// </summary>
        protected Delegate(string delegatePrefix, string delegateShortcut, bool isRotary)
        {
            m_delegatePrefix = delegatePrefix;
            m_delegateShortcut = delegateShortcut;
            IsRotary = isRotary;
        }
        
        protected void Init()
        {
            ms_shortcuts.AttachToShortcut(m_delegateShortcut, HandleSelectDelegate);
            
            // The "_add_selection" variant is optional and is attached only when
            // FindShortcutHandlerPair returns a pair for it.
            ShortcutHandlerPair handler = Shortcuts.GetShortcuts().FindShortcutHandlerPair(m_delegateShortcut + "_add_selection", true);
            if (handler != null)
            {
                handler.AttachToShortcut(HandleSelectDelegate);
            }
            
            // The flags shortcut name also serves as the session attribute key under "delegates"
            // that saves and restores the selection.
            m_delegateFlaggedSelectShortcut = m_delegateShortcut + "_flags";
            if (!IsRotary)
                ms_shortcuts.AttachToShortcut(m_delegateFlaggedSelectShortcut, HandleSelectDelegateFlags);

            // Options must be registered before the selection is restored below, since every
            // select method works on m_optionList.
            AddDelegateOptions(Options);

            foreach (var clientShortcut in ClientShortcuts.Distinct())
            {
                ms_shortcuts.AttachToShortcut(clientShortcut, DelegateShortcut);
                if (!DisableDelegateState)
                {
                    foreach (var prefix in Options)
                    {
                        // E.g. delegate prefix "delegate", option "cam1" and client
                        // "delegate_zoom" give "cam1_zoom", whose state changes then feed
                        // DelegateState.
                        string matchName = clientShortcut.ReplaceFirst(m_delegatePrefix, prefix);
                        ms_shortcuts.AttachToStateChange(matchName, DelegateState);
                    }
                }
            }

            SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;

            if (IsRotary)
            {
                int rIndex;
                if (int.TryParse(SessionHandler.GetSessionHandler().GetAttribute(m_delegateFlaggedSelectShortcut, "delegates"), out rIndex))
                {
                    // A saved index outside Options falls back to 0, and an attribute that cannot
                    // be parsed also selects option 0.
                    int index = (rIndex < 0 || rIndex >= Options.Length) ? 0 : rIndex;
                    RotaryIndex = index;
                    SelectDelegate(index);
                }
                else
                {
                    SelectDelegate(0);
                }
            }
            else
            {
                string flags = SessionHandler.GetSessionHandler().GetAttribute(m_delegateFlaggedSelectShortcut, "delegates");
                if (!string.IsNullOrEmpty(flags))
                {
                    // Convert.ToInt64 throws a FormatException if the saved attribute is not
                    // numeric.
                    SelectDelegateFlags(Convert.ToInt64(flags));
                }
                else
                {
                    SelectDefaultOption();
                }
            }
        }

        private void OnTCHDExit(object sender, EventArgs e)
        {
            // Nothing is saved when there is no WPF application or the main window is in design
            // mode.
            if (Application.Current == null ||
                DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
            {
                return;
            }

            if (IsRotary)
            {
                SessionHandler.GetSessionHandler().SetAttribute(m_delegateFlaggedSelectShortcut, "" + RotaryIndex, "delegates", false);
            }
            else
            {
                object value = ms_shortcuts.GetState(m_delegateFlaggedSelectShortcut);

                // The flags state may arrive as int or Int64; a state of any other type is not
                // saved.
                if (value is int)
                {
                    var intValue = (int)value;
                    SessionHandler.GetSessionHandler().SetAttribute(m_delegateFlaggedSelectShortcut, intValue + "", "delegates", false);
                }
                else if (value is Int64)
                {
                    var longValue = (Int64)value;
                    SessionHandler.GetSessionHandler().SetAttribute(m_delegateFlaggedSelectShortcut, longValue + "", "delegates", false);
                }
            }
        }

        protected virtual void OnSelectionChanged(IEnumerable<DelegateOption> oldSelection, IEnumerable<DelegateOption> newSelection)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new DelegateSelectionChangedArgs(oldSelection, newSelection));
            }
        }

        public void AddShortcut(string shortcut)
        {
        }

        public void AddDelegateOption(string prefix)
        {
            // The duplicate check compares the lowercased prefix with the stored prefixes, while
            // the option keeps the prefix as given.
            if (!ContainsPrefix(prefix.ToLower()))
            {
                var option = new DelegateOption(prefix);
                if (ExcludeFromMultiSelect.Contains(prefix.ToLower()))
                    option.CanBeMultiSelected = false;
                m_optionList.Add(option);
            }

        }

        public void AddDelegateOptions(string[] prefixes)
        {
            foreach (var prefix in prefixes)
            {
                if (!ContainsPrefix(prefix.ToLower()))
                {
                    var option = new DelegateOption(prefix);
                    if (ExcludeFromMultiSelect.Contains(prefix.ToLower()))
                        option.CanBeMultiSelected = false;
                    m_optionList.Add(option);
                }
            }
        }

        /// <summary>
        /// Takes a pipe-separated list such as "cam1|cam2". When no listed prefix is available the
        /// selection stays as it was, but states are still sent and SelectionChanged is still
        /// raised.
        /// </summary>
        public void SelectDelegate(string selectionString)
        {
            if (Disabled)
            {
                return;
            }
            
            // Only an exact match of the whole string against DisabledOptions blocks the call, not
            // a match of one of its parts.
            if (DisabledOptions.Contains(selectionString))
            {
                return;
            }
            
            var oldOptions = SelectedOptions.ToList();
            var isOk = false;
            if (!string.IsNullOrEmpty(selectionString))
            {
                foreach (var option in AvailableOptions)
                {
                    if (selectionString.Split('|').Contains(option.Prefix))
                    {
                        isOk = true;
                    }
                }
            }

            if (isOk)
            {
                foreach (var option in AvailableOptions)
                {
                    // Each available option is selected only if it is named. The first selected
                    // option that cannot be multi-selected ends the loop, because SelectOptionSolo
                    // has already cleared every other option.
                    option.IsSelected = selectionString.Split('|').Contains(option.Prefix);
                    if (option.IsSelected && !option.CanBeMultiSelected)
                    {
                        SelectOptionSolo(option);
                        break;
                    }
                }
            }
            
            var newOptions = SelectedOptions;
            SendStates();
            OnSelectionChanged(oldOptions, newOptions);
        }

        /// <summary>
        /// Selects only the option at index and clears every other option; an index outside the
        /// list clears all of them.
        /// </summary>
        public void SelectDelegate(int index)
        {
            if (Disabled)
            {
                return;
            }

            // ToList snapshots the old selection, so the event handler sees the pre-change
            // selection.
            var oldOptions = SelectedOptions.ToList();

            // An option whose prefix contains "empty" cannot be chosen by index, and the call
            // returns without sending states.
            if (index >= 0 && index < m_optionList.Count && m_optionList[index].Prefix.Contains("empty"))
            {
                return;
            }

            for (var i = 0; i < m_optionList.Count; i++)
            {
                // An option in DisabledOptions is cleared even when its own index was asked for.
                m_optionList[i].IsSelected = index == i && AvailableOptions.Contains(m_optionList[i]);
                if (m_optionList[i].IsSelected && !m_optionList[i].CanBeMultiSelected)
                {
                    SelectOptionSolo(m_optionList[i]);
                    break;
                }
            }

            var newOptions = SelectedOptions;
            SendStates();
            OnSelectionChanged(oldOptions, newOptions);
        }

        /// <summary>
        /// Bit i of flags selects m_optionList[i]; e.g. flags 5 (binary 101) selects options 0 and
        /// 2. If no bit matches an available option whose prefix lacks "empty", nothing changes and
        /// no states or event are sent.
        /// </summary>
        public virtual void SelectDelegateFlags(long flags)
        {
            if (flags == 0)
                return;
            
            if (Disabled)
            {
                return;
            }
            
                var oldOptions = SelectedOptions.ToList();
            var isOk = false;
            for(var i = 0; i < m_optionList.Count; i++)
            {
                if (AvailableOptions.Contains(m_optionList[i]))
                {
                    // 2 to the power i, which is the mask bit for option i.
                    long val = (long)Math.Pow(2, i);
                    if ((flags & val) == val && !m_optionList[i].Prefix.Contains("empty"))
                    {
                        isOk = true;
                        break;
                    }
                }
            }

            if (isOk)
            {
                for (var i = 0; i < m_optionList.Count; i++)
                {
                    if (AvailableOptions.Contains(m_optionList[i]))
                    {
                        long val = (long)Math.Pow(2, i);
                        m_optionList[i].IsSelected = ((flags & val) == val && !m_optionList[i].Prefix.Contains("empty"));
                        if (m_optionList[i].IsSelected && !m_optionList[i].CanBeMultiSelected)
                        {
                            SelectOptionSolo(m_optionList[i]);
                            break;
                        }
                    }
                }
                var newOptions = SelectedOptions;
                SendStates();
                OnSelectionChanged(oldOptions, newOptions);
            }
        }
        /// <summary>
        /// Selects one option and clears all others, including disabled ones; it does nothing if
        /// the option itself is disabled.
        /// </summary>
        protected virtual void SelectOptionSolo(DelegateOption optionToSelect)
        {
            if (!AvailableOptions.Contains(optionToSelect))
            {
                return;
            }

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
        /// Yields in m_optionList order, and is evaluated again on each enumeration, so it always
        /// reflects the current selection.
        /// </summary>
        public IEnumerable<string> SelectedPrefixes
        {
            get
            {
                foreach (var option in m_optionList)
                {
                    if (option.IsSelected)
                    {
                        yield return option.Prefix;
                    }
                }
            }
        }
        public IEnumerable<DelegateOption> SelectedOptions
        {
            get
            {
                foreach (var option in m_optionList)
                {
                    if (option.IsSelected)
                    {
                        yield return option;
                    }
                }
            }
        }

        /// <summary>
        /// E.g. "delegate_zoom" with cam1 and cam2 selected triggers "cam1_zoom" and "cam2_zoom" at
        /// once, using cloned args marked CreatedByDelegate. The incoming args are marked
        /// Delegated. StartsWithPrefix adds "_" to a prefix that has no underscore.
        /// </summary>
        protected virtual void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            ms_shortcuts.TriggerShortcut(SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(SWITCHER_BEGIN_CHANGES, null), ShortcutProcessing.Immediate, false);

            if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
            {
                foreach (var prefix in SelectedOptions)
                {
                    string shortcutAfterReplacePrefix = e.ShortcutName.ReplaceFirst(m_delegatePrefix, prefix.Prefix);

                    ShortcutEventArgs s = e.Clone();
                    s.ShortcutName = shortcutAfterReplacePrefix;
                    s.CreatedByDelegate = true;
                    e.Delegated = true;

                    ms_shortcuts.TriggerShortcut(shortcutAfterReplacePrefix, s, ShortcutProcessing.Immediate, e.IsLogged);
                }
            }

            ms_shortcuts.TriggerShortcut(SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(SWITCHER_FINISH_CHANGES, null), ShortcutProcessing.Immediate, false);
        }

        protected virtual void DelegateState(object sender, FeedbackEventArgs e)
        {
            if (!DisableDelegateState && SelectedOptions.Count() > 0)
            {
                string selectedDelegatedShortcut = e.ShortcutName;
                foreach (var prefix in SelectedOptions)
                {
                    // If more than one selected prefix matches the start of the name, the last one
                    // in option order decides the delegate name.
                    if (e.ShortcutName.StartsWith(prefix.Prefix))
                    {
                        selectedDelegatedShortcut = e.ShortcutName.ReplaceFirst(prefix.Prefix, m_delegatePrefix);
                    }
                }

                if (selectedDelegatedShortcut != e.ShortcutName)
                {
                    var isEqual = true;
                    object firstState = null;
                    foreach (var selectedPair in SelectedOptions)
                    {
                        var name = selectedDelegatedShortcut.ReplaceFirst(m_delegatePrefix, selectedPair.Prefix);

                        // A null state counts as not yet read, so the next option's state becomes
                        // the value to compare against.
                        if (firstState == null)
                        {
                            firstState = ms_shortcuts.GetState(name);
                        }
                        else if (!firstState.Equals(ms_shortcuts.GetState(name)))
                        {
                            isEqual = false;
                            break;
                        }
                    }

                    var handlerPair = sender as ShortcutHandlerPair;
                    object setState = null;
                    // Options that disagree are shown as -1 for int states and "" for string
                    // states, and as null for any other type; e.g. cam1_zoom 3 and cam2_zoom 5 set
                    // delegate_zoom to -1.
                    if (firstState is int)
                    {
                        setState = -1;
                    }
                    else if (firstState is string)
                    {
                        setState = "";
                    }
                    ms_shortcuts.SetState(selectedDelegatedShortcut, isEqual ? firstState : setState, null, handlerPair?.IsForcedUpdate ?? false);
                }
            }
        }

        private void HandleSelectDelegate(object sender, ShortcutEventArgs e)
        {
            // The "_add_selection" variant puts the new value in front of the current list; e.g.
            // current state "cam1" and value "cam2" give "cam2|cam1".
            if (e.ShortcutName.EndsWith("_add_selection"))
            {
                object stateObj = ms_shortcuts.GetState(m_delegateShortcut);
                if (stateObj is string)
                {
                    string state = (string)stateObj;

                    string value = (string)e.Value;
                    if (!string.IsNullOrEmpty(state))
                    {
                        value = value + "|" + state;
                    }

                    SelectDelegate(value);
                }
            }
            else
            {
                if (IsRotary)
                {
                    int newIndex = RotaryIndex + 1;
                    // Wraps around; with three options, RotaryIndex 2 steps to 0.
                    if (newIndex >= Options.Length)
                        newIndex = 0;

                    RotaryIndex = newIndex;
                    SelectDelegate(newIndex);
                }
                else
                {

                    SelectDelegate((string)e.Value);
                }
            }
        }

        protected virtual void HandleSelectDelegateFlags(object sender, ShortcutEventArgs e)
        {
            if(e == null || e.Value == null)
            {
                return;
            }

            // Accepts int, Int64 or a numeric string; values of any other type are ignored, and a
            // non-numeric string throws in Convert.ToInt64.
            if (e.Value.GetType() == typeof(int) || e.Value.GetType() == typeof(int))
            {
                SelectDelegateFlags(Convert.ToInt64(e.Value));
            }
            else if (e.Value.GetType() == typeof(Int64))
            {
                SelectDelegateFlags((Int64)e.Value);
            }
            else if (e.Value is string)
            {
                SelectDelegateFlags(Convert.ToInt64((string)e.Value));
            }
        }

        /// <summary>
        /// Selects, by name, the first option in list order that is not disabled; if every option
        /// is disabled, nothing is selected.
        /// </summary>
        protected virtual void SelectDefaultOption()
        {
            foreach (var option in m_optionList)
            {
                if (!DisabledOptions.Contains(option.Prefix))
                {
                    SelectDelegate(option.Prefix);
                    break;
                }
            }
        }

        protected virtual void SendStates()
        {
            if (Disabled)
            {
                ms_shortcuts.SetState(m_delegateFlaggedSelectShortcut, 0);
                ms_shortcuts.SetState(m_delegateShortcut, "none");
                return;
            }

            // Builds the mask by adding 2 to the power i for each selected option; e.g. options 0
            // and 3 give 1 + 8 = 9, published with the names joined as "cam1|cam4".
            Int64 stateInt = 0;
            for (var i = 0; i < m_optionList.Count; i++)
            {
                if (m_optionList[i].IsSelected)
                {
                    stateInt += (Int64)Math.Pow(2, i);
                }
            }

            // If the sum reaches Int64.MinValue or Int64.MaxValue, neither the mask nor the name
            // string is published.
            if (stateInt == Int64.MinValue || stateInt == Int64.MaxValue)
            {
                return;
            }

            ms_shortcuts.SetState(m_delegateFlaggedSelectShortcut, stateInt, "Delegate", true);
            ms_shortcuts.SetState(m_delegateShortcut, String.Join("|", SelectedPrefixes.ToArray()), "Delegate", true);

            // Refreshes each client shortcut's delegate-level state by passing the first selected
            // option's current state through DelegateState, which compares it across all selected
            // options.
            if (SelectedOptions.Count() > 0)
            {
                foreach (var clientShortcutFound in ClientShortcuts)
                {
                    string delegatedShortcutName = clientShortcutFound.ReplaceFirst(m_delegatePrefix, SelectedOptions.First().Prefix);

                    FeedbackEventArgs args = new FeedbackEventArgs();
                    args.Value = ms_shortcuts.GetState(delegatedShortcutName);
                    if (args.Value != null)
                    {
                        args.ShortcutName = delegatedShortcutName;
                        args.SenderName = "Delegate.SendStates";
                        DelegateState(this, args);
                    }
                }
            }
        }

        protected DelegateOption GetDelegateOption(string prefix)
        {
            return m_optionList.FirstOrDefault(option => option.Prefix == prefix);
        }

        protected bool ContainsPrefix(string prefix)
        {
            return m_optionList.Any(option => option.Prefix == prefix);
        }

        protected List<DelegateOption> AvailableOptions
        {
            get
            {
                // Builds a new list on each access, so callers see changes to DisabledOptions
                // right away.
                return m_optionList.Where(o => !DisabledOptions.Contains(o.Prefix)).ToList();
            }
        }
    }

    public static class DelegateStringExtension
    {
        /// <summary>
        /// Replaces only the first occurrence of oldValue and returns str unchanged when oldValue
        /// is not found; e.g. ("delegate_zoom", "delegate", "cam1") gives "cam1_zoom".
        /// </summary>
        public static string ReplaceFirst(this string str, string oldValue, string newValue)
        {
            int first = str.IndexOf(oldValue);
            if (first < 0)
                return str;
            return str.Substring(0, first) + newValue + str.Substring(first + oldValue.Length);
        }

        public static bool StartsWithPrefix(this string str, string prefixArg)
        {
            string prefix = prefixArg;
            // E.g. "delegate" is checked as "delegate_", so "delegatex_zoom" does not match; a
            // prefix that already contains "_" is used as it is.
            if (!prefix.Contains('_'))
            {
                prefix += "_";
            }

            return str.StartsWith(prefix);
        }
    }

    public class DelegateOption
    {
        public DelegateOption(string prefix)
        {
            Prefix = prefix;
            IsSelected = false;
            // Options can be multi-selected by default; AddDelegateOption turns this off for
            // prefixes in ExcludeFromMultiSelect.
            CanBeMultiSelected = true;
        }

        public string Prefix { get; set; }
        public bool IsSelected { get; set; }
        public bool CanBeMultiSelected { get; set; }
    }

    public class DelegateSelectionChangedArgs : EventArgs
    {
        public IEnumerable<DelegateOption> OldSelection { get; set; }
        public IEnumerable<DelegateOption> NewSelection { get; set; }

        /// <summary>
        /// Delegate passes OldSelection as a list snapshot but NewSelection as the live
        /// SelectedOptions sequence, so NewSelection enumerated later reflects any later change.
        /// </summary>
        public DelegateSelectionChangedArgs(IEnumerable<DelegateOption> oldSelection, IEnumerable<DelegateOption> newSelection)
        {
            OldSelection = oldSelection;
            NewSelection = newSelection;
        }
    }
}
