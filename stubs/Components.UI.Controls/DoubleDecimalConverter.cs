// Stand-in for Components.UI.Controls' DoubleDecimalConverter: the product's shared WPF controls are not here.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Components.UI.Controls
{
    /// <summary>
    /// Shows a number with one decimal.
    /// </summary>
    public class DoubleDecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double number ? number.ToString("0.0", culture) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return double.TryParse(value as string, NumberStyles.Float, culture, out double number) ? number : value;
        }
    }
}
