// Stand-in for Framework.UI's WindowManager: the product's desktop overlay and window hook are not here.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Framework.UI
{
    /// <summary>
    /// The product's full-screen overlay, with holes cut where windows of other programs show
    /// through, and its foreground-window hook. The stand-in has no overlay: it keeps the holes,
    /// is never initialized and never raises ActiveWindowChanged; the foreground window comes from
    /// user32 (Windows only).
    /// </summary>
    public static class WindowManager
    {
        private static readonly List<WindowRegion> s_holes = new List<WindowRegion>();

        public static event EventHandler<IntPtr> ActiveWindowChanged;

        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        // user32's values for the window calls below (011 places its companion programs' windows).
        public const int GWL_STYLE = -16;
        public const int WS_MINIMIZE = 0x20000000;
        public const int SW_SHOWNORMAL = 1;
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_SHOWWINDOW = 0x0040;

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int command);

        /// <summary>Puts another program's window above all others that are not topmost (user32).</summary>
        public static void SetWindowTopmost(IntPtr window)
        {
            const uint SWP_NOMOVE = 0x0002;
            SetWindowPos(window, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE);
        }

        /// <summary>
        /// Moves and sizes a window in screen pixels (user32's SetWindowPos; the window to put it
        /// after is given as a handle number, 0 for the top of its order).
        /// </summary>
        public static bool SetWindowPos(IntPtr window, int insertAfter, int x, int y, int width, int height, uint flags)
        {
            return SetWindowPos(window, new IntPtr(insertAfter), x, y, width, height, flags);
        }

        /// <summary>Starts the overlay and the hook (022's switcher window, once its container window shows); there is no overlay here, so it stays uninitialized.</summary>
        public static void Init()
        {
        }

        public static bool IsInitialized()
        {
            return false;
        }

        public static void AddHole(WindowRegion region)
        {
            lock (s_holes)
            {
                s_holes.Add(region);
            }
        }

        public static void RemoveHole(WindowRegion region)
        {
            lock (s_holes)
            {
                s_holes.Remove(region);
            }
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>A window's rectangle in screen pixels (user32's RECT).</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int LEFT;
            public int TOP;
            public int RIGHT;
            public int BOTTOM;
        }

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);
    }
}
