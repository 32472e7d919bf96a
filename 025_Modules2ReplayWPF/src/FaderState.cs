/*
 * Fader states, including fading transitions; Unknown is the zero default.
 */
namespace Modules2.Replay.WPF;

public enum FaderState
{
    Unknown,
    Off,
    On,
    FadingOn,
    FadingOff
}
