// Framework.UI's unified display manager, the product's own class, written from its callers: the displays are the system's screens (user32).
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
        /// The display that shows most of a window.
        /// </summary>
        public static Display GetDisplayFromHwnd(IntPtr hwnd)
        {
            return FromScreen(Screens.FromWindow(hwnd));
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
        /// The display that holds a point of the screen (in screen pixels), or the nearest one.
        /// </summary>
        public static Display GetDisplayFromPoint(Point point)
        {
            return FromScreen(Screens.FromPoint((int)point.X, (int)point.Y));
        }

        /// <summary>
        /// The primary display.
        /// </summary>
        public static Display GetPrimaryDisplay
        {
            get { return FromScreen(Screens.Primary()); }
        }

        /// <summary>
        /// Puts the window in the middle of the primary display.
        /// </summary>
        public static void CenterWindowOnPrimaryDisplay(Window window)
        {
            Rect bounds = GetPrimaryDisplay.GetCurrentBoundsIgnoreDiscrepancy;
            window.Left = bounds.Left + (bounds.Width - window.ActualWidth) / 2;
            window.Top = bounds.Top + (bounds.Height - window.ActualHeight) / 2;
        }
    }
}
