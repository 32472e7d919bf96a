/*
 * Forwards each incoming XML message's data string into a framebuffer bin through an overridden
 * message handler, and drops messages when no bin was supplied.
 */
using FrameWork.Communication3.CLR;

namespace Components.UI.Switcher
{
    public class FramebufferBinServer : CommunicationsServerInterface
    {
        private FrameBufferBin m_fbBin;
        private Server m_server;

        public FramebufferBinServer(FrameBufferBin fbBin, string frameCommPoint)
        {
            m_fbBin = fbBin;
            m_server = new Server(frameCommPoint, this);
        }

        public override void ProcessXml(Xml p_msg)
        {
            // The constructor does not reject a null bin, so messages are ignored rather than
            // throwing here.
            if (m_fbBin == null)
                return;

            m_fbBin.AddFc3Message(p_msg.GetDataString());
        }
    }
}
