// Stand-in for Components.UI.Controls' NormalizedTabControl: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class NormalizedTabControl : TabControl
    {
        /// <summary>
        /// True while the control evens out its tabs' sizes (selection changes then are its own,
        /// not the user's); this stand-in does not resize its tabs, so it never is.
        /// </summary>
        public bool IsNormalizing { get; private set; }
    }
}
