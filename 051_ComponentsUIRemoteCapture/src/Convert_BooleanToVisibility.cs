/*
 * Two WPF binding converters. The first maps an enum value to a bool that is true when the value
 * differs from the enum member named by the converter parameter. The second combines several bound
 * bools into one Visibility and can only convert one way.
 */
using System;
using System.Windows.Data;
using System.Windows;
using Framework.UI;

namespace Components.UI.RemoteCapture
{
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return Binding.DoNothing;

            // A value that is not a named member of its enum type, such as an out-of-range cast
            // number, leaves the binding target unchanged.
            if (!Enum.IsDefined(value.GetType(), value))
                return Binding.DoNothing;

            // The parameter text is parsed as a member of the value's own enum type, and the
            // equality result is inverted. So the member named by the parameter gives false, and
            // every other member gives true.
            return !object.Equals(Enum.Parse(value.GetType(), parameterString), value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return Binding.DoNothing;

            // A true value always maps to the member named audio_source_input, whatever the
            // parameter says. A false value maps to the parameter's own member.
            if ((bool)value == true)
                parameterString = "audio_source_input";
            return Enum.Parse(targetType, parameterString);
        }
    }

    /// <summary>
    /// This is the binding converter that will convert all input
    /// states to a visibility output for the Visiblity Property.
    /// </summary>
    public class ParametrizedBooleanToVisibilityMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // When every entry is a bool, the result is their logical AND. An empty array
            // therefore yields true and Visible, while {true, false} gives false.
            bool b = false;

            bool logicalAnd = true;
            foreach (object td in values)
            {
                if (!(td is bool))
                {
                    logicalAnd = false;
                    break;
                }
            }

            if (logicalAnd)
            {
                b = true;
                foreach (bool td in values)
                {
                    b &= td;
                }
            }
            else
            {
                logicalAnd = true;
                foreach (object td in values)
                {
                    if (!(td is bool?))
                    {
                        logicalAnd = false;
                        break;
                    }
                }

                if (logicalAnd)
                {
                    foreach (bool? td in values)
                    {
                        b &= td != null && td.Value ;
                    }
                }
            }

            // A parameter whose text parses as false inverts the result, since bool.TryParse
            // ignores case. Any other parameter, parsable or not, leaves the result as is. For
            // example, {true, true} with "False" gives Collapsed.
            if (parameter != null)
            {
                bool bparam = true;
                if (bool.TryParse(parameter.ToString(), out bparam) && bparam == false)
                {
                    b = !b;
                }
            }

            return (b ? Visibility.Visible : Visibility.Collapsed);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
