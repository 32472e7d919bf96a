// Framework.UI's WindowManager, the product's own class, written from its callers: its foreground-window hook, window calls and the holes in the main window are user32's.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Framework.UI
{
    /// <summary>
    /// The foreground-window hook and the holes in the main window. Init starts the hook (user32's
    /// foreground event, on the calling thread, which must pump messages, as a WPF window's thread
    /// does): from then on ActiveWindowChanged gives each new foreground window. The holes
    /// (rectangles in pixels from the main window's corner) are cut out of the application's main
    /// window's region, so what lies below it shows through them.
    /// </summary>
    public static class WindowManager
    {
        private const uint EVENT_SYSTEM_FOREGROUND = 0x0003;
        private const uint WINEVENT_OUTOFCONTEXT = 0x0000;

        private delegate void WinEventDelegate(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, WinEventDelegate lpfnWinEventProc, uint idProcess, uint idThread, uint dwFlags);

        private static readonly List<WindowRegion> s_holes = new List<WindowRegion>();

        // The delegate is kept in a field so the collector leaves it while Windows calls it.
        private static WinEventDelegate s_foregroundProc;
        private static IntPtr s_foregroundHook;

        public static event EventHandler<IntPtr> ActiveWindowChanged;

        /// <summary>
        /// The Windows taskbar, hidden and shown as API.Taskbar does.
        /// </summary>
        public static class Taskbar
        {
            public static void Hide() => global::API.Taskbar.Hide();

            public static void Show() => global::API.Taskbar.Show();
        }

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

        /// <summary>Starts the foreground-window hook (022's switcher window calls it once its container window shows); a second call changes nothing.</summary>
        public static void Init()
        {
            if (s_foregroundHook != IntPtr.Zero)
                return;
            s_foregroundProc = (hook, eventType, hwnd, idObject, idChild, thread, time) => ActiveWindowChanged?.Invoke(null, hwnd);
            s_foregroundHook = SetWinEventHook(EVENT_SYSTEM_FOREGROUND, EVENT_SYSTEM_FOREGROUND, IntPtr.Zero, s_foregroundProc, 0, 0, WINEVENT_OUTOFCONTEXT);
        }

        /// <summary>Whether Init has started the hook.</summary>
        public static bool IsInitialized()
        {
            return s_foregroundHook != IntPtr.Zero;
        }

        public static void AddHole(WindowRegion region)
        {
            lock (s_holes)
            {
                s_holes.Add(region);
                ApplyHoles();
            }
        }

        public static void RemoveHole(WindowRegion region)
        {
            lock (s_holes)
            {
                s_holes.Remove(region);
                ApplyHoles();
            }
        }

        private const int RGN_DIFF = 4;

        [DllImport("user32.dll")]
        private static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool redraw);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

        [DllImport("gdi32.dll")]
        private static extern int CombineRgn(IntPtr destination, IntPtr source1, IntPtr source2, int mode);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr handle);

        /// <summary>
        /// Sets the main window's region: the whole window less the holes, or no region (the whole
        /// window) when there are none. Called on the main window's thread.
        /// </summary>
        private static void ApplyHoles()
        {
            System.Windows.Window main = System.Windows.Application.Current?.MainWindow;
            IntPtr window = main == null ? IntPtr.Zero : new System.Windows.Interop.WindowInteropHelper(main).Handle;
            if (window == IntPtr.Zero)
                return;
            IntPtr region = IntPtr.Zero;
            if (s_holes.Count > 0)
            {
                var bounds = new RECT();
                GetWindowRect(window, ref bounds);
                region = CreateRectRgn(0, 0, bounds.RIGHT - bounds.LEFT, bounds.BOTTOM - bounds.TOP);
                foreach (WindowRegion hole in s_holes)
                {
                    IntPtr cut = CreateRectRgn(hole.Left, hole.Top, hole.Right, hole.Bottom);
                    CombineRgn(region, region, cut, RGN_DIFF);
                    DeleteObject(cut);
                }
            }
            // The window owns the region from here on.
            SetWindowRgn(window, region, true);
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
