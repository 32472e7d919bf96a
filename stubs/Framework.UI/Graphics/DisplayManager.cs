// Stand-in for Framework.UI.Graphics' display manager: the product's display layer is not here.
using System;
using System.Collections.Generic;

namespace Framework.UI.Graphics
{
    public static class DisplayManager
    {
        /// <summary>
        /// Raised by the product's display layer when a display is added, removed or changes mode;
        /// the stand-in never raises it.
        /// </summary>
        public static event EventHandler DisplaySettingChanged;

        /// <summary>
        /// The primary display; the stand-in knows it only through WPF's system parameters.
        /// </summary>
        public static Display PrimaryDisplay { get; } = new Display();

        /// <summary>
        /// The multiview outputs; none are known here.
        /// </summary>
        public static List<Display> MultiviewDisplays { get; } = new List<Display>();

        public static List<Display> AttachedDisplays { get; } = new List<Display> { PrimaryDisplay };

        public static int AttachedDisplayCount
        {
            get { return AttachedDisplays.Count; }
        }

        public static int ActiveDisplayCount
        {
            get { return ActiveDisplays.Count; }
        }

        /// <summary>The displays in use: the primary one only.</summary>
        public static List<Display> ActiveDisplays
        {
            get { return AttachedDisplays; }
        }

        /// <summary>The second display; none is known here, so it is not attached.</summary>
        public static Display SecondaryDisplay { get; } = new Display { IsAttached = false };

        /// <summary>
        /// Starts the product's display layer; the stand-in has nothing to start.
        /// </summary>
        public static void Initialize(bool option = false, int value = 0)
        {
        }

        /// <summary>
        /// As Initialize, with the number of displays built into the case; the stand-in has
        /// nothing to start.
        /// </summary>
        public static void Initialize(int numberOfCaseDisplays)
        {
        }

        /// <summary>
        /// Reads the displays again (all, or from the one at the index); the stand-in knows the
        /// primary display only, which it reads each time it is asked.
        /// </summary>
        public static void UpdateDisplays()
        {
        }

        public static void UpdateDisplays(int index)
        {
        }

        /// <summary>
        /// The device name of the display built into the case; none is known here.
        /// </summary>
        public static string GetCaseDisplayName()
        {
            return string.Empty;
        }

        public static Display GetDisplayFromPoint(System.Windows.Point point)
        {
            return GetDisplayFromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
        }

        /// <summary>
        /// Whether the primary display reaches the product's smallest resolution. The product
        /// warns the user when it does not; the stand-in only answers.
        /// </summary>
        public static bool CheckResolutionAndShowWarning(System.Windows.Window owner, int minimumX, int minimumY, int warningX, int warningY, string product = null)
        {
            System.Drawing.Rectangle bounds = PrimaryDisplay.CurrentDisplayMode.Bounds;
            return bounds.Width >= minimumX && bounds.Height >= minimumY;
        }

        public static Display GetDisplayFromPoint(System.Drawing.Point point)
        {
            return PrimaryDisplay;
        }

        /// <summary>
        /// Makes the next attached display the primary one; the stand-in knows the primary display
        /// only, so there is none to swap with.
        /// </summary>
        public static void SwapPrimary()
        {
        }
    }
}
