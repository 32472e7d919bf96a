// Stand-in for Components.UI.Controls' VUVisual: the product's shared WPF controls are not here.
using System.Windows;

namespace Components.UI.Controls
{
    /// <summary>
    /// The drawing of a VU meter; the stand-in draws nothing.
    /// </summary>
    public class VUVisual : FrameworkElement
    {
    }
}
