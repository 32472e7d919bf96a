/*
 * WPF binding converter that appends the binding's string parameter to a string value; for
 * example, the value "Caller" with the parameter " 1" gives "Caller 1".
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace TalkShow2
{
    public class AppendStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value or parameter that is not a string is returned as is, so the casts below
            // cannot fail.
            if (!(value is string) || parameter == null || !(parameter is string))
            {
                return value;
            }

            return (string)value + (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
