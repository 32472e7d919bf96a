// Replacement for Framework.UI.Converters' AdditionConverter, written from its callers (010's tab widths).
using System;
using System.Globalization;
using System.Windows.Data;

namespace Framework.UI.Converters
{
    /// <summary>The bound number plus the parameter ("30" adds 30); back, minus it.</summary>
    public class AdditionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) + Addend(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) - Addend(parameter);
        }

        private static double Addend(object parameter)
        {
            return parameter == null ? 0.0 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        }
    }
}
