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

        /// <summary>
        /// The width and height of the mode in their smallest whole ratio (1920x1080 is 16:9,
        /// 1680x1050 is 8:5).
        /// </summary>
        public int AspectRatioX
        {
            get { return Width / Divisor(); }
        }

        public int AspectRatioY
        {
            get { return Height / Divisor(); }
        }

        /// <summary>
        /// Width over height; 0 for a mode without height.
        /// </summary>
        public double AspectRatio
        {
            get { return Height == 0 ? 0 : (double)Width / Height; }
        }

        private int Divisor()
        {
            int a = System.Math.Abs(Width), b = System.Math.Abs(Height);
            while (b != 0)
            {
                int r = a % b;
                a = b;
                b = r;
            }
            return a == 0 ? 1 : a;
        }
    }
}
