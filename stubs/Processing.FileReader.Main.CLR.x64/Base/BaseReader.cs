// Stand-in for the engine's media file reader base (Processing.FileReader.Main.CLR.Base.BaseReader): the native video engine is not here.
using System;

namespace Processing.FileReader.Main.CLR.Base
{
    /// <summary>
    /// A reader of a media file's frames: it reports when it has opened the file, then hands each
    /// frame or thumbnail it is asked for through an event.
    /// </summary>
    public abstract class BaseReader : IDisposable
    {
        public event EventHandler OnInitialized;

        public event EventHandler<BitmapUpdatedEventArgs> OnImageUpdated;

        public event EventHandler<BitmapUpdatedEventArgs> OnThumbnailUpdated;

        /// <summary>Length in seconds.</summary>
        public abstract double Duration();

        public abstract bool Error();

        public abstract bool IsStill();

        public abstract long FrameRate_N();

        public abstract long FrameRate_D();

        /// <summary>Makes the thumbnail at the position (seconds); raises OnThumbnailUpdated.</summary>
        public abstract void UpdateThumb(double position);

        /// <summary>Reads the frame at the position (seconds); raises OnImageUpdated.</summary>
        public abstract void ReadFrame(float position);

        public abstract void Flush();

        public abstract void Dispose();

        protected void RaiseInitialized()
        {
            OnInitialized?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseImageUpdated(BitmapUpdatedEventArgs args)
        {
            OnImageUpdated?.Invoke(this, args);
        }

        protected void RaiseThumbnailUpdated(BitmapUpdatedEventArgs args)
        {
            OnThumbnailUpdated?.Invoke(this, args);
        }
    }
}
