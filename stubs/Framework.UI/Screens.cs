// The system's screens as Framework.UI's display managers list them, read from user32 (Windows only).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Framework.UI
{
    /// <summary>
    /// One screen of the system, in screen pixels.
    /// </summary>
    internal sealed class ScreenInfo
    {
        public string DeviceName = string.Empty;
        public System.Drawing.Rectangle Bounds;
        public System.Drawing.Rectangle WorkingArea;
        public bool Primary;
    }

    internal static class Screens
    {
        private const uint MONITOR_DEFAULTTOPRIMARY = 1;
        private const uint MONITOR_DEFAULTTONEAREST = 2;
        private const uint MONITORINFOF_PRIMARY = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MONITORINFOEX
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szDevice;
        }

        private delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdc, IntPtr lprcMonitor, IntPtr data);

        [DllImport("user32.dll")]
        private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFOEX lpmi);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(POINT pt, uint dwFlags);

        /// <summary>The screens, the primary one first, then in the order Windows gives them.</summary>
        public static List<ScreenInfo> All()
        {
            var screens = new List<ScreenInfo>();
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (monitor, hdc, rect, data) =>
            {
                ScreenInfo screen = Info(monitor);
                if (screen != null)
                    screens.Add(screen);
                return true;
            }, IntPtr.Zero);
            return screens.OrderBy(screen => !screen.Primary).ToList();
        }

        /// <summary>
        /// Screen pixels per WPF unit at the system's scaling (1 at 96 dots per inch): the primary
        /// screen's width in pixels over its width in WPF units.
        /// </summary>
        public static double SystemScale
        {
            get
            {
                ScreenInfo primary = Primary();
                double units = System.Windows.SystemParameters.PrimaryScreenWidth;
                return primary != null && units > 0 && primary.Bounds.Width > 0 ? primary.Bounds.Width / units : 1.0;
            }
        }

        public static ScreenInfo Primary()
        {
            return Info(MonitorFromPoint(new POINT(), MONITOR_DEFAULTTOPRIMARY));
        }

        /// <summary>The screen that shows most of the window (or the nearest one).</summary>
        public static ScreenInfo FromWindow(IntPtr hwnd)
        {
            return Info(MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST));
        }

        /// <summary>The screen that holds the point (or the nearest one), in screen pixels.</summary>
        public static ScreenInfo FromPoint(int x, int y)
        {
            return Info(MonitorFromPoint(new POINT { X = x, Y = y }, MONITOR_DEFAULTTONEAREST));
        }

        private static ScreenInfo Info(IntPtr monitor)
        {
            var info = new MONITORINFOEX { cbSize = Marshal.SizeOf<MONITORINFOEX>() };
            if (monitor == IntPtr.Zero || !GetMonitorInfo(monitor, ref info))
                return null;
            return new ScreenInfo
            {
                DeviceName = info.szDevice ?? string.Empty,
                Bounds = Rectangle(info.rcMonitor),
                WorkingArea = Rectangle(info.rcWork),
                Primary = (info.dwFlags & MONITORINFOF_PRIMARY) != 0,
            };
        }

        private static System.Drawing.Rectangle Rectangle(RECT rect)
        {
            return System.Drawing.Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }
    }
}
