/*
 * Builds one display name from the values of a WPF multi-binding. The first non-empty string
 * becomes the base text, and each later non-empty string is appended in square brackets.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Components.UI.IsoMonitors
{
    public class MonitorDisplayNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, 
                                      object parameter, CultureInfo culture)
        {
            string convertedValue = "";
            foreach (object value in values)
            {
                if (value is string && !string.IsNullOrEmpty(value as string))
                {
                    // Example: the values "Cam", null, "Left", 5 give "Cam [Left]". Non-strings
                    // and empty strings are skipped, and when nothing is left the result is the
                    // empty string.
                    if (convertedValue.Length > 0)
                        convertedValue += $" [{value}]";
                    else
                        convertedValue += value as string;
                }
            }
            return convertedValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, 
                                     object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so this binding can only be one-way.
            throw new NotImplementedException();
        }
    }
}
