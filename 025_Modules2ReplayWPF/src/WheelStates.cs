/*
 * Wheel jog and shuttle states, plus Win32 message codes for left-button-up and mouse-move.
 */
using System.Runtime.CompilerServices;

namespace Modules2.Replay.WPF
{
    public enum WheelStates
    {
        Jogging,
        Shuttling
    }

    public enum MouseMessages
    {
        WM_LBUTTONUP = 0x0202,
        WM_MOUSEMOVE = 0x0200
    }
}
