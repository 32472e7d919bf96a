using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Framework.Publishing.Descriptors
{
  /// <summary>
  /// Class to handle queue items
  /// </summary>
  public sealed class QueueItem : BaseNotifier
  {
    #region Fields

    /// <summary>
    /// Every backing field below is read and written only under SyncContext by its property, so a
    /// value is never half-updated while another thread reads it.
    /// </summary>
    private Guid _ID = Guid.Empty;
    private string _ClipID = string.Empty;
    private string _Title = string.Empty;
    private string _OriginalTitle = string.Empty;
    private string _Custom = string.Empty;
    private string _Comment = string.Empty;
    private string _CameraName = string.Empty;
    private string _OldComment = string.Empty;

    private bool _IsTitleSelected = false;
    private bool _IsTitleEditing = false;
    private bool _IsCustomSelected = false;
    private bool _IsCustomEditing = false;
    private bool _IsCommentSelected = false;
    private bool _IsCommentEditing = false;
    private bool _IsPublishing = false;
    private bool _IsRecording = false;
    private bool _IsQueued = true;
    private bool _IsSelected = false;
    private bool _HasAccountError = false;
    private bool _EnableParallelProcessing = false;
    private bool _IsTopbarVisible = false;
    private bool _IsBottombarVisible = false;

    private double _Progress = 0;

    /// <summary>
    /// The constructor moves this to Configured, so a new item never shows Waiting.
    /// </summary>
    private ProcessingState _ProcessingState = ProcessingState.Waiting;
    private MediaInfo _MediaInfo = null;
    private ObservableCollection<AccountInfo> _Accounts = null;
    #endregion // Fields

    #region Notifiers

    /// <summary>
    /// Raised only when an account's IsSelected changes, with the account passed along.
    /// </summary>
    public event SelectionChangedEvent SelectionsChanged;
    public event EventHandler Initialized;
    public event EventHandler FinalizeInputText;

    #endregion // Notifiers

    #region Properties

    public bool IsInitialized { get; set; }

    /// <summary>
    /// Name of the camera or source item was uploaded from
    /// </summary>
    public string CameraName
    {
      get
      {
        string result = null;
        lock (SyncContext)
        {
          result = _CameraName;
        }

        return result;
      }
      set
      {
        // The old value is read through the getter, which takes its own lock, before the new value
        // is stored. The notification is raised after the lock is released, so handlers never run
        // while SyncContext is held. ForceNotifications raises it even when nothing changed.
        string old = CameraName;
        lock (SyncContext)
        {
          _CameraName = value;
        }

        if (ForceNotifications || CameraName != old)
        { NotifyPropertyChanged(nameof(CameraName)); ; }
      }
    }

    /// <summary>
    /// Item ID
    /// </summary>
    public Guid ID
    {
      get
      {
        Guid result = new Guid();
        lock (SyncContext)
        {
          result = _ID;
        }

        return result;
      }
      set
      {
        Guid old = ID;
        lock (SyncContext)
        {
          _ID = value;
        }

        if (ForceNotifications || ID != old)
        { NotifyPropertyChanged(nameof(ID)); ; }
      }
    }

    /// <summary>
    /// Gets or sets selected state of the queue item
    /// </summary>
    public bool IsSelected
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsSelected;
        }

        return result;
      }
      set
      {
        bool old = IsSelected;
        lock (SyncContext)
        {
          _IsSelected = value;
        }

        if (ForceNotifications || IsSelected != old)
        { NotifyPropertyChanged(nameof(IsSelected)); }
      }
    }

    /// <summary>
    /// Gets or sets editing state for title
    /// </summary>
    public bool IsTitleEditing
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsTitleEditing;
        }

        return result;
      }
      set
      {
        bool old = IsTitleEditing;
        lock (SyncContext)
        {
          _IsTitleEditing = value;
        }

        if (ForceNotifications || IsTitleEditing != old)
        { NotifyPropertyChanged(nameof(IsTitleEditing)); }
      }
    }
    /// <summary>
    /// Gets or sets selected state for title
    /// </summary>
    public bool IsTitleSelected
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsTitleSelected;
        }

        return result;
      }
      set
      {
        bool old = IsTitleSelected;
        lock (SyncContext)
        {
          _IsTitleSelected = value;
        }

        if (ForceNotifications || IsTitleSelected != old)
        { NotifyPropertyChanged(nameof(IsTitleSelected)); }
      }
    }

    /// <summary>
    /// Gets or sets editing state for custom
    /// </summary>
    public bool IsCustomEditing
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsCustomEditing;
        }

        return result;
      }
      set
      {
        bool old = IsCustomEditing;
        lock (SyncContext)
        {
          _IsCustomEditing = value;
        }

        if (ForceNotifications || IsCustomEditing != old)
        { NotifyPropertyChanged(nameof(IsCustomEditing)); }
      }
    }

    /// <summary>
    /// Gets or sets selected state for custom
    /// </summary>
    public bool IsCustomSelected
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsCustomSelected;
        }

        return result;
      }
      set
      {
        bool old = IsCustomSelected;
        lock (SyncContext)
        {
          _IsCustomSelected = value;
        }

        if (ForceNotifications || IsCustomSelected != old)
        { NotifyPropertyChanged(nameof(IsCustomSelected)); }
      }
    }

    /// <summary>
    /// Gets or sets editing state for comment
    /// </summary>
    public bool IsCommentEditing
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsCommentEditing;
        }

        return result;
      }
      set
      {
        bool old = IsCommentEditing;
        lock (SyncContext)
        {
          _IsCommentEditing = value;
        }

        // The comment is saved only when editing turns on, so UndoCommentChanges returns to the
        // text from before this edit session.
        if (ForceNotifications || IsCommentEditing != old)
        {
          NotifyPropertyChanged(nameof(IsCommentEditing));
          // Reads Comment after the notification, so a handler that changes the comment during it
          // changes what is saved.
          if (IsCommentEditing)
          { _OldComment = Comment; }
        }
      }
    }
    /// <summary>
    /// Gets or sets selected state for comment
    /// </summary>
    public bool IsCommentSelected
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsCommentSelected;
        }

        return result;
      }
      set
      {
        bool old = IsCommentSelected;
        lock (SyncContext)
        {
          _IsCommentSelected = value;
        }

        if (ForceNotifications || IsCommentSelected != old)
        { NotifyPropertyChanged(nameof(IsCommentSelected)); }
      }
    }

    /// <summary>
    /// Gets or sets value indicated if item is queued for publishing
    /// </summary>
    public bool IsQueued
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsQueued;
        }

        return result;
      }
      set
      {
        bool old = IsQueued;

        // Re-queueing an item that has account errors does not store the value. It clears every
        // account's error, moves the item back to Configured and refreshes the global error state,
        // then returns. IsQueued keeps its previous value and no IsQueued notification is raised.
        if (HasAccountError && value)
        {
          foreach (AccountInfo info in Accounts)
          { info.HasError = false; }

          HasAccountError = false;
          State = ProcessingState.Configured;

          PublishingServices.UpdateErrorState();
          return;
        }

        lock (SyncContext)
        {
          _IsQueued = value;
        }

        // Account listeners are told as well, since the queued flag affects what the account views
        // show.
        if (ForceNotifications || IsQueued != old)
        {
          NotifyPropertyChanged(nameof(IsQueued));
          AccountManager.TriggerAccountsPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets value indicating if item is being recorded
    /// </summary>
    public bool IsRecording
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsRecording;
        }

        return result;
      }
      set
      {
        bool old = IsRecording;
        lock (SyncContext)
        {
          _IsRecording = value;
        }

        if (ForceNotifications || IsRecording != old)
        { NotifyPropertyChanged(nameof(IsRecording)); }
      }
    }

    /// <summary>
    /// Gets or sets value indicating if queued item is currently being published
    /// </summary>
    public bool IsPublishing
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsPublishing;
        }

        return result;
      }
      set
      {
        bool old = IsPublishing;
        lock (SyncContext)
        {
          _IsPublishing = value;
        }

        if (ForceNotifications || IsPublishing != old)
        { NotifyPropertyChanged(nameof(IsPublishing)); }
      }
    }

    /// <summary>
    /// Gets or sets value indicating if the topbar is visible in teh item card
    /// </summary>
    public bool IsTopbarVisible
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsTopbarVisible;
        }

        return result;
      }
      set
      {
        bool old = IsTopbarVisible;
        lock (SyncContext)
        {
          _IsTopbarVisible = value;
        }

        if (ForceNotifications || IsTopbarVisible != old)
        { NotifyPropertyChanged(nameof(IsTopbarVisible)); }
      }
    }

    /// <summary>
    /// Gets or sets value indicating if the bottombar is visible in teh item card
    /// </summary>
    public bool IsBottombarVisible
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _IsBottombarVisible;
        }

        return result;
      }
      set
      {
        bool old = IsBottombarVisible;
        lock (SyncContext)
        {
          _IsBottombarVisible = value;
        }

        if (ForceNotifications || IsBottombarVisible != old)
        { NotifyPropertyChanged(nameof(IsBottombarVisible)); }
      }
    }

    /// <summary>
    /// Gets or sets value indicating there is an error with account validation
    /// </summary>
    public bool HasAccountError
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _HasAccountError;
        }

        return result;
      }
      set
      {
        bool old = HasAccountError;
        lock (SyncContext)
        {
          _HasAccountError = value;
        }

        if (ForceNotifications || HasAccountError != old)
        { NotifyPropertyChanged(nameof(HasAccountError)); }
      }
    }

    /// <summary>
    /// Gets or sets value indicating if queue item should be paralyzed or sequentially uploaded
    /// </summary>
    public bool EnableParallelProcessing
    {
      get
      {
        bool result = false;
        lock (SyncContext)
        {
          result = _EnableParallelProcessing;
        }

        return result;
      }
      set
      {
        bool old = EnableParallelProcessing;
        lock (SyncContext)
        {
          _EnableParallelProcessing = value;
        }

        if (ForceNotifications || EnableParallelProcessing != old)
        { NotifyPropertyChanged(nameof(EnableParallelProcessing)); }
      }
    }

    /// <summary>
    /// Gets the database id of the clip.
    /// </summary>
    public string ClipID
    {
      get
      {
        string result = string.Empty;
        lock (SyncContext)
        {
          result = _ClipID;
        }

        return result;
      }
      set
      {
        string old = ClipID;
        lock (SyncContext)
        {
          _ClipID = value;
        }

        if (ForceNotifications || ClipID != old)
        { NotifyPropertyChanged(nameof(ClipID)); }
      }
    }

    /// <summary>
    ///  Gets title of the video
    /// </summary>
    public string Title
    {
      get
      {
        string result = string.Empty;
        lock (SyncContext)
        {
          result = _Title;
        }

        return result;
      }
      set
      {
        string old = Title;
        lock (SyncContext)
        {
          _Title = value;
        }

        // OriginalTitle is captured only once: the first non-empty title stays. If a title already
        // existed before the first capture, that earlier title is kept rather than the new one.
        // For example, setting "A" and then "B" leaves OriginalTitle as "A".
        if (string.IsNullOrEmpty(OriginalTitle))
        {
          if (string.IsNullOrEmpty(old))
          { OriginalTitle = value; }
          else
          { OriginalTitle = old; }
        }

        if (ForceNotifications || Title != old)
        { NotifyPropertyChanged(nameof(Title)); }
      }
    }
    /// <summary>
    /// Gets the original title
    /// </summary>
    public string OriginalTitle
    {
      get
      {
        string result = string.Empty;
        lock (SyncContext)
        {
          result = _OriginalTitle;
        }

        return result;
      }
      set
      {
        string old = OriginalTitle;
        lock (SyncContext)
        {
          _OriginalTitle = value;
        }

        if (ForceNotifications || OriginalTitle != old)
        { NotifyPropertyChanged(nameof(OriginalTitle)); }
      }
    }

    /// <summary>
    /// Gets or sets custom text that is not supported by all sites
    /// </summary>
    public string Custom
    {
      get
      {
        string result = string.Empty;
        lock (SyncContext)
        {
          result = _Custom;
        }

        return result;
      }
      set
      {
        string old = Custom;
        lock (SyncContext)
        {
          _Custom = value;
        }

        if (ForceNotifications || Custom != old)
        { NotifyPropertyChanged(nameof(Custom)); }
      }
    }

    /// <summary>
    /// Gets or sets comment/description for the video
    /// </summary>
    public string Comment
    {
      get
      {
        string result = string.Empty;
        lock (SyncContext)
        {
          result = _Comment;
        }

        return result;
      }
      set
      {
        string old = Comment;
        lock (SyncContext)
        {
          _Comment = value;
        }

        if (ForceNotifications || Comment != old)
        { NotifyPropertyChanged(nameof(Comment)); }
      }
    }

    /// <summary>
    /// Gets or sets progress of overall compelte process
    /// </summary>
    public double Progress
    {
      get
      {
        double result = 0;
        lock (SyncContext)
        {
          result = _Progress;
        }

        return result;
      }
      set
      {
        double old = Progress;
        lock (SyncContext)
        {
          _Progress = value;
        }

        if (ForceNotifications || Progress != old)
        { NotifyPropertyChanged(nameof(Progress)); }
      }
    }

    /// <summary>
    /// Gets or sets flag indicating wether overall conversion/upload is complete
    /// </summary>
    public bool IsComplete
    {
      // Derived from State and never stored; it is true only for Complete.
      get
      {
        return State == ProcessingState.Complete;
      }
      // The value passed in is ignored. This setter exists only to raise a change notification for
      // the derived property.
      private set
      {
        NotifyPropertyChanged(nameof(IsComplete));
      }
    }

    /// <summary>
    /// Gets or sets current state of queue item
    /// </summary>
    public ProcessingState State
    {
      get
      {
        ProcessingState result = ProcessingState.Waiting;
        lock (SyncContext)
        {
          result = _ProcessingState;
        }

        return result;
      }
      set
      {
        ProcessingState old = State;
        lock (SyncContext)
        {
          _ProcessingState = value;
        }

        // Every State change also announces IsComplete, so bindings re-read it whenever the state
        // moves.
        if (ForceNotifications || State != old)
        {
          NotifyPropertyChanged(nameof(State));
          IsComplete = true;
        }
      }
    }

    /// <summary>
    /// Gets or sets media info for video
    /// </summary>
    public MediaInfo MediaInfo
    {
      get
      {
        MediaInfo result = null;
        lock (SyncContext)
        {
          result = _MediaInfo;
        }

        return result;
      }
      set
      {
        MediaInfo old = MediaInfo;
        lock (SyncContext)
        {
          _MediaInfo = value;
        }

        if (ForceNotifications || MediaInfo != old)
        { NotifyPropertyChanged(nameof(MediaInfo)); }
      }
    }

    /// <summary>
    /// Gets or sets progress of transcoding
    /// </summary>
    public double TranscodingProgress
    {
      // A plain auto-property with no lock and no notification. It is read only by
      // GetCompleteProgress.
      get;
      set;
    }

    /// <summary>
    /// Gets collection of active accounts
    /// </summary>
    public ObservableCollection<AccountInfo> Accounts
    {
      get
      {
        ObservableCollection<AccountInfo> result = null;
        lock (SyncContext)
        {
          result = _Accounts;
        }

        return result;
      }
      // Private, so the only replacement is by the constructor and the rollback in Reload. Callers
      // change the collection's contents, never the instance.
      private set
      {
        ObservableCollection<AccountInfo> old = Accounts;
        lock (SyncContext)
        {
          _Accounts = value;
        }

        if (ForceNotifications || Accounts != old)
        { NotifyPropertyChanged(nameof(Accounts)); }
      }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Default constructor
    /// </summary>
    public QueueItem()
    {
      // Generate the id for the item:
      ID = QueueManager.GenerateUniqueID();

      IsPublishing = false;   // set default not publishing
      IsSelected = false;     // default item not selected
      IsCommentEditing = false;    // default item comment not in edit mode
      IsCommentSelected = false;   // default item comment not selected

      // Overrides the field default of Waiting.
      State = ProcessingState.Configured;   // set item to be configured as default

      MediaInfo = new MediaInfo();                               // create default mediainfo object
      Accounts = new ObservableCollection<AccountInfo>();        // create empty account collection
      // Must be attached after Accounts is assigned, because the handler walks the current
      // Accounts to subscribe to each one.
      Accounts.CollectionChanged += OnAccountCollectionChanged;  // attach collection change listener
    }

    #endregion // Constructor

    #region Methods

    /// <summary>
    /// Edits next field
    /// </summary>
    /// <returns></returns>
    public bool EditNextField()
    {
      return false;
    }

    /// <summary>
    /// Edits current enabled field
    /// </summary>
    /// <returns></returns>
    public bool EditCurrentField()
    {
      return false;
    }

    /// <summary>
    /// Edits previus fields
    /// </summary>
    /// <returns></returns>
    public bool EditPreviousField()
    {
      bool result = false;

      return result;
    }

    /// <summary>
    /// Reloads queue item from serialized xml element
    /// </summary>
    /// <param name="element">element to load from</param>
    /// <returns>true if loaded successfully, false otherwise</returns>
    public bool Reload(XElement element)
    {
      bool res = false;
      // Rejects null and any element that is not queue_item, without changing anything.
      if (element == null || element.Name.LocalName != "queue_item")
      { return res; }

      // Snapshot of the current values, put back by the catch below if any step of the load
      // throws.
      Guid id = ID;
      ProcessingState state = State;
      ObservableCollection<AccountInfo> accounts = new ObservableCollection<AccountInfo>(Accounts);
      string title = Title;
      string custom = Custom;
      string comments = Comment;
      string camera = CameraName;
      bool queued = IsQueued;

      try
      {
        // Each attribute is optional. When it is absent, the current value is kept rather than
        // reset.
        if (element.HasAttribute("id"))
        { ID = element.GetValueFromAttribute<Guid>("id"); }

        if (element.HasAttribute("state"))
        { State = element.GetValueFromAttribute<ProcessingState>("state"); }

        if (element.HasAttribute("clipid"))
        { ClipID = element.GetValueFromAttribute<string>("clipid"); }

        if (element.HasAttribute("title"))
        { Title = element.GetValueFromAttribute<string>("title"); }

        if (element.HasAttribute("custom"))
        { Custom = element.GetValueFromAttribute<string>("custom"); }

        if (element.HasAttribute("comment"))
        { Comment = element.GetValueFromAttribute<string>("comment"); }

        if (element.HasAttribute("camera"))
        { CameraName = element.GetValueFromAttribute<string>("camera"); }

        // Goes through the IsQueued setter, so loading true on an item with an account error
        // clears the errors instead of storing the flag.
        if (element.HasAttribute("queued"))
        { IsQueued = element.GetValueFromAttribute<bool>("queued"); }

        if (element.HasElement("media_info"))
        { MediaInfo.Reload(element.Element("media_info")); }

        if (element.HasElement("accounts"))
        {
          var accountNodes = element.Element("accounts").Elements("account");
          // The stored account list is replaced only when at least one account node exists. An
          // empty accounts element keeps the current list.
          if (accountNodes != null && accountNodes.Count() > 0)
          {
            Accounts.Clear();
            foreach (XElement accountNode in accountNodes)
            {
              bool valid = false;
              AccountInfo account = new AccountInfo();
              Account matching = null;
              // A stored account is kept only if its id still matches an account known to
              // AccountManager. Its preset and site always come from that live account, not from
              // the XML.
              if (accountNode.HasAttribute("id"))
              {
                matching = null;
                account.ID = accountNode.GetValueFromAttribute<Guid>("id");
                matching = AccountManager.Find(account.ID);
                if (matching != null)
                {
                  account.PresetName = matching.PresetName;
                  account.SiteID = matching.SiteID;
                  valid = true;
                }
              }

              if (valid)
              {
                if (accountNode.HasAttribute("selected"))
                { account.IsSelected = accountNode.GetValueFromAttribute<bool>("selected"); }
                Accounts.Add(account);
              }
            }

            // Known accounts that were not stored in the XML are added, selected by their
            // IsDefault flag. An account of type Both is always added. A Clips account is added
            // only for clips or clips used as stills, and a Stills account only for anything else.
            foreach (var account in AccountManager.Accounts)
            {
              var existing = Accounts.Where(item => item.ID == account.ID).FirstOrDefault();
              if (existing == null)
              {
                var item = new AccountInfo();
                if (account.MediaType == MediaType.Both)
                {
                  item.ID = account.ID;
                  item.PresetName = account.PresetName;
                  item.SiteID = account.SiteID;
                  item.IsSelected = account.IsDefault;
                  Accounts.Add(item);
                }
                else
                {
                  // Depends on MediaInfo, which is why media_info is loaded before the accounts.
                  bool clip = MediaInfo.IsClip || MediaInfo.ClipAsStill;
                  if (clip && account.MediaType == MediaType.Clips)
                  {
                    item.ID = account.ID;
                    item.PresetName = account.PresetName;
                    item.SiteID = account.SiteID;
                    item.IsSelected = account.IsDefault;
                    Accounts.Add(item);
                  }
                  else if (!clip && account.MediaType == MediaType.Stills)
                  {
                    item.ID = account.ID;
                    item.PresetName = account.PresetName;
                    item.SiteID = account.SiteID;
                    item.IsSelected = account.IsDefault;
                    Accounts.Add(item);
                  }
                }
              }
            }
          }
        }

        res = true;
      }
      catch
      {
        // Rollback restores the values snapshotted above through their setters, so notifications
        // fire again. ClipID and MediaInfo are not included in the snapshot.
        ID = id;
        State = state;
        Accounts = accounts;
        Accounts.CollectionChanged += OnAccountCollectionChanged;
        Title = title;
        Custom = custom;
        Comment = comments;
        CameraName = camera;
        IsQueued = queued;
        res = false;
      }

      return res;
    }

    /// <summary>
    /// Serializes queue item to string
    /// </summary>
    /// <param name="options">serialization options</param>
    /// <returns>serialized XML string</returns>
    public string Serialize(SaveOptions options)
    {
      return Serialize().ToString(options);
    }

    /// <summary>
    /// Serializes queue item to xml element
    /// </summary>
    /// <returns>serialized queue item</returns>
    public XElement Serialize()
    {
      // id, state and queued are always written. The other attributes are written only when they
      // are non-empty, and Reload treats a missing attribute as "keep the current value".
      XElement element = new XElement("queue_item", new XAttribute("id", ID.ToString()));
      // The state is written by enum name, which is the form Reload reads back.
      element.Add(new XAttribute("state", Enum.GetName(typeof(ProcessingState), State)));

      if (!string.IsNullOrEmpty(ClipID))
      { element.Add(new XAttribute("clipid", ClipID)); }

      if (!string.IsNullOrEmpty(Title))
      { element.Add(new XAttribute("title", Title)); }

      if (!string.IsNullOrEmpty(Custom))
      { element.Add(new XAttribute("custom", Custom)); }

      if (!string.IsNullOrEmpty(Comment))
      { element.Add(new XAttribute("comment", Comment)); }

      if (!string.IsNullOrEmpty(CameraName))
      { element.Add(new XAttribute("camera", CameraName)); }

      // Written in lowercase.
      element.Add(new XAttribute("queued", IsQueued.ToString().ToLower()));

      if (MediaInfo != null)
      { element.Add(MediaInfo.Serialize()); }

      if (Accounts.Count > 0)
      {
        XElement accounts = new XElement("accounts");
        foreach (AccountInfo account in Accounts)
        {
          // Null entries are skipped, so the saved list can be shorter than Accounts.
          if (account != null)
          {
            XElement accountElement = new XElement("account"
              , new XAttribute("id", account.ID)
              , new XAttribute("selected", account.IsSelected.ToString())
              );

            accounts.Add(accountElement);
          }
        }

        element.Add(accounts);
      }

      return element;
    }

    /// <summary>
    /// Undo the changes on the title element
    /// </summary>
    public void UndoTitleChanges()
    {
      Title = OriginalTitle;
    }

    /// <summary>
    /// Undo the changes on the comment element
    /// </summary>
    public void UndoCommentChanges()
    {
      Comment = _OldComment;
    }

    /// <summary>
    /// Gets overall progress of publishing process
    /// </summary>
    /// <returns>current overall progres (between 0 and 100</returns>
    public double GetCompleteProgress()
    {
      // Transcoding counts as one step, with equal weight to each account. For example,
      // transcoding at 100 and two accounts at 50 and 0 give 150 / 3 = 50. The count is at least
      // 1, so an empty account list never divides by zero.
      int count = 1 + Accounts.Count;
      double progress = TranscodingProgress;
      foreach (AccountInfo info in Accounts)
      {
        progress += info.Progress;
      }

      return progress / count;
    }

    /// <summary>
    /// Checks for account validation erros and sets queue item state accordingly
    /// </summary>
    public void CheckForAccountErrors()
    {
      // Any single failed account marks the whole item as having an account error.
      var failedAccount = Accounts.Where(account => account.State == ProcessingState.Failed).FirstOrDefault();
      HasAccountError = failedAccount != null;
    }

    public static bool TryLoad(XElement element, out QueueItem item)
    {
      // The item is always created, even when loading fails. It gets a fresh generated ID and
      // keeps its defaults for anything not loaded.
      item = new QueueItem();
      return item.Reload(element);
    }

    /// <summary>
    /// Listens to account collection changes and subcribes/unsuscribesto account changes
    /// </summary>
    /// <param name="sender">event sender</param>
    /// <param name="e">event arguments</param>
    private void OnAccountCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.OldItems != null && e.OldItems.Count > 0)
      {
        foreach (object old in e.OldItems)
        {
          if (old is AccountInfo)
          {
            (old as AccountInfo).PropertyChanged -= OnAccountPropertyChanged;
          }
        }
      }

      // Every current account is detached and then reattached. This keeps accounts that are
      // already subscribed from getting a second handler, and it covers resets, which report no
      // new items.
      foreach (var item in Accounts)
      {
        item.PropertyChanged -= OnAccountPropertyChanged;
        item.PropertyChanged += OnAccountPropertyChanged;
      }
    }

    /// <summary>
    /// Listens to account property changes and raises selection changes
    /// </summary>
    /// <param name="sender">event sender</param>
    /// <param name="e">event arguments</param>
    private void OnAccountPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (SelectionsChanged != null && e.PropertyName == nameof(AccountInfo.IsSelected))
      {
        SelectionsChanged(this, sender as AccountInfo);
      }
    }

    /// <summary>
    /// Triggers an Intialized event
    /// </summary>
    public void TriggerIntialized()
    {
      if (Initialized != null)
      {
        // Raised directly on the dispatcher's thread. From any other thread it is marshalled there
        // synchronously.
        if (Dispatcher.CheckAccess())
        {
          Initialized(this, EventArgs.Empty);
        }
        else
        {
          Dispatcher.Invoke(Initialized, this, null);
        }
      }
    }

    /// <summary>
    /// Triggers a finalize text event
    /// </summary>
    public void TriggerFinalizeInputText()
    {
      // Raised on the calling thread, with null event arguments.
      if (FinalizeInputText != null)
      { FinalizeInputText(this, null); }
    }

    #endregion

  }
}
