// Stand-in for Framework.UI's unified display: the Windows display layer is not here.
using System.Windows;

namespace Framework.UI.UnifiedDisplayManager
{
    /// <summary>
    /// One display; the stand-in knows only the primary screen's size.
    /// </summary>
    public class Display
    {
        public Rect GetCurrentBoundsIgnoreDiscrepancy
        {
            get { return new Rect(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight); }
        }

        /// <summary>
        /// The display's area in screen pixels.
        /// </summary>
        public System.Drawing.Rectangle ScreenRect
        {
            get
            {
                Rect bounds = GetCurrentBoundsIgnoreDiscrepancy;
                return new System.Drawing.Rectangle((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
            }
        }

        /// <summary>
        /// The multiview output that shows this display; 0, as the stand-in has no multiviews.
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
        /// The scaling in percent (100 for none).
        /// </summary>
        public DPI CurrentDPI
        {
            get { return DPI.DPI_100; }
        }

        /// <summary>The scaling the display had when the program started; none here.</summary>
        public DPI OriginalDPI
        {
            get { return DPI.DPI_100; }
        }

        /// <summary>Sets the display's scaling; the stand-in cannot, so false.</summary>
        public bool SetDPI(DPI dpi)
        {
            return false;
        }

        /// <summary>The stand-in's one display is the primary one.</summary>
        public bool IsPrimary
        {
            get { return true; }
        }

        public bool Is4KOrLarger
        {
            get { return ScreenRect.Width >= 3840 && ScreenRect.Height >= 2160; }
        }

        public string FriendlyName
        {
            get { return string.Empty; }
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

        public int MultiviewIndex
        {
            get { return 0; }
        }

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
    }
}
