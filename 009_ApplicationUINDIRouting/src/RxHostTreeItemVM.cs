using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Application.UI.NDIRouting
{
    /// <summary>
    /// One host of the receiver tree with its receivers, in the order of the routing-server state.
    /// </summary>
    public class RxHostTreeItemVM
    {
        public RxHostTreeItemVM(string hostName)
        {
            HostName = hostName;
        }

        public string HostName { get; private set; }

        public ObservableCollection<RxTreeItemVM> Receivers { get; } = new ObservableCollection<RxTreeItemVM>();

        /// <summary>
        /// Takes the receivers of a newer tree: a receiver already shown (same full name and media
        /// kind) is kept and takes the new values, the others are inserted or removed.
        /// </summary>
        public void Merge(IList<RxTreeItemVM> receivers)
        {
            Receivers.MergeFrom(receivers, (shown, item) => shown.IsSameReceiver(item), (shown, item) => shown.UpdateParams(item));
        }

        public override string ToString()
        {
            return HostName;
        }
    }
}
