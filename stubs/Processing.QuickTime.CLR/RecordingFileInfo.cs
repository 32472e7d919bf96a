// Stand-in for the engine's recording file reader (Processing.QuickTime.CLR.RecordingFileInfo): the native video engine is not here.
using System;

namespace Processing.QuickTime.CLR
{
    /// <summary>
    /// What the engine knows of a media file that it may still be recording. Without the engine
    /// no file is being recorded.
    /// </summary>
    public class RecordingFileInfo : IDisposable
    {
        public RecordingFileInfo(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public bool IsRecording()
        {
            return false;
        }

        public bool HasPreviewStream()
        {
            return false;
        }

        public bool HasVideoIndexStream()
        {
            return false;
        }

        public bool CanPlayWhileRecording()
        {
            return false;
        }

        /// <summary>
        /// Length recorded so far, in seconds; without the engine none is known.
        /// </summary>
        public double Duration()
        {
            return 0;
        }

        public void Dispose()
        {
        }
    }
}
