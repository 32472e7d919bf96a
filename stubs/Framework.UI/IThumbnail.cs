// Replacement for Framework.UI's thumbnail contract, written from its callers.
using System.Windows.Media;

namespace Framework.UI
{
    /// <summary>
    /// An item with a file whose thumbnail a bin shows: the thumbnail generator makes the image
    /// from ThumbnailFile (or through CustomRender when HasCustomRender) and sets IconImageSource.
    /// </summary>
    public interface IThumbnail
    {
        string Filename { get; }

        string ThumbnailFile { get; }

        bool CacheThumbnails { get; }

        ImageSource IconImageSource { get; set; }

        bool HasCustomRender { get; }

        bool CustomRender(int xres, int yres);
    }
}
