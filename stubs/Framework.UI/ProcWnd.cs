// Replacement for Framework.UI's top-level window record (ProcWnd), written from its callers.
using System;

namespace Framework.UI
{
    /// <summary>
    /// A window of a process: its handle and title.
    /// </summary>
    public class ProcWnd
    {
        public ProcWnd(IntPtr hwnd, string title)
        {
            Hwnd = hwnd;
            Title = title ?? string.Empty;
        }

        public IntPtr Hwnd { get; }

        public string Title { get; }

        public override bool Equals(object obj)
        {
            return obj is ProcWnd other && other.Hwnd == Hwnd;
        }

        public override int GetHashCode()
        {
            return Hwnd.GetHashCode();
        }
    }
}
