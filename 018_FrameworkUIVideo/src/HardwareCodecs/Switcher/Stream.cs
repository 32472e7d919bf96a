/*
 * View model for one encoder stream: its H264 codec settings, the output number to use, a
 * destination string, and a nested status carrying the codec status, each behind an
 * equality-guarded setter.
 */
using Framework.UI.Admin;
using Components.UI.Shortcuts;
using Framework.UI.Video.HardwareCodecs.StreamOut;
using static FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types;
using OutputType =  FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type;

namespace Framework.UI.Video.HardwareCodecs.Switcher
{
  public class Stream : ViewModel<OutputType.Builder>
  {
    public Stream(RootViewModel owner, ViewModel parent)
      : base(owner, parent)
    {
    }
    
    #region Properties

    #region Bindable

    /// <summary>
    /// Constructing an H264 instance registers it with the LUT source service, so each stream's
    /// codec settings are registered as a LUT source.
    /// </summary>
    private H264 _CodecSettings;
    [VmBinding]
    public H264 CodecSettings
    {
      get => _CodecSettings;
      set
      {
        if (value == _CodecSettings) return;
        _CodecSettings = value;
        NotifyPropertyChanged("CodecSettings");
      }
    }

    private int _OutputToUse;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
    public int OutputToUse
    {
      get => _OutputToUse;
      set
      {
        if (value == _OutputToUse) return;
        _OutputToUse = value;
        NotifyPropertyChanged("OutputToUse");
      }
    }

    private string _Fc3Destination;
    [VmBinding]
    public string Fc3Destination
    {
      get => _Fc3Destination;
      set
      {
        if (value == _Fc3Destination) return;
        _Fc3Destination = value;
        NotifyPropertyChanged("Fc3Destination");
      }
    }

    private StatusType _Status;
    [VmBinding]
    [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
    public StatusType Status
    {
      get => _Status;
      set
      {
        if (value == _Status) return;
        _Status = value;
        NotifyPropertyChanged("Status");
      }
    }

    /// <summary>
    /// Same shape as the record muxer status, but tied to the stream status type and holding only
    /// CodecStatus.
    /// </summary>
    public class StatusType : ViewModel<OutputType.Types.status_type.Builder>
    {
      public StatusType(RootViewModel owner, ViewModel parent)
        : base(owner, parent)
      {
      }

      private OutputType.Types.status_type.Types.e_codec_status _CodecStatus;
      [VmBinding]
      public OutputType.Types.status_type.Types.e_codec_status CodecStatus
      {
        get => _CodecStatus;
        set
        {
          if (_CodecStatus == value) return;
          _CodecStatus = value;
          NotifyPropertyChanged("CodecStatus");
        }
      }
    }
    #endregion
    #endregion
  }
}
