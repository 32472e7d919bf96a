using System;

namespace Framework.Publishing.Descriptors
{
  /// <summary>
  /// One account of a queue item: whether it is selected, and its upload's progress and state.
  /// </summary>
  public class AccountInfo : BaseNotifier
  {
    private bool _IsSelected = false;

    public Guid ID { get; set; }

    public string PresetName { get; set; }

    public Guid SiteID { get; set; }

    /// <summary>
    /// The site the account publishes to, when the caller knows it.
    /// </summary>
    public Site Site { get; set; }

    /// <summary>
    /// A read-only entry (the local export that stands in when no account fits) cannot be
    /// deselected.
    /// </summary>
    public bool IsReadOnly { get; set; }

    /// <summary>
    /// Notifies its change, which the queue item passes on as SelectionsChanged.
    /// </summary>
    public bool IsSelected
    {
      get { return _IsSelected; }
      set
      {
        if (ForceNotifications || _IsSelected != value)
        {
          _IsSelected = value;
          NotifyPropertyChanged(nameof(IsSelected));
        }
      }
    }

    public bool HasError { get; set; }

    /// <summary>
    /// Upload progress, between 0 and 100.
    /// </summary>
    public double Progress { get; set; }

    public ProcessingState State { get; set; } = ProcessingState.Waiting;
  }
}
