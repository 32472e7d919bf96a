// Framework.UI's unified display manager, the product's own class, written from its callers: the displays are the system's screens (user32).
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Framework.UI.UnifiedDisplayManager
{
    public static partial class DisplayManager
    {
        /// <summary>
        /// The displays in use: the system's screens, the primary one first.
        /// </summary>
        public static List<Display> GetActiveDisplays
        {
            get { return Screens.All().Select((screen, index) => new Display(screen, index)).ToList(); }
        }

        public static List<Display> GetAllDisplays
        {
            get { return GetActiveDisplays; }
        }

        /// <summary>
        /// The largest scaling at which every active display still shows the product's smallest
        /// resolution (in WPF units); 100 when none does.
        /// </summary>
        public static DPI GetHighestCommonDPI(int minimumX, int minimumY)
        {
            DPI best = DPI.DPI_100;
            foreach (DPI step in new[] { DPI.DPI_125, DPI.DPI_150, DPI.DPI_175, DPI.DPI_200 })
            {
                bool fits = GetActiveDisplays.TrueForAll(display =>
                    display.ScreenRect.Width * 100 / step.Value >= minimumX && display.ScreenRect.Height * 100 / step.Value >= minimumY);
                if (fits)
                    best = step;
            }
            return best;
        }

        public static bool CanUseUdm
        {
            get { return true; }
        }

        /// <summary>
        /// The factor between WPF's and the screen's scaling: WPF follows the system's scaling,
        /// which the displays report, so 1.
        /// </summary>
        public static float DPIDiscrepancyCheck()
        {
            return 1.0f;
        }

        public static Display GetDisplayFromWindow(Window window)
        {
            return GetDisplayFromHwnd(new System.Windows.Interop.WindowInteropHelper(window).Handle);
        }

        /// <summary>The active display that is that screen (its multiview index with it).</summary>
        private static Display FromScreen(ScreenInfo screen)
        {
            Display display = new Display(screen, 0);
            return GetActiveDisplays.FirstOrDefault(active => active.Equals(display)) ?? display;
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
