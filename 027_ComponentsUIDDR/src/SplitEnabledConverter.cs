/*
 * Multi-binding converter that enables splitting only for a bound ClipModel that is playing. A
 * bound bool that is false, or an int other than 1, vetoes it, as do no values or no clip.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using Components.UI.DDR.Models;

namespace Components.UI.DDR
{
	public class SplitEnabledConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			ClipModel clip = null;

			// Default to true in case not both conditions are bound
			var valid = true;

			if (values.Count() == 0)
				return false;

			foreach (var val in values)
			{
				// If several clips are bound, the last one wins; values of other types are
				// ignored.
				if (val is ClipModel)
				{
					clip = val as ClipModel;
				}
				else if (val is bool)
				{
					if ((bool)val == false)
						valid = false;
				}
				else if (val is int)
				{
					if ((int)val != 1)
						valid = false;
				}
			}

			if (clip == null || valid == false)
				return false;

			return clip.IsPlaying;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new InvalidOperationException();
		}

		#endregion
	}
}
