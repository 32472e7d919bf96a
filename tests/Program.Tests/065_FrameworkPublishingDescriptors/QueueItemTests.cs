using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Framework.Publishing;
using Framework.Publishing.Descriptors;
using Xunit;

namespace Program.Tests.FrameworkPublishingDescriptors
{
  // AccountManager and PublishingServices are static: every test that uses them stays in this class,
  // so they never run at the same time.
  public class QueueItemTests
  {
    public QueueItemTests()
    {
      AccountManager.Accounts.Clear();
    }

    private static Account Known(MediaType mediaType, bool isDefault)
    {
      var account = new Account
      {
        ID = Guid.NewGuid(),
        PresetName = "Preset " + AccountManager.Accounts.Count,
        SiteID = Guid.NewGuid(),
        MediaType = mediaType,
        IsDefault = isDefault,
      };
      AccountManager.Accounts.Add(account);
      return account;
    }

    private static (Guid, bool)[] Selections(QueueItem item)
    {
      return item.Accounts.Select(account => (account.ID, account.IsSelected)).ToArray();
    }

    [Fact]
    public void SerializedItemReloadsWithItsValuesAndSelectedAccounts()
    {
      Account first = Known(MediaType.Both, isDefault: false);
      Account second = Known(MediaType.Both, isDefault: true);
      var item = new QueueItem { ClipID = "c7", Title = "Goal", Custom = "#live", Comment = "Second half", CameraName = "Cam 2" };
      item.State = ProcessingState.Failed;
      item.MediaInfo = new MediaInfo { SourceLocation = "clips/goal.mov", IsClip = true };
      item.Accounts.Add(new AccountInfo { ID = first.ID, IsSelected = true });
      item.Accounts.Add(new AccountInfo { ID = second.ID, IsSelected = false });

      string saved = item.Serialize(SaveOptions.None);

      Assert.True(QueueItem.TryLoad(XElement.Parse(saved), out QueueItem loaded));
      Assert.NotSame(item, loaded);
      Assert.Equal(item.ID, loaded.ID);
      Assert.Equal(("c7", "Goal", "#live", "Second half", "Cam 2", ProcessingState.Failed, true),
        (loaded.ClipID, loaded.Title, loaded.Custom, loaded.Comment, loaded.CameraName, loaded.State, loaded.IsQueued));
      Assert.Equal(("clips/goal.mov", true, false), (loaded.MediaInfo.SourceLocation, loaded.MediaInfo.IsClip, loaded.MediaInfo.ClipAsStill));
      // The stored selection wins over the account's default.
      Assert.Equal(new[] { (first.ID, true), (second.ID, false) }, Selections(loaded));
      Assert.Equal(new[] { first.PresetName, second.PresetName }, loaded.Accounts.Select(account => account.PresetName));
    }

    [Fact]
    public void AnItemLeftUnqueuedReloadsUnqueued()
    {
      var item = new QueueItem { Title = "Goal" };
      item.IsQueued = false;

      Assert.True(QueueItem.TryLoad(item.Serialize(), out QueueItem loaded));
      Assert.False(loaded.IsQueued);
    }

    [Fact]
    public void ReloadDropsUnknownAccountsAndAddsKnownOnesOfTheMediaType()
    {
      Account kept = Known(MediaType.Both, isDefault: false);
      Account removed = Known(MediaType.Both, isDefault: false);
      var clip = new QueueItem { MediaInfo = new MediaInfo { IsClip = true } };
      var still = new QueueItem { MediaInfo = new MediaInfo { IsClip = false } };
      foreach (QueueItem item in new[] { clip, still })
      {
        item.Accounts.Add(new AccountInfo { ID = kept.ID, IsSelected = true });
        item.Accounts.Add(new AccountInfo { ID = removed.ID, IsSelected = true });
      }
      XElement savedClip = clip.Serialize();
      XElement savedStill = still.Serialize();

      AccountManager.Accounts.Remove(removed);
      Account clips = Known(MediaType.Clips, isDefault: true);
      Account stills = Known(MediaType.Stills, isDefault: false);

      Assert.True(QueueItem.TryLoad(savedClip, out QueueItem loadedClip));
      Assert.True(QueueItem.TryLoad(savedStill, out QueueItem loadedStill));
      Assert.Equal(new[] { (kept.ID, true), (clips.ID, true) }, Selections(loadedClip));
      Assert.Equal(new[] { (kept.ID, true), (stills.ID, false) }, Selections(loadedStill));
    }

    [Fact]
    public void BadElementRollsBack()
    {
      Account account = Known(MediaType.Both, isDefault: false);
      var item = new QueueItem { Title = "Old" };
      item.Accounts.Add(new AccountInfo { ID = account.ID, IsSelected = true });
      Guid id = item.ID;

      var bad = new XElement("queue_item"
        , new XAttribute("id", Guid.NewGuid())
        , new XAttribute("title", "New")
        , new XElement("accounts"
          , new XElement("account", new XAttribute("id", account.ID))
          , new XElement("account", new XAttribute("id", "not-a-guid"))));

      Assert.False(item.Reload(bad));
      Assert.False(item.Reload(new XElement("format", new XAttribute("title", "New"))));
      Assert.Equal((id, "Old"), (item.ID, item.Title));
      Assert.Equal(new[] { (account.ID, true) }, Selections(item));
    }

    [Fact]
    public void CompleteProgressWeighsTranscodingLikeEachAccount()
    {
      var item = new QueueItem { TranscodingProgress = 60 };
      Assert.Equal(60, item.GetCompleteProgress());

      item.Accounts.Add(new AccountInfo { Progress = 90 });
      item.Accounts.Add(new AccountInfo { Progress = 0 });
      Assert.Equal(50, item.GetCompleteProgress());
    }

    [Fact]
    public void FailedAccountMarksTheItemAndRequeueingClearsIt()
    {
      var done = new AccountInfo { State = ProcessingState.Complete };
      var failed = new AccountInfo { State = ProcessingState.Failed, HasError = true };
      var item = new QueueItem();
      item.Accounts.Add(done);
      item.CheckForAccountErrors();
      Assert.False(item.HasAccountError);

      item.Accounts.Add(failed);
      item.CheckForAccountErrors();
      Assert.True(item.HasAccountError);

      item.State = ProcessingState.Failed;
      int refreshed = 0;
      EventHandler onRefresh = (sender, args) => refreshed++;
      PublishingServices.AccountErrorsChanged += onRefresh;
      try
      {
        item.IsQueued = true;
      }
      finally
      {
        PublishingServices.AccountErrorsChanged -= onRefresh;
      }

      Assert.Equal((false, false, ProcessingState.Configured, 1), (failed.HasError, item.HasAccountError, item.State, refreshed));
    }

    [Fact]
    public void SelectionChangesOfItsAccountsAreReportedWhileTheyBelongToTheItem()
    {
      var account = new AccountInfo();
      var item = new QueueItem();
      item.Accounts.Add(account);
      var reported = new List<AccountInfo>();
      item.SelectionsChanged += (sender, changed) => reported.Add(changed);

      account.IsSelected = true;
      item.Accounts.Remove(account);
      account.IsSelected = false;

      Assert.Equal(new[] { account }, reported);
    }
  }
}
