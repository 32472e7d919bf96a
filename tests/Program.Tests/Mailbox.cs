using System.Collections.Generic;
using System.Xml.Linq;
using FrameWork.Communication3.CLR;

namespace Program.Tests
{
    // A command server under the given name that keeps the data of every message sent to it. A
    // message arrives on its sender's thread, so it is added, and read as XML, under a lock.
    internal sealed class Mailbox : CommunicationsServerInterface
    {
        public readonly List<string> Messages = new List<string>();
        private readonly Server m_server;

        public Mailbox(string name)
        {
            m_server = new Server(name, this);
        }

        // The messages read as XML.
        public List<XElement> Received
        {
            get
            {
                lock (Messages)
                {
                    return Messages.ConvertAll(XElement.Parse);
                }
            }
        }

        public override void ProcessXml(Xml p_msg)
        {
            lock (Messages)
            {
                Messages.Add(p_msg.GetDataString());
            }
        }
    }
}
