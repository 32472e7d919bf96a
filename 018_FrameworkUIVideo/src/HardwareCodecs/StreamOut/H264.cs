/*
 * View model for H.264 stream-out settings: resolution, frame rate, aspect ratio, scan type,
 * keyframe rate, codec profile, bitrates and a LUT selection, each behind an equality-guarded
 * setter that notifies by property name. The constructor registers the instance as a LUT source
 * with ILutSourceService when that service resolves. Two nested view models hold the frame-rate
 * fraction and the LUT's id, name and file path. The Lut property exposes StreamLut through a
 * lazily built wrapper, which the StreamLut setter discards.
 */
using System.ComponentModel;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using static FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types;
using Components.UI.Services.Interfaces.Services.InputService;
using Components.UI.Services.Interfaces.Services;
using Framework.UI.Video.Lut;

namespace Framework.UI.Video.HardwareCodecs.StreamOut
{
  public class H264 : ViewModel<FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Builder>, ILutSource
  {
    public H264(RootViewModel owner, ViewModel parent)
      : base(owner, parent)
    {
      // Registering in the constructor makes every instance known to the service from creation. If
      // no service resolves, the null-conditional call skips registration.
      var service = ServiceResolver.ResolveService<ILutSourceService>();
      service?.RegisterLutSource(this);
    }

    #region Properties

    #region Bindable

    private int _xres;
    /// <summary>
    /// Bound as "Xres" but notified as "XRes"; YRes and AverageBitrate split their names the same
    /// way.
    /// </summary>
    [VmBinding("Xres")]
    public int XRes
    {
      get => _xres;
      set
      {
        if (_xres == value) return;
        _xres = value;
        NotifyPropertyChanged("XRes");
      }
    }

    private int _yres;
    [VmBinding("Yres")]
    public int YRes
    {
      get => _yres;
      set
      {
        if (_yres == value) return;
        _yres = value;
        NotifyPropertyChanged("YRes");
      }
    }

    private FrameRateType _framerate;
    [VmBinding]
    public FrameRateType Framerate
    {
      get => _framerate;
      set
      {
        if (_framerate == value) return;
        _framerate = value;
        NotifyPropertyChanged("Framerate");
      }
    }

    private float _aspectRation;
    [VmBinding]
    public float AspectRatio
    {
      get => _aspectRation;
      set
      {
        if (_aspectRation == value) return;
        _aspectRation = value;
        NotifyPropertyChanged("AspectRatio");
      }
    }

    private bool _progressive;
    [VmBinding]
    public bool Progressive
    {
      get => _progressive;
      set
      {
        if (_progressive == value) return;
        _progressive = value;
        NotifyPropertyChanged("Progressive");
      }
    }

    private int _keyframeRate;
    [VmBinding]
    public int KeyframeRate
    {
      get => _keyframeRate;
      set
      {
        if (_keyframeRate == value) return;
        _keyframeRate = value;
        NotifyPropertyChanged("KeyframeRate");
      }
    }

    private settings.Types.e_codec_profile _codecProfile;
    
    [VmBinding]
    public settings.Types.e_codec_profile CodecProfile
    {
      get => _codecProfile;
      set
      {
        if (_codecProfile == value) return;
        _codecProfile = value;
        NotifyPropertyChanged("CodecProfile");
      }
    }

    private int _avgBitrate;
    [VmBinding("AvgBitrate")]
    public int AverageBitrate
    {
      get => _avgBitrate;
      set
      {
        if (_avgBitrate == value) return;
        _avgBitrate = value;
        NotifyPropertyChanged("AverageBitrate");
      }
    }

    private int _maxBitrate;
    [VmBinding]
    public int MaxBitrate
    {
      get => _maxBitrate;
      set
      {
        if (_maxBitrate == value) return;
        _maxBitrate = value;
        NotifyPropertyChanged("MaxBitrate");
      }
    }

    /// <summary>
    /// Frame rate held as numerator N and denominator D, both starting at 0.
    /// </summary>
    public class FrameRateType : ViewModel<FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type.Builder>
    {
      public FrameRateType(RootViewModel owner, ViewModel parent)
        : base(owner, parent)
      {
      }

      private int m_n = 0;
      [VmBinding]
      public int N
      {
        get => m_n;
        set
        {
          if (m_n == value) return;
          m_n = value;
          NotifyPropertyChanged("N");
        }
      }

      private int m_d = 0;
      [VmBinding]
      public int D
      {
        get => m_d;
        set
        {
          if (m_d == value) return;
          m_d = value;
          NotifyPropertyChanged("D");
        }
      }

      /// <summary>
      /// Divides N by D in float arithmetic; for example, N 30000 and D 1001 give about 29.97. When
      /// N is 0, as it is initially, it falls back to the configured switcher frame rate. With N
      /// nonzero and D 0, the float division gives infinity instead of throwing.
      /// </summary>
      public float Value => N != 0 ? (float) N / (float) D : (float) Components.UI.Config.SwitcherProperties.Framerate;
    }

    private StreamOutLutType _StreamLut;
    [VmBinding("Lut")]
    public StreamOutLutType StreamLut
    {
      get => _StreamLut;
      set
      {
        if (value == _StreamLut) return;
        _StreamLut = value;
        // Dropping the cached wrapper makes the next read of Lut build a new one from the new
        // StreamLut. Raising "Lut" as well as "StreamLut" tells views bound to either name to
        // re-read.
        _LutWrapper = null;
        NotifyPropertyChanged("Lut");
        NotifyPropertyChanged("StreamLut");
      }
    }

    /// <summary>
    /// Wrapper is created on first read and then kept; it is built from whatever StreamLut
    /// holds at that moment and is rebuilt on the next read after StreamLut is replaced.
    /// </summary>
    private LutWrapper _LutWrapper;
    public ILut Lut
    {
      get
      {
        if (_LutWrapper != null)
          return _LutWrapper;

        _LutWrapper = new LutWrapper(StreamLut);
        return _LutWrapper;
      }
    }

    public class StreamOutLutType : ViewModel<FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type.Builder>
    {
      public StreamOutLutType(RootViewModel owner, ViewModel parent)
        : base(owner, parent)
      {
      }

      private string _Id;
      /// <summary>
      /// Bound as "Id" although the property is named IdStr, with a fixed custom default string.
      /// FilePath, below, defaults to the literal "None" rather than an empty string.
      /// </summary>
      [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "00000000-0000-0000-0000-000000000001")]
      [VmBinding("Id")]
      public string IdStr
      {
        get => _Id;
        set
        {
          if (value == _Id) return;
          _Id = value;
          NotifyPropertyChanged("IdStr");
        }
      }

      private string _Name;
      [VmBinding]
      [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
      public string Name
      {
        get => _Name;
        set
        {
          if (value == _Name) return;
          _Name = value;
          NotifyPropertyChanged("Name");
        }
      }

      private string _FilePath;
      [VmBinding]
      [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "None")]
      public string FilePath
      {
        get => _FilePath;
        set
        {
          if (value == _FilePath) return;
          _FilePath = value;
          NotifyPropertyChanged("FilePath");
        }
      }


    }

    #endregion
    #endregion
  }
}
