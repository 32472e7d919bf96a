/*
 * Registers a managed callback with the Windows console so the process is notified of Ctrl+C,
 * Ctrl+Break, close, logoff and shutdown signals.
 */
using System.Runtime.InteropServices;

namespace System
{
    public static class Kernel32
    {
        public delegate bool ConsoleHandler(ControlTypes ctrlType);

        [DllImport("Kernel32")]
        private static extern bool SetConsoleCtrlHandler(ConsoleHandler handler, bool add);

        /// <summary>
        /// This always adds the handler and never removes it, so native code keeps calling the
        /// delegate for the life of the process.
        /// </summary>
        public static bool SetConsoleHandler(ConsoleHandler handler)
            => SetConsoleCtrlHandler(handler, true);

        public enum ControlTypes
        {
            Ctrl_C      = 0,
            Ctrl_Break  = 1,
            Close       = 2,
            Logoff      = 5,
            Shutdown    = 6,
        }
    }
}
