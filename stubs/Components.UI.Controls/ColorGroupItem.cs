// Stand-in for Components.UI.Controls' ColorGroupItem (a colour swatch shown as a menu header): the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class ColorGroupItem : UserControl
    {
    }
}
