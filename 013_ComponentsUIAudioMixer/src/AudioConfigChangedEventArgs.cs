using System;

namespace Components.UI.AudioMixer
{
    /// <summary>
    /// Describes which settings area changed on which stream. Index stays -1 and Stream stays
    /// Unknown until the sender sets them.
    /// </summary>
    public class AudioConfigChangedEventArgs
    {
        public enum ChangedType
        {
            AdvancedAudio,
            Delay,
            Levels,
            All
        }

        public enum StreamType
        {
            Output,
            Input,
            Unknown
        }

        private StreamType _Stream = StreamType.Unknown;
        public StreamType Stream
        {
            get { return _Stream; }
            set { _Stream = value; }
        }

        private int _Index = -1;
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        private ChangedType _Type;
        public ChangedType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
    }
}
