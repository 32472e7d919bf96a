// Stand-in for Components.UI.Styles' AdvancedExpander: the product's shared WPF look is not here.
using System.Windows.Controls;

namespace Components.UI.Styles
{
    public class AdvancedExpander : Expander
    {
    }
}
