// Stand-in for Components.UI.WindowedControls' ClickAwayWindow: the product's styled dialogs are not here.
using System.Windows;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A window that closes on a click outside it; the stand-in is a plain window.
    /// </summary>
    public class ClickAwayWindow : Window
    {
    }
}
