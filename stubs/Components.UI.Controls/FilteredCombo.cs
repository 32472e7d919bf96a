// Stand-in for Components.UI.Controls' FilteredCombo: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A plain combo box; 031's ActionComboBox derives from it.
    /// </summary>
    public class FilteredCombo : ComboBox
    {
    }
}
