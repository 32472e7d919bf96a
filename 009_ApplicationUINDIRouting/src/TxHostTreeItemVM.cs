using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Application.UI.NDIRouting
{
    /// <summary>
    /// One host of the sender tree with the NDI senders the finder reports on it.
    /// </summary>
    public class TxHostTreeItemVM
    {
        public TxHostTreeItemVM(string hostName)
        {
            HostName = hostName;
        }

        public string HostName { get; private set; }

        public ObservableCollection<TxTreeItemVM> Senders { get; } = new ObservableCollection<TxTreeItemVM>();

        /// <summary>
        /// Takes the senders of a newer tree: a sender already shown (same full name) is kept, the
        /// others are inserted or removed.
        /// </summary>
        public void Merge(IList<TxTreeItemVM> senders)
        {
            Senders.MergeFrom(senders, (shown, item) => shown.FullName == item.FullName, (shown, item) => { });
        }

        public override string ToString()
        {
            return HostName;
        }
    }
}
