/*
 * Read-only list of two audio channel layouts, stereo then quad. It is built from shared static
 * instances, so every collection created here holds the same two objects.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class AudioChannelFormatCollection : ReadOnlyCollection<AudioChannelFormat>
    {
        public static AudioChannelFormat Stereo = new AudioChannelFormat(2, "Stereo");
        public static AudioChannelFormat QuadChannel = new AudioChannelFormat(4, "Quad Channel");


        public AudioChannelFormatCollection()
            : base(new List<AudioChannelFormat> { Stereo, QuadChannel})
        {
        }
    }
}
