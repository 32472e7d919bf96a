// Replacement for Components.UI.Config's notification list (NotificationSystem), written from its callers.
using System.Collections.Generic;

namespace Components.UI.Config
{
    /// <summary>
    /// The messages shown to the operator, oldest first. A message given without a priority is
    /// Medium.
    /// </summary>
    public class NotificationSystem
    {
        private static readonly NotificationSystem ms_instance = new NotificationSystem();

        private readonly object m_lock = new object();

        public static NotificationSystem Instance
        {
            get { return ms_instance; }
        }

        public List<NotificationMessage> MessageQueue { get; } = new List<NotificationMessage>();

        public void AddMessage(string message)
        {
            AddMessage(message, PriorityLevel.Medium, false, false);
        }

        public void AddMessage(string message, PriorityLevel priority)
        {
            AddMessage(message, priority, false, false);
        }

        public void AddMessage(string message, bool isModal)
        {
            AddMessage(message, PriorityLevel.Medium, isModal, false);
        }

        public void AddMessage(string message, bool isModal, bool displayInNLE)
        {
            AddMessage(message, PriorityLevel.Medium, isModal, displayInNLE);
        }

        public void AddMessage(string message, PriorityLevel priority, bool isModal, bool displayInNLE)
        {
            lock (m_lock)
            {
                MessageQueue.Add(new NotificationMessage(message, priority));
            }
        }
    }
}
