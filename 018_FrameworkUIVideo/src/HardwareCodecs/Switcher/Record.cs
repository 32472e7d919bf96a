/*
 * Root view model for switcher record settings, keyed by "Switcher.record.settings"; its only
 * content is the bound list of record outputs.
 */
using Framework.UI.Admin;
using Components.UI.Shortcuts;
using static FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types;
using Settings = FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings;
using OutputType = FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type;
using MuxerType = FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type;

namespace Framework.UI.Video.HardwareCodecs.Switcher
{
  public class Record : RootViewModel<Settings.Builder>
  {
    /// <summary>
    /// Bound as "OutputsList" and created empty at construction, so it is not null unless
    /// reassigned.
    /// </summary>
    [VmBinding("OutputsList")]
    public ThreadSafeObservableCollection<RecordOutput> Outputs { get; set; } = new ThreadSafeObservableCollection<RecordOutput>();

    public Record()
      : base("Switcher.record.settings")
    {
    }  


  }
}
