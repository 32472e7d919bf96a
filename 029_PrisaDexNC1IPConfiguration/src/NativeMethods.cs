/*
 * Declares P/Invoke entry points into kernel32 that create a Win32 event, which may be named, and
 * wait on a handle with a timeout in milliseconds.
 */
using System.Runtime.InteropServices;

namespace PrisaDex.NC1IPConfiguration
{
    public static class NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern System.IntPtr CreateEvent(System.IntPtr lpEventAttributes, bool bManualReset,
            bool bInitialState, string lpName);

        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern uint WaitForSingleObject(System.IntPtr hHandle, uint dwMilliseconds);
    }
}
