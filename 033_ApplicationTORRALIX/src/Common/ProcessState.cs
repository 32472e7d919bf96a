/*
 * Five states for a process: ready, running, exited, faulted and terminating.
 */
using Application.TORRALIX.Common.Attributes;

namespace Application.TORRALIX.Common;

public enum ProcessState
{
    Ready,

    Running,


    Exited,


    Faulted,


    Terminating,


}
