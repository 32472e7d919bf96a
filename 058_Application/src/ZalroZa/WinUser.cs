/*
 * Imports Win32 window functions from User32.dll, along with the command and flag values they take
 * and the structs they marshal. Callers read a window's placement or rectangle into these structs.
 * They then show, position, move or focus the window by its handle. Each call returns false when
 * Windows reports a failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace ZalroZa
{
    public static class WinUser
    {
        [DllImport("User32.dll")]
        public static extern bool GetWindowPlacement(IntPtr hwnd, ref User32.WINDOWPLACEMENT wndPlacement);

        [DllImport("User32.dll")]
        public static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);

        /// <summary>
        /// Values for ShowWindow's nCmdShow argument. For example, SW_RESTORE (9) returns a
        /// minimized or maximized window to its normal size and position.
        /// </summary>
        public static int SW_SHOWNORMAL = 1;
        public static int SW_SHOWMINIMIZED = 2;
        public static int SW_SHOWMAXIMIZED = 3;
        public static int SW_SHOW = 5;
        public static int SW_RESTORE = 9;

        [DllImport("User32.dll")]
        public static extern bool IsWindowVisible(IntPtr hwnd);

        [DllImport("User32.dll")]
        public static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter,
            int X, int Y, int cx, int cy, uint flags);

        /// <summary>
        /// Handles for SetWindowPos's insert-after argument, where HWND_TOPMOST is -1.
        /// </summary>
        public static IntPtr HWND_TOP = IntPtr.Zero;
        public static IntPtr HWND_TOPMOST = new IntPtr(-1);
        /// <summary>
        /// These flags combine by OR. For example, SWP_NOMOVE | SWP_NOSIZE = 0x0003 keeps position
        /// and size, so only the z-order changes.
        /// </summary>
        public static uint SWP_NOMOVE = 0x0002;
        public static uint SWP_NOSIZE = 0x0001;
        public static uint SWP_SHOWWINDOW = 0x0040;
        public static uint SWP_NOACTIVATE = 0x0010; 
        public static uint SWP_NOOWNERZORDER = 0x0200;




        /// <summary>
        /// SetLastError is set, so after a false return Marshal.GetLastWin32Error gives the failure
        /// code.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hwnd);


    }

    public static class User32
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int Left;
            public int Top;
        }

        /// <summary>
        /// Set length to the struct's Marshal.SizeOf before calling GetWindowPlacement. The field
        /// order must match the native layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            public uint length;
            public uint flags;
            public uint showCmd;
            public Point ptMinPosition;
            public Point ptMaxPosition;
            public Rect rcNormalPosition;
        }

        [DllImport("User32.dll")]
        public static extern bool GetWindowRect(IntPtr hwnd, ref Rect rectangle);
    }
}
