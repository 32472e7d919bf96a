// Stand-in for FrameWork.Communication3.CLR's named mailbox: the engine's native messaging is not here.
using System;
using System.Collections.Concurrent;

namespace FrameWork.Communication3.CLR
{
    /// <summary>
    /// A named mailbox. Within this process, an <see cref="Xml"/> sent to the name is handed to the
    /// receiver; nothing arrives from outside the process.
    /// </summary>
    public class Server : IDisposable
    {
        private static readonly ConcurrentDictionary<string, Server> ms_servers = new ConcurrentDictionary<string, Server>(StringComparer.OrdinalIgnoreCase);

        private readonly CommunicationsServerInterface m_receiver;

        private readonly string m_name;

        public Server(string name, CommunicationsServerInterface receiver)
        {
            m_receiver = receiver;
            m_name = name;
            if (!string.IsNullOrEmpty(name))
            {
                ms_servers[name] = this;
            }
        }

        /// <summary>
        /// The flag is an option of the engine's mailbox; within this process delivery is the same.
        /// </summary>
        public Server(string name, CommunicationsServerInterface receiver, bool flag)
            : this(name, receiver)
        {
        }

        /// <summary>
        /// Closes the mailbox: nothing sent to its name arrives any more.
        /// </summary>
        public void Dispose()
        {
            if (!string.IsNullOrEmpty(m_name))
            {
                ((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, Server>>)ms_servers).Remove(new System.Collections.Generic.KeyValuePair<string, Server>(m_name, this));
            }
        }

        internal static bool Deliver(string destination, string data)
        {
            if (string.IsNullOrEmpty(destination) || !ms_servers.TryGetValue(destination, out Server server) || server.m_receiver == null)
            {
                return false;
            }
            server.m_receiver.ProcessXml(new Xml(data));
            return true;
        }
    }
}
