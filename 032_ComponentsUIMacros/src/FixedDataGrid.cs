/*
 * Extends the WPF DataGrid so that it announces committed edits through DataEditComplete and
 * filters two keys before the grid's own key handling.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.UI.Macros
{
	public class FixedDataGrid : DataGrid
	{
		public event EventHandler DataEditComplete;

		protected override void OnExecutedCommitEdit(ExecutedRoutedEventArgs e)
		{
			base.OnExecutedCommitEdit(e);

			if(this.DataEditComplete != null)
				this.DataEditComplete(this, EventArgs.Empty);
		}

		/// <summary>
		/// Backspace is always swallowed. Escape is swallowed unless the current cell's item is the
		/// one being edited, so it reaches the base grid only to cancel an edit of that row.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch(e.Key)
			{
				case Key.Back:
				{
					e.Handled = true;
					break;
				}

				case Key.Escape:
				{
					if(this.Items != null)
					{
						IEditableCollectionView itemsView = this.Items;

						if(itemsView != null)
						{
							if(!itemsView.IsEditingItem || (itemsView.CurrentEditItem != this.CurrentCell.Item))
							{
								e.Handled = true;
							}
						}
					}
					break;
				}
			}

			if(!e.Handled)
				base.OnKeyDown(e);
		}
	}
}
