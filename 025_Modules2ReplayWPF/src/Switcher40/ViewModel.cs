// Stand-in for the Switcher 40 control surface's panel: the surface (a device) is not here.
namespace Modules2.Replay.WPF.Switcher40
{
    /// <summary>
    /// The view model of the switcher control surface's replay panel, made once the replay is
    /// configured; with no surface it does nothing.
    /// </summary>
    public class ViewModel
    {
        public ViewModel(MainController controller)
        {
        }
    }
}
