// Replacement for Components.UI.Config's notification list (NotificationSystem), written from its callers.
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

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

        // Whether WPF is in the process (not so where only the configuration layer runs).
        private static readonly bool ms_wpf = Type.GetType("System.Windows.Application, PresentationFramework", false) != null;

        /// <summary>
        /// The messages, which the views bind: in a WPF application every change is made on the
        /// application's thread (queued there from another thread), where the bindings read it.
        /// </summary>
        public ObservableCollection<NotificationMessage> MessageQueue { get; } = new ObservableCollection<NotificationMessage>();

        /// <summary>Makes a change to the messages under the lock, on the application's thread where there is one.</summary>
        private void Change(Action change)
        {
            Action locked = () => { lock (m_lock) { change(); } };
            if (!ms_wpf || !QueuedOnApplicationThread(locked))
                locked();
        }

        /// <summary>Queues the change on the WPF application's thread when there is one and it is not this one.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool QueuedOnApplicationThread(Action change)
        {
            System.Windows.Threading.Dispatcher dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                return false;
            dispatcher.BeginInvoke(change);
            return true;
        }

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
            Change(() => MessageQueue.Add(new NotificationMessage(message, priority)));
        }

        /// <summary>
        /// Adds a message that names a file or link (its FilePath) and, for display, a link text.
        /// </summary>
        public void AddMessage(string message, PriorityLevel priority, string filePath, string link, bool isModal = false, bool displayInNLE = false)
        {
            Change(() => MessageQueue.Add(new NotificationMessage(message, priority) { FilePath = filePath, Link = link }));
        }

        /// <summary>
        /// Adds a message, marked as a system message as the caller says.
        /// </summary>
        public void AddMessage(string message, PriorityLevel priority, bool failure, bool system = false, bool transient = false)
        {
            Change(() => MessageQueue.Add(new NotificationMessage(message, priority) { System = system }));
        }

        /// <summary>
        /// Adds a message about a new media file (its path and thumbnail), a clip or a still.
        /// </summary>
        public void AddMessage(string message, string filePath, Framework.UI.Thumbnail thumbnail, bool isClip, bool isStill, bool isModal = false, bool displayInNLE = false)
        {
            Change(() => MessageQueue.Add(new NotificationMessage(message, PriorityLevel.Medium) { FilePath = filePath, Thumbnail = thumbnail, IsClip = isClip, IsStill = isStill }));
        }

        /// <summary>
        /// Adds a message with a thumbnail and a link.
        /// </summary>
        public void AddMessage(string message, string filePath, Framework.UI.Thumbnail thumbnail, string link, string linkText, bool isClip, bool isStill, bool transient)
        {
            Change(() => MessageQueue.Add(new NotificationMessage(message, PriorityLevel.Medium) { FilePath = filePath, Thumbnail = thumbnail, Link = link, IsClip = isClip, IsStill = isStill }));
        }

        public void RemoveMessage(int index)
        {
            Change(() =>
            {
                if (index >= 0 && index < MessageQueue.Count)
                {
                    MessageQueue.RemoveAt(index);
                }
            });
        }

        public void ClearMessageQueue()
        {
            Change(() => MessageQueue.Clear());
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
