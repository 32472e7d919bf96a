/*
 * Converter that shows an element only when the bound value, taken as an int, equals the integer
 * parameter; otherwise the element is hidden but keeps its layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace TalkShow2
{
    public class IsEqualToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The distinct starting values make unset inputs unequal. However, a failed TryParse
            // writes 0, so an unparsable value and an unparsable parameter compare equal and the
            // element shows.
            int intValue = int.MinValue;
            int intParameter = int.MaxValue;

            // Extract Value from Value Parameter
            if (value is int)
            {
                intValue = (int)value;
            }
            else if (value is double)
            {
                // Convert.ToInt32 rounds to the nearest integer, with halves going to even: 2.5
                // gives 2 and 3.7 gives 4.
                intValue = System.Convert.ToInt32(value);
            }
            else
            {
                int.TryParse(value as string, out intValue);
            }

            // Extract Value from Parameter Parameter
            if (parameter is int)
            {
                intParameter = (int)parameter;
            }
            else
            {
                int.TryParse(parameter as string, out intParameter);
            }

            return (intValue == intParameter) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
