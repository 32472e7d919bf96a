// Stand-in for Components.UI.Controls' RangeAnimator (the styled knob and slider): the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A value within a range that the user drags; a plain slider.
    /// </summary>
    public class RangeAnimator : Slider
    {
    }
}
