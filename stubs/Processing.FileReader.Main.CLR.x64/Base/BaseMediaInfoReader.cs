// Stand-in for the engine's media information reader base (Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader): the native video engine is not here.
using System;

namespace Processing.FileReader.Main.CLR.Base
{
    /// <summary>
    /// Reads what a media file holds (clip or still, length, frame rate); Process raises
    /// ProcessCompleted once the values are known.
    /// </summary>
    public abstract class BaseMediaInfoReader
    {
        public event EventHandler ProcessCompleted;

        public bool IsClip { get; protected set; }

        /// <summary>Length in seconds.</summary>
        public double Duration { get; protected set; }

        public double Framerate { get; protected set; }

        public bool IsAudio { get; protected set; }

        public bool IsProRes { get; protected set; }

        public bool HasAlpha { get; protected set; }

        public bool IsMov { get; protected set; }

        public bool IsSHQ { get; protected set; }

        public double Width { get; protected set; }

        public double Height { get; protected set; }

        public bool HasError { get; protected set; }

        public bool MediaInfoAlreadyProcessed { get; protected set; }

        public abstract void Process();

        protected void RaiseProcessCompleted()
        {
            ProcessCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
