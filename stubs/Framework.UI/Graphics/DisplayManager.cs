// Stand-in for Framework.UI.Graphics' display manager: the product's display layer is not here.
using System;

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
    }
}
