/*
 * Tracks, for each hardware input, whether embedded audio is allowed, and tells listeners each
 * time a value is set. The constructor sizes a bool array to the input count with every entry
 * false. SetEmbeddedAllowed stores a value and raises AllowEmbeddedChanged, and assigning
 * AudioMixer subscribes that mixer's handler to the event. Assign AudioMixer before calling
 * SetEmbeddedAllowed, or the mixer does not hear those earlier changes.
 */
using System;
using System.Windows;

namespace Components.UI.AudioMixer
{
    // Manage UI state per hardware input, with regards to allowing embedded audio
    public class SDIAudioManager
    {
        public SDIAudioManager(int numHardwareInputs)
        {
            m_NumHardwareInputs = numHardwareInputs;
            m_EmbeddedAllowedStates = new bool[m_NumHardwareInputs];

            for (int i = 0; i < m_NumHardwareInputs; i++)
            {
                m_EmbeddedAllowedStates[i] = false;
            }
        }

        // Update the state for an input, which causes AllowEmbeddedChanged to fire
        public void SetEmbeddedAllowed(int input, bool allowEmbeddedAudio)
        {
            // Input must lie from 0 to one less than the constructor count; with a count of 4,
            // index 4 throws IndexOutOfRangeException before any event is raised.
            m_EmbeddedAllowedStates[input] = allowEmbeddedAudio;
            // With no subscribers the value is stored and nothing else happens.
            if (AllowEmbeddedChanged != null)
            {
                var args = new SDIAudioEventArgs(input, allowEmbeddedAudio);
                AllowEmbeddedChanged(this, args);
            }
        }

        // This event will fire when we update the state for an input
        public event EventHandler<SDIAudioEventArgs> AllowEmbeddedChanged;

        public IAudioMixer AudioMixer
        {
            get
            {
                return m_AudioMixer;
            }
            set
            {
                m_AudioMixer = value;
                AllowEmbeddedChanged += this.AudioMixer.OnAllowSDIEmbeddedChanged;
            }
        }

        private IAudioMixer m_AudioMixer = null;
        private bool[] m_EmbeddedAllowedStates = null;
        private int m_NumHardwareInputs = 0;
    }

    /// <summary>
    /// Carries the index of the changed input and its new allowed state to AllowEmbeddedChanged
    /// handlers.
    /// </summary>
    public class SDIAudioEventArgs : System.EventArgs
    {
        public SDIAudioEventArgs(int inputChanged, bool embeddedAudioEnabled)
        {
            InputChanged = inputChanged;
            EmbeddedAudioEnabled = embeddedAudioEnabled;
        }

        public int InputChanged { get; set; }
        public bool EmbeddedAudioEnabled { get; set; }
    }
}
