// Replacement for Components.UI.Config's notification list (NotificationSystem), written from its callers.
using System;
using System.Collections.Generic;

namespace Components.UI.Config
{
    /// <summary>
    /// Which media players and graphics buffers the host's switcher has; no message is told apart
    /// by them here, so they are not kept.
    /// </summary>
    public class NotificationSystemConfig
    {
        public NotificationSystemConfig(bool hasDdr1, bool hasDdr2, bool hasDdr3, bool hasDdr4, bool hasGfx1, bool hasGfx2, bool hasGfx3, bool hasGfx4)
        {
        }
    }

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

        /// <summary>
        /// The product that the notifications are about, as the host names it.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// The brand the notifications are shown under, as the host names it.
        /// </summary>
        public string Branding { get; set; }

        /// <summary>
        /// When the host's start began; no start-up report is made from it here.
        /// </summary>
        public void StartBootTimer(DateTime start)
        {
        }

        /// <summary>
        /// As StartBootTimer, with what the start-up report names: the product (kept as
        /// ProductName), its version, the NDI runtime's version and the brand.
        /// </summary>
        public void StartBootTimer(DateTime start, string productName, string productVersion = null, string ndiVersion = null, string brand = null)
        {
            StartBootTimer(start);
            ProductName = productName;
        }

        /// <summary>
        /// Which media players and graphics buffers the host's switcher has (022 sets it once its
        /// columns are known).
        /// </summary>
        public NotificationSystemConfig NotificationSystemConfig { get; set; }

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

        /// <summary>
        /// Adds a message that names a file or link (its FilePath) and, for display, a link text.
        /// </summary>
        public void AddMessage(string message, PriorityLevel priority, string filePath, string link, bool isModal = false, bool displayInNLE = false)
        {
            lock (m_lock)
            {
                MessageQueue.Add(new NotificationMessage(message, priority) { FilePath = filePath, Link = link });
            }
        }

        /// <summary>
        /// Adds a message, marked as a system message as the caller says.
        /// </summary>
        public void AddMessage(string message, PriorityLevel priority, bool failure, bool system = false, bool transient = false)
        {
            lock (m_lock)
            {
                MessageQueue.Add(new NotificationMessage(message, priority) { System = system });
            }
        }

        /// <summary>
        /// Adds a message about a new media file (its path and thumbnail), a clip or a still.
        /// </summary>
        public void AddMessage(string message, string filePath, Framework.UI.Thumbnail thumbnail, bool isClip, bool isStill, bool isModal = false, bool displayInNLE = false)
        {
            lock (m_lock)
            {
                MessageQueue.Add(new NotificationMessage(message, PriorityLevel.Medium) { FilePath = filePath, Thumbnail = thumbnail, IsClip = isClip, IsStill = isStill });
            }
        }

        /// <summary>
        /// Adds a message with a thumbnail and a link.
        /// </summary>
        public void AddMessage(string message, string filePath, Framework.UI.Thumbnail thumbnail, string link, string linkText, bool isClip, bool isStill, bool transient)
        {
            lock (m_lock)
            {
                MessageQueue.Add(new NotificationMessage(message, PriorityLevel.Medium) { FilePath = filePath, Thumbnail = thumbnail, Link = link, IsClip = isClip, IsStill = isStill });
            }
        }

        public void RemoveMessage(int index)
        {
            lock (m_lock)
            {
                if (index >= 0 && index < MessageQueue.Count)
                {
                    MessageQueue.RemoveAt(index);
                }
            }
        }

        public void ClearMessageQueue()
        {
            lock (m_lock)
            {
                MessageQueue.Clear();
            }
        }

        /// <summary>
        /// Marks every message as read; the messages keep no read state, so nothing changes.
        /// </summary>
        public void MarkAllRead()
        {
        }

        /// <summary>
        /// Marks the message as one the user chose to hide; the messages keep no such mark, so
        /// nothing changes (the caller removes the message itself).
        /// </summary>
        public static void SetShouldHideFlag(NotificationMessage message)
        {
        }
    }
}
