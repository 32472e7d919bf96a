// Replacement for Framework.UI's multiplying converter (MultiMultiplyConverterFloat), written from its callers.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Framework.UI.Converters
{
    /// <summary>
    /// The product of the bound values as a float (011 multiplies a talkback VU level by the return
    /// gain); nothing while any value is missing or no number.
    /// </summary>
    public class MultiMultiplyConverterFloat : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            float product = 1f;
            foreach (object value in values ?? Array.Empty<object>())
            {
                if (value == null || value == DependencyProperty.UnsetValue)
                    return DependencyProperty.UnsetValue;
                try
                {
                    product *= System.Convert.ToSingle(value, culture);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    return DependencyProperty.UnsetValue;
                }
            }
            return product;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
