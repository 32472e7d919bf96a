/*
 * Listens on a named communication point and turns incoming XML into entries in the notification
 * system. The Server created in the constructor calls ProcessXml for each message. Only a root
 * element named "notification" posts its text attribute at high priority. A message that fails to
 * parse posts a fixed warning instead.
 */
using System;

using System.Xml;
using System.Xml.Linq;

using Components.UI.Config;
using FrameWork.Communication3.CLR;

namespace Components.UI.Ext
{
    public class GalvavikEngineNotificationServer : CommunicationsServerInterface
    {
        private Server m_server;

        public GalvavikEngineNotificationServer(string CommPointName)
        {
            // The server is given this instance, which is how ProcessXml is reached.
            m_server = new Server(CommPointName, this);
        }

        public override void ProcessXml(Xml p_msg)
        {
            XElement message = null;
            try
            {
                // Any parse failure posts the "Incomplete" message and stops, so the second block
                // never sees bad XML.
                message = XElement.Parse(p_msg.GetDataString());
            } 
            catch
            {
                NotificationSystem.Instance.AddMessage("Incomplete Hardware Output Response." ,false, false);
                return;
            }

            try
            {
                // Other root names are ignored silently. A missing text attribute casts to a null
                // string.
                if(message != null && message.Name == "notification")
                    NotificationSystem.Instance.AddMessage((String)message.Attribute("text"), PriorityLevel.High, false , false);            
            }
            catch
            {
                NotificationSystem.Instance.AddMessage("Galvavik Engine notification received, but failed to process.", false, false);
            }
        }
    }
}
