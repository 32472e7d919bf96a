// Stand-in for Framework.UI.Graphics' display manager: the product's display layer is not here.
using System;
using System.Collections.Generic;

namespace Framework.UI.Graphics
{
    public static class DisplayManager
    {
        /// <summary>
        /// Raised by the product's display layer when a display is added, removed or changes mode;
        /// the stand-in never raises it.
        /// </summary>
        public static event EventHandler DisplaySettingChanged;

        /// <summary>
        /// The primary display; the stand-in knows it only through WPF's system parameters.
        /// </summary>
        public static Display PrimaryDisplay { get; } = new Display();

        /// <summary>
        /// The multiview outputs; none are known here.
        /// </summary>
        public static List<Display> MultiviewDisplays { get; } = new List<Display>();

        public static List<Display> AttachedDisplays { get; } = new List<Display> { PrimaryDisplay };

        public static Display GetDisplayFromPoint(System.Drawing.Point point)
        {
            return PrimaryDisplay;
        }

        /// <summary>
        /// Makes the next attached display the primary one; the stand-in knows the primary display
        /// only, so there is none to swap with.
        /// </summary>
        public static void SwapPrimary()
        {
        }
    }
}
