/*
 * Declares a handler type that receives a numeric delta and a shortcut string.
 */
namespace Components.UI.Macros
{
    internal delegate void ShortcutRecorderEventHandler(double delta, string shortcut);
}
