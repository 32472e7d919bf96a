/*
 * Value converter between a linear gain ratio and decibels for bindings. A value that is neither
 * double nor float converts to unity: 0 dB one way and a ratio of 1 the other.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Framework.UI;

namespace Components.UI.VideoControls
{
    public class RatioToDBConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // RatioToDB(1) is 0 dB, the result used for input that is not a number.
            if (!(value is double) && !(value is float))
                return AudioUtilities.RatioToDB(1);

            return AudioUtilities.RatioToDB(FixedConvert.ToDouble(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // DBToRatio(0) returns a ratio of 1 for input that is not a number.
            if (!(value is double) && !(value is float))
                return AudioUtilities.DBToRatio(0);

            return AudioUtilities.DBToRatio(FixedConvert.ToDouble(value));
        }

        #endregion
    }
}
