/*
 * Receives XML messages on a named comms server and acts only on "html_response" elements,
 * dispatching on their action attribute. Navigation changes update Controller, raise
 * ResponseReceived and can trigger a preset-assign shortcut. Title and auth messages are forwarded
 * to Controller, thumbnails trigger a load shortcut, and memory warnings post a notification. Only
 * non-negative ids raise the event or shortcuts, which use one-based buffer numbers (id + 1).
 */
using FrameWork.Communication3.CLR;
using System;
using System.Net;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI;
using Components.UI.Shortcuts;

namespace Components.UI.WebBrowser
{
    public class HtmlHostResponseServer : CommunicationsServerInterface
    {
        /// <summary>
        /// Raised only for nav_change messages with a non-negative id, with Data set to the new
        /// URL.
        /// </summary>
        public event EventHandler<ResponseReceivedEventArgs> ResponseReceived;
        public class ResponseReceivedEventArgs
        {
            public int HostId { get; set; }
            public string Data { get; set; }
        }

        Server m_server;
        string m_receiverName;
        public string ReceiverName
        {
            get
            {
                return m_receiverName;
            }
        }

        /// <summary>
        /// When false, no shortcuts fire, but Controller updates and ResponseReceived still happen.
        /// </summary>
        bool m_isTriggerShortcuts = true;
        public HtmlHostResponseServer(string receiverName, bool isTriggerShortcuts = true)
        {
            m_receiverName = receiverName;
            m_isTriggerShortcuts = isTriggerShortcuts;

            m_server = new Server( receiverName, this, true );
        }

        public override void ProcessXml(Xml p_msg)
        {
            // The parse runs outside the try block below, so malformed message text throws to the
            // caller.
            ProcessXml(XElement.Parse(p_msg.GetDataString()));
        }

        public void ProcessXml(XElement xml)
        {
            if (xml.Name != "html_response")
            {
                return;
            }

            try
            {
                // The explicit cast throws when the id attribute is missing or not an integer; the
                // empty catch then drops the whole message.
                int id = (int)xml.Attribute("id");
                switch ((String)xml.Attribute("action"))
                {
                    case "thumbnail_generated":
                        if ( id >= 0 && m_isTriggerShortcuts )
                        {
                            ShortcutEventArgs e = new ShortcutEventArgs();
                            e.SetValue("filename", (string)xml.Attribute("filename") );
                            // Converts the zero-based id to a one-based name, e.g. id 0 triggers
                            // "bfr1_load_thumbnail".
                            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut( String.Format( "bfr{0}_load_thumbnail", id + 1 ), e, false );
                        }
                        break;

                    case "nav_change":
                        {
                            // Controller is updated for every id, including negative ones that
                            // never reach the event or shortcut.
                            Controller.UpdateUrl(xml.Value, id);

                            if( id >= 0 )
                            {
                                ResponseReceived?.Invoke(this, new ResponseReceivedEventArgs
                                {
                                    HostId = id,
                                    Data = xml.Value
                                });
                                if( m_isTriggerShortcuts )
                                {
                                    ShortcutEventArgs e = new ShortcutEventArgs();
                                    e.SetValue( "index", id + 1 );
                                    e.SetValue( "filename", xml.Value );
                                    Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut( "framebuffer_preset_assign", e, false );
                                }
                            }
                        }
                        break;

                    case "title_change":
                        // Titles arrive URL-encoded and are decoded before caching, e.g.
                        // "My%20Page" becomes "My Page".
                        Controller.UpdateTitle( WebUtility.UrlDecode(xml.Value ), id);
                        break;

                    case "auth_request":
                        Controller.RequestCredentials(xml.Value, id);
                        break;

                    case "memory_warning":
                        // Integer division by 1024 produces the figure shown as MiB, e.g. a
                        // memused of 2097152 is reported as 2048.
                        UInt64 memUsed = (ulong)xml.Attribute( "memused" );
                        NotificationSystem.Instance.AddMessage( String.Format( "HTML Buffers are currently using ({0} MiB) of system memory, which may have detrimental effects on system performance.  Please consider disabling unnecessary HTML Buffers.", memUsed / 1024), PriorityLevel.MediumHigh, false, false );
                        break;
                }
            }
            catch { }
        }
    }
}
