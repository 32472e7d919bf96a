using Components.UI.Services.Interfaces.Services;

namespace Modules.UI.OutputConfig
{
    /// <summary>
    /// One recorder slot of the output panel's record list (OutputConfigPanel.RecordItemsControl_Initialized):
    /// its number and the record service's output recorder in it (null where the slot has none).
    /// </summary>
    public class RecordItem
    {
        public RecordItem(int index, IRecordRow recorder)
        {
            Index = index;
            Recorder = recorder;
        }

        public int Index { get; }

        public IRecordRow Recorder { get; }
    }

    /// <summary>
    /// The output panel's grab item (OutputConfigPanel.GrabItemsControl_Initialized): its number and
    /// the grab service's output grab sources.
    /// </summary>
    public class GrabImageItem
    {
        public GrabImageItem(int index, System.Collections.IList grabSources)
        {
            Index = index;
            GrabSources = grabSources;
        }

        public int Index { get; }

        public System.Collections.IList GrabSources { get; }
    }
}
