// Stand-in for Framework.UI's WindowManager: the product's desktop overlay and window hook are not here.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Framework.UI
{
    /// <summary>
    /// The product's full-screen overlay, with holes cut where windows of other programs show
    /// through, and its foreground-window hook. The stand-in has no overlay: it keeps the holes,
    /// is never initialized and never raises ActiveWindowChanged; the foreground window comes from
    /// user32 (Windows only).
    /// </summary>
    public static class WindowManager
    {
        private static readonly List<WindowRegion> s_holes = new List<WindowRegion>();

        public static event EventHandler<IntPtr> ActiveWindowChanged;

        public static bool IsInitialized()
        {
            return false;
        }

        public static void AddHole(WindowRegion region)
        {
            lock (s_holes)
            {
                s_holes.Add(region);
            }
        }

        public static void RemoveHole(WindowRegion region)
        {
            lock (s_holes)
            {
                s_holes.Remove(region);
            }
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();
    }
}
