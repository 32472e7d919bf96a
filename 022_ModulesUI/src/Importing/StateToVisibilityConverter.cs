/*
 * WPF binding converter that shows an element only when the bound value is
 * ImportProcessingState.Error and collapses it for any other state, another type or null.
 * ConvertBack always returns Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Components.UI.Services.Interfaces.Entities;

namespace Modules.UI.Importing
{
	public sealed class StateToVisibilityConverter : IValueConverter
	{
		#region IValueConverter members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null && value.GetType() == typeof(ImportProcessingState))
			{
				return (ImportProcessingState)value == ImportProcessingState.Error ? Visibility.Visible : Visibility.Collapsed;
			}
			return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Visibility.Collapsed;
		}

		#endregion
	}
}
