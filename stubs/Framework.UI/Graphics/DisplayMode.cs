// Stand-in for Framework.UI.Graphics' display mode: the product's display layer is not here.
using System.Drawing;

namespace Framework.UI.Graphics
{
    /// <summary>
    /// The area of a display in its current mode, in pixels.
    /// </summary>
    public class DisplayMode
    {
        public Rectangle Bounds { get; set; }

        /// <summary>The name of the display in this mode; empty, as no display names are known.</summary>
        public string DisplayName { get; set; } = string.Empty;

        /// <summary>
        /// The refresh rate in Hz (0 when unknown).
        /// </summary>
        public int Frequency { get; set; }

        public int Left
        {
            get { return Bounds.Left; }
        }

        public int Top
        {
            get { return Bounds.Top; }
        }

        public int Width
        {
            get { return Bounds.Width; }
        }

        public int Height
        {
            get { return Bounds.Height; }
        }

        public int Right
        {
            get { return Bounds.Right; }
        }

        public int Bottom
        {
            get { return Bounds.Bottom; }
        }
    }
}
