// Stand-in for Framework.UI's unified display manager: the Windows display layer is not here.
using System;
using System.Windows;

namespace Framework.UI.UnifiedDisplayManager
{
    public static partial class DisplayManager
    {
        /// <summary>
        /// True on Windows 10 Creators Update (build 15063) or later, where per-monitor v2 DPI
        /// awareness exists.
        /// </summary>
        public static bool IsCreatorsUpdateOrLater()
        {
            return OperatingSystem.IsWindowsVersionAtLeast(10, 0, 15063);
        }

        /// <summary>
        /// The display that shows a window; the stand-in knows only the primary one.
        /// </summary>
        public static Display GetDisplayFromHwnd(IntPtr hwnd)
        {
            return new Display();
        }

        /// <summary>
        /// Raised when a display is added or removed or changes its mode or scaling (Windows'
        /// display settings event).
        /// </summary>
        public static event EventHandler DisplaySettingsChanged
        {
            add { Microsoft.Win32.SystemEvents.DisplaySettingsChanged += value; }
            remove { Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= value; }
        }

        /// <summary>
        /// The display that holds a point of the screen; the stand-in knows only the primary one.
        /// </summary>
        public static Display GetDisplayFromPoint(Point point)
        {
            return new Display();
        }

        /// <summary>
        /// The primary display.
        /// </summary>
        public static Display GetPrimaryDisplay
        {
            get { return new Display(); }
        }

        /// <summary>
        /// Puts the window in the middle of the primary display.
        /// </summary>
        public static void CenterWindowOnPrimaryDisplay(Window window)
        {
            Rect bounds = new Display().GetCurrentBoundsIgnoreDiscrepancy;
            window.Left = bounds.Left + (bounds.Width - window.ActualWidth) / 2;
            window.Top = bounds.Top + (bounds.Height - window.ActualHeight) / 2;
        }
    }
}
