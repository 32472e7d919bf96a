// Stand-in for Framework.UI's PopupDragger: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Framework.UI
{
    /// <summary>
    /// The strip of a popup that moves it; the stand-in is a plain control.
    /// </summary>
    public class PopupDragger : Control
    {
    }
}
