/*
 * Maps an enum value to Visible when its name in Errors matches the binding parameter text, and to
 * Hidden otherwise. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Framework.UI.Admin.TELDEVEL
{
    public sealed class EnumToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null || parameter == null || !(value is Enum enumValue))
            {
                return Visibility.Hidden;
            }

            // The name match is exact and case-sensitive: Errors.info with parameter "info" gives
            // Visible, but "Info" gives Hidden.
            if(Enum.GetName(typeof(Errors), value) == parameter as string)
            {
                return Visibility.Visible;
            }
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
