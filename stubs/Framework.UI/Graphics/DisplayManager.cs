// Framework.UI.Graphics' display manager, the product's own class, written from its callers: the displays are the system's screens (user32).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Framework.UI.Graphics
{
    public static class DisplayManager
    {
        private static List<Display> s_Attached = new List<Display>();

        static DisplayManager()
        {
            UpdateDisplays();
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += (sender, e) =>
            {
                UpdateDisplays();
                DisplaySettingChanged?.Invoke(null, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Shows the window on the primary display, as DisplayUtilities.OpenWindowOnPrimaryMonitor does.
        /// </summary>
        public static void OpenWindowOnPrimaryMonitor(this System.Windows.Window window, System.Windows.Window owner)
        {
            DisplayUtilities.OpenWindowOnPrimaryMonitor(window, owner);
        }

        /// <summary>
        /// Raised when a display is added or removed or changes mode (Windows' display settings
        /// event), once the displays are read again.
        /// </summary>
        public static event EventHandler DisplaySettingChanged;

        /// <summary>
        /// The primary display (not attached while the system shows no screen).
        /// </summary>
        public static Display PrimaryDisplay
        {
            get { return s_Attached.FirstOrDefault(display => display.IsPrimaryDisplay) ?? s_Attached.FirstOrDefault() ?? new Display(null); }
        }

        /// <summary>
        /// The multiview outputs: the attached displays besides the primary one.
        /// </summary>
        public static List<Display> MultiviewDisplays
        {
            get { return s_Attached.Where(display => !display.IsPrimaryDisplay).ToList(); }
        }

        /// <summary>The system's screens, the primary one first.</summary>
        public static List<Display> AttachedDisplays
        {
            get { return s_Attached; }
        }

        public static int AttachedDisplayCount
        {
            get { return AttachedDisplays.Count; }
        }

        public static int ActiveDisplayCount
        {
            get { return ActiveDisplays.Count; }
        }

        /// <summary>The displays in use: every attached one.</summary>
        public static List<Display> ActiveDisplays
        {
            get { return AttachedDisplays; }
        }

        /// <summary>The second display, or, when only one is attached, a display that is not attached.</summary>
        public static Display SecondaryDisplay
        {
            get { return MultiviewDisplays.FirstOrDefault() ?? new Display(null); }
        }

        /// <summary>
        /// Reads the system's screens.
        /// </summary>
        public static void Initialize(bool option = false, int value = 0)
        {
            UpdateDisplays();
        }

        /// <summary>
        /// As Initialize; no display is built into a case here.
        /// </summary>
        public static void Initialize(int numberOfCaseDisplays)
        {
            UpdateDisplays();
        }

        /// <summary>
        /// Reads the system's screens again (all of them, whatever the index).
        /// </summary>
        public static void UpdateDisplays()
        {
            s_Attached = Screens.All().Select(screen => new Display(screen)).ToList();
        }

        public static void UpdateDisplays(int index)
        {
            UpdateDisplays();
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
        /// Whether the primary display reaches the product's smallest resolution, in WPF units at
        /// its scaling. When it does not, or when it shows the warning resolution or more
        /// without scaling (so the product looks very small), a warning is shown over the owner.
        /// </summary>
        public static bool CheckResolutionAndShowWarning(System.Windows.Window owner, int minimumX, int minimumY, int warningX, int warningY, string product = null)
        {
            System.Drawing.Rectangle bounds = PrimaryDisplay.CurrentDisplayMode.Bounds;
            double scale = Screens.SystemScale;
            int width = (int)Math.Round(bounds.Width / scale);
            int height = (int)Math.Round(bounds.Height / scale);
            bool fits = width >= minimumX && height >= minimumY;
            string name = string.IsNullOrEmpty(product) ? "This program" : product;
            string warning = null;
            if (!fits)
                warning = $"The primary display shows {width}x{height} at its scaling. {name} needs at least {minimumX}x{minimumY}: raise the resolution or lower the scaling.";
            else if (bounds.Width >= warningX && bounds.Height >= warningY && scale <= 1.0)
                warning = $"The primary display shows {bounds.Width}x{bounds.Height} without scaling, so {name} will look very small: raise the display scaling.";
            if (warning != null)
            {
                if (owner != null)
                    System.Windows.MessageBox.Show(owner, warning, "Display Resolution", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                else
                    System.Windows.MessageBox.Show(warning, "Display Resolution", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
            return fits;
        }

        /// <summary>The attached display that holds the point (screen pixels), else the primary one.</summary>
        public static Display GetDisplayFromPoint(System.Drawing.Point point)
        {
            return AttachedDisplays.FirstOrDefault(display => display.CurrentDisplayMode.Bounds.Contains(point)) ?? PrimaryDisplay;
        }

        /// <summary>
        /// Makes the next attached display (the secondary one) the primary one, through Windows'
        /// display settings; with one display nothing changes.
        /// </summary>
        public static void SwapPrimary()
        {
            Display next = SecondaryDisplay;
            if (next.IsAttached)
                DisplaySettings.SetPrimary(next.Device, AttachedDisplays.Select(display => display.Device).ToList());
        }
    }
}
