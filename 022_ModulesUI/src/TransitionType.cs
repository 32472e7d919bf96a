/*
 * Lists the transition controls. Count, equal to 3, follows the three kinds.
 */
namespace Modules.UI
{
    public enum TransitionType
    {
        Tbar,
        OverlayTransition,
        FadeToBlack,
        Count
    }
}
