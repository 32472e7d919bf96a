/*
 * Holds a start timecode fixed at construction and an end timecode that can only grow through
 * UpdateEnd; GetCurrentTime reports that end.
 */
namespace Modules2.Replay.WPF
{
    public class RecordedTrack
    {
        private readonly double m_start_timecode;
        private double m_end_timecode;

        public double TimecodeStart
        {
            get { return m_start_timecode; }
        }

        public double TimecodeEnd
        {
            get { return m_end_timecode; }
        }

        /// <summary>
        /// A lower or equal value is ignored: with the end at 10, UpdateEnd(8) leaves 10 and
        /// UpdateEnd(12) sets 12.
        /// </summary>
        public void UpdateEnd(double timecode)
        {
            if (m_end_timecode < timecode)
                m_end_timecode = timecode;
        }

        public void GetCurrentTime(out double timecode)
        {
            timecode = m_end_timecode;
        }

        public RecordedTrack(double start_timecode, double end_timecode)
        {
            m_start_timecode = start_timecode;
            m_end_timecode = end_timecode;
        }

        public RecordedTrack(double start_timecode)
        {
            m_start_timecode = m_end_timecode = start_timecode;
        }

        public RecordedTrack()
        {
            m_start_timecode = m_end_timecode = 0;
        }
    }
}
