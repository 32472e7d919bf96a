/*
 * Returns Visible when the bound value is null, an empty string or not a string at all, and Hidden
 * otherwise. Invert swaps the two results, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Framework.UI.Admin.TELDEVEL
{
    public class StringNotNullOrEmptyToVisibilityConverter : IValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as cast turns any non-string value into null, so the number 5 counts as empty
            // and gives Visible.
            var str = value as string;
            var isNullOrEmpty = string.IsNullOrEmpty(str);

            if (Invert)
            {
                isNullOrEmpty = !isNullOrEmpty;
            }

            return isNullOrEmpty ? Visibility.Visible : Visibility.Hidden;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
