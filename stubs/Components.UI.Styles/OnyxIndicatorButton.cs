// Stand-in for Components.UI.Styles' OnyxIndicatorButton: the product's styled controls are not here.
namespace Components.UI.Styles
{
    public class OnyxIndicatorButton : OnyxButton
    {
    }
}
