/*
 * Exposes ten read-only button names for a stripe: the main name, eight numbered Me names and the
 * PreViz name.
 */
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    //Bascically NAMES the buttons for cs., etc.,
    public interface ISetStripeCSButtonNames
    {
        string MainBtnName { get; }
        string Me1BtnName { get; }
        string Me2BtnName { get; }
        string Me3BtnName { get; }
        string Me4BtnName { get; }
        string Me5BtnName { get; }
        string Me6BtnName { get; }
        string Me7BtnName { get; }
        string Me8BtnName { get; }
        string PreVizBtnName { get; }

    }
}
