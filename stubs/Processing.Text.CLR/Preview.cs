// Stand-in for the title renderer's page preview (Processing.Text.CLR.Preview): the native text engine is not here.
using System.Collections.Generic;
using System.Windows.Media;

namespace Processing.Text.CLR
{
    /// <summary>
    /// A title page rendered at a fixed size. The stand-in reads no title file, so the page has no
    /// lines and no images, and it renders nothing.
    /// </summary>
    public class Preview
    {
        public Preview(int width, int height)
        {
        }

        /// <summary>
        /// The title file that the page shows.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// The rendered page; null here.
        /// </summary>
        public ImageSource ImageSource
        {
            get { return null; }
        }

        public List<TextLine> Lines { get; } = new List<TextLine>();

        public List<Image> Images { get; } = new List<Image>();

        /// <summary>
        /// Applies the saved data of a title (its texts, pictures and layers) to the page; the
        /// stand-in has no page to apply it to.
        /// </summary>
        public void ApplyXml(string xml)
        {
        }

        /// <summary>
        /// Shows or hides a named layer of the page; the stand-in's page has none.
        /// </summary>
        public void UpdateGroup(string name, bool visible)
        {
        }

        public void Redraw()
        {
        }
    }
}
