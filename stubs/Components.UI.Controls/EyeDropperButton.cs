// Stand-in for Components.UI.Controls' EyeDropperButton: the product's shared WPF controls are not here.
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    /// <summary>
    /// The button that picks a colour from the screen; the stand-in is a plain toggle button.
    /// </summary>
    public class EyeDropperButton : ToggleButton
    {
    }
}
