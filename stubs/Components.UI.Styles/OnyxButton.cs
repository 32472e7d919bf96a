// Stand-in for Components.UI.Styles' OnyxButton: the product's styled controls are not here.
using System.Windows.Controls;

namespace Components.UI.Styles
{
    public class OnyxButton : Button
    {
    }
}
