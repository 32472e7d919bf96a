namespace Modules2.Replay.WPF.ViewModels
{
    /// <summary>
    /// The sign-in of a camera that asks for one (its web or control interface), kept with the
    /// camera's view model.
    /// </summary>
    public class Auth
    {
    }
}
