// Stand-in for Components.UI.WindowedControls' FullscreenUtils: the product's window framework is not here.
using System;

namespace Components.UI.WindowedControls
{
    public static class FullscreenUtils
    {
        /// <summary>
        /// Window hook that fits a maximized borderless window to its monitor, leaving the taskbar
        /// free; the stand-in leaves every message to the window (Windows' own maximized size).
        /// </summary>
        public static IntPtr MaximizedSizeFixWindowProc_ShowTaskbar(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// Window hook that fits a maximized borderless window to the whole monitor; the stand-in
        /// leaves every message to the window.
        /// </summary>
        public static IntPtr MaximizedSizeFixWindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }
    }
}
