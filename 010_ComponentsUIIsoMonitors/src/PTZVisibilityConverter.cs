using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Components.UI.PTZ.Models;

namespace Components.UI.IsoMonitors
{
	/// <summary>
	/// Decides whether PTZ controls show for a monitor from its IsoType, camera and a bool, in that
	/// binding order. ME rows always show them; Other never does; otherwise the bool, virtual PTZ
	/// support, or a PTZ camera makes them visible.
	/// </summary>
	public class PTZVisibilityConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.Length < 1 || !(values[0] is IsoType))
			{
				return Visibility.Collapsed;
			}
			var isoType = ((IsoType)values[0]);
			if (isoType == IsoType.MeRow)
			{
				return Visibility.Visible;
			}

			// The checks for the camera and the bool come after the MeRow case, so ME rows need
			// only the first value.
			if (values.Length < 3 || !(values[1] is Camera) || !(values[2] is bool))
			{
				return Visibility.Collapsed;
			}
			
			if (isoType == IsoType.Other)
			{
				return Visibility.Collapsed;
			}

			var camera = (Camera)values[1];
			var iso = (bool)values[2];

			var virtualPTZ = Components.UI.PTZ.Models.Config.SupportsVirtualPTZ;
			if (iso || virtualPTZ || camera != null && camera.PTZ) return Visibility.Visible;
			return Visibility.Collapsed;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
