// Stand-in for the title renderer's template shape (Processing.Text.CLR.CGPath): the native text engine is not here.
using System.Windows;
using System.Windows.Media;

namespace Processing.Text.CLR
{
    /// <summary>
    /// A filled shape of a title template; the stand-in's pages hold none.
    /// </summary>
    public class CGPath : FrameworkElement
    {
        public int Index { get; set; }

        /// <summary>
        /// Whether its fill was changed since it was loaded.
        /// </summary>
        public bool FillChanged { get; set; }

        public Stretch ImageStretch { get; set; }
    }
}
