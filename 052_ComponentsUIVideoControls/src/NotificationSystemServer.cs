/*
 * Listens on the "ui:notification_messages" channel and turns each XML message it receives into an
 * entry in NotificationSystem.Instance. The text comes from the "message" attribute and the
 * importance from "priority_level".
 */
using System;
using FrameWork.Communication3.CLR;
using Components.UI.Config;
using System.Xml.Linq;

namespace Components.UI.VideoControls
{
    public class NotificationSystemServer : CommunicationsServerInterface
    {
        private Server m_Server;

        public NotificationSystemServer()
        {
            m_Server = new Server("ui:notification_messages", this);
        }

        public override void ProcessXml(Xml p_msg)
        {
            // XElement.Parse throws on malformed XML, and nothing here catches it.
            XElement reader = XElement.Parse(p_msg.GetDataString());
            string? message = reader.Attribute("message")?.Value;
            PriorityLevel priority = PriorityLevel.Low;
            // Matching is case-sensitive, and a missing, unknown or "Low" value leaves priority at
            // Low.
            switch (reader.Attribute("priority_level")?.Value)
            {
                case "Custom":
                    priority = PriorityLevel.Custom;
                    break;
                case "High":
                    priority = PriorityLevel.High;
                    break;
                case "Medium":
                    priority = PriorityLevel.Medium;
                    break;
                case "None":
                    priority = PriorityLevel.None;
                    break;
            }

            // Messages without a "message" attribute are dropped silently.
            if (message != null)
                NotificationSystem.Instance.AddMessage(message, priority, false, false);
        }
    }
}
