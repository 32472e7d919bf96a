// Stand-in for the title renderer's font mapping (Processing.Text.CLR.MappedFont): the native text engine is not here.
using System.Windows;

namespace Processing.Text.CLR
{
    /// <summary>
    /// A font as GDI names it, with the WPF family and style that show it.
    /// </summary>
    public class MappedFont
    {
        public string GDIName { get; set; }

        public string WPFName { get; set; }

        public FontStyle Style { get; set; }
    }
}
