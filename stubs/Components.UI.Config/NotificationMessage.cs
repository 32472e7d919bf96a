// Replacement for Components.UI.Config's notification entry, written from its callers.
namespace Components.UI.Config
{
    /// <summary>
    /// One message of the <see cref="NotificationSystem"/>.
    /// </summary>
    public class NotificationMessage
    {
        public NotificationMessage(string message, PriorityLevel priority)
        {
            Message = message;
            Priority = priority;
        }

        public string Message { get; }
        public PriorityLevel Priority { get; }

        /// <summary>
        /// The file or address the message names, if any.
        /// </summary>
        public string FilePath { get; set; }

        public string Link { get; set; }

        public bool System { get; set; }
        public Framework.UI.Thumbnail Thumbnail { get; set; }
        public bool IsClip { get; set; }
        public bool IsStill { get; set; }
    }
}
