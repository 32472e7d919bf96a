// Stand-in for Components.UI.Controls' TimeCodeDisplay: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A time code field.
    /// </summary>
    public class TimeCodeDisplay : Control
    {
    }
}
