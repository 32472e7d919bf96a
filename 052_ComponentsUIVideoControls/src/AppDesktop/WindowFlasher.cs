using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Framework.UI;
using Framework.UI.UnifiedDisplayManager;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Flashes a frame in a colour group's colour over an area of the screen, to show which area a
    /// click picked. Call it on the UI thread.
    /// </summary>
    public static class WindowFlasher
    {
        private static readonly TimeSpan ms_flashTime = TimeSpan.FromMilliseconds(600);

        /// <summary>
        /// The area is in screen pixels; it is shown in the primary display's scaling.
        /// </summary>
        public static void Flash(int top, int left, int width, int height, ColorGroup colorGroup)
        {
            double scale = (DisplayManager.GetPrimaryDisplay?.CurrentDPI ?? 100) / 100.0;
            var frame = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                IsHitTestVisible = false,
                Left = left / scale,
                Top = top / scale,
                Width = Math.Max(width / scale, 1),
                Height = Math.Max(height / scale, 1),
                Content = new System.Windows.Controls.Border
                {
                    BorderThickness = new Thickness(4),
                    BorderBrush = GroupBrush(colorGroup)
                }
            };
            var timer = new DispatcherTimer { Interval = ms_flashTime };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                frame.Close();
            };
            frame.Show();
            timer.Start();
        }

        /// <summary>
        /// The group's brush from the application's resources (as the app desktop widget shows
        /// it), else the plain colour.
        /// </summary>
        private static Brush GroupBrush(ColorGroup colorGroup)
        {
            string key;
            Brush fallback;
            switch (colorGroup)
            {
                case ColorGroup.RED:
                    key = "UIGroupRedBrush";
                    fallback = Brushes.Red;
                    break;
                case ColorGroup.GOLD:
                    key = "UIGroupGoldBrush";
                    fallback = Brushes.Gold;
                    break;
                case ColorGroup.BLUE:
                    key = "UIGroupBlueBrush";
                    fallback = Brushes.RoyalBlue;
                    break;
                case ColorGroup.GREEN:
                    key = "UIGroupGreenBrush";
                    fallback = Brushes.LimeGreen;
                    break;
                default:
                    key = "UILevel5Brush";
                    fallback = Brushes.White;
                    break;
            }
            return Application.Current?.TryFindResource(key) as Brush ?? fallback;
        }
    }
}
