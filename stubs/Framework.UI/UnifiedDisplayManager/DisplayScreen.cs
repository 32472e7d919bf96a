// The screen of Framework.UI's unified display (its area in pixels), the product's own class, written from its callers.
using System.Drawing;

namespace Framework.UI.UnifiedDisplayManager
{
    /// <summary>
    /// The screen area of a display, in pixels.
    /// </summary>
    public class DisplayScreen
    {
        public DisplayScreen(Rectangle bounds)
        {
            Bounds = bounds;
        }

        public Rectangle Bounds { get; }
    }
}
