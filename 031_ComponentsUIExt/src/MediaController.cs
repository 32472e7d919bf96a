namespace Components.UI.Ext
{
    /// <summary>
    /// The media side of a host's <see cref="Controllers"/>; the hosts add what they ask of it.
    /// </summary>
    public class MediaController
    {
        /// <summary>
        /// Raised when media is added to the host's sources (051's main windows listen to it).
        /// </summary>
        public event System.EventHandler<MediaAddedEventArgs> MediaAddedEvent;
    }

    /// <summary>
    /// What MediaController.MediaAddedEvent tells its listeners.
    /// </summary>
    public class MediaAddedEventArgs : System.EventArgs
    {
    }
}
