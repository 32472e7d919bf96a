/*
 * Doubles underscores so a WPF label shows them literally instead of reading one as an access-key
 * marker.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Components.UI.Macros
{
    public class TextToLabelConverter : DependencyObject, IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not strings return Binding.DoNothing, which leaves the target
            // unchanged.
            if (value is not string txt)
            {
                return Binding.DoNothing;
            }
            else
            {
                // For example, "a_b" becomes "a__b".
                return txt.Replace ("_", "__");
            }
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException ();
        }
    }
}
