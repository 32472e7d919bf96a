// Framework.UI's low-level keyboard hook arguments, the product's own class, written from their callers.
using System;
using System.Windows.Input;

namespace Framework.UI
{
    /// <summary>
    /// One key event caught by the keyboard hook.
    /// </summary>
    public class KeyboardHookEventArgs : EventArgs
    {
        public Key Key { get; set; }
        public Key SystemKey { get; set; }
        public bool IsRepeat { get; set; }

        /// <summary>The hook's key combination that ends the program at once.</summary>
        public bool ForceAppExit { get; set; }

        /// <summary>Set by a handler that took the key, so it goes no further.</summary>
        public bool Handled { get; set; }
    }
}
