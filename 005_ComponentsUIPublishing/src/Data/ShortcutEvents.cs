/*
 * Delegate signatures for shortcut callbacks, one of them carrying a bool result.
 */
namespace Components.UI.Publishing.Data
{
    public delegate void ShortcutToggledEvent(bool result);

    public delegate void ShortcutTriggeredEvent();
}
