// Stand-in for Components.UI.Controls' PopupNonTopmost: the product's shared WPF controls are not here.
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    /// <summary>
    /// A popup that does not stay above other windows; the stand-in is a plain popup.
    /// </summary>
    public class PopupNonTopmost : Popup
    {
    }
}
