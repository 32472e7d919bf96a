using FrameWork.Communication3.CLR;
using Components.UI.Config;
using System;
using System.Xml.Linq;

namespace Modules.UI
{
    /// <summary>
    /// Receives hardware output reports, forwards refresh requests to the UI thread and tracks
    /// genlock frame lock.
    /// </summary>
    public class HardwareOutResponseServer : CommunicationsServerInterface
    {
        bool _IsGenlockFrameLocked;
        Server m_server;   // Our Communications Point
        /// <summary>
        /// The owner's dispatcher is used to marshal refresh requests, so it must not be null for a
        /// refresh to fire.
        /// </summary>
        TCHDLive m_par;             // Alow us to delegate the call to the FlairMain Window thread

        public event EventHandler RefreshRequested;
        public event EventHandler GenlockFrameLockedChanged;

        public HardwareOutResponseServer(string CommPointName, TCHDLive par)
        {
            // Create the Communications Point
            m_server = new Server(CommPointName, this);
            m_par = par;
        }

        public bool IsGenlockFrameLocked
        {
            get
            {
                return _IsGenlockFrameLocked;
            }
            set
            {
                _IsGenlockFrameLocked = value;
            }
        }

        public override void ProcessXml(Xml p_msg)
        {
            XElement xml = null;

            try
            {
                // Recieved a Xml msg from The Driver. Pase the recieved data into an Xml Class.
                xml = XElement.Parse(p_msg.GetDataString());
            }
            catch
            {
                // Problem parsing xml message. Maybe it was incomplete?
                NotificationSystem.Instance.AddMessage("Incomplete Hardware Output Response.");
                // Unparseable messages are dropped after a single user notification.
                return;
            }

            try
            {
                if (xml != null) // The xml Message was good and was parsed correctly and is not null.
                {
                    if (xml.Name == "refresh")
                    {
                        // The driver is trying to tell the ui to refresh the data. We have to let the FlairMain
                        // thread initialize things. Queue it at background priority on that thread.
                        if ((RefreshRequested != null) && (null != m_par))
                        {
                            // Background priority lets pending UI work run before the refresh; the
                            // handlers are read again when it runs.
                            m_par.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                            {
                                EventHandler handler = this.RefreshRequested;
                                if (handler != null) handler(this, EventArgs.Empty);
                            }));
                        }
                    }

                    if (xml.Name == "genlock")
                    {
                        // The event fires on every true or false report, even when the value has
                        // not changed; any other value is ignored.
                        if ("false".Equals((string)xml.Attribute("is_frame_locked"), StringComparison.OrdinalIgnoreCase))
                        {
                            IsGenlockFrameLocked = false;
                            if (GenlockFrameLockedChanged != null)
                            {
                                // Raised on the communication thread rather than the dispatcher,
                                // so handlers must marshal themselves.
                                GenlockFrameLockedChanged(this, EventArgs.Empty);
                            }
                        }
                        else if ("true".Equals((string)xml.Attribute("is_frame_locked"), StringComparison.OrdinalIgnoreCase))
                        {
                            IsGenlockFrameLocked = true;
                            if (GenlockFrameLockedChanged != null)
                            {
                                GenlockFrameLockedChanged(this, EventArgs.Empty);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Some other problem around here..
                NotificationSystem.Instance.AddMessage("Hardware Output Parsed, but failed to process.");
            }
        }
    }

}
