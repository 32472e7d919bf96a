// Stand-in for FrameWork.Communication3.CLR's event-based listener: the engine's native messaging is not here.
using System;

namespace FrameWork.Communication3.CLR.Experimental
{
    /// <summary>
    /// A named mailbox that raises CommunicationsReceived for each message sent to its name. Only
    /// messages sent from this process (<see cref="Xml.Send(string)"/>) arrive.
    /// </summary>
    public class CommunicationsServer : CommunicationsServerInterface
    {
        private readonly Server m_server;

        public event EventHandler<CommunicationsMessageEventArgs> CommunicationsReceived;

        public CommunicationsServer(string name)
        {
            AppName = name;
            m_server = new Server(name, this);
        }

        /// <summary>The name this listener receives under, which a peer replies to.</summary>
        public string AppName { get; }

        /// <summary>Sends the data to the named mailbox; true when it was delivered.</summary>
        public bool Send(string data, string destination)
        {
            using (var xml = new Xml(data))
            {
                return xml.Send(destination);
            }
        }

        public override void ProcessXml(Xml p_msg)
        {
            CommunicationsReceived?.Invoke(this, new CommunicationsMessageEventArgs(p_msg.GetDataString()));
        }
    }
}
