/*
 * Tracks the genlock frame-lock state reported in XML messages from a named
 * XmlCommunicationServer. A genlock element whose is_frame_locked attribute is true or false, in
 * any letter case, sets IsGenlockFrameLocked and raises GenlockFrameLockedChanged. Other elements
 * and attribute values are ignored.
 */
using System;
using System.Xml.Linq;

using Components.UI.VideoControls;
using Components.UI.Config;
using Modules2.Replay.WPF;

namespace Components.UI.RemoteCapture
{
    public class HardwareOutputResponseServer : IXmlMessageReceiver
    {

        #region Public Properties

        bool _IsGenlockFrameLocked;
        /// <summary>
        /// Setting this property directly does not raise GenlockFrameLockedChanged; only ReceiveXml
        /// raises it.
        /// </summary>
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

        #endregion

        #region Public Events

        public event EventHandler GenlockFrameLockedChanged;

        #endregion

        #region Private Fields and Properties

        XmlCommunicationServer _XmlServer;

        bool _Disposed = false;


        public HardwareOutputResponseServer(string serverName)
        {
            _XmlServer = new XmlCommunicationServer(this, serverName, false);
        }
        #endregion

        #region Public Methods

        public void ReceiveXml(XElement xml)
        {
            try
            {
                if (xml != null && xml.Name == "genlock")
                {
                    // Casting a missing attribute to string gives null, so neither branch matches
                    // and the state is left unchanged.
                    if("false".Equals((string)xml.Attribute("is_frame_locked"), StringComparison.OrdinalIgnoreCase))
                    {
                        IsGenlockFrameLocked = false;

                        // The event is raised on every matching message, even when the value did
                        // not change.
                        if(GenlockFrameLockedChanged != null)
                        {
                            GenlockFrameLockedChanged(this, EventArgs.Empty);
                        }
                    }
                    else if("true".Equals((string)xml.Attribute("is_frame_locked"), StringComparison.OrdinalIgnoreCase))
                    {
                        IsGenlockFrameLocked = true;

                        if(GenlockFrameLockedChanged != null)
                        {
                            GenlockFrameLockedChanged(this, EventArgs.Empty);
                        }
                    }
                }
            }
            catch
            {
                // Exceptions from event handlers are caught here too and reported as a
                // notification rather than passed to the caller.
                NotificationSystem.Instance.AddMessage("Hardware Output Parsed, but failed to process.", false, false);
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Later calls do nothing because of _Disposed. The server is released only when disposing
        /// is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    if (_XmlServer != null)
                    {
                        _XmlServer.Dispose();
                        _XmlServer = null;
                    }
                }

                _Disposed = true;
            }
        }

        #endregion
    }
}
