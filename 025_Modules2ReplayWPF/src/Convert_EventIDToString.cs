/*
 * Formats a numeric event ID as a zero-padded, three-digit string for display. A string or number
 * given as the converter parameter can be appended as a suffix. One shared instance is exposed
 * through Instance, and conversion works in one direction only.
 */
using System;
using System.Windows.Data;

namespace Modules2.Replay.WPF
{
	public class Convert_EventIDToString : IValueConverter
	{
		/// <summary>
		/// This is the sole instance, created when the type is first used; the private constructor
		/// stops other code from making more.
		/// </summary>
		static Convert_EventIDToString ms_instance = new Convert_EventIDToString();

		// -------------------------------------------------------------------
		private Convert_EventIDToString()
		{

		}

		// -------------------------------------------------------------------
		public static Convert_EventIDToString Instance
		{
			get
			{
				return ms_instance;
			}
		}

		// -------------------------------------------------------------------
		public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
			if(value != null)
			{
                string strRetVal;
				// The value must be a boxed int, or the cast throws; 7 becomes "007", 42 becomes
				// "042" and 123 stays "123".
				int nUI = (int)value;
				if(nUI < 10)
					strRetVal = string.Format("00{0}", nUI);
				else if(nUI < 100)
					strRetVal = string.Format("0{0}", nUI);
				else
                    strRetVal = System.Convert.ToString(nUI);

				// Can receive case part or angle
				if(param != null)
				{
					// A string parameter is appended after a dash ("007-B"); any other non-null
					// parameter must be a boxed int and is appended as a number ("007-2").
					string strCase = param as string;
					if(strCase != null)
					{
						strRetVal += "-";
						strRetVal += strCase;
					}
					else
					{
						int nAngle = (int)param;
						strRetVal += string.Format("-{0}", nAngle);
					}
				}

				return strRetVal;
			}

			return null;
		}

		// -------------------------------------------------------------------
		public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
			// There is no reverse conversion, so the value written back to the source is always
			// null.
			return null;
		}
	}
}
