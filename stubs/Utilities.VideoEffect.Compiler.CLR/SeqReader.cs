// Stand-in for Utilities.VideoEffect.Compiler.CLR's SeqReader: the native media reader is not here, so it reads nothing.
namespace Utilities.VideoEffect.Compiler.CLR
{
    public static class SeqReader
    {
        /// <summary>
        /// The length in seconds of a file's audio; 0 when it has none, as for every file here.
        /// </summary>
        public static double audio_duration(string filename)
        {
            return 0;
        }

        /// <summary>
        /// The number of frames of a video file or image sequence; 0 when it is none, as for every
        /// file here.
        /// </summary>
        public static int duration_frames(string filename)
        {
            return 0;
        }
    }
}
