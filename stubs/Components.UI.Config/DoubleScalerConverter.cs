// Replacement for the shared DoubleScalerConverter, written from its callers (021 binds a run's font size to its paragraph's, scaled).
using System;
using System.Globalization;
using System.Windows.Data;

namespace Components.UI.Config
{
    /// <summary>Multiplies a number by the parameter (0.7 gives 70 %); back, divides by it.</summary>
    public class DoubleScalerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) * Scale(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) / Scale(parameter);
        }

        private static double Scale(object parameter)
        {
            return parameter == null ? 1.0 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        }
    }
}
