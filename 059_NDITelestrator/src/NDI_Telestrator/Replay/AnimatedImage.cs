using System.Windows.Controls;
using System.Windows.Media;

namespace NDI_Telestrator.Replay
{
    /// <summary>
    /// Puts a stamp picture into an Image element.
    /// </summary>
    public static class AnimatedImage
    {
        public static void SetImageSource(Image image, ImageSource source)
        {
            image.Source = source;
        }
    }
}
