/*
 * Reads the matte of a bound switcher input for one-way display, returning null for other values
 * and in the designer, where no input data is looked up.
 */
using Framework.UI.Video;
using Components.UI.Switcher;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Components.UI.IsoMonitors
{
    public class GetMatteFromInputProperty : IValueConverter
    {

        public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            // Design-time checks use the main window because this converter is not itself a
            // dependency object.
            if ((Application.Current == null) || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
            {
                return null;
            }

            if (value is IInput)
            {
                return ((IInput)value).Matte;
            }

            return null;
        }

        public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            throw new NotImplementedException();
        }

    }
}
