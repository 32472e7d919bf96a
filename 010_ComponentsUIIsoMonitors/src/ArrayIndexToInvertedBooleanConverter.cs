/*
 * Converts a bool collection plus an integer index into the negated entry at that index, for
 * one-way binding, and grows the collection with false entries when the index lies past its end.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Collections.ObjectModel;

namespace Components.UI.IsoMonitors
{
	/// <summary>
	/// Reads and may extend the shared bound collection rather than a copy, so padding is visible
	/// to every other binding on it.
	/// </summary>
	public class ArrayIndexToInvertedBooleanConverter : IValueConverter
	{

		public object Convert(object value, Type TargetType, object param, CultureInfo Culture)
		{
			if((value!=null)&&(param!=null))
			{
				// The parameter must be a boxed int; a string parameter makes the cast null and
				// the converter returns null.
				var int_param = (param as int?);
				var Collection = (value as ObservableCollection<bool>);
				if( (int_param.HasValue)&&(null!=Collection) )
				{
					// Pads with false until the index exists, e.g. index 4 on a two-item
					// collection appends three entries and returns true.
					while( int_param.Value >= Collection.Count )
						Collection.Add(false);
					return (!Collection[int_param.Value]);
				}
			}
			return null;
		}

		public object ConvertBack(object value, Type TargetType, object param, CultureInfo Culture)
		{
			return null;
		}

	}
}
