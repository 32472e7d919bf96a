/*
 * Sends fixed XML audio-routing commands to the split_sound_tee:command destination through an
 * XmlCommunicationServer. The server is created in the constructor, which also names
 * split_sound_tee:response for replies. Each Send method posts one preset tee_update message, and
 * incoming XML is ignored.
 */
using System.Xml.Linq;
using Modules2.Replay.WPF;
using System.Windows;
using Components.UI.WindowedControls;

namespace Components.UI.VideoControls
{
    public class TeeSoundConfig : IXmlMessageReceiver
    {
        private const string m_xml_dest_name = "split_sound_tee:command";
        private const string m_xml_msg_REM =
            "<tee_update> <audio> <remove out=\"1\" /> </audio> </tee_update>";
        /// <summary>
        /// Assigns input 0 to output 1 only; ON assigns it to outputs 0 and 1, OFF keeps just
        /// output 0, and REM removes output 1.
        /// </summary>
        private const string m_xml_msg_ASG =
            "<tee_update> <audio> <assign in=\"0\" out=\"1\" />                               </audio> </tee_update>";
        private const string m_xml_msg_ON =
            "<tee_update> <audio> <assign in=\"0\" out=\"0\" /> <assign in=\"0\" out=\"1\" /> </audio> </tee_update>";
        private const string m_xml_msg_OFF =
            "<tee_update> <audio> <assign in=\"0\" out=\"0\" />                               </audio> </tee_update>";
        private XmlCommunicationServer m_XmlServer;
        #region IXmlMessageReceiver Members

        /// <summary>
        /// Replies from the tee are accepted but not acted on.
        /// </summary>
        public void ReceiveXml(XElement xml)
        {
        }

        #endregion

        #region Constructor

        public TeeSoundConfig()
        {
            if (m_XmlServer == null)
                m_XmlServer = new XmlCommunicationServer(this,
                    "split_sound_tee:response"
                    , false);

        }
        #endregion

        public void SendTeeExtSoundOFF()
        {
            // Each sender returns without sending when no server exists.
            if (m_XmlServer == null)
                return;
            m_XmlServer.Send(m_xml_dest_name, false, m_xml_msg_OFF);
        }
        public void SendTeeExtSoundON()
        {
            if (m_XmlServer == null)
                return;
            m_XmlServer.Send(m_xml_dest_name, false, m_xml_msg_ON);

        }
        public void SendTeeExtSoundREM()
        {
            if (m_XmlServer == null)
                return;
            m_XmlServer.Send(m_xml_dest_name, false, m_xml_msg_REM);
        }
        public void SendTeeExtSoundASG()
        {

            if (m_XmlServer == null)
                return;
            m_XmlServer.Send(m_xml_dest_name, false, m_xml_msg_ASG);
        }
    }
}
