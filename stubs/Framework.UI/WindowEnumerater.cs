// Replacement for Framework.UI's browser window search (WindowEnumerater), written from its callers.
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Framework.UI
{
    public static class WindowEnumerater
    {
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);

        /// <summary>
        /// The Internet Explorer frame windows (class "IEFrame") of the process (user32).
        /// </summary>
        public static IntPtr[] FindIEFrameWindows(Process process)
        {
            return WindowUtil.GetWindows(process.Id).Select(window => window.Hwnd).Where(hwnd =>
            {
                var className = new StringBuilder(256);
                GetClassName(hwnd, className, className.Capacity);
                return className.ToString() == "IEFrame";
            }).ToArray();
        }
    }
}
