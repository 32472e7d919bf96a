/*
 * Returns a boxed bool telling whether a bound number equals the number given as the converter
 * parameter. In reverse it turns the parameter back into a number and ignores the incoming value.
 */
using System;
using System.Windows.Data;

namespace Modules2.Replay.WPF
{
	public class Convert_IsEqualToNum : IValueConverter
	{
		static Convert_IsEqualToNum ms_instance = new Convert_IsEqualToNum();

		// -------------------------------------------------------------------
		private Convert_IsEqualToNum()
		{

		}

		// -------------------------------------------------------------------
		public static Convert_IsEqualToNum Instance
		{
			get
			{
				return ms_instance;
			}
		}

		// -------------------------------------------------------------------
		public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
            if (value is double)
            {
                return ((double)value == Framework.UI.FixedConvert.ToDouble(param.ToString()));
            }

			return ((int)value == int.Parse(param.ToString()));
		}

		// -------------------------------------------------------------------
		public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
            // Returns the parameter's number whatever value arrives: a double when the target
            // property is double, an int otherwise.
            if (TargetType == typeof(double))
            {
                return Framework.UI.FixedConvert.ToDouble(param.ToString());
            }

			return int.Parse(param.ToString());
		}
	}
}
