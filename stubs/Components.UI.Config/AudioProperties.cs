// Replacement for Components.UI.Config's session audio properties (AudioProperties), written from its callers.
namespace Components.UI.Config
{
    /// <summary>
    /// The session's audio format, as the host sets it once the session is known.
    /// </summary>
    public static class AudioProperties
    {
        public static int SampleRate { get; private set; }

        /// <summary>The number of audio channels of each input.</summary>
        public static int NoChannels { get; private set; }

        public static void SetProperties(int sampleRate, int noChannels)
        {
            SampleRate = sampleRate;
            NoChannels = noChannels;
        }
    }
}
