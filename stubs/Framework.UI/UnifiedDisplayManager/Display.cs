// Framework.UI's unified display, the product's own class, written from its callers; the screen and its scaling come from user32.
using System.Windows;

namespace Framework.UI.UnifiedDisplayManager
{
    /// <summary>
    /// One screen of the system. Its multiview index is its place among the active displays: 0 for
    /// the primary one, then 1, 2... Two displays are equal when they are the same screen.
    /// </summary>
    public class Display
    {
        private readonly ScreenInfo m_Screen;

        // The scaling of each display (by device name) before SetDPI first changed it.
        private static readonly System.Collections.Generic.Dictionary<string, DPI> s_OriginalDPIs = new System.Collections.Generic.Dictionary<string, DPI>();

        internal Display(ScreenInfo screen, int multiviewIndex)
        {
            m_Screen = screen ?? new ScreenInfo();
            MultiviewIndex = multiviewIndex;
        }

        /// <summary>
        /// The display's area in WPF units at the system's scaling.
        /// </summary>
        public Rect GetCurrentBoundsIgnoreDiscrepancy
        {
            get
            {
                double scale = Screens.SystemScale;
                System.Drawing.Rectangle bounds = ScreenRect;
                return new Rect(bounds.Left / scale, bounds.Top / scale, bounds.Width / scale, bounds.Height / scale);
            }
        }

        /// <summary>
        /// The display's area in screen pixels.
        /// </summary>
        public System.Drawing.Rectangle ScreenRect
        {
            get { return m_Screen.Bounds; }
        }

        /// <summary>
        /// The display's area in WPF units (DPIDiscrepancyCheck finds no discrepancy to correct).
        /// </summary>
        public Rect GetCurrentBounds
        {
            get { return GetCurrentBoundsIgnoreDiscrepancy; }
        }

        /// <summary>
        /// The screen area of the display, in pixels.
        /// </summary>
        public DisplayScreen Screen
        {
            get { return new DisplayScreen(ScreenRect); }
        }

        /// <summary>
        /// The display's scaling in percent (100 for none), as Windows' display settings give it;
        /// the system's where Windows does not tell it per display.
        /// </summary>
        public DPI CurrentDPI
        {
            get { return DPI.DPIFromUINT(DisplaySettings.Scale(m_Screen.DeviceName) ?? (uint)System.Math.Round(Screens.SystemScale * 100)) ?? DPI.DPI_100; }
        }

        /// <summary>The scaling the display had before SetDPI first changed it (its current one until then).</summary>
        public DPI OriginalDPI
        {
            get { lock (s_OriginalDPIs) { return s_OriginalDPIs.TryGetValue(m_Screen.DeviceName, out DPI dpi) ? dpi : CurrentDPI; } }
        }

        /// <summary>Sets the display's scaling through Windows' display settings; false when Windows does not offer that step for it.</summary>
        public bool SetDPI(DPI dpi)
        {
            lock (s_OriginalDPIs)
            {
                if (!s_OriginalDPIs.ContainsKey(m_Screen.DeviceName))
                    s_OriginalDPIs[m_Screen.DeviceName] = CurrentDPI;
            }
            return DisplaySettings.SetScale(m_Screen.DeviceName, dpi.Value);
        }

        public bool IsPrimary
        {
            get { return m_Screen.Primary; }
        }

        public bool Is4KOrLarger
        {
            get { return ScreenRect.Width >= 3840 && ScreenRect.Height >= 2160; }
        }

        /// <summary>The screen's device name (\\.\DISPLAY1...).</summary>
        public string FriendlyName
        {
            get { return m_Screen.DeviceName; }
        }

        public bool Active
        {
            get { return true; }
        }

        public void CenterPopupOnDisplay(System.Windows.Controls.Primitives.Popup popup)
        {
            Rect bounds = GetCurrentBoundsIgnoreDiscrepancy;
            var child = popup.Child as FrameworkElement;
            double width = child == null ? 0 : child.ActualWidth;
            double height = child == null ? 0 : child.ActualHeight;
            popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            popup.HorizontalOffset = bounds.Left + (bounds.Width - width) / 2;
            popup.VerticalOffset = bounds.Top + (bounds.Height - height) / 2;
        }

        public int MultiviewIndex { get; }

        /// <summary>Centres the window on this display once it has its size (010's input configuration window).</summary>
        public void CenterWindowOnDisplayDesired(Window window)
        {
            if (window.IsLoaded)
                CenterWindowOnDisplay(window);
            else
                window.Loaded += (s, e) => CenterWindowOnDisplay(window);
        }

        /// <summary>
        /// Puts the window in the middle of this display.
        /// </summary>
        public void CenterWindowOnDisplay(Window window)
        {
            Rect bounds = GetCurrentBoundsIgnoreDiscrepancy;
            double width = double.IsNaN(window.Width) ? window.ActualWidth : window.Width;
            double height = double.IsNaN(window.Height) ? window.ActualHeight : window.Height;
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = bounds.Left + (bounds.Width - width) / 2;
            window.Top = bounds.Top + (bounds.Height - height) / 2;
        }

        public override bool Equals(object obj)
        {
            return obj is Display other && other.m_Screen.DeviceName == m_Screen.DeviceName;
        }

        public override int GetHashCode()
        {
            return m_Screen.DeviceName.GetHashCode();
        }
    }
}
