// Replacement for Framework.Publishing's AccountInfo, written from its callers.
using System;

namespace Framework.Publishing
{
  /// <summary>
  /// One account of a queue item: whether it is selected, and its upload's progress and state.
  /// </summary>
  public class AccountInfo : BaseNotifier
  {
    private bool _IsSelected = false;
    private bool _HasError = false;
    private double _Progress = 0;
    private ProcessingState _State = ProcessingState.Waiting;

    public Guid ID { get; set; }

    public string PresetName { get; set; }

    public Guid SiteID { get; set; }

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

    public bool HasError
    {
      get { return _HasError; }
      set
      {
        if (ForceNotifications || _HasError != value)
        {
          _HasError = value;
          NotifyPropertyChanged(nameof(HasError));
        }
      }
    }

    /// <summary>
    /// Upload progress, between 0 and 100.
    /// </summary>
    public double Progress
    {
      get { return _Progress; }
      set
      {
        if (ForceNotifications || _Progress != value)
        {
          _Progress = value;
          NotifyPropertyChanged(nameof(Progress));
        }
      }
    }

    public ProcessingState State
    {
      get { return _State; }
      set
      {
        if (ForceNotifications || _State != value)
        {
          _State = value;
          NotifyPropertyChanged(nameof(State));
        }
      }
    }
  }
}
