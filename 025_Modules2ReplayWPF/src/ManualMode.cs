/*
 * Manual control modes; OFF is zero, followed by PTZ, AUTO, EXPLICIT_ON.
 */
using System.Runtime.ExceptionServices;

namespace Modules2.Replay.WPF
{
    public enum ManualMode { OFF = 0, PTZ, AUTO, EXPLICIT_ON }
}
