// A length times the factor given as parameter (040's LiveSet_DSK_Toggle_Control.xaml declares it as a resource).
using System;
using System.Globalization;
using System.Windows.Data;

namespace Components.UI.LiveSetControls.Converters
{
    public class MultiplicativeLenghtConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double factor = parameter == null ? 1.0 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) * factor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double factor = parameter == null ? 1.0 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) / factor;
        }
    }
}
