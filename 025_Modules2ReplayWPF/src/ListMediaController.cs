/*
 * Catalogs a show's cliplists and sends the catalog as XML to a named server. Init builds the
 * catalog once and opens the receiving server, ClipListChanged recatalogs one cliplist and resends
 * it, and an incoming "refresh" message triggers another resend on the UI dispatcher.
 */
using System;
using FrameWork.Communication3.CLR;
using Modules2.ListMedia;
using System.Windows;
using System.Xml.Linq;

namespace Modules2.Replay.WPF
{
    public class ListMediaController : CommunicationsServerInterface
    {
        private Session m_mediaLister;
        private string m_receiveServerName;
        private string m_sendToServerName;
        private App m_app;
        private Server m_svr;


        public ListMediaController(string receiveServerName, string sendToServerName)
        {
            m_receiveServerName = receiveServerName;
            m_sendToServerName = sendToServerName;
        }

        public void Init(Components.UI.Config.Config2.Show show)
        {
            if (null == show) return;
            // Later calls are ignored once a session exists, so the catalog is built only once.
            if (null != m_mediaLister) return;
            m_mediaLister = new Session(show);
            m_mediaLister.CatalogAllCliplists();
            init();


        }

        public void ClipListChanged(string id, XElement elt)
        {
            // Before Init has created a session, changes are dropped.
            if (null == m_mediaLister) return;
            m_mediaLister.CatalogCliplist(id, elt);
            transmit_xml(m_mediaLister.ToString());
        }

        private void init()
        {
            if (m_svr == null)
            {
                m_app = Application.Current as App;   
                m_svr = new Server(m_receiveServerName, this);

            }


        }
        private void transmit_xml(string xml)
        {

            Xml msg = new Xml(xml);
            msg.Send(m_sendToServerName);

        }

        public override void ProcessXml(FrameWork.Communication3.CLR.Xml msg)
        {

            // Only the root element name is checked; messages with any other root are ignored.
            if (XElement.Parse(msg.GetDataString()).Name == "refresh")
            {
                // The resend is queued on the application's dispatcher rather than run inside the
                // message handler.
                m_app.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    transmit_xml(m_mediaLister.ToString());
                }));
            }

        }


    }
}
