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
            m_server = new Server(name, this);
        }

        public override void ProcessXml(Xml p_msg)
        {
            CommunicationsReceived?.Invoke(this, new CommunicationsMessageEventArgs(p_msg.GetDataString()));
        }
    }
}
