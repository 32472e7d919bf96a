/*
 * Groups the receivers that share one input name under a single expandable node. It shows them
 * through a view that sorts by receiver name and re-sorts when a name changes.
 */
using System.Collections.ObjectModel;

using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Classes;

using ReactiveUI.Fody.Helpers;

using System.ComponentModel;
using System.Windows.Data;

namespace Application.TORRALIX.DiscoveryService.UI.ViewModels;

public class InputReceiverViewModel : BaseViewModel
{
    public InputReceiverViewModel(ReceiverViewModel receiverViewModel)
    {
        IsExpanded = true;
        Receivers = [];
        InputName = receiverViewModel.InputName;
        Receivers.Add(receiverViewModel);
        SortedReceivers = CollectionViewSource.GetDefaultView(Receivers);
        ((ListCollectionView) SortedReceivers).CustomSort = new NaturalSortComparer<ReceiverViewModel>(r => r.ReceiverName?.Replace("| video", "| !video", StringComparison.OrdinalIgnoreCase), true);
        var liveShaping = (ICollectionViewLiveShaping) SortedReceivers;
        // Live sorting is enabled only when the default view supports it. Otherwise a later
        // ReceiverName change will not move the item.
        if(liveShaping.CanChangeLiveSorting)
        {
            liveShaping.LiveSortingProperties.Add(nameof(ReceiverViewModel.ReceiverName));
            liveShaping.IsLiveSorting = true;
        }
    }

    [Reactive]
    public bool IsExpanded { get; set; }

    [Reactive]
    public string? InputName { get; set; }

    [Reactive]
    public ObservableCollection<ReceiverViewModel>? Receivers { get; set; }

    [Reactive]
    public ICollectionView? SortedReceivers { get; private set; }
}
