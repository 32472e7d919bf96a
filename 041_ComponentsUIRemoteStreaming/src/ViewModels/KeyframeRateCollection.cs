/*
 * Read-only list of keyframe intervals from 1 to 5 seconds, in order, built from shared static
 * KeyframeRate objects. A KeyframeRate created elsewhere with interval 3 still equals _3S, since
 * equality uses the interval only.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class KeyframeRateCollection : ReadOnlyCollection<KeyframeRate>
    {
        public static KeyframeRate _1S = new KeyframeRate(1, "1 Second");
        public static KeyframeRate _2S = new KeyframeRate(2, "2 Seconds");
        public static KeyframeRate _3S = new KeyframeRate(3, "3 Seconds");
        public static KeyframeRate _4S = new KeyframeRate(4, "4 Seconds");
        public static KeyframeRate _5S = new KeyframeRate(5, "5 Seconds");

        public KeyframeRateCollection()
            : base(new List<KeyframeRate> { _1S, _2S, _3S, _4S, _5S})
        {
        }
    }
}
