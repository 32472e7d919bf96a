// Stand-in for the engine's display utilities (FrameWork.Display.CLR): the native display layer is not here.
namespace FrameWork.Display.CLR
{
    /// <summary>
    /// Reads and sets a monitor's mode through the native display layer. The stand-in knows no
    /// monitor: the frequency is unknown (-1) and no mode can be set.
    /// </summary>
    public static class Utilities
    {
        public static int GetMonitorFrequency(string displayName)
        {
            return -1;
        }

        public static bool SetMonitorResolution(string displayName, int xRes, int yRes, int bitsPerPixel, int frequency)
        {
            return false;
        }

        /// <summary>
        /// Brings the window to the foreground even when Windows would refuse it; the native layer
        /// that does so is not here, so the window is left where it is.
        /// </summary>
        public static void SetForegroundWindowEvil(System.IntPtr hwnd)
        {
        }
    }
}
