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
    /// Dispatcher of the thread that created the instance, else of the calling thread. Looked up
    /// only when asked for, so notifications never need one.
    /// </summary>
    public Dispatcher Dispatcher
    {
      get { return Dispatcher.FromThread(_Owner) ?? Dispatcher.CurrentDispatcher; }
    }

    protected void NotifyPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
