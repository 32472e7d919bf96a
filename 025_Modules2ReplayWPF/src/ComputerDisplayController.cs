using System.Xml.Linq;
using Components.UI.VideoControls;

namespace Modules2.Replay.WPF
{
    public class ComputerDisplayController : IXmlMessageReceiver
    {
        public ComputerDisplayController(int display_index, string display_name, string my_name)
        {
            m_display_idx = display_index;
            if (!string.IsNullOrEmpty(display_name))
                m_display_name = display_name;
            else
                m_display_name = string.Format("display|{0}:command", display_index);
            // When my_name is empty, the server is registered under a response name built from the
            // index; otherwise my_name is passed as given.
            if (string.IsNullOrEmpty(my_name))
                my_name = string.Format("display|{0}:response", display_index);

            // my_name is never null or empty at this point.
            m_XmlServer = new XmlCommunicationServer(this, my_name, false);
        }

        public void EnableDisplay(bool enabled)
        {
            IsEnabled = enabled;

            // The enabled state is stored before sending, so a later refresh resends this same
            // value.
            m_XmlServer.Send(m_display_name, false, string.Format("<display enabled=\"{0}\" />", enabled ? "true" : "false"));
        }

        public int DisplayIndex { get { return m_display_idx; } }

        public bool IsEnabled { get; set; }

        #region IXmlMessageReceiver implementation

        /// <summary>
        /// IXmlMessageReceiver implementation
        /// </summary>
        void IXmlMessageReceiver.ReceiveXml(XElement xml)
        {
            // A refresh message replays the last requested state; other messages are ignored.
            if (xml.Name == "refresh")
            {
                EnableDisplay(IsEnabled);
            }
        }

        #endregion

        int m_display_idx;
        string m_display_name;
        XmlCommunicationServer m_XmlServer;
    }
}
