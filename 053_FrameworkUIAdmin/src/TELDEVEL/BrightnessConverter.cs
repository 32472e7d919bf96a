/*
 * Shifts a WPF Color's brightness by a percentage passed as the binding parameter string, for
 * one-way bindings only. Convert checks the inputs and hands them to ChangeBrightness, while
 * ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Framework.UI.Admin.TELDEVEL
{
    public class BrightnessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is System.Windows.Media.Color color && parameter is string brightnessStr && double.TryParse(brightnessStr, out double brightnessValue))
            {
                return ChangeBrightness(color, brightnessValue);
            }
            // Returning UnsetValue instead of null lets the binding use its fallback or default
            // value when the input is not a Color or the parameter does not parse as a number.
            return System.Windows.DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static System.Windows.Media.Color ChangeBrightness(System.Windows.Media.Color color, double percent)
        {
            // A negative percent scales each channel toward 0, and a positive one moves it toward
            // 255 by that share of the remaining gap. For example, -50 turns R 200 into 100, and
            // +50 turns R 100 into 177, because the byte cast truncates 177.5.
            double factor = percent / 100.0;
            byte r, g, b;

            if (percent < 0) // Dunkler machen
            {
                r = (byte)Math.Clamp(color.R + (factor * color.R), 0, 255);
                g = (byte)Math.Clamp(color.G + (factor * color.G), 0, 255);
                b = (byte)Math.Clamp(color.B + (factor * color.B), 0, 255);
            }
            else // Heller machen
            {
                r = (byte)Math.Clamp(color.R + ((255 - color.R) * factor), 0, 255);
                g = (byte)Math.Clamp(color.G + ((255 - color.G) * factor), 0, 255);
                b = (byte)Math.Clamp(color.B + ((255 - color.B) * factor), 0, 255);
            }

            // FromRgb builds an opaque color, so the input's alpha is not carried over.
            return System.Windows.Media.Color.FromRgb(r, g, b);
        }
    }
}
