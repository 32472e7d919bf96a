// Stand-in for Components.UI.Controls' DoubleClickPopup: the product's shared WPF controls are not here.
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    /// <summary>
    /// A popup that a double click opens; IgnoreMouseActivity tells it to let the mouse activity of
    /// that double click pass. The stand-in is a plain popup that keeps the setting.
    /// </summary>
    public class DoubleClickPopup : Popup
    {
        public bool IgnoreMouseActivity { get; set; }
    }
}
