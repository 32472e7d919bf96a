// Stand-in for Components.UI.WindowedControls' ModalWindow: the product's styled dialogs are not here.
using System;
using System.Windows;
using Framework.UI.UnifiedDisplayManager;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// The base of the product's modal windows: a plain window that keeps whether it holds the
    /// mouse, and places itself on the display of its owner.
    /// </summary>
    public class ModalWindow : Window
    {
        public bool ModalCaptured { get; set; }

        /// <summary>
        /// The display that shows the window of the handle.
        /// </summary>
        protected static Display GetWindowScreen(IntPtr hwnd)
        {
            return DisplayManager.GetDisplayFromHwnd(hwnd);
        }

        /// <summary>
        /// Puts the window in the middle of the display (that of its owner).
        /// </summary>
        protected static void SetWindowScreen(Window owner, Window window, Display screen)
        {
            (screen ?? DisplayManager.GetPrimaryDisplay).CenterWindowOnDisplay(window);
        }
    }
}
