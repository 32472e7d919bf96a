using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Components.UI.Shortcuts;

namespace Components.UI.Macros
{
    /// <summary>
    /// The type, range and current state of one shortcut command of a macro, as told to a
    /// subscribed client.
    /// </summary>
    internal sealed class CommandInfo
    {
        public string Type { get; set; }
        public string Min { get; set; }
        public string Max { get; set; }
        public string CurrentValue { get; set; }
    }

    /// <summary>
    /// A client (a named mailbox, such as an OSC or control-surface listener) that asked to follow
    /// a macro. SendInfo tells it the macro's parameters:
    /// <code>
    /// &lt;macro_info name="macro"&gt;&lt;parameter shortcut="..." type="Double" min="0.0" max="1.0" value="0.5" /&gt;&lt;/macro_info&gt;
    /// </code>
    /// and, while attached, each state change of a followed shortcut is sent as
    /// <code>&lt;macro_feedback name="macro" shortcut="..." value="..." /&gt;</code>.
    /// </summary>
    internal sealed class Subscription
    {
        private const int SendTimeout = 500;

        private readonly object m_lock = new object();
        private readonly List<string> m_attached = new List<string>();

        public Subscription(string clientName)
        {
            ClientName = clientName;
        }

        public string ClientName { get; }

        /// <summary>
        /// The name of the followed macro; it follows the macro's renames.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The macro's parameter commands, by shortcut name.
        /// </summary>
        public Dictionary<string, CommandInfo> Values { get; } = new Dictionary<string, CommandInfo>();

        public void SendInfo()
        {
            var info = new XElement("macro_info", new XAttribute("name", Name ?? string.Empty));
            lock (m_lock)
            {
                foreach (var pair in Values)
                {
                    info.Add(new XElement("parameter",
                        new XAttribute("shortcut", pair.Key),
                        new XAttribute("type", pair.Value.Type ?? string.Empty),
                        new XAttribute("min", pair.Value.Min ?? string.Empty),
                        new XAttribute("max", pair.Value.Max ?? string.Empty),
                        new XAttribute("value", pair.Value.CurrentValue ?? string.Empty)));
                }
            }

            Send(info);
        }

        /// <summary>
        /// Follows the state of every parameter command.
        /// </summary>
        public void AttachToShortcuts()
        {
            List<string> keys;
            lock (m_lock)
                keys = new List<string>(Values.Keys);

            foreach (var key in keys)
                AttachToShortcut(key);
        }

        /// <summary>
        /// Follows the state of one shortcut; a shortcut already followed is not attached twice.
        /// </summary>
        public void AttachToShortcut(string shortcut)
        {
            if (string.IsNullOrEmpty(shortcut))
                return;

            lock (m_lock)
            {
                if (m_attached.Contains(shortcut))
                    return;
                m_attached.Add(shortcut);
            }

            Shortcuts.Shortcuts.GetShortcuts().AttachToStateChange(shortcut, OnStateChanged);
        }

        public void DetachFromShortcuts()
        {
            List<string> attached;
            lock (m_lock)
            {
                attached = new List<string>(m_attached);
                m_attached.Clear();
            }

            foreach (var shortcut in attached)
                Shortcuts.Shortcuts.GetShortcuts().RemoveFromStateChange(shortcut, OnStateChanged);
        }

        private void OnStateChanged(object sender, FeedbackEventArgs e)
        {
            string value = e.Value?.ToString() ?? string.Empty;
            lock (m_lock)
            {
                if (e.ShortcutName != null && Values.TryGetValue(e.ShortcutName, out CommandInfo info))
                    info.CurrentValue = value;
            }

            Send(new XElement("macro_feedback",
                new XAttribute("name", Name ?? string.Empty),
                new XAttribute("shortcut", e.ShortcutName ?? string.Empty),
                new XAttribute("value", value)));
        }

        private void Send(XElement message)
        {
            using (var messenger = new FrameWork.Communication3.CLR.Xml(message.ToString(SaveOptions.None)))
            {
                messenger.Send(ClientName, SendTimeout);
            }
        }
    }
}
