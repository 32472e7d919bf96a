namespace Components.UI.Ext
{
    /// <summary>
    /// The media side of a host's <see cref="Controllers"/>; the hosts add what they ask of it.
    /// </summary>
    public class MediaController
    {
    }
}
