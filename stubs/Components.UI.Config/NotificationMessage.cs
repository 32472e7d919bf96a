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
    }
}
