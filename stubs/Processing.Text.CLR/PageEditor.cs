// Stand-in for the engine's title page renderer (Processing.Text.CLR.PageEditor): the native text and graphics engine is not here.
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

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
        public static BitmapSource RenderLnkXml(string lnkXml, int xres, int yres)
        {
            return null;
        }

        /// <summary>
        /// Writes the page that the "lnkxml" text describes to a .png of the size given; false
        /// here, no file is written.
        /// </summary>
        public static bool RenderPng(string lnkXml, string destFile, int xres, int yres)
        {
            return false;
        }

        /// <summary>
        /// One image a layer of the page, at the size given; null here.
        /// </summary>
        public static ImageSource[] RenderLnkXmlLayers(string lnkXml, int xres, int yres)
        {
            return null;
        }

        /// <summary>
        /// Writes the "lnkxml" file of a title file; false here, no file is written.
        /// </summary>
        public static bool MakeLnkXml(string srcCgPath, string destLnkXmlPath)
        {
            return false;
        }

        /// <summary>
        /// The data section of a title file as XML text; null here, no title file is read.
        /// </summary>
        public static string GetXMLDataSection(string srcCgPath)
        {
            return null;
        }

        /// <summary>
        /// Renders the icon that a title file keeps; nothing is rendered here.
        /// </summary>
        public static void UpdateIcon(string pathToFile)
        {
        }

        /// <summary>
        /// Writes a title and its thumbnails to another file; false here, nothing is written.
        /// </summary>
        public static bool Export(string pathToFile, string destFilename, string thumbsDir)
        {
            return false;
        }

        /// <summary>
        /// The fonts that titles can use, by GDI name. The engine asks GDI; the stand-in lists the
        /// font families that WPF finds on the system, each under its own name in its regular style.
        /// </summary>
        public static Dictionary<string, MappedFont> BuildGdiFontMap()
        {
            var map = new Dictionary<string, MappedFont>();
            foreach (FontFamily family in Fonts.SystemFontFamilies)
            {
                map[family.Source] = new MappedFont { GDIName = family.Source, WPFName = family.Source, Style = System.Windows.FontStyles.Normal };
            }
            return map;
        }
    }
}
