/*
 * Carries an audio stream and the element that an audio config request is anchored to.
 */
using System.Windows;

namespace Components.UI.AudioMixer
{
    public class AudioConfigRequestEventArgs
    {
        private FrameworkElement _PlacementTarget;
        public FrameworkElement PlacementTarget
        {
            get { return _PlacementTarget; }
            set { _PlacementTarget = value; }
        }

        /// <summary>
        /// The stream whose configuration is being requested.
        /// </summary>
        private IAudioStream _AudioStream;
        public IAudioStream AudioStream
        {
            get { return _AudioStream; }
            set { _AudioStream = value; }
        }
    }
}
