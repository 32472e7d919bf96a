// Stand-in for the title renderer's text line (Processing.Text.CLR.TextLine): the native text engine is not here.
using System.Windows;

namespace Processing.Text.CLR
{
    /// <summary>
    /// A line or paragraph of text on a title page. The stand-in keeps what is set on it; no
    /// renderer lays it out.
    /// </summary>
    public class TextLine
    {
        public int Index { get; set; }

        public string Text { get; set; }

        public bool IsParagraph { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Where the line is drawn on the page.
        /// </summary>
        public Rect Rect { get; set; }

        public string FontFamily { get; set; }

        public double FontSize { get; set; }

        public double Leading { get; set; }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public bool Underline { get; set; }

        public bool AllCaps { get; set; }

        /// <summary>
        /// Moves the line across by the amount given.
        /// </summary>
        public void NudgeX(float amount)
        {
            Rect = new Rect(Rect.X + amount, Rect.Y, Rect.Width, Rect.Height);
        }

        /// <summary>
        /// Moves the line down by the amount given.
        /// </summary>
        public void NudgeY(float amount)
        {
            Rect = new Rect(Rect.X, Rect.Y + amount, Rect.Width, Rect.Height);
        }
    }
}
