/*
 * Enumerations for broadcast standard, H.264/HEVC profile and bitrate mode, plus the delegate for
 * authentication results.
 */
namespace Components.UI.RemoteStreaming.ViewModels
{
    public delegate void AuthenticationResultEvent(object sender, AuthenticationResultArgs result);

    /// <summary>
    /// Each value is a distinct power of two, so the values can be combined bitwise.
    /// </summary>
    public enum BroadcastFormat
    {
        NTSC = 1,
        NTSCJ = 2,
        PAL = 4,
        Custom = 8,
        XDCAM50 = 16,
        XDCAM50_PAL = 32,
    }

    public enum H264Profile
    {
        Baseline,
        Main,
        High,
        HevcMain,
        HevcMain10
    }

    public enum EncoderMode
    {
        VBR,
        CBR
    }
}
