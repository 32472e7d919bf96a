/*
 * Connects an IXmlMessageReceiver to the messaging layer: outgoing XML is wrapped in an Xml
 * message and sent to a named destination, and XML arriving through ProcessXml is parsed and
 * handed to the receiver. The Server is created once, either in the constructor or on the first
 * send.
 */
using System.Xml;
using System.Xml.Linq;
using Modules2.Replay.WPF;
using FrameWork.Communication3.CLR;

namespace Components.UI.VideoControls
{
    #region Message Server

    public class XmlCommunicationServer : FrameWork.Communication3.CLR.CommunicationsServerInterface
    {
        private IXmlMessageReceiver _receiver = null;
        private string _name = "";
        private bool _initializeOnSend;
        Server _server;

        public XmlCommunicationServer(IXmlMessageReceiver receiver, string serverName, bool initializeOnSend = false)
        {
            _receiver = receiver;
            _name = serverName;
            _initializeOnSend = initializeOnSend;

            // With initializeOnSend, the server is not created until SendImpl first runs.
            if (!_initializeOnSend)
                Initialize();
        }

        public string Name { get { return _name; } }

        public void Send(string destination, bool async, XElement xml)
        {
            SendImpl(destination, async, xml.ToString());
        }

        public void Send(string destination, bool async, string xml)
        {
            SendImpl(destination, async, xml);
        }

        private void Initialize()
        {
            if (_server == null)
                _server = new Server(_name, this);
        }
 
        private void SendImpl(string destination, bool async, string xml)
        {
            // Creates the server on first use, so sending works in either initialisation mode.
            Initialize();

            Xml s = new Xml(xml);

            s.Send(destination);
        }

        /// <summary>
        /// Stops handing messages to the receiver; the server is let go.
        /// </summary>
        public void Dispose()
        {
            _receiver = null;
            _server = null;
        }

        public override void ProcessXml(Xml msg)
        {
            // After Dispose the receiver is null and messages are dropped.
            if (_receiver == null)
                return;

            string msgData = msg.GetDataString();

            XElement data = null;

            // Data that does not parse as XML is ignored rather than passed on.
            try
            {
                data = XElement.Parse(msgData);
            }
            catch (XmlException){}
            
            if (data != null)
                _receiver.ReceiveXml(data);
        }
    }

    #endregion
}
