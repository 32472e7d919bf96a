// Stand-in for Components.UI.Controls' ClickSelectTextBox: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A text box that selects its text on a click; the stand-in is a plain text box.
    /// </summary>
    public class ClickSelectTextBox : TextBox
    {
    }
}
