using System;
using System.Runtime.CompilerServices;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    public class AuxBusDelegate : Components.UI.Shortcuts.Delegate
    {
        static readonly string Prefix = "auxbus";

        static readonly string AuxBusShortcutSelect = "auxbus_delegate";
        static readonly string[] AuxBusOptions = { "fx", "auxout", "overlay0", "overlay1" };
        static readonly string[] AuxBusShortcuts = { "auxbus_select", "auxbus_select_named_input" };

        enum eAuxBusOptions { eFx, eAuxOut, eOverlay0, eOverlay1 };

        public override string[] Options
        {
            get
            {
                return AuxBusOptions;
            }
        }
        public override string[] ClientShortcuts
        {
            get
            {
                return AuxBusShortcuts;
            }
        }

        public AuxBusDelegate()
            :base(Prefix, AuxBusShortcutSelect)
        {
            Init();
        }

        private int Manage_Shortcut_Value(int InputValue, eAuxBusOptions AuxBus_index)
        {
            int OutputValue = InputValue;
            return OutputValue;
        }

        private int Manage_State_Value(int InputValue, eAuxBusOptions AuxBus_index)
        {
            int OutputValue = InputValue;
            return OutputValue;
        }

        eAuxBusOptions As_AuxBusOptions(string AuxBusName)
        {
            eAuxBusOptions output_aux_bus = (eAuxBusOptions)(-1);

            for (int i = 0; i < Options.Length; i++)
            {
                if (Options[i] == AuxBusName)
                {
                    output_aux_bus = (eAuxBusOptions)i;
                    break;
                }
            }

            return output_aux_bus;
        }
        protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {

            ms_shortcuts.TriggerShortcut(SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(SWITCHER_BEGIN_CHANGES, null));

            if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
            {
                foreach (DelegateOption option in SelectedOptions)
                {
                    eAuxBusOptions BusOption = As_AuxBusOptions(option.Prefix);


                    int maxValue = BusOption == eAuxBusOptions.eAuxOut ? 32 : 16;
                    int value = 0;

                    string newValue = e.ShortcutName.ReplaceFirst(m_delegatePrefix, option.Prefix);



                    var newEventArgs = e.Clone();
                    newEventArgs.ShortcutName = newValue;
                    newEventArgs.CreatedByDelegate = true;
                    if (e.Value is int && (value = (int)e.Value) < maxValue)
                    {
                        newEventArgs.Value = Manage_Shortcut_Value(value, BusOption);
                        e.Delegated = true;
                        ms_shortcuts.TriggerShortcut(newValue, newEventArgs, ShortcutProcessing.CreatedByLogic, e.IsLogged);
                    }
                    else if (e.Value is string && !string.IsNullOrEmpty((string)e.Value))
                    {
                        newEventArgs.Value = (string)e.Value;
                        e.Delegated = true;
                        ms_shortcuts.TriggerShortcut(newValue, newEventArgs, ShortcutProcessing.CreatedByLogic, e.IsLogged);
                    }
                }
            }
            ms_shortcuts.TriggerShortcut(SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(SWITCHER_FINISH_CHANGES, null));
        }
            
    }
}
