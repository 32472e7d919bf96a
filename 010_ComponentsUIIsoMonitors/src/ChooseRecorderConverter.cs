/*
 * Picks, from several bound values, the first record row whose source exists and can record,
 * returning null when none qualify.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Components.UI.Services.Interfaces.Services;
namespace Components.UI.IsoMonitors
{
	public class ChooseRecorderConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null) return null;
			// Items that are not IRecordRow are skipped, so the bound values may be mixed types;
			// the result keeps the order of the bindings.
			return values.FirstOrDefault(x => x is IRecordRow && ((IRecordRow)x).Source != null && ((IRecordRow)x).Source.CanRecord);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
