/*
 * Converts in both directions between a boxed int and its decimal string through one shared
 * instance, and passes null through as null either way.
 */
using System;
using System.Windows.Data;

namespace Modules2.Replay.WPF
{
	public class Convert_IntToString : IValueConverter
	{
		static Convert_IntToString ms_instance = new Convert_IntToString();

		// -------------------------------------------------------------------
		private Convert_IntToString()
		{

		}

		// -------------------------------------------------------------------
		public static Convert_IntToString Instance
		{
			get
			{
				return ms_instance;
			}
		}

		// -------------------------------------------------------------------
		public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
			// A non-null value must be a boxed int; any other type makes the cast throw.
			if(value != null)
				return System.Convert.ToString((int)value);

			return null;
		}

		// -------------------------------------------------------------------
		public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
			// A non-null value must be a string; text that is not a whole number makes ToInt32
			// throw FormatException, and a number outside the int range throws OverflowException.
			if(value != null)
				return System.Convert.ToInt32((string)value);

			return null;
		}
	}
}
