/*
 * Exposes a launcher session's audio sample rate and channel count through IAudioSettings, with
 * defaults of 96000 and 4. Each setter raises a change notice only on a new value.
 */
using Components.UI.Services.Interfaces.Services.SessionInformation;

namespace Framework.UI.Video.Launcher
{
    public class AudioSettings : ViewModel, IAudioSettings
    {
        private int _SampleRate;
        private int _NumChannels;

        public AudioSettings(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 96000)]
        public int SampleRate
        {
            get { return _SampleRate; }
            set
            {
                if (value == _SampleRate)
                    return;

                _SampleRate = value;
                NotifyPropertyChanged("SampleRate");
            }
        }

        /// <summary>
        /// The attribute binds under NoChannels, whereas the notice below names the property
        /// itself, NumChannels.
        /// </summary>
        [VmBinding("NoChannels")]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 4)]
        public int NumChannels
        {
            get { return _NumChannels; }
            set
            {
                if (value == _NumChannels)
                    return;

                _NumChannels = value;
                NotifyPropertyChanged("NumChannels");
            }
        }
    }
}
