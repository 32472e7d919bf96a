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
    }
}
