using System;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// The broadcast system of a video format, saved by name in its "broadcast_format" attribute:
    /// NTSC (1001 frame-rate denominator), NTSC-J, NTSC-O (whole frame rates) and PAL.
    /// </summary>
    [Flags]
    public enum BroadcastFormatType
    {
        Zero = 0,
        NTSC = 1,
        PAL = 2,
        NTSCJ = 4,
        NTSCO = 8,
        // The broadcast (retail) formats that 029 looks through second; neither PAL nor NTSC-O,
        // so they list as NTSC.
        Broadcast = 16,
        // Standard-definition formats of each system (041's streaming presets): they carry their
        // system's flag, so IsPAL and IsNTSC answer for them.
        SD480I2997 = NTSC | 32,
        SD576I25 = PAL | 64,
        // The square-pixel PAL whose presets 002 looks through: the new-session format's PAL.
        PAL_Square_Pixel = PAL
    }
}
