/*
 * PTZ control modes; NONE is zero, followed by TOUCH and PAN_SCAN.
 */
using System.Runtime.ExceptionServices;

namespace Modules2.Replay.WPF
{
    public enum PtzControlMode { NONE = 0, TOUCH, PAN_SCAN }
}
