// Replacement for Framework.UI's BooleanInverterConverter, written from its callers.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Framework.UI
{
    /// <summary>
    /// Binds a flag inverted, both ways; a value that is no bool gives true.
    /// </summary>
    public class BooleanInverterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }
}
