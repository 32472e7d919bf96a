using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Globalization;
using Framework.UI;


namespace Components.UI.RemoteCapture
{
    public class Convert_IsEqualToNum : IValueConverter
    {
        public Convert_IsEqualToNum()
        {
        }

        public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            if (value is double)
                return (double)value == FixedConvert.ToDouble(param.ToString());
            else
                return (int)value == int.Parse(param.ToString());
        }

        public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            // Writing back returns the parameter's number whatever bool was set, typed as double
            // or int to suit the target.
            if (TargetType == typeof(double))
                return FixedConvert.ToDouble(param.ToString());
            else
                return int.Parse(param.ToString());
        }
    }
}
