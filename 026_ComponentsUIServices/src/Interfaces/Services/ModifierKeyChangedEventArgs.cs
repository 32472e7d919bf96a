using System;

namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// A control surface key report: the key's name (for example "shift") and whether it is on.
    /// </summary>
    public class ModifierKeyChangedEventArgs : EventArgs
    {
        public ModifierKeyChangedEventArgs(string modifierKey, bool isOn)
        {
            ModifierKey = modifierKey;
            NewValue = isOn;
        }

        public string ModifierKey { get; private set; }

        public bool NewValue { get; private set; }
    }
}
