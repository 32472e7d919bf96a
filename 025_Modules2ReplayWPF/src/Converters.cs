using System;
using System.Globalization;
using System.Windows.Data;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// The opposite of a bool (a button that stops taking clicks while its popup is open).
    /// </summary>
    public class NegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
