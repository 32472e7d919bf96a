using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Publishing;
using Framework.Publishing.Descriptors;
using Xunit;

namespace Program.Tests.ComponentsUIPublishing
{
  // The publish bin's queue (QueueManager) is static: its tests stay in this class, and the tests run
  // one at a time.
  public class QueueTests
  {
    public QueueTests()
    {
      QueueManager.ClearSelections();
      QueueManager.QueueItems.Clear();
      QueueManager.ClipboardItems.Clear();
      QueueManager.ResetLastSelectedItem();
      AccountManager.Accounts.Clear();
    }

    private static QueueItem Queued(string title)
    {
      var item = new QueueItem { Title = title, MediaInfo = new MediaInfo { SourceLocation = title + ".mov", IsClip = true } };
      QueueManager.QueueItems.Add(item);
      return item;
    }

    [Fact]
    public void CutItemsArePastedAboveTheTargetAsNewItemsWithTheirTrim()
    {
      QueueItem first = Queued("first");
      QueueItem trimmed = Queued("trimmed");
      QueueItem last = Queued("last");
      trimmed.MediaInfo.Inpoint = 2;
      trimmed.MediaInfo.Outpoint = 7.5;
      trimmed.MediaInfo.Frameposition = 3.25;

      QueueManager.SelectItem(trimmed);
      QueueManager.CutSelections();
      Assert.Equal(new[] { first, last }, QueueManager.QueueItems);
      Assert.Empty(QueueManager.SelectedItems);

      QueueManager.PasteSelectionsAbove(first);

      QueueItem pasted = QueueManager.QueueItems[0];
      Assert.Equal(new[] { "trimmed", "first", "last" }, QueueManager.QueueItems.Select(item => item.Title));
      Assert.NotEqual(trimmed.ID, pasted.ID);
      Assert.Equal(("trimmed.mov", 2.0, 7.5, 3.25), (pasted.MediaInfo.SourceLocation, pasted.MediaInfo.Inpoint, pasted.MediaInfo.Outpoint, pasted.MediaInfo.Frameposition));
      Assert.Equal((ProcessingState.Pending, true), (pasted.State, pasted.IsSelected));
      Assert.Equal(new[] { pasted }, QueueManager.SelectedItems);

      // Pasting again at the end gives yet another item.
      QueueManager.AddCopiedItems();
      Assert.Equal(4, QueueManager.QueueItems.Select(item => item.ID).Distinct().Count());
      Assert.Equal("trimmed", QueueManager.QueueItems.Last().Title);
    }

    [Fact]
    public void TickingAnAccountOfASelectedItemTicksItOnEverySelectedItem()
    {
      var account = new Account { ID = Guid.NewGuid(), PresetName = "Archive", MediaType = MediaType.Both };
      AccountManager.Accounts.Add(account);
      List<QueueItem> items = new[] { Queued("a"), Queued("b"), Queued("c") }.ToList();
      foreach (QueueItem item in items)
      {
        item.Accounts.Add(new AccountInfo { ID = account.ID, PresetName = account.PresetName });
        // As each row of the publish bin does.
        item.SelectionsChanged += (sender, changed) => QueueManager.SetDestinations(changed);
      }

      QueueManager.ForceSelectedItems(new List<QueueItem> { items[0], items[1] });
      items[0].Accounts[0].IsSelected = true;
      Assert.Equal(new[] { true, true, false }, items.Select(item => item.Accounts[0].IsSelected));

      // A tick on an item that is not selected stays its own.
      items[2].Accounts[0].IsSelected = true;
      items[2].Accounts[0].IsSelected = false;
      Assert.Equal(new[] { true, true, false }, items.Select(item => item.Accounts[0].IsSelected));

      QueueManager.DeleteSelections();
      Assert.Equal(new[] { items[2] }, QueueManager.QueueItems);
    }
  }
}
