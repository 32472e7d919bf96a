namespace Components.UI.Ext
{
    /// <summary>
    /// The launcher side of a host's <see cref="Controllers"/>; the hosts add what they ask of it.
    /// </summary>
    public class LauncherController
    {
    }
}
