namespace Modules2.Replay.WPF.ViewModels
{
    /// <summary>
    /// The sign-in of a camera that asks for one (its web or control interface): user name and
    /// password, kept with the camera's view model.
    /// </summary>
    public class Auth
    {
        public string UserName { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;
    }
}
