/*
 * Maps a switcher column index, given as an int or a numeric string, to an IsoType by looking the
 * column up in the shared column list and reading its type and id. Missing columns yield Unknown,
 * unhandled column types yield Other, and some results depend on a setting or on the column id.
 */
using Switcher=Components.UI.Switcher;

using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.ComponentModel;
using System.Globalization;
using FrameWork.Versions.CLR;

namespace Components.UI.IsoMonitors
{
	public class ColumnNumToIsoTypeConverter : IValueConverter
	{


		public object Convert(object value, Type TargetType, object param, CultureInfo Culture)
		{
			// In the designer or without a running application the column list is not consulted,
			// and Unknown is returned.
			if ((Application.Current == null) || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
			{
				return IsoType.Unknown;
			}

			int colIndex = -1;
			if (value is int)
			{
				colIndex = (int)value;
			}
			else if((value is string)&&(value != null))
			{
				// Int32.TryParse writes 0 to colIndex when the text is not a number, so such
				// strings look up column 0.
				Int32.TryParse((value as string), out colIndex);
			}
			if (Switcher.ColumnList.GetColumnList().GetColumn(colIndex) == null)
			{
				return IsoType.Unknown;
			}
			IsoType type = IsoType.Other;
			if (Switcher.ColumnList.GetColumnList().GetColumn(colIndex) != null)
			{
				var t = Switcher.ColumnList.GetColumnList().GetColumn(colIndex).Type;
				var id = Switcher.ColumnList.GetColumnList().GetColumn(colIndex).Id;

				switch (t)
				{
					case Switcher.Interfaces.Constants.ColumnType.Camera:
						type = IsoType.Camera;
						break;
					case Switcher.Interfaces.Constants.ColumnType.ME:
						// ME columns count as MeRow only while this setting reads exactly "true";
						// otherwise they stay Other.
						if (FrameWork.Versions.CLR.Access.Setting("/iso_monitors/mes").Equals("true"))
						{
							type = IsoType.MeRow;
						}
						break;
					case Switcher.Interfaces.Constants.ColumnType.DDR:
						// Ids are compared lower-cased, so "GFX1" and "gfx1" both give SilentDdr,
						// while any other id gives Ddr.
						if (id.ToLower().Equals("gfx2"))
						{
							type = IsoType.SilentDdr;
						}
						else if (id.ToLower().Equals("gfx1"))
						{
							type = IsoType.SilentDdr;
						}
						else
						{
							type = IsoType.Ddr;
						}
						break;
					// Handled exactly like DDR columns above.
					case Switcher.Interfaces.Constants.ColumnType.MS_10000_Series:
						if (id.ToLower().Equals("gfx2"))
						{
							type = IsoType.SilentDdr;
						}
						else if (id.ToLower().Equals("gfx1"))
						{
							type = IsoType.SilentDdr;
						}
						else
						{
							type = IsoType.Ddr;
						}
						break;
					case Switcher.Interfaces.Constants.ColumnType.Network:
						type = IsoType.Network;
						break;
					case Switcher.Interfaces.Constants.ColumnType.FrameBuffer:
						type = IsoType.FrameBuffer;
						break;
					default:
						break;
				}
			}

			return type;
		}

		public object ConvertBack(object value, Type TargetType, object param, CultureInfo Culture)
		{
			return -1;
		}
	}
}
