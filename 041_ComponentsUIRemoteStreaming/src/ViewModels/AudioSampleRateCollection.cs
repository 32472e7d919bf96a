/*
 * Read-only list offering 44.1 kHz and then 48 kHz. The entries are shared static objects, so a
 * change to one's properties shows in every collection built here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class AudioSampleRateCollection : ReadOnlyCollection<AudioSampleRate>
    {
        public static AudioSampleRate _441k = new AudioSampleRate(44100, "44.1k");
        public static AudioSampleRate _48k = new AudioSampleRate(48000, "48k");

        public AudioSampleRateCollection()
            : base(new List<AudioSampleRate> { _441k, _48k})
        {
        }
    }
}
