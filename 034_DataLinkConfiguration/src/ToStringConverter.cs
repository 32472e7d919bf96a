/*
 * Turns any bound value into its string form in both directions, with null becoming "".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DataLinkConfiguration
{
    public class ToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null) return value.ToString()!;
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns a string whatever targetType asks for, so the bound source property must
            // accept a string.
            if (value != null) return value.ToString()!;
            return "";
        }
    }
}
