// The Win32 calls of 022's windows (Modules.UI.Common.NativeMethods).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Modules.UI.Common
{
    /// <summary>
    /// user32 and kernel32: cursors, the active window and its root, window texts and class
    /// names, the owner of a window, and the named events that tell the launcher the UI's state.
    /// </summary>
    public static class NativeMethods
    {
        private const uint GA_ROOT = 2;
        private const uint GA_ROOTOWNER = 3;

        [DllImport("user32.dll")]
        public static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hwnd, uint gaFlags);

        /// <summary>
        /// The top-level window that holds the active window.
        /// </summary>
        public static IntPtr GetActiveRoot()
        {
            return GetAncestor(GetActiveWindow(), GA_ROOT);
        }

        /// <summary>
        /// The owner of the active window's top-level window (the window itself when it has none).
        /// </summary>
        public static IntPtr GetActiveRootOwner()
        {
            return GetAncestor(GetActiveWindow(), GA_ROOTOWNER);
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
        public static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetEvent(IntPtr hEvent);
    }
}
