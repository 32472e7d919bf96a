using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Framework.Publishing.Descriptors;

namespace Components.UI.Publishing
{
	/// <summary>
	/// The accounts column of a queue item's row: it shows the preset names of the item's selected
	/// accounts and lets them be ticked. The row calls UpdateSelectionValue when a tick changes.
	/// </summary>
	public partial class QueueItemPresetControl : UserControl
	{
		private QueueItem _QueueItem;

		public QueueItemPresetControl()
		{
			InitializeComponent();
			DataContextChanged += OnDataContextChanged;
		}

		/// <summary>
		/// Shows the selected accounts' preset names, in the item's order.
		/// </summary>
		public void UpdateSelectionValue()
		{
			QueueItem queueItem = DataContext as QueueItem;
			SelectionValue_tbl.Text = queueItem == null
				? string.Empty
				: string.Join(", ", queueItem.Accounts.Where(account => account.IsSelected).Select(account => account.PresetName));
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The list of accounts is rebuilt as the accounts change, so the names follow it.
			if (_QueueItem != null)
			{
				_QueueItem.Accounts.CollectionChanged -= OnAccountsChanged;
			}

			_QueueItem = DataContext as QueueItem;
			if (_QueueItem != null)
			{
				_QueueItem.Accounts.CollectionChanged += OnAccountsChanged;
			}

			UpdateSelectionValue();
		}

		private void OnAccountsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateSelectionValue();
		}
	}
}
