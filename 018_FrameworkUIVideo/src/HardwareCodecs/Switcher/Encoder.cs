/*
 * Root view model for switcher encoder settings, keyed by "Switcher.codec_settings" and holding
 * the bound list of streams.
 */
using System.Collections.ObjectModel;
using static FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types;
using Settings = FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings;

namespace Framework.UI.Video.HardwareCodecs.Switcher
{
  public class Encoder : RootViewModel<Settings.Builder>
  {
    public Encoder()
      : base("Switcher.codec_settings")
    {
    }

    #region Properties

    #region Bindable
    private ObservableCollection<Stream> _Streams;
    /// <summary>
    /// Bound as "StreamsList". It has no initializer, so it stays null until assigned, and the
    /// setter swaps the whole collection.
    /// </summary>
    [VmBinding("StreamsList")]
    public ObservableCollection<Stream> Streams
    {
      get => _Streams;
      set
      {
        if (value == _Streams) return;
        _Streams = value;
        NotifyPropertyChanged("Streams");
      }
    }

    #endregion
    #endregion
  }
}
