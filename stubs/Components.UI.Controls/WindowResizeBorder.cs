// Stand-in for Components.UI.Controls' WindowResizeBorder: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// The frame that a borderless window is resized by; here a plain content control.
    /// </summary>
    public class WindowResizeBorder : ContentControl
    {
    }
}
