/*
 * Enumerates the actions that can be requested or reported for autoplay.
 */
namespace Modules.UI
{
    public enum AutoPlayAction
    {
        DoNothing,
        TurnOn,
        TurnOff,
        IsOn,
        IsOff,
    }
}
