/*
 * View model for one recording output: H264 video settings, audio codec settings, audio level and
 * AGC settings, indices bound as switcher and audio mixer output numbers, and a list of muxers.
 * Each muxer pairs muxer settings with a filename and a nested status that holds frames written,
 * codec state, and error and message text. Nested view models reach their RecordOutput by casting
 * the base class's _parent. Every setter skips equal values before notifying under the property's
 * own name.
 */
using Framework.UI.Admin;
using Components.UI.Shortcuts;
using Framework.UI.Video.HardwareCodecs.StreamOut;
using static FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types;
using OutputType = FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type;
using MuxerType = FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type;

namespace Framework.UI.Video.HardwareCodecs.Switcher
{
  public class RecordOutput : ViewModel<OutputType.Builder>
  {
    public RecordOutput(RootViewModel owner, ViewModel parent)
      : base(owner, parent)
    {
    }
    
    #region Properties

    #region Bindable
    /// <summary>
    /// Constructing an H264 instance registers it with the LUT source service, so these recording
    /// settings also act as a LUT source.
    /// </summary>
    private H264 _h264;
    [VmBinding]
    public H264 VideoCodecSettings
    {
      get => _h264;
      set
      {
        if (_h264 == value) return;
        _h264 = value;
        NotifyPropertyChanged("VideoCodecSettings");
      }
    }

    private ACC _acc;
    [VmBinding]
    public ACC AudioCodecSettings
    {
      get => _acc;
      set
      {
        if (_acc == value) return;
        _acc = value;
        NotifyPropertyChanged("AudioCodecSettings");
      }
    }

    private AudioSettingsType _audioSettings;
    [VmBinding]
    public AudioSettingsType AudioSettings
    {
      get => _audioSettings;
      set
      {
        if (_audioSettings == value) return;
        _audioSettings = value;
        NotifyPropertyChanged("AudioSettings");
      }
    }

    /// <summary>
    /// List of muxers on this output.
    /// </summary>
    [VmBinding("MuxersList")]
    public ThreadSafeObservableCollection<Muxer> Muxers { get; set; } = new ThreadSafeObservableCollection<Muxer>();

    private int _videoOutput;
    /// <summary>
    /// Bound as "SwitcherOutputNo", and AudioOutputIndex as "AudioMixerOutputNo", while
    /// notifications use the C# property names.
    /// </summary>
    [VmBinding("SwitcherOutputNo")]
    public int VideoOutputIndex
    {
      get => _videoOutput;
      set
      {
        if (_videoOutput == value) return;
        _videoOutput = value;
        NotifyPropertyChanged("VideoOutputIndex");
      }
    }

    private int _audioOuput;
    [VmBinding("AudioMixerOutputNo")]
    public int AudioOutputIndex
    {
      get => _audioOuput;
      set
      {
        if (_audioOuput == value) return;
        _audioOuput = value;
        NotifyPropertyChanged("AudioOutputIndex");
      }
    }

    /// <summary>
    /// Audio settings for this output: a level in dB and an AGC switch.
    /// </summary>
    public class AudioSettingsType : ViewModel<OutputType.Types.audio_settings_type.Builder>
    {
      public AudioSettingsType(RootViewModel owner, ViewModel parent)
        : base(owner, parent)
      {
      }

      /// <summary>
      /// Uses an as-cast, so it returns null when the parent is not a RecordOutput.
      /// </summary>
      public RecordOutput Recorder
      {
        get => _parent as RecordOutput;
      }

      private float _level;
      /// <summary>
      /// The bound names are LevelDb and AgcEnabled, while NotifyPropertyChanged receives LevelDB
      /// and AGC.
      /// </summary>
      [VmBinding("LevelDb")]
      public float LevelDB
      {
        get => _level;
        set
        {
          if (_level == value) return;
          _level = value;
          NotifyPropertyChanged("LevelDB");
        }
      }

      private bool _agc;
      [VmBinding("AgcEnabled")]
      public bool AGC
      {
        get => _agc;
        set
        {
          if (_agc == value) return;
          _agc = value;
          NotifyPropertyChanged("AGC");
        }
      }
    }

    public class Muxer : ViewModel<MuxerType.Builder>
    {
      public Muxer(RootViewModel owner, ViewModel parent)
        : base(owner, parent)
      {
      }

      /// <summary>
      /// Same as-cast as AudioSettingsType.Recorder: null when the parent is some other view model.
      /// </summary>
      public RecordOutput RecordOutput
      {
        get => _parent as RecordOutput;
      }

      /// <summary>
      /// The qualified HardwareCodecs.Muxer is needed because inside this nested class an
      /// unqualified Muxer names the nested class itself.
      /// </summary>
      private HardwareCodecs.Muxer _muxerSettings;
      [VmBinding]
      public HardwareCodecs.Muxer MuxerSettings
      {
        get => _muxerSettings;
        set
        {
          if (_muxerSettings == value) return;
          _muxerSettings = value;
          NotifyPropertyChanged("MuxerSettings");
        }
      }

      private string _filename;
      [VmBinding]
      public string Filename
      {
        get => _filename;
        set
        {
          if (_filename == value) return;
          _filename = value;
          NotifyPropertyChanged("Filename");
        }
      }

      private StatusType _status;
      [VmBinding]
      public StatusType Status
      {
        get => _status;
        set
        {
          if (_status == value) return;
          _status = value;
          NotifyPropertyChanged("Status");
        }
      }

      /// <summary>
      /// Status of one muxer. NumFrames is bound as "NoFramesWritten" and State as "CodecStatus";
      /// NumFrames is a long, so counts beyond the int range still fit.
      /// </summary>
      public class StatusType : ViewModel<MuxerType.Types.status_type.Builder>
      {
        public StatusType(RootViewModel owner, ViewModel parent)
          : base(owner, parent)
        {
        }

        private long _numFrames;
        [VmBinding("NoFramesWritten")]
        public long NumFrames
        {
          get => _numFrames;
          set
          {
            if (_numFrames == value) return;
            _numFrames = value;
            NotifyPropertyChanged("NumFrames");
          }
        }

        private MuxerType.Types.status_type.Types.e_codec_status _state;
        [VmBinding("CodecStatus")]
        public MuxerType.Types.status_type.Types.e_codec_status State
        {
          get => _state;
          set
          {
            if (_state == value) return;
            _state = value;
            NotifyPropertyChanged("State");
          }
        }

        private string _codecError;
        [VmBinding]
        public string CodecError
        {
          get => _codecError;
          set
          {
            if (_codecError == value) return;
            _codecError = value;
            NotifyPropertyChanged("CodecError");
          }
        }

        private string _codecMessage;
        [VmBinding]
        public string CodecMessage
        {
          get => _codecMessage;
          set
          {
            if (_codecMessage == value) return;
            _codecMessage = value;
            NotifyPropertyChanged("CodecMessage");
          }
        }
      }
    }
    #endregion
    #endregion

  }
}
