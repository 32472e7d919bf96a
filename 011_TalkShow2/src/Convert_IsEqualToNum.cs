/*
 * Binding converter for choice buttons: Convert tests whether a bound int or double equals the
 * parameter. ConvertBack ignores the value and returns the parameter parsed as the target's type,
 * so parameter "2" gives 2.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Framework.UI;

namespace TalkShow2
{
    public class Convert_IsEqualToNum : IValueConverter
    {
        public Convert_IsEqualToNum()
        {
        }

        public object Convert(object value, Type TargetType, object param, CultureInfo Culture)
        {
            // Any value that is not a double is cast to int.
            if (value is double)
                return ((double)value == FixedConvert.ToDouble(param.ToString()));
            else
                return ((int)value == int.Parse(param.ToString()));
        }

        public object ConvertBack(object value, Type TargetType, object param, CultureInfo Culture)
        {
            if (TargetType == typeof(double))
                return FixedConvert.ToDouble(param.ToString());
            else
                return int.Parse(param.ToString());
        }
    }
}
