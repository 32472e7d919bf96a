using System;
using System.Windows;
using System.Windows.Data;

namespace Modules2.Replay.WPF
{
    public class SelectionCountWithBoolToBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Ensure all values are provided and are not unset dependency properties.
            if (values == null || values.Length < 2 ||
                values[0] == DependencyProperty.UnsetValue ||
                values[1] == DependencyProperty.UnsetValue)
            {
                return false;
            }

            bool canShuNomo = false;

            // The first value must be a bool flag
            if (values[0] is bool b)
            {
                canShuNomo = b;
            }
            else
            {
                return false;
            }

            // If the flag is set, check the selection count
            if (canShuNomo)
            {
                if (values[1] is int selectedRandCount)
                {
                    return selectedRandCount > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// One-way only; a two-way binding would hit this throw.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
