// Stand-in for the native unhandled-exception handler (crash dumps of the engine's C++ code): the native utilities are not here.
namespace FrameWork.Win32Utilities
{
    /// <summary>
    /// Would install the process's native crash handler when made; the stand-in installs nothing,
    /// so managed exceptions go to the host's own handlers.
    /// </summary>
    public class UnhandledExceptionHandler
    {
    }
}
