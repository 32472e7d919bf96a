using System;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Windows.Threading;
using Components.UI.Shortcuts;

namespace Components.UI.Macros
{
  /// <summary>
  /// Base representation of element.
  /// </summary>
  public abstract class Element : BaseNotifier
  {
    #region Fields
    private String _Name;
    private String _Alias;
    private Double _Playspeed;
    private Boolean _IsDisabled;
    private Boolean _IsFavorite;
    private Boolean _IsLooped;
    private Boolean _IsReadOnly;
    private Boolean _IsAddon;
    private Guid _Identifier;
    private ElementType _Type;
    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the name of the table.
    /// </summary>
    /// <value>The name of the table.</value>
    public virtual String Name
    {
      // Each accessor copies the field under SyncObject so a reader on another thread never sees a
      // half-made update. The notification is raised outside the lock.
      get
      {
        string value = String.Empty;
        lock (SyncObject)
        {
          value = _Name;
        }
        return value;
      }
      set
      {
        // The old value is read through the getter, which takes the lock separately, so the
        // compare-then-notify step is not atomic with the write.
        String oldValue = Name;
        lock (SyncObject)
        {
          _Name = value;
        }
        // The change is reported only when the value differs, unless ForceNotification makes every
        // set notify.
        if (ForceNotification || Name != oldValue)
        {
          NotifyPropertyChanged("Name");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this shortcut is disabled.
    /// </summary>
    /// <value><c>true</c> if this shortcut is disabled; otherwise, <c>false</c>.</value>
    public virtual Boolean IsDisabled
    {
      get
      {
        Boolean value = false;
        lock (SyncObject)
        {
          value = _IsDisabled;
        }
        return value;
      }

      set
      {
        Boolean oldValue = IsDisabled;
        lock (SyncObject)
        {
          _IsDisabled = value;
        }
        if (ForceNotification || IsDisabled != oldValue)
        {
          NotifyPropertyChanged("IsDisabled");
        }
      }
    }

    /// <summary>
    /// The max allowed length for an alias
    /// </summary>
    private const int MAX_ALIAS_CHARS = 10;

    /// <summary>
    /// Gets or sets the alias.
    /// </summary>
    /// <value>The alias.</value>
    public virtual String Alias
    {
      // The stored alias is at most MAX_ALIAS_CHARS characters.
      get
      {
        String value = String.Empty;
        lock (SyncObject)
        {
          value = _Alias;
        }
        return value;
      }

      set
      {
        String oldValue = Alias;
        lock (SyncObject)
        {
          // Longer values are cut rather than refused, so a twelve-character alias is stored as
          // its first ten characters. A null or empty value is stored as given.
          if (!String.IsNullOrEmpty(value) && value.Length > MAX_ALIAS_CHARS)
          {
            _Alias = value.Substring(0, MAX_ALIAS_CHARS);
          }
          else
          {
            _Alias = value;
          }
        }
        // Compared against the stored, possibly cut value, so setting the same long text twice
        // notifies only once.
        if (ForceNotification || Alias != oldValue)
        {
          NotifyPropertyChanged("Alias");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this shortcut is favorite.
    /// </summary>
    /// <value><c>true</c> if this shortcut is favorite; otherwise, <c>false</c>.</value>
    public Boolean IsFavorite
    {
      get
      {
        Boolean value = false;
        lock (SyncObject)
        {
          value = _IsFavorite;
        }
        return value;
      }

      set
      {
        Boolean oldValue = IsFavorite;
        lock (SyncObject)
        {
          _IsFavorite = value;
        }
        if (ForceNotification || IsFavorite != oldValue)
        {
          NotifyPropertyChanged("IsFavorite");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this shortcut is looped.
    /// </summary>
    /// <value><c>true</c> if this shortcut is looped; otherwise, <c>false</c>.</value>
    public Boolean IsLooped
    {
      get
      {
        Boolean value = false;
        lock (SyncObject)
        {
          value = _IsLooped;
        }
        return value;
      }

      set
      {
        Boolean oldValue = IsLooped;
        lock (SyncObject)
        {
          _IsLooped = value;
        }
        if (ForceNotification || IsLooped != oldValue)
        {
          NotifyPropertyChanged("IsLooped");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this shortcut is read only.
    /// </summary>
    /// <value><c>true</c> if this shortcut is read-only; otherwise, <c>false</c>.</value>
    public Boolean IsReadOnly
    {
      get
      {
        Boolean value = false;
        lock (SyncObject)
        {
          value = _IsReadOnly;
        }
        return value;
      }

      set
      {
        Boolean oldValue = IsReadOnly;
        lock (SyncObject)
        {
          _IsReadOnly = value;
        }
        if (ForceNotification || IsReadOnly != oldValue)
        {
          NotifyPropertyChanged("IsReadOnly");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this shortcut is an add-on.
    /// </summary>
    /// <value><c>true</c> if this shortcut is an add-on; otherwise, <c>false</c>.</value>
    public Boolean IsAddOn
    {
      get
      {
        Boolean value = false;
        lock (SyncObject)
        {
          value = _IsAddon;
        }
        return value;
      }

      set
      {
        Boolean oldValue = IsAddOn;
        lock (SyncObject)
        {
          _IsAddon = value;
        }
        if (ForceNotification || IsAddOn != oldValue)
        {
          NotifyPropertyChanged("IsAddOn");
        }
      }
    }

    /// <summary>
    /// Gets or sets the playspeed.
    /// </summary>
    /// <value>The playspeed.</value>
    public Double Playspeed
    {
      get
      {
        // NaN is the "no speed set" value. NaN never equals itself, so setting NaN over NaN still
        // counts as a change and notifies.
        Double value = Double.NaN;
        lock (SyncObject)
        {
          value = _Playspeed;
        }
        return value;
      }

      set
      {
        Double oldValue = Playspeed;
        lock (SyncObject)
        {
          _Playspeed = value;
        }
        if (ForceNotification || Playspeed != oldValue)
        {
          NotifyPropertyChanged("Playspeed");
        }
      }
    }

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    public Guid Identifier
    {
      get
      {
        // The all-zero Guid is only a starting value and is always overwritten under the lock.
        Guid value = new Guid();
        lock (SyncObject)
        {
          value = _Identifier;
        }
        return value;
      }

      // Only this assembly can change the identity; SetIndentifier is the route for derived
      // classes.
      internal set
      {
        Guid oldValue = Identifier;
        lock (SyncObject)
        {
          _Identifier = value;
        }
        if (ForceNotification || Identifier != oldValue)
        {
          NotifyPropertyChanged("Identifier");
        }
      }
    }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    /// <value>The type.</value>
    public ElementType Type
    {
      get
      {
        ElementType value = ElementType.SystemFolder;
        lock (SyncObject)
        {
          value = _Type;
        }
        return value;
      }

      set
      {
        ElementType oldValue = Type;
        lock (SyncObject)
        {
          _Type = value;
        }
        if (ForceNotification || Type != oldValue)
        {
          NotifyPropertyChanged("Type");
        }
      }
    }

    /// <summary>
    /// Gets the commands.
    /// </summary>
    /// <value>The commands.</value>
    public ObservableCollection<ShortcutEntry> Commands { get; private set; }

    /// <summary>
    /// Gets the dispatcher.
    /// </summary>
    /// <value>The dispatcher.</value>
    public Dispatcher Dispatcher { get { return _Dispatcher; }}
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="Element" /> class.
    /// </summary>
    /// <param name="identifier">The identifier.</param>
    protected Element(Guid identifier)
    {
      // The setters run here, so each one can notify during construction. Alias and Type keep
      // their default values and are not set.
      Name = String.Empty;
      IsDisabled = false;
      IsFavorite = false;
      IsLooped = false;
      IsReadOnly = false;
      // A new element starts with no speed rather than a speed of zero.
      Playspeed = Double.NaN;
      Identifier = identifier;
      Commands = new ObservableCollection<ShortcutEntry>();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Sets the indentifier.
    /// </summary>
    /// <param name="identifier">The identifier.</param>
    protected virtual void SetIndentifier(Guid identifier)
    {
      Identifier = identifier;
    }
    #endregion
  }
}
