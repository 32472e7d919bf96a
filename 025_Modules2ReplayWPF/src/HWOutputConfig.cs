/*
 * Sends analog output and failsafe settings to the hardware output service and tracks its genlock
 * status. The constructor opens a Server under the given name, with this object as receiver. It
 * subscribes to the main model and to each output model present at that time. Changes to an
 * output's AnalogType, the aux analog connection or the failsafe flag become XML commands sent to
 * "hd_output:command". A "refresh" message from the service resends all of them, and a "genlock"
 * message updates IsGenlockFrameLocked and raises GenlockFrameLockedChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Components.UI.Config;
using FrameWork.Versions.CLR;
using Framework.UI;
using System.Xml.Linq;
using FrameWork.Communication3.CLR;

namespace Modules2.Replay.WPF
{
    public class HWOutputConfig : CommunicationsServerInterface
    {
        /// <summary>
        /// Raised from ProcessXml on each genlock message whose is_frame_locked is true or false,
        /// even if the value did not change.
        /// </summary>
        public event EventHandler GenlockFrameLockedChanged;
        public HWOutputConfig( MainModel theModel, string myName )
        {
            m_model = theModel;
            // init must run before the subscriptions, because it sets m_app, which
            // setup_analog_connection reads for the session settings.
            init( myName );
            PropertyChangedEventHandler handler = new PropertyChangedEventHandler( MainModelPropertyChanged );
            PropertyChangedEventHandler outputChangedHandler = new PropertyChangedEventHandler( OutputModelPropertyChanged );
            theModel.PropertyChanged += handler;
            // Outputs are subscribed once here with one shared handler, and the sender tells the
            // outputs apart.
            for ( int i = 0; i < theModel.NumOutputs; ++i )
            {
                theModel.Output( i ).PropertyChanged += outputChangedHandler;
            }
        }

        public bool IsGenlockFrameLocked
        {
            get { return m_IsGenlockFrameLocked; }
            set { m_IsGenlockFrameLocked = value; }
        }

        public void MainModelPropertyChanged( System.Object sender, PropertyChangedEventArgs e )
        {
            if ( e == null ||
                m_model == null )
            {
                return;
            }

            // Only component and YC connections are sent; any other connection type produces no
            // command.
            if ( "AuxAnalogConnection" == e.PropertyName )
            {
                string anConn = null;
                if ( OutputModel.ConnectionType.eComponent == m_model.AuxAnalogConnection )
                {
                    anConn = "component";
                }
                else if ( OutputModel.ConnectionType.eYC == m_model.AuxAnalogConnection )
                {
                    anConn = "yc";
                }

                if ( !string.IsNullOrEmpty( anConn ) )
                {
                    // The aux output is addressed as number NumOutputs, one past the last regular
                    // output. With four outputs, 0 to 3 are regular and 4 is aux.
                    setup_analog_connection( m_model.NumOutputs, anConn );
                }
            }
            else if ( "HWOut_FailsafeEnabled" == e.PropertyName )
            {
                send_failsafe_xml();
            }
        }

        public void OutputModelPropertyChanged( System.Object sender, PropertyChangedEventArgs e )
        {
            if ( e == null ||
                m_model == null )
            {
                return;
            }

            if ( e.PropertyName == "AnalogType" )
            {
                // The sender is matched by reference to find its index, which becomes the output
                // number in the command.
                for ( int i = 0; i < m_model.NumOutputs; ++i )
                {
                    OutputModel outputModel = m_model.Output( i );
                    if ( outputModel == sender )
                    {
                        string anConn = null;
                        if ( OutputModel.ConnectionType.eComponent == outputModel.AnalogType )
                        {
                            anConn = "component";
                        }
                        else if ( outputModel.AnalogType == OutputModel.ConnectionType.eYC )
                        {
                            anConn = "yc";
                        }

                        if ( string.IsNullOrEmpty( anConn ) )
                        {
                            break;
                        }

                        setup_analog_connection( i, anConn );

                        break;
                    }
                }
            }
        }

        private void init( string myName )
        {
            // Runs only once; later calls keep the existing server and App.
            if ( m_svr == null )
            {
                m_app = Application.Current as App;
                m_svr = new Server( myName, this );
            }
        }

        private void setup_analog_connection( int outputNum, string connection )
        {
            // Nothing is sent when the hardware is HDMI-only or does not report component/YC
            // support. Both settings are compared to "true" ignoring case.
            if ( Access.Setting( "/hardware/hdmi_only" ).Equals( "true", StringComparison.OrdinalIgnoreCase ) ||
                !Access.Setting( "/hardware/supports_component_yc" ).Equals( "true", StringComparison.OrdinalIgnoreCase ) )
            {
                return;
            }

            SessionSettings mySettings = m_app.Settings;
            // Rounded to a whole rate, so 29.97 becomes 30 and 59.94 becomes 60.
            int frameRate = (int) Math.Round( mySettings.FrameRate );
            string signalType = "1080p";
            // The signal type comes from the vertical resolution: 480 gives 480i, 576 gives 576i
            // and 720 gives 720p. Any other height gives 1080i when interlaced and 1080p
            // otherwise.
            if ( mySettings.YRes == 480 )
            {
                signalType = "480i";
            }
            else if ( mySettings.YRes == 576 )
            {
                signalType = "576i";
            }
            else if ( mySettings.YRes == 720 )
            {
                signalType = "720p";
            }
            else if ( mySettings.Interlaced )
            {
                signalType = "1080i";
            }

            // For output 1 at 720 lines, 60 frames and a YC connection, the command is an
            // outputs_video element. It holds one video element with number 1, autodetect true,
            // signal_type 720p, sample_rate 60 and connection_type yc.
            Xml videoXml = new Xml( new XElement( "outputs_video",
                                                  new XElement( "video",
                                                               new XAttribute( "number", outputNum ),
                                                               new XAttribute( "autodetect", "true" ),
                                                               new XAttribute( "signal_type", signalType ),
                                                               new XAttribute( "sample_rate", frameRate ),
                                                               new XAttribute( "connection_type", connection ) ) ).ToString() );
            videoXml.Send( "hd_output:command" );
        }

        private void send_failsafe_xml()
        {
            // Mode 1 when failsafe is enabled in the model, mode 0 otherwise.
            string failsafe = "<failsafe mode=\"1\" />";

            if ( !m_model.HWOut_FailsafeEnabled )
            {
                failsafe = "<failsafe mode=\"0\" />";
            }

            using ( Xml hwOutFailSafe = new Xml( failsafe.ToString() ) )
            {
                hwOutFailSafe.Send( "hd_output:command" );
            }
        }

        /// <summary>
        /// A message that fails to parse raises a notification and is dropped. An error while
        /// handling a parsed message raises a different notification.
        /// </summary>
        public override void ProcessXml( Xml p_msg )
        {
            if ( m_model == null )
            {
                return;
            }

            XElement rspXml = null;
            try
            {
                rspXml = XElement.Parse( p_msg.GetDataString() );
            }
            catch
            {
                NotificationSystem.Instance.AddMessage( "Incomplete Hardware Output Response.", false, false );
                return;
            }

            try
            {
                // A refresh resends each output's analog connection, then the aux one, then the
                // failsafe mode.
                if ( ( rspXml != null ) && ( rspXml.Name == "refresh" ) )
                {
                    for ( int i = 0; i < m_model.NumOutputs; ++i )
                    {
                        OutputModel outputModel = m_model.Output( i );
                        string anConn = null;
                        if ( OutputModel.ConnectionType.eComponent == outputModel.AnalogType )
                        {
                            anConn = "component"; ;
                        }
                        else if ( OutputModel.ConnectionType.eYC == outputModel.AnalogType )
                        {
                            anConn = "yc";
                        }

                        if ( !string.IsNullOrEmpty( anConn ) )
                        {
                            setup_analog_connection( i, anConn );
                        }
                    }

                    string anConnx = null;
                    if ( OutputModel.ConnectionType.eComponent == m_model.AuxAnalogConnection )
                    {
                        anConnx = "component"; ;
                    }
                    else if ( OutputModel.ConnectionType.eYC == m_model.AuxAnalogConnection )
                    {
                        anConnx = "yc";
                    }

                    if ( !string.IsNullOrEmpty( anConnx ) )
                    {
                        setup_analog_connection( m_model.NumOutputs, anConnx );
                    }

                    send_failsafe_xml();
                }

                if ( ( rspXml != null ) && ( rspXml.Name == "genlock" ) )
                {
                    // A missing is_frame_locked attribute, or any value other than true or false,
                    // leaves the flag and event untouched.
                    if ( "false".Equals( (string) rspXml.Attribute( "is_frame_locked" ), StringComparison.OrdinalIgnoreCase ) )
                    {
                        IsGenlockFrameLocked = false;
                        if ( GenlockFrameLockedChanged != null )
                        {
                            GenlockFrameLockedChanged( this, EventArgs.Empty );
                        }
                    }
                    else if ( "true".Equals( (string) rspXml.Attribute( "is_frame_locked" ), StringComparison.OrdinalIgnoreCase ) )
                    {
                        IsGenlockFrameLocked = true;
                        if ( GenlockFrameLockedChanged != null )
                        {
                            GenlockFrameLockedChanged( this, EventArgs.Empty );
                        }
                    }
                }
            }
            catch
            {
                NotificationSystem.Instance.AddMessage( "Hardware Output Parsed, but failed to process.", false, false );
            }
        }

        /// <summary>
        /// Read and written through IsGenlockFrameLocked; ProcessXml sets it from genlock messages.
        /// </summary>
        private bool m_IsGenlockFrameLocked = false;
        private MainModel m_model = null;
        private App m_app = null;
        /// <summary>
        /// Kept so init creates the server only once.
        /// </summary>
        private Server m_svr = null;
    }
}
