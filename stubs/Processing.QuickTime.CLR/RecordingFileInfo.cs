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

        /// <summary>
        /// Frames recorded so far; without the engine none is known.
        /// </summary>
        public long NumberOfFrames()
        {
            return 0;
        }

        /// <summary>
        /// Writes the picture of the frame to the image file; without the engine nothing is written
        /// and false is returned.
        /// </summary>
        public bool RenderIcon(string imagePath, int frame)
        {
            return false;
        }

        public void Dispose()
        {
        }
    }
}
