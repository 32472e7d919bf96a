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
