/*
 * Receives XML messages through an XmlCommunicationServer registered under the given name and
 * turns filewatcher reports into frame buffer updates. The input attribute of each report is a
 * zero-based buffer index. A status containing "loading" is routed to FrameBuffers.UpdateInput and
 * anything else to InputLoaded, both on the application dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.VideoControls;
using FrameWork.Data.CLR;

namespace Modules2.Replay.WPF
{
    public class FrameBufferController : IXmlMessageReceiver
    {
        private readonly App m_App;
        private XmlCommunicationServer m_XmlServer;
        private FrameBuffers m_FrameBuffers;

        public FrameBufferController( FrameBuffers frameBuffers, string xmlServerName )
        {
            // The dispatcher used in ReceiveXml comes from this App reference.
            m_App = Application.Current as App;
            m_FrameBuffers = frameBuffers;
            m_XmlServer = new XmlCommunicationServer( this, xmlServerName );
        }

        public void ReceiveXml( XElement xml )
        {
            if ( xml.Name != "filewatcher" )
                return;

            // Reached when either attribute is present. If "input" is missing, no update is made
            // below.
            if ( xml.Attribute( "input" ) != null || xml.Attribute( "filename" ) != null )
            {
                int input = -1;
                // A missing filename attribute converts to null, which UpdateInput and InputLoaded
                // treat as an empty file name.
                string filename = (string) xml.Attribute( "filename" );
                bool isLoading = false;
                if ( xml.Attribute( "status" ) != null && !string.IsNullOrEmpty( xml.Attribute( "status" ).Value ) )
                {
                    // This is a case-insensitive substring test, so any status containing
                    // "loading" counts. A missing or empty status is treated as loaded.
                    isLoading = xml.Attribute( "status" ).Value.ToLower().Contains( "loading" );
                }

                // A missing or non-numeric input attribute means nothing is dispatched.
                if ( int.TryParse( (string) xml.Attribute( "input" ), out input ) )
                {
                    m_App.Dispatcher.BeginInvoke( DispatcherPriority.Send, (System.Action) ( () =>
                     {
                         if ( isLoading )
                         {
                             m_FrameBuffers.UpdateInput( input, filename );
                         }
                         else
                         {
                             m_FrameBuffers.InputLoaded( input, filename );
                         }
                     } ) );
                }
            }
        }
    }
}
