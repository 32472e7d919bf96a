/*
 * A shared WPF converter tests a bound number against the numeric ConverterParameter and converts
 * back to that parameter. Binding a selector's IsChecked this way makes each selector stand for
 * one value. Doubles and ints are handled separately, and any other value type fails the int cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace Application.MidiConfiguration
{
    ///==============================================================================
    public class Convert_IsEqualToNum : IValueConverter
    {
        ///==============================================================================
        private Convert_IsEqualToNum()
        {
        }

        ///==============================================================================
        public static Convert_IsEqualToNum Instance
        {
            ///==============================================================================
            get
            {
                return ms_instance;
            }
        }

        ///==============================================================================
        public object Convert(object value, System.Type TargetType, object param, CultureInfo Culture)
        {
            if (value is double)
            {
                // The parameter is parsed with en-US rules, so "0.5" works whatever the UI culture
                // is; the Culture argument is not used, and the test is exact equality.
                return (double)value == System.Convert.ToDouble(param.ToString(), new CultureInfo("en-US", false));
            }
            return (int)value == int.Parse(param.ToString());
        }

        ///==============================================================================
        public object ConvertBack(object value, System.Type TargetType, object param, CultureInfo Culture)
        {
            // The incoming value is not inspected, and the parameter is returned as a double or an
            // int depending on the target property's type.
            if (TargetType == typeof(double))
            {
                return System.Convert.ToDouble(param.ToString(), new CultureInfo("en-US", false));
            }
            return int.Parse(param.ToString());
        } 

        ///==============================================================================
        static Convert_IsEqualToNum ms_instance = new Convert_IsEqualToNum();
    }
}
