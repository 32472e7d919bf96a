/*
 * Converts between Visibility and bool in WPF bindings. By default Convert maps Visibility to bool
 * and ConvertBack maps bool to Visibility, and Inverted swaps the two directions. Not flips the
 * bool side, so with Not set, Visible converts to false and true converts to Collapsed.
 */
namespace Components.UI.CG
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class VisToBool : IValueConverter
    {
        private bool _inverted = false;
        private bool _not = false;

        /// <summary>
        /// Toggles the return.
        /// </summary>
        public bool Inverted { get { return _inverted; } set { _inverted = value; } }


        /// <summary>
        /// Flips the return for the property being set.
        /// </summary>
        public bool Not { get { return _not; } set { _not = value; } }

        private object VisibilityToBool(object value)
        {
            // Any other input returns UnsetValue, which the binding treats as no value. Hidden and
            // Collapsed both give false, so a round trip turns Hidden into Collapsed.
            if (!(value is Visibility)) { return DependencyProperty.UnsetValue; }
            return (((Visibility)value) == Visibility.Visible) ^ this.Not;
        }
        private object BoolToVisibility(object value)
        {
            if (!(value is Boolean)) { return DependencyProperty.UnsetValue; }
            return ((bool)value) ^ this.Not ? Visibility.Visible : Visibility.Collapsed;
        }
        

        #region Interface IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!Inverted)
            { return this.VisibilityToBool(value); }
            return this.BoolToVisibility(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!Inverted)
            { return this.BoolToVisibility(value); }
            return this.VisibilityToBool(value);
        }

        #endregion
    }
}
