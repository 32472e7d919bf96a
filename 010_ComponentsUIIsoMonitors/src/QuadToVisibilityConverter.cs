using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// Shows one of the positioning editors when the coordinates setting bound to it names that
    /// editor: "Quad" the two-axis spinner, "X", "Y" or "Z" one axis's slider. For example "XY"
    /// shows the X and Y sliders and collapses the spinner and the Z slider.
    /// </summary>
    public class QuadToVisibilityConverter : IValueConverter
    {
        /// <summary>The editor shown: "Quad", "X", "Y" or "Z".</summary>
        public string Editor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string coordinates = value == null ? string.Empty : value.ToString();
            return coordinates.IndexOf(Editor, StringComparison.OrdinalIgnoreCase) >= 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
