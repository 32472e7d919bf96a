/*
 * Code-behind for a workspace whose grid named Container holds eight input monitors. Besides
 * building the XAML content and reporting no clip angle previews and a 0.55 tall switch ratio, it
 * resizes the grid's columns, rows and monitors whenever Container changes size.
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
	/// Interaction logic for InputWorkspace_1_8.xaml
	/// </summary>
	public partial class InputWorkspace_1_8 : WorkspaceBase
	{
		public InputWorkspace_1_8(MainWindow parentWindow, string textName) : base(parentWindow, textName)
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
				return (0.55);
			}
		}

		#region Event Handlers

		private void Container_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Flooring the width to a multiple of 4 gives a whole quarter, less 20: a width of
			// 1003 gives 1000/4 - 20 = 230.
			double columnWidth = (e.NewSize.Width - (e.NewSize.Width%4)) / 4 - 20;
			double rowHeight = (e.NewSize.Height - (e.NewSize.Height%2)) / 2 - 2;
			// Small sizes go negative (a width of 60 gives -5), and GridLength rejects negative
			// values, so both values are clamped to 0.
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
		}
		#endregion
	}
}
