// Stand-in for Components.UI.Controls' SDIConnectorUserControl: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// One SDI connector of an I/O card in the connector maps (060's control panel, 022's output
    /// panel); the stand-in is a plain user control.
    /// </summary>
    public class SDIConnectorUserControl : UserControl
    {
    }
}
