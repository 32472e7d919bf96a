/*
 * Root view model for network input record feedback, holding one RecordFeedback per recorder in a
 * thread-safe collection bound as "RecordersList".
 */
namespace Framework.UI.Video.Network.Input
{
    public class Record : RootViewModel<FrameWork.Data.Network.Input.Record.feedback.Builder>
    {
        #region - Public Members

        [VmBinding("RecordersList")]
        public ThreadSafeObservableCollection<RecordFeedback> Recorders { get; set; } = new ThreadSafeObservableCollection<RecordFeedback>();
        #endregion

        public Record()
            : base("Network.Input.Record.feedback")
        {
        }
    }
}
