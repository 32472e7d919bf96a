// Replacement for Framework.UI's window enumeration (WindowUtil), written from its callers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Framework.UI
{
    /// <summary>
    /// Lists windows through user32 (Windows only).
    /// </summary>
    public static class WindowUtil
    {
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// The top-level windows that belong to the process, with their titles.
        /// </summary>
        public static List<ProcWnd> GetWindows(int processId)
        {
            var windows = new List<ProcWnd>();
            EnumWindows((hwnd, lParam) =>
            {
                GetWindowThreadProcessId(hwnd, out uint pid);
                if (pid == (uint)processId)
                {
                    var title = new StringBuilder(512);
                    NATIVE_UTIL.GetWindowText(hwnd, title, title.Capacity);
                    windows.Add(new ProcWnd(hwnd, title.ToString()));
                }
                return true;
            }, IntPtr.Zero);
            return windows;
        }

        /// <summary>
        /// The child windows of a window.
        /// </summary>
        public static List<IntPtr> GetChildWindows(IntPtr parent)
        {
            var children = new List<IntPtr>();
            EnumChildWindows(parent, (hwnd, lParam) =>
            {
                children.Add(hwnd);
                return true;
            }, IntPtr.Zero);
            return children;
        }
    }
}
