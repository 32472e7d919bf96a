// Stand-in for Components.UI.Controls' SafeContextMenu: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// The context menu that the product's menus (010's IsoContextMenu) derive from.
    /// </summary>
    public class SafeContextMenu : ContextMenu
    {
    }
}
