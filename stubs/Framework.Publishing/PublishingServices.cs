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
    /// Raised when IsProcessingItems changes (a pass starts or ends); the sender is its new value
    /// (a boxed bool).
    /// </summary>
    public static event EventHandler ProcessingItemsChanged;

    private static string _DefaultExportLocation;

    /// <summary>
    /// The encoding groups (with their presets) that accounts choose from; Initialize reads them
    /// from publishing.xml.
    /// </summary>
    public static System.Collections.ObjectModel.ObservableCollection<RenderPresetGroup> RenderPresets { get; } = new System.Collections.ObjectModel.ObservableCollection<RenderPresetGroup>();

    /// <summary>
    /// The folder that the "Export Media File" account and new file-copy accounts export to:
    /// as saved, else Zennonia/Export in the user's documents.
    /// </summary>
    public static string DefaultExportLocation
    {
      get
      {
        lock (SyncContext)
        {
          return _DefaultExportLocation ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Zennonia", "Export");
        }
      }
      set
      {
        lock (SyncContext)
        { _DefaultExportLocation = value; }
      }
    }

    /// <summary>
    /// The host runs on Windows 10 or later (its host sets it before Initialize).
    /// </summary>
    public static bool IsWindows10 { get; set; }

    /// <summary>
    /// Some queued item has an account that failed.
    /// </summary>
    public static bool HasAccountErrors
    {
      get { return QueueManager.GetQueueCollection().Any(item => item != null && item.HasAccountError); }
    }

    /// <summary>
    /// The file that Save writes and Initialize reads: publishing.xml in the user's
    /// Zennonia/Publishing folder.
    /// </summary>
    public static string SettingsPath
    {
      get { return Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zennonia", "Publishing", "publishing.xml")); }
    }

    /// <summary>
    /// Reads what Save wrote (when the file is there): the default export folder, the encoding
    /// groups, the accounts (an account already known by its id is reloaded) and, while the queue
    /// is empty, its items. A file that cannot be read is left as it is and nothing is read.
    /// </summary>
    public static void Initialize()
    {
      string path = SettingsPath;
      if (!File.Exists(path))
      { return; }

      XElement publishing;
      try
      {
        lock (SaveLock)
        { publishing = XElement.Load(path); }
      }
      catch (Exception)
      { return; }

      string exportLocation = (string)publishing.Attribute("defaultexportlocation");
      if (!string.IsNullOrEmpty(exportLocation))
      { DefaultExportLocation = exportLocation; }

      XElement groups = publishing.Element("renderpresets");
      if (groups != null)
      {
        RenderPresets.Clear();
        foreach (XElement groupElement in groups.Elements("group"))
        {
          var group = new RenderPresetGroup
          {
            Name = (string)groupElement.Attribute("name") ?? string.Empty,
            SupportsClips = (bool?)groupElement.Attribute("clips") ?? false,
            SupportsStills = (bool?)groupElement.Attribute("stills") ?? false,
          };
          foreach (XElement format in groupElement.Elements("format"))
          { group.Collection.Add(RenderPreset.Create(format)); }
          RenderPresets.Add(group);
        }
      }

      XElement accounts = publishing.Element("accounts");
      if (accounts != null)
      {
        foreach (XElement accountElement in accounts.Elements("account"))
        {
          Guid.TryParse((string)accountElement.Attribute("id"), out Guid id);
          Account account = id != Guid.Empty ? AccountManager.Find(id) : null;
          if (account == null)
          {
            account = new Account();
            account.Reload(accountElement);
            AccountManager.Accounts.Add(account);
          }
          else
          { account.Reload(accountElement); }
        }
        AccountManager.TriggerAccountsPropertyChanged();
      }

      XElement queue = publishing.Element("queue");
      if (queue != null && QueueManager.QueueItems.Count == 0)
      {
        foreach (XElement itemElement in queue.Elements())
        {
          if (QueueItem.TryLoad(itemElement, out QueueItem item))
          { QueueManager.QueueItems.Add(item); }
        }
      }
    }

    /// <summary>
    /// Adds a new account of the site (an id of its own when it has none), then saves.
    /// </summary>
    public static void AddAccount(Guid siteIdentifier, ref Account account)
    {
      if (account == null)
      { return; }

      account.SiteID = siteIdentifier;
      if (account.ID == Guid.Empty)
      { account.ID = Guid.NewGuid(); }

      if (AccountManager.Find(account.ID) == null)
      { AccountManager.Accounts.Add(account); }

      AccountManager.TriggerAccountsPropertyChanged();
      Save();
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
    /// Writes the accounts and the queue to publishing.xml in the user's Zennonia/Publishing folder
    /// (SettingsPath), with the default export folder, when one was set, and the encoding groups.
    /// </summary>
    public static void Save()
    {
      XElement publishing = new XElement("publishing"
        , new XElement("accounts", AccountManager.Accounts.ToList().Where(account => account != null).Select(account => account.Serialize()))
        , new XElement("queue", QueueManager.GetQueueCollection().Select(item => item.Serialize()))
        );

      lock (SyncContext)
      {
        if (_DefaultExportLocation != null)
        { publishing.Add(new XAttribute("defaultexportlocation", _DefaultExportLocation)); }
      }

      if (RenderPresets.Count > 0)
      {
        publishing.Add(new XElement("renderpresets", RenderPresets.ToList().Where(group => group != null).Select(group => new XElement("group"
          , new XAttribute("name", group.Name ?? string.Empty)
          , new XAttribute("clips", group.SupportsClips.ToString().ToLower())
          , new XAttribute("stills", group.SupportsStills.ToString().ToLower())
          , group.Collection.Select(preset => preset.Serialize())))));
      }

      string path = SettingsPath;
      lock (SaveLock)
      {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        publishing.Save(path);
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
