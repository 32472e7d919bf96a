/*
 * Groups discovered sources under one machine. The constructor takes the first SourceViewModel,
 * copies its machine name, address and advertiser flag, and adds it to Sources. SortedSources is
 * the WPF default view over that same collection, ordered by a natural-sort comparer on Name.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Classes;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.DiscoveryService.UI.ViewModels;

public class DeviceViewModel : BaseViewModel
{
    [Reactive] public bool Show { get; set; } = true;
    [Reactive] public bool IsExpanded { get; set; }
    [Reactive] public bool HasSenderAdvertisers { get; set; }
    [Reactive] public string MachineName { get; set; }
    [Reactive] public string IpAddress { get; set; }
    [Reactive] public ObservableCollection<SourceViewModel> Sources { get; set; } = [];

    [Reactive] public ICollectionView SortedSources { get; private set; }

    public DeviceViewModel(SourceViewModel sourceViewModel)
    {
        MachineName = sourceViewModel.MachineName;
        IpAddress = sourceViewModel.IpAddress;
        Sources.Add(sourceViewModel);
        HasSenderAdvertisers = sourceViewModel.IsAdvertiser;

        // Sort the sources collection
        SortedSources = CollectionViewSource.GetDefaultView(Sources);
        ((ListCollectionView)SortedSources).CustomSort = new NaturalSortComparer<SourceViewModel>(r => r.Name, true);

        // Live sorting is turned on only where the view allows it; otherwise items keep their
        // position after a Name change until the view is refreshed.
        var shaping = (ICollectionViewLiveShaping)SortedSources;
        if (shaping.CanChangeLiveSorting)
        {
            shaping.LiveSortingProperties.Add("Name");
            shaping.IsLiveSorting = true;
        }
    }
}
