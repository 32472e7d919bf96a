/*
 * Turns a switcher column into its grab source through the grab service, resolved on each
 * conversion. Non-column values and a missing service both give null.
 */
using Switcher = Components.UI.Switcher;
using ServiceInterfaces = Components.UI.Services.Interfaces.Services;

using System;
using System.Windows.Data;
using System.Globalization;

namespace Components.UI.IsoMonitors
{
	public class ColumnToGrabConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is Switcher.Column))
				return null;

			var grabService = ServiceInterfaces.ServiceResolver.ResolveService<ServiceInterfaces.IGrabService>();
			if (grabService == null) return null;

			return grabService.GetInputGrabSource(value as Switcher.Column);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
