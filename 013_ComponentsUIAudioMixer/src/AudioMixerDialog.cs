/*
 * A dialog model that holds a reference to an audio mixer.
 */
using Framework.UI;
using System.Windows;
using FrameWork.Data.AudioMixer;

namespace Components.UI.AudioMixer
{
    public class AudioMixerDialog : DialogModel
    {
        private IAudioMixer _Audiomixer;

        public AudioMixerDialog(IAudioMixer audiomixer)
        {
            Audiomixer = audiomixer;
        }

        public IAudioMixer Audiomixer
        {
            get
            {
                return _Audiomixer;
            }
            set
            {
                _Audiomixer = value;
            }
        }

        /// <summary>
        /// Builds the copy through the constructor, so the clone refers to the same IAudioMixer as
        /// this instance.
        /// </summary>
        public override object Clone()
        {
            AudioMixerDialog clone = new AudioMixerDialog(this.Audiomixer);
            return clone;
        }
    }
}
