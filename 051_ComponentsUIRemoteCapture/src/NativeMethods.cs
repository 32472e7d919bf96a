using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// The Win32 calls of the remote-capture windows and of the applications built on them: window
    /// styles and parents, repaint, foreground, named events, mouse message coordinates and input
    /// idle time.
    /// </summary>
    public static class NativeMethods
    {
        public const int GWL_STYLE = -16;
        public const int WS_CHILD = 0x40000000;
        public const int WS_CAPTION = 0x00C00000;
        public const int WS_THICKFRAME = 0x00040000;

        public enum ShowWindowEnum
        {
            Hide = 0,
            ShowNormal = 1,
            ShowMinimized = 2,
            ShowMaximized = 3,
            Minimize = 6,
            Restore = 9
        }

        /// <summary>
        /// The mouse messages that the main windows pass on from a docked preview (user32's WM_
        /// numbers), as numbers (049) and as WindowsMessage (043); the mouse-activate answer.
        /// </summary>
        public const int WM_MOUSEACTIVATE = 0x0021;
        public const int WM_WINDOWPOSCHANGING = 0x0046;
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int WM_MOUSEMOVE = 0x0200;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_RBUTTONUP = 0x0205;
        public const int WM_MBUTTONDOWN = 0x0207;
        public const int WM_MBUTTONUP = 0x0208;
        public const int WM_LBUTTONDBLCLK = 0x0203;
        public const int WM_MOUSEWHEEL = 0x020A;
        public const int MK_CONTROL = 0x0008;
        public const int HTCLIENT = 1;
        public const int MA_NOACTIVATE = 3;

        public enum WindowsMessage
        {
            WM_MOUSEMOVE = NativeMethods.WM_MOUSEMOVE,
            WM_LBUTTONDOWN = NativeMethods.WM_LBUTTONDOWN,
            WM_LBUTTONUP = NativeMethods.WM_LBUTTONUP,
            WM_RBUTTONDOWN = NativeMethods.WM_RBUTTONDOWN,
            WM_RBUTTONUP = NativeMethods.WM_RBUTTONUP,
            WM_MBUTTONDOWN = NativeMethods.WM_MBUTTONDOWN,
            WM_MBUTTONUP = NativeMethods.WM_MBUTTONUP
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);

        [DllImport("user32.dll")]
        public static extern bool UpdateWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool DestroyWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, ShowWindowEnum nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern uint GetDoubleClickTime();

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetEvent(IntPtr hEvent);

        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled", PreserveSig = false)]
        private static extern void DwmIsCompositionEnabledNative(out bool enabled);

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        /// <summary>
        /// Whether the desktop is composed (Aero); always true from Windows 8 on.
        /// </summary>
        public static bool DwmIsCompositionEnabled()
        {
            DwmIsCompositionEnabledNative(out bool enabled);
            return enabled;
        }

        /// <summary>
        /// Milliseconds since the last keyboard or mouse input of the session.
        /// </summary>
        public static uint GetIdleTime()
        {
            LASTINPUTINFO info = new LASTINPUTINFO();
            info.cbSize = (uint)Marshal.SizeOf(info);
            GetLastInputInfo(ref info);
            return (uint)Environment.TickCount - info.dwTime;
        }

        /// <summary>
        /// The x coordinate of a mouse message's lParam (the signed low word).
        /// </summary>
        public static int GET_X_LPARAM(IntPtr lParam)
        {
            return (short)((long)lParam & 0xFFFF);
        }

        /// <summary>
        /// The y coordinate of a mouse message's lParam (the signed high word).
        /// </summary>
        public static int GET_Y_LPARAM(IntPtr lParam)
        {
            return (short)(((long)lParam >> 16) & 0xFFFF);
        }
    }
}
