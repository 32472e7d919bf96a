/*
 * Read-only list offering VBR then CBR from two shared static EncodingMode objects. Reassigning a
 * static field later does not alter collections already built, because the list is captured at
 * construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class EncodingModeCollection : ReadOnlyCollection<EncodingMode>
    {
        public static EncodingMode _VBR = new EncodingMode(EncoderMode.VBR, "VBR");
        public static EncodingMode _CBR = new EncodingMode(EncoderMode.CBR, "CBR");

        public EncodingModeCollection()
            : base(new List<EncodingMode> { _VBR, _CBR})
        {
        }
    }
}
