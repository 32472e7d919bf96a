/*
 * Listens for the display_error and display_message shortcuts and posts their string values to
 * NotificationSystem, at HIGH priority for errors and LOW for messages. Literal backslash escapes
 * in the text are first turned into real control characters.
 */
using Components.UI.Config;
using System;
namespace Components.UI.Shortcuts
{
    public class ErrorServer
    {
        public readonly string ERROR_SHORTCUT = "display_error";
        public readonly string MESSAGE_SHORTCUT = "display_message";

        public ErrorServer()
        {
            Shortcuts.GetShortcuts().AttachToShortcut(ERROR_SHORTCUT,
                HandleErrorShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut(MESSAGE_SHORTCUT,
                HandleErrorShortcut);
        }

        private void HandleErrorShortcut(object sender, ShortcutEventArgs e)
        {
            // Values that are not strings are ignored silently.
            if (e.Value is string)
            {
                string message = (e.Value as String);
                // Turns the two characters backslash and n into a real newline, so "a\\nb" shows
                // on two lines; \r and \t are handled the same way below.
                message = message.Replace("\\n", "\n");
                message = message.Replace("\\r", "\r");
                message = message.Replace("\\t", "\t");

                if (e.ShortcutName == MESSAGE_SHORTCUT)
                {
                    NotificationSystem.Instance.AddMessage(message, PriorityLevel.LOW, false, false);
                }
                else
                {
                    NotificationSystem.Instance.AddMessage(message, PriorityLevel.HIGH, false, false);
                }
            }
        }
    }
}
