// Stand-in for Components.UI.Styles' SafeToolTip: the product's styled controls are not here.
using System.Windows.Controls;

namespace Components.UI.Styles
{
    /// <summary>
    /// The product's tooltip; the stand-in is a plain tooltip.
    /// </summary>
    public class SafeToolTip : ToolTip
    {
    }
}
