// Stand-in for the engine's title page renderer (Processing.Text.CLR.PageEditor): the native text and graphics engine is not here.
using System.Windows.Media;

namespace Processing.Text.CLR
{
    /// <summary>
    /// Renders title pages. The stand-in has no renderer: it gives no image.
    /// </summary>
    public static class PageEditor
    {
        /// <summary>
        /// The page that the "lnkxml" text describes, rendered at the size given; null here.
        /// </summary>
        public static ImageSource RenderLnkXml(string lnkXml, int xres, int yres)
        {
            return null;
        }
    }
}
