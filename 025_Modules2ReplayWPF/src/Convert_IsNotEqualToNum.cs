/*
 * Returns true when a bound int differs from the integer given as the converter parameter; in
 * reverse it returns that parameter as an int and ignores the incoming value.
 */
using System;
using System.Windows.Data;

namespace Modules2.Replay.WPF
{
	public class Convert_IsNotEqualToNum : IValueConverter
	{
		static Convert_IsNotEqualToNum ms_instance = new Convert_IsNotEqualToNum();

		// -------------------------------------------------------------------
		private Convert_IsNotEqualToNum()
		{

		}

		// -------------------------------------------------------------------
		public static Convert_IsNotEqualToNum Instance
		{
			get
			{
				return ms_instance;
			}
		}

		// -------------------------------------------------------------------
		public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
			// The value must be a boxed int and the parameter non-null integer text; value 3 with
			// parameter "5" gives true, and 5 with "5" gives false.
			return ((int)value != int.Parse(param.ToString()));
		}

		// -------------------------------------------------------------------
		public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
			return int.Parse(param.ToString());
		}
	}
}
