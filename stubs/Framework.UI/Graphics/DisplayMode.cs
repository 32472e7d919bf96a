// Framework.UI.Graphics' display mode, the product's own class, written from its callers.
using System.Drawing;

namespace Framework.UI.Graphics
{
    /// <summary>
    /// The area of a display in its current mode, in pixels.
    /// </summary>
    public class DisplayMode
    {
        public Rectangle Bounds { get; set; }

        /// <summary>The device name of the display in this mode.</summary>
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
        /// Width over height (0 for a mode without height).
        /// </summary>
        public double AspectRatio
        {
            get { return Height == 0 ? 0.0 : (double)Width / Height; }
        }

        /// <summary>
        /// The width's part of the reduced ratio (16 for 1920x1080, 8 for 1920x1200).
        /// </summary>
        public int AspectRatioX
        {
            get { return MathUtilities.Simplify(System.Tuple.Create(Width, Height)).Item1; }
        }

        /// <summary>
        /// The height's part of the reduced ratio (9 for 1920x1080, 5 for 1920x1200).
        /// </summary>
        public int AspectRatioY
        {
            get { return MathUtilities.Simplify(System.Tuple.Create(Width, Height)).Item2; }
        }
    }
}
