// Replacement for Framework.Publishing's PublishingServices, written from its callers; its publishing engine is a stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Framework.Publishing.Descriptors;

namespace Framework.Publishing
{
  /// <summary>
  /// The publishing services of the program: the queue's processing state, saving the accounts and
  /// the queue, and the account error state.
  ///
  /// The engine that transcodes the media and sends it to the sites is not here: processing finds
  /// nothing that can send, so every selected account of a queued item fails.
  /// </summary>
  public static class PublishingServices
  {
    private static readonly object SyncContext = new object();
    private static readonly object SaveLock = new object();
    private static bool _IsProcessing;
    private static bool _IsProcessingItems;

    /// <summary>
    /// Raised by UpdateErrorState, so that the error indicators read the queue's account errors
    /// again.
    /// </summary>
    public static event EventHandler AccountErrorsChanged;

    /// <summary>
    /// Raised when IsProcessing changes.
    /// </summary>
    public static event EventHandler ProcessingStateChanged;

    /// <summary>
    /// Raised when a pass over the queue ends, done or cancelled.
    /// </summary>
    public static event EventHandler ProcessingItemsFinished;

    /// <summary>
    /// Raised when IsProcessingItems changes; the sender is its new value (a boxed bool).
    /// </summary>
    public static event EventHandler ProcessingItemsChanged;

    /// <summary>
    /// The render presets that accounts encode to, by group. The preset catalogue is a file of the
    /// publishing engine, which is not here: a host adds the groups it knows.
    /// </summary>
    public static List<RenderPresetGroup> RenderPresets { get; } = new List<RenderPresetGroup>();

    /// <summary>
    /// The folder that the "Export Media File" account exports to; saved with the accounts.
    /// </summary>
    public static string DefaultExportLocation { get; set; } = string.Empty;

    /// <summary>
    /// The host runs on Windows 10 or later (its host sets it before Initialize).
    /// </summary>
    public static bool IsWindows10 { get; set; }

    /// <summary>
    /// Whether a queued item has an account that failed.
    /// </summary>
    public static bool HasAccountErrors
    {
      get { return QueueManager.GetQueueCollection().Any(item => item.HasAccountError); }
    }

    /// <summary>
    /// Reads back what Save wrote: the default export location, the accounts and the queue. A
    /// missing file leaves them as they are.
    /// </summary>
    public static void Initialize()
    {
      string file = Path.Combine(PublishingFolder(), "publishing.xml");
      if (!File.Exists(file))
      { return; }

      XElement publishing;
      lock (SaveLock)
      { publishing = XElement.Load(file); }

      DefaultExportLocation = (string)publishing.Attribute("defaultexportlocation") ?? DefaultExportLocation;
      foreach (XElement element in publishing.Element("accounts")?.Elements("account") ?? Enumerable.Empty<XElement>())
      {
        Account account = new Account();
        account.Reload(element);
        AddAccount(account.SiteID, ref account, false);
      }
      foreach (XElement element in publishing.Element("queue")?.Elements() ?? Enumerable.Empty<XElement>())
      {
        QueueItem item;
        if (QueueItem.TryLoad(element, out item))
        { QueueManager.QueueItems.Add(item); }
      }
    }

    /// <summary>
    /// Adds a new account of the site (a new id when it has none; an account of the same id is
    /// replaced) and saves the accounts.
    /// </summary>
    public static void AddAccount(Guid siteID, ref Account account)
    {
      AddAccount(siteID, ref account, true);
    }

    private static void AddAccount(Guid siteID, ref Account account, bool save)
    {
      account.SiteID = siteID;
      if (account.ID == Guid.Empty)
      { account.ID = Guid.NewGuid(); }

      Account existing = AccountManager.Find(account.ID);
      if (existing != null)
      { AccountManager.Accounts.Remove(existing); }
      AccountManager.Accounts.Add(account);
      AccountManager.TriggerAccountsPropertyChanged();
      if (save)
      { Save(); }
    }

    private static string PublishingFolder()
    {
      return Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zennonia", "Publishing"));
    }

    /// <summary>
    /// Id of the read-only "Export Media File" account, which exports to a local folder.
    /// </summary>
    public static readonly Guid DefaultExportID = new Guid("6C1A4E6B-2F4D-4B7E-9C55-0D3B8A7F1E21");

    /// <summary>
    /// Processing stops by itself once a pass over the queue has ended.
    /// </summary>
    public static bool AutoShutOff { get; set; }

    /// <summary>
    /// Publishing is on: turning it on starts a pass over the queued items; turning it off ends the
    /// pass.
    /// </summary>
    public static bool IsProcessing
    {
      get
      {
        lock (SyncContext)
        { return _IsProcessing; }
      }
      set
      {
        bool changed;
        lock (SyncContext)
        {
          changed = _IsProcessing != value;
          _IsProcessing = value;
        }

        if (!changed)
        { return; }

        ProcessingStateChanged?.Invoke(null, EventArgs.Empty);
        if (value)
        { ProcessQueue(); }
        else
        { IsProcessingItems = false; }
      }
    }

    /// <summary>
    /// A pass over the queued items is running; setting it off cancels the pass, which then raises
    /// ProcessingItemsFinished.
    /// </summary>
    public static bool IsProcessingItems
    {
      get
      {
        lock (SyncContext)
        { return _IsProcessingItems; }
      }
      set
      {
        bool finished;
        bool changed;
        lock (SyncContext)
        {
          finished = _IsProcessingItems && !value;
          changed = _IsProcessingItems != value;
          _IsProcessingItems = value;
        }

        if (changed)
        { ProcessingItemsChanged?.Invoke(value, EventArgs.Empty); }
        if (finished)
        { ProcessingItemsFinished?.Invoke(null, EventArgs.Empty); }
      }
    }

    public static void UpdateErrorState()
    {
      AccountErrorsChanged?.Invoke(null, EventArgs.Empty);
    }

    public static void TriggerUpdateErrorState()
    {
      UpdateErrorState();
    }

    /// <summary>
    /// Writes the accounts and the queue to publishing.xml in the user's Zennonia/Publishing folder.
    /// </summary>
    public static void Save()
    {
      XElement publishing = new XElement("publishing"
        , new XAttribute("defaultexportlocation", DefaultExportLocation ?? string.Empty)
        , new XElement("accounts", AccountManager.Accounts.ToList().Where(account => account != null).Select(account => account.Serialize()))
        , new XElement("queue", QueueManager.GetQueueCollection().Select(item => item.Serialize()))
        );

      string folder = PublishingFolder();
      lock (SaveLock)
      {
        Directory.CreateDirectory(folder);
        publishing.Save(Path.Combine(folder, "publishing.xml"));
      }
    }

    /// <summary>
    /// Stand-in for the publishing engine: each queued item's selected accounts are marked failed,
    /// since nothing here can send to a site, until the pass is cancelled.
    /// </summary>
    private static void ProcessQueue()
    {
      IsProcessingItems = true;
      Task.Run(() =>
      {
        foreach (QueueItem item in QueueManager.GetQueueCollection())
        {
          if (!IsProcessingItems)
          { break; }

          if (!item.IsQueued || item.State == ProcessingState.Complete)
          { continue; }

          foreach (AccountInfo account in item.Accounts.ToList().Where(account => account.IsSelected))
          {
            account.State = ProcessingState.Failed;
            account.HasError = true;
          }

          item.CheckForAccountErrors();
          if (item.HasAccountError)
          { item.State = ProcessingState.Error; }
        }

        UpdateErrorState();
        IsProcessingItems = false;

        if (AutoShutOff)
        { IsProcessing = false; }
      });
    }
  }
}
