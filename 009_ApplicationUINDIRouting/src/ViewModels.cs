using System.Collections.ObjectModel;

namespace Application.UI.NDIRouting
{
    /// <summary>
    /// The two trees the main window shows: NDI receivers by host (from the routing server) and
    /// NDI senders by host (from the finder). The controllers fill them.
    /// </summary>
    public class ViewModels
    {
        public ObservableCollection<RxHostTreeItemVM> RxHostTreeItems { get; } = new ObservableCollection<RxHostTreeItemVM>();

        public ObservableCollection<TxHostTreeItemVM> TxHostTreeItems { get; } = new ObservableCollection<TxHostTreeItemVM>();
    }
}
