/*
 * Carries three integer settings for AAC stream output (sample rate, channel count and bitrate) in
 * a view model typed on the aac settings builder. Each setter skips an equal value and otherwise
 * stores and announces the new one.
 */
using static FrameWork.Data.HardwareCodecs.stream_out.Types.aac.Types;

namespace Framework.UI.Video.HardwareCodecs.StreamOut
{
    public class ACC : ViewModel<FrameWork.Data.HardwareCodecs.stream_out.Types.aac.Types.settings.Builder>
    {
        private int _sampleRate;
        private int _numChannels;
        private int _bitrate;

        public ACC(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        [VmBinding]
        public int SampleRate
        {
            get { return _sampleRate; }
            set
            {
                if (_sampleRate == value)
                    return;
                _sampleRate = value;
                NotifyPropertyChanged("SampleRate");
            }
        }

        /// <summary>
        /// The attribute carries the name NoChannels, while the notice below uses the property name
        /// NumChannels; renaming the property means updating the notice string, not the attribute.
        /// </summary>
        [VmBinding("NoChannels")]
        public int NumChannels
        {
            get { return _numChannels; }
            set
            {
                if (_numChannels == value)
                    return;
                _numChannels = value;
                NotifyPropertyChanged("NumChannels");
            }
        }

        [VmBinding("BitRate")]
        public int Bitrate
        {
            get { return _bitrate; }
            set
            {
                if (_bitrate == value)
                    return;
                _bitrate = value;
                NotifyPropertyChanged("Bitrate");
            }
        }
    }
}
