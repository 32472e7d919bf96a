/*
 * Controls the timecode module and feeds it audio from a discovered line input. Changing EnableLTC
 * or TimeCodeOffset sends a timecode message with the enabled flag and the offset in 100 ns ticks.
 * Each such message also goes to an optional proxy server, and the EnableLTC value is saved in the
 * session. When a ds_inputs message names an input starting with "Line", the UI thread maps that
 * input to the timecode frame destination, sets master volume and, for numeric ids, resends the
 * timecode settings. Only the constructor taking xmlServerName creates the XML server that
 * ReceiveXml and RouteSystemAudio rely on.
 */
using Components.UI.Config;
using Components.UI.VideoControls;
using FrameWork.Communication3.CLR;
using System;
using System.ComponentModel;
using System.Xml.Linq;

using Modules2.Replay.WPF;
namespace Components.UI.Ext
{
    public class TimecodeController : IXmlMessageReceiver, INotifyPropertyChanged, IDisposable
    {
        private const string DSInputServer = "ds_input:command";
        private const string TimeCodeServer = "timecode:command";

        // Private members
        private readonly IExtApp m_App;

        private TimeSpan _TimeCodeOffset = TimeSpan.Zero;
        /// <summary>
        /// Assigning an equal value sends nothing. Any change is sent at once; for example, a
        /// 1-second offset is sent as offset_100ns 10000000.
        /// </summary>
        public TimeSpan TimeCodeOffset { get { return this._TimeCodeOffset; } set { if (this._TimeCodeOffset == value) { return; } else { this._TimeCodeOffset = value; this.SendTimeCodeModuleMessage(); } } }
        private XmlCommunicationServer m_XmlServer;

        /// <summary>
        /// This stays false until ReceiveXml finds a Line input, and it is then set on the UI
        /// thread.
        /// </summary>
        private bool m_b_have_ds_input_ids;

        private bool _EnableLTC = false;

        public TimecodeController(string xmlServerName, string proxy_svr_name = "")
        {
            this.m_App = System.Windows.Application.Current as IExtApp;
            if (this.m_App != null)
            {
                // With no IExtApp application, m_XmlServer stays null and no messages are
                // received.
                this.m_XmlServer = new XmlCommunicationServer(this, xmlServerName, false);
            }
            this._ProxyServerName = proxy_svr_name;
        }

        private string _ProxyServerName = String.Empty;
        /// <summary>
        /// This constructor creates no XML server. It restores EnableLTC from the session through
        /// the property, so a stored value that differs from false is sent and saved again right
        /// away.
        /// </summary>
        public TimecodeController(string proxy_svr_name = "")
        {
            string bSuccessSet = SessionHandler.GetSessionHandler().GetAttribute("EnableLTC");
            if (!String.IsNullOrEmpty(bSuccessSet))
            {
                // Boolean.Parse accepts only "true" or "false", ignoring case. Any other text
                // throws here.
                this.EnableLTC = Boolean.Parse(bSuccessSet);
            }
            this._ProxyServerName = proxy_svr_name;
        }

        public Boolean EnableLTC
        {
            get
            {
                return this._EnableLTC;
            }
            set
            {
                if (this._EnableLTC == value)
                {
                    return;
                }
                // The field is set before notifying and sending, so both see the new value.
                this._EnableLTC = value;
                NotifyPropertyChanged("EnableLTC");
                this.SendTimeCodeModuleMessage();
            }
        }

        /// <summary>
        /// Re-reads the session value with the same rules as the constructor. If the value is
        /// unchanged, nothing is sent.
        /// </summary>
        public void Load()
        {
            string bSuccessSet = SessionHandler.GetSessionHandler().GetAttribute("EnableLTC");
            if (!String.IsNullOrEmpty(bSuccessSet))
            {
                this.EnableLTC = Boolean.Parse(bSuccessSet);
            }
        }

        private void RouteSystemAudio(String ds_lineID)
        {
            //exit prior to sending messages if no discovery server inputs have been discovered
            if (!this.m_b_have_ds_input_ids)
            {
                return;
            }
            XElement mapping = new XElement("ds_inputs");
            mapping.Add(
                new XElement("mapping", new XAttribute("id", ds_lineID), new XElement("destination", new XAttribute("name", "timecode:frame")))
            );
            // The mapping routes the discovered input to the timecode:frame destination.
            this.m_XmlServer.Send(DSInputServer, true, mapping.ToString());

            // The master hardware volume ratio is sent as 1.0.
            XElement mute = new XElement("master_hw_volume_ratio", new XAttribute("value", "1.0"));
            this.m_XmlServer.Send(DSInputServer, true, mute.ToString());

            //route timecode module to discover server
            int lineID = -1; //-1 is invalid port routing (input is not a port)
            // Timecode is sent here only for a numeric, non-negative line ID; the enabled flag
            // follows the EnableLTC setting.
            if (int.TryParse(ds_lineID, out lineID) == true && lineID >= 0)
            {
                // Unlike SendTimeCodeModuleMessage, this goes through m_XmlServer and is not
                // mirrored to the proxy or the session.
                XElement toggle_timecode = new XElement("timecode",
                new XAttribute("enabled", this._EnableLTC),
                new XAttribute("offset_100ns", this._TimeCodeOffset.Ticks));

                this.m_XmlServer.Send(TimeCodeServer, true, toggle_timecode.ToString());
            }
        }

        private void SendTimeCodeModuleMessage()
        {
            // The message is built once and then sent to the timecode server and, when set, to the
            // proxy server.
            var xmlMessage = new Xml(new XElement("timecode",
                new XAttribute("enabled", this._EnableLTC),
                new XAttribute("offset_100ns", this._TimeCodeOffset.Ticks)
            ).ToString());

            xmlMessage.Send(TimeCodeServer);
            if (!String.IsNullOrEmpty(this._ProxyServerName))
            {
                xmlMessage.Send(this._ProxyServerName);
            }

            // EnableLTC is saved on every send, including when only the offset changed.
            SessionHandler.GetSessionHandler().SetAttribute("EnableLTC", this._EnableLTC.ToString(), true);
        }

        public void ReceiveXml(XElement xml)
        {
            if (xml.Name == "ds_inputs")
            {
                //loop through all elements discovered
                String ds_line_ID = String.Empty;
                foreach (XElement element in xml.Elements())
                {
                    // When several inputs match, the last one in document order wins.
                    if ((element.Name == "ds_input") && ((String)element.Attribute("name")).StartsWith("Line"))
                    {
                        ds_line_ID = (String)element.Attribute("id");
                    }
                }

                // BeginInvoke queues the routing on the UI thread without waiting, so the flag and
                // the sends happen after ReceiveXml returns.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    if (!String.IsNullOrEmpty(ds_line_ID))
                    {
                        this.m_b_have_ds_input_ids = true;
                        this.RouteSystemAudio(ds_line_ID);
                    }
                }));
            }
        }

        // INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String property)
        {
            // PropertyChanged is raised only for EnableLTC, not for TimeCodeOffset.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #region IDisposable members

        private bool _Disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls do nothing. The XML server is released only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._Disposed)
            {
                if (disposing)
                {
                    if (this.m_XmlServer != null)
                    {
                        this.m_XmlServer.Dispose();
                        this.m_XmlServer = null;
                    }
                }
                this._Disposed = true;
            }
        }

        #endregion
    }
}
