using System.Xml.Linq;
using Modules2.Replay.WPF;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Video sources of the main tee: the switcher inputs from INPUT_1 on and the external (bus)
    /// feeds from EXTERNAL_0 on; NULL is no source.
    /// </summary>
    public enum TeeInID_Video
    {
        NULL = -1,
        INPUT_1 = 0,
        EXTERNAL_0 = 64
    }

    /// <summary>
    /// Audio sources of the main tee, numbered as the video ones.
    /// </summary>
    public enum TeeInID_Audio
    {
        NULL = -1,
        INPUT_1 = 0,
        EXTERNAL_0 = 64
    }

    /// <summary>
    /// Video destinations of the main tee: the Windows display driver, the external outputs from
    /// EXTOUT_0 on and the switcher inputs from SWITCHER_0 on.
    /// </summary>
    public enum TeeOutID_Video
    {
        OUTPUT_WINDOWS_DRIVER = 0,
        EXTOUT_0 = 1,
        SWITCHER_0 = 65
    }

    /// <summary>
    /// Audio destinations of the main tee: the outputs from OUTPUT_1 on and the switcher (mixer)
    /// inputs from SWITCHER_0 on.
    /// </summary>
    public enum TeeOutID_Audio
    {
        OUTPUT_1 = 0,
        SWITCHER_0 = 64
    }

    /// <summary>
    /// Routes sources to destinations of the engine's main tee: each call sends one tee_update
    /// message to the tee's command server; its replies are ignored.
    /// </summary>
    public class TeeConfig : IXmlMessageReceiver
    {
        private const string m_xml_dest_name = "main_tee:command";
        private XmlCommunicationServer m_XmlServer;

        public TeeConfig()
        {
            m_XmlServer = new XmlCommunicationServer(this, "main_tee:response", false);
        }

        public void ReceiveXml(XElement xml)
        {
        }

        public TeeOutID_Video IndexToVidOutID_ExtOut(int index)
        {
            return (TeeOutID_Video)((int)TeeOutID_Video.EXTOUT_0 + index);
        }

        public TeeOutID_Video IndexToVidOutID_Swit(int index)
        {
            return (TeeOutID_Video)((int)TeeOutID_Video.SWITCHER_0 + index);
        }

        public TeeOutID_Audio IndexToAudOutID_Swit(int index)
        {
            return (TeeOutID_Audio)((int)TeeOutID_Audio.SWITCHER_0 + index);
        }

        public void Route(TeeInID_Video input, TeeOutID_Video output)
        {
            if (input != TeeInID_Video.NULL)
                Send("video", new XElement("assign", new XAttribute("in", (int)input), new XAttribute("out", (int)output)));
        }

        public void Route(TeeInID_Audio input, TeeOutID_Audio output)
        {
            if (input != TeeInID_Audio.NULL)
                Send("audio", new XElement("assign", new XAttribute("in", (int)input), new XAttribute("out", (int)output)));
        }

        public void Clear(TeeOutID_Video output)
        {
            Send("video", new XElement("remove", new XAttribute("out", (int)output)));
        }

        public void Clear(TeeOutID_Audio output)
        {
            Send("audio", new XElement("remove", new XAttribute("out", (int)output)));
        }

        private void Send(string group, XElement change)
        {
            m_XmlServer.Send(m_xml_dest_name, false, new XElement("tee_update", new XElement(group, change)).ToString());
        }
    }
}
