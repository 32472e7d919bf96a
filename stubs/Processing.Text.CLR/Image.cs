// Stand-in for the title renderer's image (Processing.Text.CLR.Image): the native text engine is not here.
using System.Windows;

namespace Processing.Text.CLR
{
    /// <summary>
    /// A picture on a title page. The stand-in keeps what is set on it; no renderer draws it.
    /// </summary>
    public class Image
    {
        /// <summary>
        /// How the picture fills its rectangle.
        /// </summary>
        public enum fill_mode
        {
            IMAGE_FILL_MODE_STRETCH,
            IMAGE_FILL_MODE_FILL_AREA,
            IMAGE_FILL_MODE_SHOW_ALL_IMAGE
        }

        public string Filename { get; set; }

        public fill_mode FillMode { get; set; }

        /// <summary>
        /// Whether the user may pick another picture for it.
        /// </summary>
        public bool IsClickable { get; set; }

        public bool Enabled { get; set; }

        public string Tag { get; set; }

        /// <summary>
        /// Where the picture is drawn on the page.
        /// </summary>
        public Rect Rect { get; set; }
    }
}
