/*
 * Bindable view-model classes for external inputs and outputs. The base Input class holds a name,
 * manufacturer, availability flag, format number and a list of format names, and four subclasses
 * add video, audio, tally, alpha and destination fields. Every setter returns early on an equal
 * value; otherwise it stores the value and calls NotifyPropertyChanged with the property's name,
 * and a few then raise their own change event. The two events with custom accessors ignore
 * duplicate subscriptions. AudioInput and AudioOutput latch their Windows device values so that
 * only the first effective write is kept.
 */
using System;
using System.Linq;
using Framework.UI.Admin;
using Components.UI.Shortcuts;
using Framework.UI.Commands;

namespace Framework.UI.Video.External
{
  /// <summary>
  /// Base of every class in this file, so outputs inherit the same Name, Manufacturer, Available,
  /// FormatNo and FormatNamesList fields as inputs.
  /// </summary>
  public class Input : ViewModel
  {
    
    /// <summary>
    /// Explicit backing delegate for FormatNoChanged, which the FormatNo setter invokes directly.
    /// </summary>
    private EventHandler _FormatNoChanged;

    public Input(RootViewModel owner, ViewModel parent)
      : base(owner, parent)
    {
    }

    public override void Init()
    {
      base.Init();
    }

    public event EventHandler FormatNoChanged
    {
      add
      {
        // A handler already in the invocation list is not added again. Subscribing the same method
        // on the same target twice still gives one call per change, because delegate equality
        // compares target and method.
        if (_FormatNoChanged == null || !_FormatNoChanged.GetInvocationList().Contains(value))
          _FormatNoChanged += value;
      }
      remove { _FormatNoChanged -= value; }
    }

    #region Properties

    #region Bindable

    [VmBinding]
    public ThreadSafeObservableCollection<string> FormatNamesList { get; set; } = new ThreadSafeObservableCollection<string>();

    public event EventHandler NameChanged;

    private string _Name;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
    public string Name
    {
      get => _Name;
      set
      {
        // Assigning an equal string (ordinal comparison) raises neither the property notification
        // nor NameChanged, so handlers never see no-op updates.
        if (_Name == value) return;
        _Name = value;
        NotifyPropertyChanged("Name");
        // NameChanged fires after NotifyPropertyChanged, so its handlers already read the new
        // value.
        NameChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public event EventHandler ManufacturerChanged;

    private string _Manufacturer;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
    public string Manufacturer
    {
      get => _Manufacturer;
      set
      {
        if (_Manufacturer == value) return;
        _Manufacturer = value;
        NotifyPropertyChanged("Manufacturer");
        ManufacturerChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    private bool _Available;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
    public bool Available
    {
      get => _Available;
      set
      {
        if (_Available == value) return;
        _Available = value;
        NotifyPropertyChanged("Available");
      }
    }

    private int _FormatNo;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0)]
    public int FormatNo
    {
      get => _FormatNo;
      set
      {
        if (_FormatNo == value) return;
        _FormatNo = value;
        NotifyPropertyChanged("FormatNo");
        // Invokes the private delegate behind FormatNoChanged only on a real change. For example,
        // going from 0 to 3 fires it, but assigning 3 again does not.
        _FormatNoChanged?.Invoke(this, EventArgs.Empty);
      }
    }
    #endregion
    #endregion
  }

  /// <summary>
  /// Adds tally flags, an alpha index with a duplicate-filtering AlphaIndexChanged event, and
  /// destination, switcher-row and alpha-name lists to the base input.
  /// </summary>
  public class VideoInput : Input
  {
    
    private EventHandler _AlphaIndexChanged;   

    public VideoInput(RootViewModel owner, ViewModel parent)
      : base(owner, parent)
    {
    }

    public override void Init()
    {
      base.Init();
    }

    public event EventHandler AlphaIndexChanged
    {
      add
      {
        if (_AlphaIndexChanged == null || !_AlphaIndexChanged.GetInvocationList().Contains(value))
          _AlphaIndexChanged += value;
      }
      remove { _AlphaIndexChanged -= value; }
    }

    #region Properties

    #region Bindable

    [VmBinding]
    public ThreadSafeObservableCollection<string> Fc3DestinationList { get; set; } = new ThreadSafeObservableCollection<string>();

    private bool _TallyProgram;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
    public bool TallyProgram
    {
      get => _TallyProgram;
      set
      {
        if (_TallyProgram == value) return;
        _TallyProgram = value;
        NotifyPropertyChanged("TallyProgram");
      }
    }

    private bool _TallyPreview;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
    public bool TallyPreview
    {
      get => _TallyPreview;
      set
      {
        if (_TallyPreview == value) return;
        _TallyPreview = value;
        NotifyPropertyChanged("TallyPreview");
      }
    }
    private int _AlphaIndex;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0)]
    public int AlphaIndex
    {
      get => _AlphaIndex;
      set
      {
        if (_AlphaIndex == value) return;
        _AlphaIndex = value;
        NotifyPropertyChanged("AlphaIndex");
        _AlphaIndexChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -1)]
    public ThreadSafeObservableCollection<int> SwitcherRowsList { get; set; } = new ThreadSafeObservableCollection<int>();

    [VmBinding]
    public ThreadSafeObservableCollection<string> AlphaInputNamesList { get; set; } = new ThreadSafeObservableCollection<string>();

    #endregion
    #endregion
  }

  /// <summary>
  /// Audio input with an overall gain, separate left and right gains, a command that resets the
  /// per-channel gains, and two Windows device values that accept only one change.
  /// </summary>
  public class AudioInput : Input
  {
    public AudioInput(RootViewModel owner, ViewModel parent)
      : base(owner, parent)
    {
    }

    public override void Init()
    {
      base.Init();
    }

    #region Properties

    #region Bindable
    [VmBinding]
    public ThreadSafeObservableCollection<string> Fc3DestinationList { get; set; } = new ThreadSafeObservableCollection<string>();

    private float _AudioGainDb;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
    public float AudioGainDb
    {
      get => _AudioGainDb;
      set
      {
        if (_AudioGainDb == value) return;
        _AudioGainDb = value;
        NotifyPropertyChanged("AudioGainDb");
      }
    }

    private float _AudioGainDbLeft;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
    public float AudioGainDbLeft
    {
      get => _AudioGainDbLeft;
      set
      {
        if (_AudioGainDbLeft == value) return;
        _AudioGainDbLeft = value;
        NotifyPropertyChanged("AudioGainDbLeft");
      }
    }

    private float _AudioGainDbRight;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
    public float AudioGainDbRight
    {
      get => _AudioGainDbRight;
      set
      {
        if (_AudioGainDbRight == value) return;
        _AudioGainDbRight = value;
        NotifyPropertyChanged("AudioGainDbRight");
      }
    }

    /// <summary>
    /// Expression-bodied, so each read creates a new DelegateCommand wrapping RestoreGainDefaults;
    /// nothing is cached between reads.
    /// </summary>
    public System.Windows.Input.ICommand RestoreGainDefaultsCommand => new DelegateCommand(
      RestoreGainDefaults);

    public void RestoreGainDefaults()
    {
      // Resets only the left and right gains through the base RestoreDefault, which receives the
      // property names as strings, so these literals must match the property names. AudioGainDb is
      // not reset.
      RestoreDefault("AudioGainDbLeft", false);
      RestoreDefault("AudioGainDbRight", false);
    }

    private int _WindowsDeviceLevel = -1;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -1)]
    public int WindowsDeviceLevel
    {
      get => _WindowsDeviceLevel;
      set
      {
        // Write-once latch: after one change is accepted, every later assignment is ignored.
        // Because the latch is checked before the equality test, assigning -1 while the value is
        // still -1 does not latch. For example, -1 then 50 stores 50 and latches, and a later 70
        // is dropped.
        if (_HasSetWindowsDeviceLevel) return;
        if (_WindowsDeviceLevel == value) return;
        _WindowsDeviceLevel = value;
        _HasSetWindowsDeviceLevel = true;
        NotifyPropertyChanged("WindowsDeviceLevel");
      }
    }

    private int _WindowsDeviceMicGain = -1;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -1)]
    public int WindowsDeviceMicGain
    {
      get => _WindowsDeviceMicGain;
      set
      {
        // Same latch as WindowsDeviceLevel, but with its own flag, so the two values latch
        // independently.
        if (_HasSetWindowsDeviceMicGain) return;
        if (_WindowsDeviceMicGain == value) return;
        _WindowsDeviceMicGain = value;
        _HasSetWindowsDeviceMicGain = true;
        NotifyPropertyChanged("WindowsDeviceMicGain");
      }
    }

    /// <summary>
    /// Neither flag is cleared in this class, so each property accepts at most one change per
    /// instance.
    /// </summary>
    private bool _HasSetWindowsDeviceLevel = false;
    private bool _HasSetWindowsDeviceMicGain = false;
    private double? _ClippingLevelOverride;
    /// <summary>
    /// Has no VmBinding attribute, no equality check and no change notification, so a bound view is
    /// not told when it changes.
    /// </summary>
    public double? ClippingLevelOverride
    {
      get => _ClippingLevelOverride;
      set
      {
        _ClippingLevelOverride = value;
      }
    }
    #endregion
    #endregion
  }

  public class VideoOutput : Input
  {
    public VideoOutput(RootViewModel owner, ViewModel parent)
      : base(owner, parent)
    {
    }

    public override void Init()
    {
      base.Init();
    }

    #region Properties

    #region Bindable

    private string _Fc3Destination;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
    public string Fc3Destination
    {
      get => _Fc3Destination;
      set
      {
        if (_Fc3Destination == value) return;
        _Fc3Destination = value;
        NotifyPropertyChanged("Fc3Destination");
      }
    }

    private bool _Clocked;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
    public bool Clocked
    {
      get => _Clocked;
      set
      {
        if (_Clocked == value) return;
        _Clocked = value;
        NotifyPropertyChanged("Clocked");
      }
    }

    #endregion
    #endregion
  }

  /// <summary>
  /// Audio output with a destination, a single gain, a clocked flag, the same write-once
  /// WindowsDeviceLevel and the same unnotified ClippingLevelOverride as AudioInput. It has no
  /// per-channel gains and no mic gain.
  /// </summary>
  public class AudioOutput : Input
  {
    public AudioOutput(RootViewModel owner, ViewModel parent)
      : base(owner, parent)
    {
    }

    public override void Init()
    {
      base.Init();
    }

    #region Properties

    #region Bindable

    private string _Fc3Destination;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
    public string Fc3Destination
    {
      get => _Fc3Destination;
      set
      {
        if (_Fc3Destination == value) return;
        _Fc3Destination = value;
        NotifyPropertyChanged("Fc3Destination");
      }
    }

    private float _AudioGainDb;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
    public float AudioGainDb
    {
      get => _AudioGainDb;
      set
      {
        if (_AudioGainDb == value) return;
        _AudioGainDb = value;
        NotifyPropertyChanged("AudioGainDb");
      }
    }

    private bool _Clocked;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
    public bool Clocked
    {
      get => _Clocked;
      set
      {
        if (_Clocked == value) return;
        _Clocked = value;
        NotifyPropertyChanged("Clocked");
      }
    }

    private bool _HasSetWindowsDeviceLevel = false;
    private double? _ClippingLevelOverride;
    int _WindowsDeviceLevel = -1;
    [VmBinding] [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -1)]
    public int WindowsDeviceLevel
    {
      get { return _WindowsDeviceLevel; }
      set
      {
        if (_HasSetWindowsDeviceLevel)                  return;
        if (_WindowsDeviceLevel == value) return;
        _WindowsDeviceLevel = value;
        _HasSetWindowsDeviceLevel = true;
        NotifyPropertyChanged("WindowsDeviceLevel");
      }
    }

    public double? ClippingLevelOverride
    {
      get => _ClippingLevelOverride;
      set
      {
        _ClippingLevelOverride = value;
      }
    }

    #endregion
    #endregion
  }
}
