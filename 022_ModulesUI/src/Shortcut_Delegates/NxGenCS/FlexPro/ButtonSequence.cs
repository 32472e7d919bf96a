/*
 * Declares an empty class in the same namespace as ButtonBrightness.
 */
namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    class ButtonSequence
    {
    }
}
