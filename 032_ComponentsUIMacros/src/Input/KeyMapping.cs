using System;

namespace Components.UI.Macros.Input
{
    /// <summary>
    /// One keyboard command of the <see cref="KeyboardConfiguration"/>: the shortcut command that
    /// the key sends, its name in the macro list (Alias) and its key.
    /// </summary>
    public sealed class KeyMapping
    {
        public Guid Identifier { get; set; }

        /// <summary>
        /// The name shown in the System Commands folder; a hidden mapping without one is kept out
        /// of the folder.
        /// </summary>
        public string Alias { get; set; } = string.Empty;

        /// <summary>
        /// The name of the shortcut command that the key sends.
        /// </summary>
        public string Shortcut { get; set; } = string.Empty;

        public string Value { get; set; } = string.Empty;

        /// <summary>
        /// The key's name (a System.Windows.Input.Key name such as "F5" or "D1").
        /// </summary>
        public string Key { get; set; } = string.Empty;

        /// <summary>
        /// The modifier keys held with it, as ModifierKeys names separated by commas ("Control,
        /// Shift"); empty for none.
        /// </summary>
        public string Modifiers { get; set; } = string.Empty;

        public bool IsHidden { get; set; }

        /// <summary>
        /// The keyboard gesture text of the mapping: the modifiers then the key, joined by "+"
        /// ("Control+Shift+S"), or the key alone; empty when the mapping has no key.
        /// </summary>
        public string GetKeyboardShortcut()
        {
            if (string.IsNullOrWhiteSpace(Key))
                return string.Empty;

            string[] modifiers = Modifiers.Split(new[] { ',', '+' }, StringSplitOptions.RemoveEmptyEntries);
            string result = string.Empty;
            foreach (string modifier in modifiers)
            {
                if (!string.IsNullOrWhiteSpace(modifier))
                    result += modifier.Trim() + "+";
            }

            return result + Key.Trim();
        }
    }
}
