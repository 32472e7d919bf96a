/*
 * Serializable pairing of a track number with an input number.
 */
using System;

namespace Modules2.Replay.WPF
{
    [Serializable]
    public struct TrackNo_InputNo_Pair
    {
        public int m_track_no;
        public int m_input_no;
    }
}
