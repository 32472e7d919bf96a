using System;
using System.Xml.Linq;

using Components.UI.Config;
using FrameWork.Communication3.CLR;

namespace Modules.UI
{
    /// <summary>
    /// Listens on the given communication point for the Viz Engine input's notifications and shows
    /// each one's message in the notification list; an "error" level is shown as high priority.
    /// </summary>
    public class VizEngineNotificationServer : CommunicationsServerInterface
    {
        private readonly Server m_server;

        public VizEngineNotificationServer(string responseName)
        {
            m_server = new Server(responseName, this);
        }

        public override void ProcessXml(Xml p_msg)
        {
            XElement el;
            try
            {
                el = XElement.Parse(p_msg.GetDataString());
            }
            catch (Exception)
            {
                return;
            }

            string message = (string)el.Attribute("message") ?? el.Value;
            if (string.IsNullOrEmpty(message))
                return;

            bool isError = string.Equals((string)el.Attribute("level"), "error", StringComparison.OrdinalIgnoreCase);
            NotificationSystem.Instance.AddMessage(message, isError ? PriorityLevel.High : PriorityLevel.Normal);
        }
    }
}
