// Replacement for Framework.UI's colour groups, written from its callers.
namespace Framework.UI
{
    /// <summary>
    /// The colour groups that tie sources and controls together; menus name them by these names.
    /// </summary>
    public enum ColorGroup
    {
        NONE,
        RED,
        GOLD,
        BLUE,
        GREEN
    }
}
