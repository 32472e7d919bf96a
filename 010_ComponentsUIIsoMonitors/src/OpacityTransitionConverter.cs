using System;
using System.Globalization;
using System.Windows.Data;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// Dims the positioning editors to half opacity while a progress set runs (true), and shows
    /// them fully otherwise.
    /// </summary>
    public class OpacityTransitionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool running && running ? 0.5 : 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
