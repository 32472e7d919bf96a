// Stand-in for Framework.UI's WindowDragger: the product's shared WPF controls are not here.
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace Framework.UI
{
    /// <summary>
    /// The strip of a borderless window's title bar that moves the window; the stand-in is a plain
    /// control.
    /// </summary>
    public class WindowDragger : Control
    {
        /// <summary>
        /// Redraws a window, or the given rectangle or region of it (user32's RedrawWindow, with
        /// its RDW_ flags; Windows only).
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);
    }
}
