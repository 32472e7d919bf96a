/*
 * Code-behind for a workspace whose grid named Container holds ten input monitors. It builds the
 * XAML content, reports no clip angle previews and a 0.97 tall switch ratio, and resizes columns,
 * rows and monitors whenever Container changes size.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Modules2.Replay.WPF;
using Modules2.Replay.WPF.Workspaces;

namespace Modules2.Replay.WPF.Workspaces
{
	/// <summary>
	/// Interaction logic for InputWorkspace_1_8_All.xaml
	/// </summary>
	public partial class InputWorkspace_1_8_All : WorkspaceBase
	{
		public InputWorkspace_1_8_All(MainWindow parentWindow, string textName) : base(parentWindow, textName)
		{
			this.InitializeComponent();
		}

		public override bool ContainsClipAnglePreviews()
		{
			return (false);
		}

		public override double TallWorkspaceSwitchRatio
		{
			get
			{
				return (0.97);
			}
		}

		#region Event Handlers

		private void Container_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The width is floored to a multiple of 5 so the fifth is whole, then 25 is taken off:
			// a width of 1003 gives 1000/5 - 25 = 175.
			double columnWidth = (e.NewSize.Width - (e.NewSize.Width%5)) / 5 - 25;
			// The height is floored to an even value and halved, less 2: a height of 501 gives
			// 500/2 - 2 = 248.
			double rowHeight = (e.NewSize.Height - (e.NewSize.Height%2)) / 2 - 2;
			// GridLength rejects negative values, so both are clamped to 0; a width of 100 would
			// otherwise give 20 - 25 = -5.
			rowHeight = Math.Max(rowHeight, 0);
			columnWidth = Math.Max(columnWidth, 0);
			for (int i = 0; i < Container.ColumnDefinitions.Count; i++)
			{
				// Only even-indexed columns are sized; odd-indexed ones keep their XAML widths.
				if (i%2 == 0)
				{
					Container.ColumnDefinitions[i].Width = new GridLength(columnWidth);
					Container.ColumnDefinitions[i].MaxWidth = columnWidth;
				}
			}
			// Every row but the last is sized; the last keeps its XAML height.
			for (int i = 0; i < Container.RowDefinitions.Count - 1; i++)
			{
				Container.RowDefinitions[i].Height = new GridLength(rowHeight);
				Container.RowDefinitions[i].MaxHeight = rowHeight;
			}
			this.Input1_Monitor.Width = columnWidth;
			this.Input1_Monitor.MaxWidth = columnWidth;
			this.Input2_Monitor.Width = columnWidth;
			this.Input2_Monitor.MaxWidth = columnWidth;
			this.Input3_Monitor.Width = columnWidth;
			this.Input3_Monitor.MaxWidth = columnWidth;
			this.Input4_Monitor.Width = columnWidth;
			this.Input4_Monitor.MaxWidth = columnWidth;
			this.Input5_Monitor.Width = columnWidth;
			this.Input5_Monitor.MaxWidth = columnWidth;
			this.Input6_Monitor.Width = columnWidth;
			this.Input6_Monitor.MaxWidth = columnWidth;
			this.Input7_Monitor.Width = columnWidth;
			this.Input7_Monitor.MaxWidth = columnWidth;
			this.Input8_Monitor.Width = columnWidth;
			this.Input8_Monitor.MaxWidth = columnWidth;
			this.Input9_Monitor.Width = columnWidth;
			this.Input9_Monitor.MaxWidth = columnWidth;
			this.Input10_Monitor.Width = columnWidth;
			this.Input10_Monitor.MaxWidth = columnWidth;
		}
		#endregion
	}
}
