using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Components.UI.Shortcuts;
using Components.UI.CG;

namespace Modules.UI
{
    public class DskRowDelegate : Components.UI.Shortcuts.Delegate
    {
        string m_Prefix;
        public string Prefix
        {
            get { return m_Prefix; }
        }
        public string[] DskRowOptions
        {
            get
            {
                return new string[] { Prefix.Replace("_dskrow", "_dsk1"), Prefix.Replace("_dskrow", "_dsk2"), Prefix.Replace("_dskrow", "_dsk3"), Prefix.Replace("_dskrow", "_dsk4"), Prefix.Replace("_dskrow", "_fx"), Prefix.Replace("_dskrow", "_output2") };
            }
        }
        public string[] DskRowShortcuts
        {
            get
            {
                return new string[] { Prefix + "_select", Prefix + "_select_named_input", Prefix + "_select_color_group", Prefix + "_switch_color_group", Prefix + "_toggle_color_group" };
            }
        }
        public override string[] Options
        {
            get
            {
                return DskRowOptions;
            }
        }
        public override string[] ClientShortcuts
        {
            get
            {
                return DskRowShortcuts;
            }
        }

        bool m_IsGemini;

        public DskRowDelegate(string prefix)
            : base(prefix, prefix + "_delegate")
        {
            m_Prefix = prefix;
            m_IsGemini = m_Prefix.StartsWith("strip");
            Init();
        }

        protected override void SendStates()
        {
            if (Disabled)
            {
                ms_shortcuts.SetState(m_delegateFlaggedSelectShortcut, 0);
                ms_shortcuts.SetState(m_delegateShortcut, "none");
                return;
            }

            long state = 0;
            for (int i = 0; i < m_optionList.Count; i++)
            {
                if (m_optionList[i].IsSelected) state += (long)Math.Pow(2, i);
            }

            if (state == long.MinValue || state == long.MaxValue)
            {
                return;
            }

            ms_shortcuts.SetState(m_delegateFlaggedSelectShortcut, state, "Delegate", true);
            ms_shortcuts.SetState(m_delegateShortcut, string.Join("|", SelectedPrefixes.ToArray()), "Delegate", true);

            if (SelectedOptions.Count() > 0)
            {
                foreach (string f in ClientShortcuts)
                {
                    string name = f.ReplaceFirst(m_delegatePrefix, SelectedOptions.First().Prefix);
                    string substr = null;
                    if (m_IsGemini)
                    {
                        string groupName = name.Split('_').FirstOrDefault();
                        substr = name.ReplaceFirst(groupName + "_", "");
                    }

                    FeedbackEventArgs e = new FeedbackEventArgs();
                    e.Value = ms_shortcuts.GetState(substr ?? name);

                    if (e.Value != null)
                    {
                        e.ShortcutName = name;
                        e.SenderName = "Delegate.SendStates";
                        DelegateState(this, e);
                    }
                }
            }
        }

        protected override void DelegateState(object sender, FeedbackEventArgs e)
        {
            if (!DisableDelegateState && SelectedOptions.Count() > 0)
            {
                string delegatedName = e.ShortcutName;

                foreach (DelegateOption option in SelectedOptions)
                {
                    if (e.ShortcutName.StartsWith(option.Prefix))
                    {
                        delegatedName = e.ShortcutName.ReplaceFirst(option.Prefix, m_delegatePrefix);
                    }
                }

                if (delegatedName != e.ShortcutName)
                {
                    bool allOptionsAreIdentical = true;
                    object val = null;
                    string substr = null;

                    foreach (DelegateOption option in SelectedOptions)
                    {
                        string optionName = delegatedName.ReplaceFirst(m_delegatePrefix, option.Prefix);

                        if (m_IsGemini)
                        {
                            string groupName = optionName.Split('_').FirstOrDefault();
                            substr = optionName.ReplaceFirst(groupName + "_", "");
                        }


                        if (val == null)
                        {

                            val = ms_shortcuts.GetState(substr ?? optionName);
                        }
                        else if (!val.Equals(ms_shortcuts.GetState(substr ?? optionName)))
                        {
                            allOptionsAreIdentical = false;
                            break;
                        }
                    }

                    ShortcutHandlerPair sh = sender as ShortcutHandlerPair;
                    {

                        object defaultValue = null;

                        if (val is int)
                        {
                            defaultValue = -1;
                        }
                        else if (val is string)
                        {
                            defaultValue = "";
                        }

                        ms_shortcuts.SetState(delegatedName, allOptionsAreIdentical ? val : defaultValue, null, m_IsGemini || (sh != null && sh.IsForcedUpdate));
                    }
                }
            }
        }

        protected sealed override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            ms_shortcuts.TriggerShortcut(SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(SWITCHER_BEGIN_CHANGES, null));
            if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
            {
                bool isGemini = e.ShortcutName.StartsWith("strip");

                foreach (DelegateOption option in SelectedOptions)
                {
                    string newValue = e.ShortcutName.ReplaceFirst(m_delegatePrefix, option.Prefix);
                    if (isGemini)
                    {
                        string groupName = newValue.Split('_').FirstOrDefault();
                        newValue = newValue.ReplaceFirst(groupName + "_", "");

                    }
                    if (newValue.Contains("color_group"))
                    {
                        var tmpval = Shortcuts.GetShortcuts().GetState(newValue);
                        if (tmpval is int && e.Value is int && (int)tmpval == (int)e.Value)
                        {
                            e.Value = -1;
                        }
                    }
                    var newEventArgs = e.Clone();
                    newEventArgs.ShortcutName = newValue;
                    newEventArgs.CreatedByDelegate = true;
                    e.Delegated = true;
                    ms_shortcuts.TriggerShortcut(newValue, newEventArgs, ShortcutProcessing.CreatedByLogic, e.IsLogged);
                }
            }
            ms_shortcuts.TriggerShortcut(SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(SWITCHER_FINISH_CHANGES, null));
        }
    }
}
