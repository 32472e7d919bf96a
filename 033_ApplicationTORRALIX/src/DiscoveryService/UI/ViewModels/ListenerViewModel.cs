/*
 * Represents one listening machine and splits its receivers into two groups. Receivers without an
 * input name sit in a flat list, and those with one are placed in InputReceiverViewModel nodes
 * keyed by that name. Both lists are shown through default views with natural sorting and live
 * re-sorting. AddReceiver and RemoveReceiver keep the groups consistent, and MoveReceiver chains
 * them to move a receiver whose input name changes.
 */
using System.Collections.ObjectModel;

using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Classes;

using ReactiveUI.Fody.Helpers;

using System.ComponentModel;
using System.Windows.Data;

namespace Application.TORRALIX.DiscoveryService.UI.ViewModels;

public class ListenerViewModel : BaseViewModel
{
    public ListenerViewModel(ReceiverViewModel receiverViewModel)
    {
        IsExpanded = true;
        IsAllReceiversExpanded = true;
        Receivers = [];
        InputReceivers = [];
        // The machine name and address come from the first receiver only, and receivers added
        // later do not update them.
        MachineName = receiverViewModel.MachineName;
        IPAddress = receiverViewModel.ReceiverAddress;
        SortedReceivers = CollectionViewSource.GetDefaultView(Receivers);
        SortedInputReceivers = CollectionViewSource.GetDefaultView(InputReceivers);
        // The casts assume the default views of these ObservableCollections are ListCollectionView
        // instances, which is what lets CustomSort be set.
        var sortedReceivers = (ListCollectionView) SortedReceivers;
        var sortedInputReceivers = (ListCollectionView) SortedInputReceivers;
        sortedReceivers.CustomSort = new NaturalSortComparer<ReceiverViewModel>(r => r.ReceiverName, true);
        sortedInputReceivers.CustomSort = new NaturalSortComparer<InputReceiverViewModel>(r => r.InputName, true);

        var liveShaping = (ICollectionViewLiveShaping) SortedReceivers;
        var liveShaping2 = (ICollectionViewLiveShaping) SortedInputReceivers;

        if(liveShaping.CanChangeLiveSorting)
        {
            liveShaping.LiveSortingProperties.Add(nameof(ReceiverViewModel.ReceiverName));
            liveShaping.IsLiveSorting = true;
        }

        if(liveShaping2.CanChangeLiveSorting)
        {
            liveShaping2.LiveSortingProperties.Add(nameof(InputReceiverViewModel.InputName));
            liveShaping2.IsLiveSorting = true;
        }
        // The first receiver is added last, so it lands in views whose sorting is already
        // configured.
        AddReceiver(receiverViewModel);
    }

    [Reactive]
    public bool IsExpanded { get; set; }

    [Reactive]
    public bool IsAllReceiversExpanded { get; set; }

    [Reactive]
    public string? IPAddress { get; set; }

    [Reactive]
    public string? MachineName { get; set; }

    #region ViewModel

    [Reactive]
    public ObservableCollection<ReceiverViewModel>? Receivers { get; set; }

    [Reactive]
    public ObservableCollection<InputReceiverViewModel>? InputReceivers { get; set; }

    [Reactive]
    public ICollectionView? SortedReceivers { get; private set; }

    [Reactive]
    public ICollectionView? SortedInputReceivers { get; private set; }

    #endregion

    /// <summary>
    /// A null or empty input name sends the receiver to the flat list. Otherwise it joins the first
    /// group whose InputName matches exactly, using case-sensitive ==. If no group matches, a new
    /// group is created, and that group's constructor already adds the receiver, so it is not added
    /// again here.
    /// </summary>
    public void AddReceiver(ReceiverViewModel receiverToAdd)
    {
        if(!string.IsNullOrEmpty(receiverToAdd.InputName))
        {
            var inputReceiver = InputReceivers!.FirstOrDefault(x => x.InputName == receiverToAdd.InputName);

            if(inputReceiver != null)
            {
                inputReceiver.Receivers!.Add(receiverToAdd);
                return;
            }
            InputReceivers!.Add(new InputReceiverViewModel(receiverToAdd));
        }
        else
        {
            Receivers!.Add(receiverToAdd);
        }
    }

    /// <summary>
    /// The receiver is looked up by its current InputName, so that name must still match the one
    /// used when it was added. An unknown group is ignored, and a group left empty by the removal
    /// is dropped.
    /// </summary>
    public void RemoveReceiver(ReceiverViewModel receiverToRemove)
    {
        if(!string.IsNullOrEmpty(receiverToRemove.InputName))
        {
            var inputReceiver = InputReceivers!.FirstOrDefault(x => x.InputName == receiverToRemove.InputName);

            if(inputReceiver == null)
            {
                return;
            }
            inputReceiver.Receivers!.Remove(receiverToRemove);

            if(inputReceiver.Receivers.Count == 0)
            {
                InputReceivers!.Remove(inputReceiver);
            }
        }
        else
        {
            Receivers!.Remove(receiverToRemove);
        }
    }

    public void MoveReceiver(ReceiverViewModel receiverToMove, string? newInputName)
    {
        // Removal must happen before InputName changes, because RemoveReceiver finds the group by
        // the old name. Example: moving from "Cam A" to null takes the receiver out of the "Cam A"
        // group, dropping the group if it was the last one, then adds it to the flat Receivers
        // list.
        RemoveReceiver(receiverToMove);
        receiverToMove.InputName = newInputName;
        AddReceiver(receiverToMove);
    }
}
