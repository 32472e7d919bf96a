/*
 * Pairs a read-only string form of the shortcut mappings with a settable mappings object.
 */
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public interface IShorcutMappings
    {
        string XEShortcutMappings { get; }
        shorcut_mappings ShortcutMappings { get; set; }
    }
}
