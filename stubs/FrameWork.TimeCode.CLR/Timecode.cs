// Stand-in for FrameWork.TimeCode.CLR's timecode reader: the timecode hardware and its driver are not here.
namespace FrameWork.TimeCode.CLR
{
    /// <summary>
    /// The timecode input of the machine. No timecode device is here, so there is no instance.
    /// </summary>
    public class Timecode
    {
        private Timecode()
        {
        }

        /// <summary>Null: no timecode device is found.</summary>
        public static Timecode GetTimecodeInstance()
        {
            return null;
        }

        /// <summary>The time read from the device, in ticks.</summary>
        public long CurrentTime
        {
            get { return 0; }
        }

        public bool IsLocked
        {
            get { return false; }
        }
    }
}
