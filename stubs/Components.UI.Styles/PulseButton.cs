// Stand-in for Components.UI.Styles' PulseButton: the product's styled controls are not here.
using System.Windows.Controls.Primitives;

namespace Components.UI.Styles
{
    public class PulseButton : ToggleButton
    {
    }
}
