namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Frame rate values of interest:
    ///   frv_Film_NTSC = 23.98, 
    ///   frv_Film = 24, 
    ///   frv_PAL25 = 25, 
    ///   frv_NTSC = 29.97, 
    ///   frv_30FPS = 30, 
    ///   frv_PAL50 = 50, 
    ///   frv_NTSC60 = 59.97, 
    ///   frv_60FPS = 60
    /// </summary>
    public enum FrameRateValueType : uint
    {
        /// <summary>
        /// Zero is invalid, so an uninitialised value never counts as a real frame rate.
        /// </summary>
        frv_Invalid = 0,
        /// <summary>
        /// These numbers are codes from 1 to 8 and not rates; the summary above lists the rate for
        /// each code.
        /// </summary>
        frv_Film_NTSC = 1,
        frv_Film = 2,
        frv_PAL25 = 3,
        frv_NTSC = 4,
        frv_30FPS = 5,
        frv_PAL50 = 6,
        frv_NTSC60 = 7,
        frv_60FPS = 8,
    }
}
