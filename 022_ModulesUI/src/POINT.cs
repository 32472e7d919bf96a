using System.Runtime.InteropServices;

namespace Modules.UI
{
    /// <summary>
    /// A screen point as user32's GetCursorPos and WindowFromPoint take it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;
    }
}
