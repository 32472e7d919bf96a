// Stand-in for Components.UI.WindowedControls' InfoWidget: the product's styled information marker is not here.
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A plain control in place of the information marker; its callers only place it and show or
    /// hide it.
    /// </summary>
    public class InfoWidget : Control
    {
    }
}
