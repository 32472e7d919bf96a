// Stand-in for the standalone DDR program's media pool transcoder: that program is not part of this product.
using System.Threading.Tasks;

namespace Components.UI.MediaPool
{
    /// <summary>
    /// The standalone program's transcoder: without its engine no transcode runs, so none is ever
    /// in progress.
    /// </summary>
    public class MediaCenter
    {
        public static MediaCenter Current { get; } = new MediaCenter();

        public bool GetTranscodingProcessing(string file)
        {
            return false;
        }
    }

    public class TranscodeFields
    {
        public string settingsName;
        public string InputFile;
        public string OutputFile;
    }

    /// <summary>
    /// One transcode job of the standalone program. Without its engine a started job ends at once,
    /// failed (no output file is written), so a poll after the start finds it finished.
    /// </summary>
    public class Transcode
    {
        private bool m_Ended;

        public Transcode(TranscodeFields fields)
        {
            Fields = fields;
        }

        public TranscodeFields Fields { get; private set; }

        public Task ProcessInitialTranscode()
        {
            m_Ended = true;
            return Task.CompletedTask;
        }

        public bool PollFinished()
        {
            return m_Ended;
        }
    }
}
