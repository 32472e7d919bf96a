// Replacement for Components.UI.Controls' AsiaPopupFix, written from its callers.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace Components.UI.Controls
{
    /// <summary>
    /// A WPF popup's window is never activated, so an input method (Chinese, Japanese, Korean)
    /// keeps composing into the window below. Handling a popup's Opened with PopupOpened gives the
    /// popup's window the keyboard focus.
    /// </summary>
    public static class AsiaPopupFix
    {
        [DllImport("user32.dll")]
        private static extern IntPtr SetFocus(IntPtr hWnd);

        public static void PopupOpened(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            if (popup == null || popup.Child == null)
            {
                return;
            }

            var source = PresentationSource.FromVisual(popup.Child) as HwndSource;
            if (source != null)
            {
                SetFocus(source.Handle);
            }
        }
    }
}
