// Replacement for Framework.Publishing's BaseNotifier, written from its callers.
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;

namespace Framework.Publishing
{
  /// <summary>
  /// Base of the publishing descriptors: a lock object for their fields and property change
  /// notification, raised on the thread that changes the value.
  /// </summary>
  public abstract class BaseNotifier : INotifyPropertyChanged
  {
    private readonly Thread _Owner = Thread.CurrentThread;

    protected readonly object SyncContext = new object();

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises a change notification from a setter even when the value stays the same.
    /// </summary>
    public bool ForceNotifications { get; set; }

    /// <summary>
    /// Set by a view that lets go of the instance, so that RemoveNotificationHandlers drops every
    /// PropertyChanged handler.
    /// </summary>
    public bool RemoveHandlers { get; set; }

    /// <summary>
    /// Dispatcher of the thread that created the instance, else of the calling thread. Looked up
    /// only when asked for, so notifications never need one.
    /// </summary>
    public Dispatcher Dispatcher
    {
      get { return Dispatcher.FromThread(_Owner) ?? Dispatcher.CurrentDispatcher; }
    }

    public void RemoveNotificationHandlers()
    {
      if (RemoveHandlers)
      { PropertyChanged = null; }
    }

    protected void NotifyPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Reads a backing field under SyncContext.
    /// </summary>
    protected T Get<T>(ref T field)
    {
      lock (SyncContext)
      { return field; }
    }

    /// <summary>
    /// Stores a backing field under SyncContext, then notifies outside the lock when the value
    /// changed (or always, with ForceNotifications).
    /// </summary>
    protected void Set<T>(ref T field, T value, string propertyName)
    {
      bool changed;
      lock (SyncContext)
      {
        changed = !Equals(field, value);
        field = value;
      }

      if (ForceNotifications || changed)
      { NotifyPropertyChanged(propertyName); }
    }
  }
}
