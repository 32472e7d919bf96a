// Stand-in for Components.UI.Styles' OnyxLowerTabItem (a tab of the lower pane): the product's shared WPF look is not here.
namespace Components.UI.Styles
{
    public class OnyxLowerTabItem : OnyxTabItem
    {
    }
}
