// Replacement for the product's API.Taskbar, written from its callers.
using System;
using System.Runtime.InteropServices;

namespace API
{
    /// <summary>
    /// Hides and shows the Windows taskbar (the "Shell_TrayWnd" window), so that a full-screen
    /// window covers the whole primary screen.
    /// </summary>
    public static class Taskbar
    {
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hwnd, int command);

        public static void Hide()
        {
            ShowWindow(FindWindow("Shell_TrayWnd", null), SW_HIDE);
        }

        public static void Show()
        {
            ShowWindow(FindWindow("Shell_TrayWnd", null), SW_SHOW);
        }
    }
}
