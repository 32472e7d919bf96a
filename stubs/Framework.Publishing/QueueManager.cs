// Replacement for Framework.Publishing's QueueManager, written from its callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Framework.Publishing.Descriptors;

namespace Framework.Publishing
{
  /// <summary>
  /// The publishing queue: its items in order, the selected ones, and the items cut or copied for
  /// pasting. Called on the thread of the queue's views.
  /// </summary>
  public static class QueueManager
  {
    private static readonly object SyncContext = new object();
    private static readonly HashSet<Guid> IssuedIDs = new HashSet<Guid>();
    private static Dispatcher _gDispatcher;

    /// <summary>
    /// The item a Shift selection extends from.
    /// </summary>
    private static QueueItem LastSelectedItem;

    public static ObservableCollection<QueueItem> QueueItems { get; } = new ObservableCollection<QueueItem>();

    /// <summary>
    /// The selected items, in the order they were selected.
    /// </summary>
    public static ObservableCollection<QueueItem> SelectedItems { get; } = new ObservableCollection<QueueItem>();

    /// <summary>
    /// The items last cut or copied; pasting adds copies of them.
    /// </summary>
    public static List<QueueItem> ClipboardItems { get; } = new List<QueueItem>();

    /// <summary>
    /// Shared items are queued for upload at once: clips, and stills (or clips sent as stills).
    /// </summary>
    public static bool AutoUploadClips { get; set; }

    public static bool AutoUploadStills { get; set; }

    /// <summary>
    /// Dispatcher of the queue's views, where items are created and added. Unless it is set, that
    /// of the application, else of the thread that first asks.
    /// </summary>
    public static Dispatcher gDispatcher
    {
      get
      {
        lock (SyncContext)
        {
          if (_gDispatcher == null)
          { _gDispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher; }

          return _gDispatcher;
        }
      }
      set
      {
        lock (SyncContext)
        { _gDispatcher = value; }
      }
    }

    /// <summary>
    /// An id that no earlier call has returned.
    /// </summary>
    public static Guid GenerateUniqueID()
    {
      Guid result;
      lock (SyncContext)
      {
        do
        { result = Guid.NewGuid(); }
        while (!IssuedIDs.Add(result));
      }

      return result;
    }

    /// <summary>
    /// Keeps the id when no queued item has it; else replaces it with a new unique one.
    /// </summary>
    public static void TryAddID(ref Guid id)
    {
      Guid candidate = id;
      lock (SyncContext)
      {
        if (candidate == Guid.Empty || QueueItems.Any(item => item.ID == candidate))
        { id = GenerateUniqueID(); }
        else
        { IssuedIDs.Add(candidate); }
      }
    }

    /// <summary>
    /// The queued items, in order, as a list of their own.
    /// </summary>
    public static List<QueueItem> GetQueueCollection()
    {
      return new List<QueueItem>(QueueItems);
    }

    /// <summary>
    /// Makes the item the only selected one.
    /// </summary>
    public static void SelectItem(QueueItem item)
    {
      ClearSelections();
      AddToSelection(item);
    }

    /// <summary>
    /// Adds the item to the selection; with Shift held, also the items between it and the last
    /// selected one.
    /// </summary>
    public static void MultiselectItem(QueueItem item)
    {
      int from = LastSelectedItem == null ? -1 : QueueItems.IndexOf(LastSelectedItem);
      int to = QueueItems.IndexOf(item);
      if (from >= 0 && to >= 0 && IsRangeSelection())
      {
        for (int index = Math.Min(from, to); index <= Math.Max(from, to); index++)
        { AddToSelection(QueueItems[index]); }
      }

      AddToSelection(item);
    }

    public static void SelectAll()
    {
      foreach (QueueItem item in QueueItems.ToList())
      { AddToSelection(item); }
    }

    /// <summary>
    /// Selects exactly these items.
    /// </summary>
    public static void ForceSelectedItems(List<QueueItem> items)
    {
      ClearSelections();
      foreach (QueueItem item in items)
      { AddToSelection(item); }
    }

    public static void ClearSelections()
    {
      foreach (QueueItem item in QueueItems.ToList())
      { item.IsSelected = false; }

      foreach (QueueItem item in SelectedItems.ToList())
      { item.IsSelected = false; }

      SelectedItems.Clear();
    }

    /// <summary>
    /// Takes the highlight off every item's title, custom and comment fields.
    /// </summary>
    public static void ResetHighlightSelections()
    {
      foreach (QueueItem item in QueueItems.ToList())
      { item.IsTitleSelected = item.IsCustomSelected = item.IsCommentSelected = false; }
    }

    public static void ResetLastSelectedItem()
    {
      LastSelectedItem = null;
    }

    /// <summary>
    /// Removes the selected items from the queue.
    /// </summary>
    public static void DeleteSelections()
    {
      List<QueueItem> selected = SelectedItems.ToList();
      ClearSelections();
      foreach (QueueItem item in selected)
      { QueueItems.Remove(item); }

      if (selected.Contains(LastSelectedItem))
      { LastSelectedItem = null; }
    }

    /// <summary>
    /// Keeps the selected items, in queue order, for pasting.
    /// </summary>
    public static void CopySelections()
    {
      List<QueueItem> selected = QueueItems.Where(item => SelectedItems.Contains(item)).ToList();
      ClipboardItems.Clear();
      ClipboardItems.AddRange(selected);
    }

    public static void CutSelections()
    {
      CopySelections();
      DeleteSelections();
    }

    /// <summary>
    /// Adds copies of the cut or copied items at the end of the queue, and selects them.
    /// </summary>
    public static void AddCopiedItems()
    {
      InsertCopies(QueueItems.Count);
    }

    /// <summary>
    /// Adds copies of the cut or copied items above the target (at the end without one), and
    /// selects them.
    /// </summary>
    public static void PasteSelectionsAbove(QueueItem target)
    {
      int index = target == null ? -1 : QueueItems.IndexOf(target);
      InsertCopies(index < 0 ? QueueItems.Count : index);
    }

    /// <summary>
    /// An account of a selected item was ticked or unticked: the same account of every selected item
    /// follows it.
    /// </summary>
    public static void SetDestinations(AccountInfo accountInfo)
    {
      List<QueueItem> selected = SelectedItems.ToList();
      if (accountInfo == null || !selected.Any(item => item.Accounts.Contains(accountInfo)))
      { return; }

      foreach (QueueItem item in selected)
      {
        foreach (AccountInfo info in item.Accounts.Where(info => info.ID == accountInfo.ID && !info.IsReadOnly).ToList())
        { info.IsSelected = accountInfo.IsSelected; }
      }
    }

    private static void AddToSelection(QueueItem item)
    {
      if (item == null)
      { return; }

      item.IsSelected = true;
      LastSelectedItem = item;
      if (!SelectedItems.Contains(item))
      { SelectedItems.Add(item); }
    }

    /// <summary>
    /// Copies each item through its saved form, as a new pending item with its own id.
    /// </summary>
    private static void InsertCopies(int index)
    {
      List<QueueItem> copies = new List<QueueItem>();
      foreach (QueueItem item in ClipboardItems.ToList())
      {
        QueueItem copy = new QueueItem();
        Guid id = copy.ID;
        copy.Reload(item.Serialize());
        TryAddID(ref id);
        copy.ID = id;
        copy.IsPublishing = false;
        copy.State = ProcessingState.Pending;
        copy.Progress = 0;
        copies.Add(copy);
      }

      foreach (QueueItem copy in copies)
      { QueueItems.Insert(index++, copy); }

      ForceSelectedItems(copies);
    }

    private static bool IsRangeSelection()
    {
      return Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
    }
  }
}
