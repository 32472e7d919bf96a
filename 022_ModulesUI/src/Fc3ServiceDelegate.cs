/*
 * Keeps a table from service names to addresses and forwards messages through it. Registration
 * arrives as XML on the UI|Fc3ServiceDelegate point, where ProcessXml adds, updates or removes an
 * entry. RegisterService sends such a message to that same point. The send_to_service shortcut
 * looks its destination argument up in the table and sends its message text to the mapped address.
 * A destination that is not registered gets nothing.
 */
using FrameWork.Communication3.CLR;
using Components.UI.Shortcuts;
using System.Collections.Generic;

namespace Modules.UI
{
    class Fc3ServiceDelegate : CommunicationsServerInterface
    {
        const string serviceServer = "UI|Fc3ServiceDelegate";
        Server m_server;
        /// <summary>
        /// Maps a service name to the address string used as the Send target; only non-empty
        /// addresses are stored.
        /// </summary>
        Dictionary<string, string> m_service_delegate = new Dictionary<string, string>();

        public Fc3ServiceDelegate()
        {
            m_server = new Server(serviceServer, this);
            Shortcuts.GetShortcuts().AttachToShortcut("send_to_service", OnSendToServiceShortcut);
        }

        void RegisterService(string service, string ip)
        {
            Xml msg = new Xml("<register service=\"" + service + "\" ip=\"" + ip + "\"/>");
            using (msg)
            {
                msg.Send(serviceServer);
            }
        }

        void OnSendToServiceShortcut(object sender, ShortcutEventArgs e)
        {
            if (e != null)
            {
                string destination = null;
                string message = null;
                if (e.HasValue("destination"))
                {
                    destination = (string)e.GetValue("destination");
                }

                if (e.HasValue("message"))
                {
                    message = (string)e.GetValue("message");
                }

                // Both a destination argument and a registered entry for it are needed, otherwise
                // nothing is sent.
                if (destination != null && m_service_delegate.ContainsKey(destination))
                {
                    Xml msg = new Xml(message);
                    using (msg)
                    {
                        msg.Send(m_service_delegate[destination]);
                    }
                }
            }
        }

        public override void ProcessXml(Xml p_msg)
        {
            XmlTree xml = new XmlTree(p_msg.GetDataString());

            try
            {
                string msgType = xml.Type();
                if (msgType != null)
                {
                    if (msgType == "register")
                    {
                        string service = "";
                        string ip = "";
                        // Attributes are read by position: service must be first and ip second, or
                        // that value stays empty. For example, service="a" then ip="b" maps a to
                        // b, but with ip first the service stays empty and nothing changes.
                        if (xml.ParameterKey(0) == "service")
                        {
                            service = xml.ParameterValue(0);
                        }
                        if (xml.ParameterKey(1) == "ip")
                        {
                            ip = xml.ParameterValue(1);
                        }
                        // A known service with an empty ip is removed, and an unknown one with an
                        // empty ip is ignored, so one message form both registers and unregisters.
                        if (!string.IsNullOrEmpty(service))
                        {
                            if (m_service_delegate.ContainsKey(service))
                            {
                                if (!string.IsNullOrEmpty(ip))
                                {

                                    m_service_delegate[service] = ip;
                                }
                                else
                                {
                                    m_service_delegate.Remove(service);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(ip))
                                {
                                    m_service_delegate.Add(service, ip);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                if (xml != null)
                {
                    xml.Dispose();
                }
            }
        }
    }
}
