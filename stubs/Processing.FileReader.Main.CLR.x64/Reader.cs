// Stand-in for the engine's media file reader (Processing.FileReader.Main.CLR.Reader): the native video engine is not here.
using System;
using Processing.FileReader.Main.CLR.Base;

namespace Processing.FileReader.Main.CLR
{
    /// <summary>
    /// There is no decoder: the reader reports at once that it has opened the file with an error,
    /// and gives no frame and no thumbnail.
    /// </summary>
    public class Reader : BaseReader
    {
        public Reader(string fileLocation, EventHandler onInitialized)
        {
            FileLocation = fileLocation;
            OnInitialized += onInitialized;
            RaiseInitialized();
        }

        public string FileLocation { get; }

        public override double Duration()
        {
            return 0;
        }

        public override bool Error()
        {
            return true;
        }

        public override bool IsStill()
        {
            return false;
        }

        public override long FrameRate_N()
        {
            return 0;
        }

        public override long FrameRate_D()
        {
            return 1;
        }

        public override void UpdateThumb(double position)
        {
        }

        public override void ReadFrame(float position)
        {
        }

        public override void Flush()
        {
        }

        public override void Dispose()
        {
        }
    }
}
