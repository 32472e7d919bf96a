/*
 * Converts a duration between a millisecond string and a frame-count string using the framerate
 * fraction in SwitcherProperties; in both directions the input is returned unchanged when those
 * properties are unset, the value is not a non-empty string, or it fails to parse.
 */
using System.Windows.Data;
using Components.UI.Config;
using System.Globalization;
using System.Text.RegularExpressions;
using System;

namespace Components.UI.Macros
{
	public class MillisecsToFramesConverter : IValueConverter
	{
		#region Methods

		public object Convert(object value, Type TargetType, object param, CultureInfo Culture)
		{
			if (SwitcherProperties.PropertiesSet &&
				value is string sValue &&
				!string.IsNullOrEmpty(sValue))
			{
				double milliSeconds = double.NaN;
				if (!double.TryParse(sValue, out milliSeconds)) milliSeconds = double.NaN;
				if (!double.IsNaN(milliSeconds))
				{
					// For example, 1000 ms at 30000/1001 gives 30000000/1001000 = 29.97003, which
					// is rounded and formatted as "29.97".
					var ddFrames = milliSeconds * SwitcherProperties.FramerateNumerator / (SwitcherProperties.FramerateDenominator * 1000);
					return Math.Round(ddFrames, 2).ToString("F");
				}
			}

			return value;
		}

		public object ConvertBack(object value, Type TargetType, object param, CultureInfo Culture)
		{
			if (SwitcherProperties.PropertiesSet &&
				value is string sValue &&
				!string.IsNullOrEmpty(sValue))
			{
				// Any "m" marks the number as milliseconds; letters are then stripped, so "40ms"
				// yields "40.00", while "2f" is read as frames: 2*1000*1001/30000 = "66.73".
				bool tryMillisecs = sValue.ToLower().Contains("m"); // m as in ms
				double value2Parse = double.NaN;
				Regex reg = new Regex(@"[a-zA-Z]");
				if (!double.TryParse(reg.Replace(sValue, ""), out value2Parse)) value2Parse = double.NaN;
				if (!double.IsNaN(value2Parse))
				{
					double newValue = tryMillisecs ? value2Parse
													: value2Parse * 1000 * SwitcherProperties.FramerateDenominator / SwitcherProperties.FramerateNumerator;
					return newValue.ToString("F");
				}
			}

			return value;
		}
		#endregion
	}
}
