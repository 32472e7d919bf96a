/*
 * Offers shared audio Bitrate instances at 96, 128, 160 and 192 kbps, as public static fields of a
 * read-only Bitrate collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed partial class AudioBitrates : ReadOnlyCollection<Bitrate>
    {
        public static Bitrate _96 = new Bitrate(96);
        public static Bitrate _128 = new Bitrate(128);
        public static Bitrate _160 = new Bitrate(160);
        public static Bitrate _192 = new Bitrate(192);
    }
}
