// Stand-in for Framework.UI's unified display manager: the Windows display layer is not here.
using System.Collections.Generic;
using System.Windows;

namespace Framework.UI.UnifiedDisplayManager
{
    public static partial class DisplayManager
    {
        /// <summary>
        /// The displays in use; the stand-in knows only the primary one.
        /// </summary>
        public static List<Display> GetActiveDisplays
        {
            get { return new List<Display> { new Display() }; }
        }

        public static List<Display> GetAllDisplays
        {
            get { return new List<Display> { new Display() }; }
        }

        public static bool CanUseUdm
        {
            get { return true; }
        }

        /// <summary>
        /// The factor between WPF's and the screen's scaling; none here.
        /// </summary>
        public static float DPIDiscrepancyCheck()
        {
            return 1.0f;
        }

        public static Display GetDisplayFromWindow(Window window)
        {
            return new Display();
        }

        /// <summary>
        /// Puts the window's top left corner at the point.
        /// </summary>
        public static void CenterWindowOnPoint(Window window, System.Drawing.Point point)
        {
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = point.X;
            window.Top = point.Y;
        }
    }
}
