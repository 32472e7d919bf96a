using System.Windows;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// Preview of the network program input (the program return, tagged "Net"): the switcher draws
    /// it into the preview area.
    /// </summary>
    public class NetInputVideoPreview : PreviewWindow
    {
        private readonly FrameworkElement m_PreviewArea;

        public NetInputVideoPreview()
        {
            m_PreviewArea = new PreviewWindowArea();
            Content = m_PreviewArea;

            SetSubControlEvents();
        }

        public override FrameworkElement PreviewArea
        {
            get { return m_PreviewArea; }
        }

        /// <summary>
        /// The program return's video and audio source controllers, handed on by the window when
        /// the preview loads.
        /// </summary>
        public Components.UI.Ext.ExternalInputSourceController NetInputVideoSourceController { get; set; }

        public Components.UI.Ext.ExternalInputSourceController NetInputAudioSourceController { get; set; }
    }
}
