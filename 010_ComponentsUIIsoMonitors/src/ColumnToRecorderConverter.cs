/*
 * Exposes the switcher's column-to-recorder converter under this namespace.
 */
using Switcher = Components.UI.Switcher;

namespace Components.UI.IsoMonitors
{
	public class ColumnToRecorderConverter : Switcher.ColumnToRecorderConverter
	{
		public ColumnToRecorderConverter()
			: base()
		{
		}
	}
}
