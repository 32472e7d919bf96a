/*
 * One-way WPF converter that turns seconds, given as a double or numeric string, into timecode at
 * the switcher frame rate and keeps only the last five characters. Any other input, or a shorter
 * result, gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Components.UI.Switcher;
using Components.UI.Config;
using Framework.UI;

namespace Components.UI.DDR
{
	public class ShortSecondsToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double? dvalue = null;

			if (value is double)
				dvalue = (double)value;
			else if (value is string)
				dvalue = ((string)value).ToDouble();

			if (dvalue.HasValue)
			{
				string temp = Framework.UI.TimeCodeUtilities.ConvertSecondsToString((double)dvalue, SwitcherProperties.Framerate);
				// A result of 00:01:23:10 would yield 23:10.
				if (temp.Length >= 5)
					return temp.Substring(temp.Length - 5, 5);
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new System.InvalidOperationException();
		}
	}
}
