using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NDI_Telestrator.Replay
{
    /// <summary>
    /// Negates a boolean value before converting it to a visibility value.
    /// </summary>
    public class InvertedBooleanToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Negates a boolean value before converting it to a visibility value.
        /// </summary>
        public object Convert(object value, Type TargetType, object param, CultureInfo Culture)
        {
            // Only a real false shows the element; null or a non-boolean collapses it just as true
            // does.
            if (value != null &&
                (value.GetType() == typeof(Boolean) || value.GetType() == typeof(Boolean)) &&
                (Boolean)value == false)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Attempts to convert a visibliity value into a boolean value before negating it.
        /// </summary>
        public object ConvertBack(object value, Type TargetType, object param, CultureInfo Culture)
        {
            // Hidden and Collapsed both map back to true; Visible, null or any other type gives
            // false.
            if (value != null &&
                value.GetType() == typeof(Visibility) &&
                (Visibility)value != Visibility.Visible)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
