/*
 * Turns a double into a star-sized GridLength for binding, so 96 becomes 96*, and turns a
 * GridLength back into its number.
 */
namespace Modules.UI.Importing
{
	using System;
	using System.Windows;
	using System.Windows.Data;
	
	public sealed class GridLengthConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any other type, including a boxed int or null, yields the default GridLength instead
			// of throwing.
			if ((value != null) && (value.GetType() == typeof(double)))
			{
				return new GridLength((double)value, GridUnitType.Star);
			}
			// ReSharper disable once AssignNullToNotNullAttribute
			return default(GridLength);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			double result = 0;
			if ((value != null) && (value.GetType() == typeof(GridLength)))
			{
				result = ((GridLength)value).Value;
			}
			return result;
		}
	}
}
