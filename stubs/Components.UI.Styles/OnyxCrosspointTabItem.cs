// Stand-in for Components.UI.Styles' OnyxCrosspointTabItem (a tab of the M/E crosspoint pane): the product's shared WPF look is not here.
namespace Components.UI.Styles
{
    public class OnyxCrosspointTabItem : OnyxTabItem
    {
    }
}
