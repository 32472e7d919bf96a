// Stand-in for Framework.UI's WindowDragger: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Framework.UI
{
    /// <summary>
    /// The strip of a borderless window's title bar that moves the window; the stand-in is a plain
    /// control.
    /// </summary>
    public class WindowDragger : Control
    {
    }
}
