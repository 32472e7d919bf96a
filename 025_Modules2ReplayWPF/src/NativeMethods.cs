using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// The Win32 calls and values the replay window uses: window messages and handles, keyboard
    /// input sent to the focused window, touch input, the cursor and the named event that tells
    /// the other modules the UI is up.
    /// </summary>
    public static class NativeMethods
    {
        public enum WM
        {
            MOUSEMOVE = 0x0200,
            LBUTTONDOWN = 0x0201,
            LBUTTONUP = 0x0202,
            LBUTTONDBLCLK = 0x0203,
            RBUTTONDOWN = 0x0204,
            MOUSEWHEEL = 0x020A,
            MOUSELEAVE = 0x02A3,
            NCMOUSEMOVE = 0x00A0,
            NCLBUTTONDOWN = 0x00A1,
            NCLBUTTONUP = 0x00A2,
            NCLBUTTONDBLCLK = 0x00A3,
            NCRBUTTONDOWN = 0x00A4,
            TOUCH = 0x0240,
        }

        public enum VK : ushort
        {
            CANCEL = 0x03,
            SHIFT = 0x10,
            CONTROL = 0x11,
            MENU = 0x12,
            PRIOR = 0x21,
            NEXT = 0x22,
            END = 0x23,
            HOME = 0x24,
            LEFT = 0x25,
            UP = 0x26,
            RIGHT = 0x27,
            DOWN = 0x28,
            PRINT = 0x2A,
            INSERT = 0x2D,
            DELETE = 0x2E,
            DIVIDE = 0x6F,
            NUMLOCK = 0x90,
            RCONTROL = 0xA3,
            RMENU = 0xA5,
        }

        /// <summary>
        /// Touch point flags (TOUCHEVENTF_*).
        /// </summary>
        [Flags]
        public enum TWF
        {
            TOUCHDOWN = 0x0002,
            PRIMARY = 0x0010,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct KEYBDINPUT
        {
            public ushort wVk;
            public ushort wScan;
            public uint dwFlags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public uint mouseData;
            public uint dwFlags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct INPUTUNION
        {
            [FieldOffset(0)]
            public MOUSEINPUT mi;
            [FieldOffset(0)]
            public KEYBDINPUT ki;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct INPUT
        {
            public uint type;
            public INPUTUNION data;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TOUCHINPUT
        {
            public int x;
            public int y;
            public IntPtr hSource;
            public int dwID;
            public int dwFlags;
            public int dwMask;
            public int dwTime;
            public IntPtr dwExtraInfo;
            public int cxContact;
            public int cyContact;
        }

        /// <summary>
        /// Sends the inputs to the window that has the keyboard focus; the count sent.
        /// </summary>
        public static uint SendInput(List<INPUT> inputs)
        {
            if (inputs == null || inputs.Count == 0)
                return 0;
            INPUT[] array = inputs.ToArray();
            return SendInput((uint)array.Length, array, Marshal.SizeOf(typeof(INPUT)));
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SendInput(uint nInputs, INPUT[] pInputs, int cbSize);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern uint GetDoubleClickTime();

        [DllImport("user32.dll")]
        public static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);

        [DllImport("user32.dll")]
        public static extern bool UpdateWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool GetTouchInputInfo(IntPtr hTouchInput, int cInputs, [Out] TOUCHINPUT[] pInputs, int cbSize);

        [DllImport("user32.dll")]
        public static extern void CloseTouchInputHandle(IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetEvent(IntPtr hEvent);

        /// <summary>
        /// The signed x of a mouse message's point.
        /// </summary>
        public static int GET_X_LPARAM(IntPtr lParam)
        {
            return unchecked((short)(long)lParam);
        }

        /// <summary>
        /// The signed y of a mouse message's point.
        /// </summary>
        public static int GET_Y_LPARAM(IntPtr lParam)
        {
            return unchecked((short)((long)lParam >> 16));
        }
    }
}
