/*
 * VU meter scale units; dBVU is zero, followed by dBFS and dBU.
 */
namespace Modules2.Replay.WPF
{
    public enum VuScaleType { dBVU = 0, dBFS, dBU };
}
