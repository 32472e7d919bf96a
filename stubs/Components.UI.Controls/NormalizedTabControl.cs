// Stand-in for Components.UI.Controls' NormalizedTabControl: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class NormalizedTabControl : TabControl
    {
    }
}
