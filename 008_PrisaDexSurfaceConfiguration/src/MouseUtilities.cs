using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Components.UI.Controls
{
    /// <summary>
    /// Reads the cursor position from the system rather than from WPF's mouse state, which is not
    /// kept up to date while another element holds the capture.
    /// </summary>
    public static class MouseUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out Win32Point point);

        /// <summary>
        /// The cursor position in the coordinates of <paramref name="relativeTo"/>; throws when the
        /// system cannot give it.
        /// </summary>
        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point point;
            if (!GetCursorPos(out point))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return relativeTo.PointFromScreen(new Point(point.X, point.Y));
        }
    }
}
