/*
 * Identifies a preset's source by switcher id and shortcut prefix.
 */
namespace Components.UI.Services.Interfaces.Entities
{
    public interface IPresetSource
    {
        string SwitcherId { get; }
        string ShortcutPrefix { get; }
    }
}
