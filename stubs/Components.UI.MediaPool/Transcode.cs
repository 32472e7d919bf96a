// Stand-in for the standalone DDR program's media pool transcoder: that program is not part of this product.
using System.Threading.Tasks;

namespace Components.UI.MediaPool
{
    /// <summary>
    /// The standalone program's transcoder: without its engine no transcode runs, so none is ever
    /// in progress or finished.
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

    public class Transcode
    {
        public Transcode(TranscodeFields fields)
        {
            Fields = fields;
        }

        public TranscodeFields Fields { get; private set; }

        public Task ProcessInitialTranscode()
        {
            return Task.CompletedTask;
        }

        public bool PollFinished()
        {
            return false;
        }
    }
}
