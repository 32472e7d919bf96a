/*
 * Maps a WPF WindowState to a bool for two-way bindings: true means Maximized, and any other state
 * or a value that is not a WindowState gives false.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Application.TORRALIX.DiscoveryService.UI.Converters;

public class WindowStateToBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is WindowState && (WindowState)value == WindowState.Maximized;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only a boxed true gives Maximized; false or null gives Normal, never Minimized.
        return value is true ? WindowState.Maximized : WindowState.Normal;
    }
}
