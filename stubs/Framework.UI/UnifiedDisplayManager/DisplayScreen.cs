// Stand-in for the screen of Framework.UI's unified display: the Windows display layer is not here.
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
