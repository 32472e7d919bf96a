// Replacement for Framework.UI.Converters' CompareToBooleanOrVisibilityConverter, written from its callers (010's input configuration window).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Framework.UI.Converters
{
    /// <summary>
    /// Compares the bound value with the parameter and gives the answer as a bool or as a
    /// Visibility (Visible or Collapsed).
    /// </summary>
    public class CompareToBooleanOrVisibilityConverter : IValueConverter
    {
        public enum CompareTypeEnum
        {
            Equality,
            Inequality,
        }

        public enum ResultTypeEnum
        {
            Boolean,
            Visibility,
        }

        public CompareTypeEnum CompareType { get; set; }

        public ResultTypeEnum ResultType { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool equal = Equals(value, parameter)
                || (value != null && parameter != null && string.Equals(System.Convert.ToString(value, CultureInfo.InvariantCulture), System.Convert.ToString(parameter, CultureInfo.InvariantCulture)));
            bool result = CompareType == CompareTypeEnum.Equality ? equal : !equal;
            if (ResultType == ResultTypeEnum.Visibility)
                return result ? Visibility.Visible : Visibility.Collapsed;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
