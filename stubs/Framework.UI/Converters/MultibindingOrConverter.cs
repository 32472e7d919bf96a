// Replacement for Framework.UI.Converters' MultibindingOrConverter, written from its callers (010's monitor tile).
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Framework.UI.Converters
{
    /// <summary>True when any of the bound values is true.</summary>
    public class MultibindingOrConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values != null && values.Any(value => value is bool && (bool)value);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
