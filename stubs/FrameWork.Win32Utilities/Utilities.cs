// Replacement for FrameWork.Win32Utilities' debug output (FrameworkDebugOutput), written from its callers.
using System.Diagnostics;

namespace FrameWork.Win32Utilities
{
    public static class Utilities
    {
        /// <summary>
        /// Writes one line of debug output, tagged with its category when one is given.
        /// </summary>
        public static void FrameworkDebugOutput(string message)
        {
            Trace.WriteLine(message);
        }

        public static void FrameworkDebugOutput(string message, string category)
        {
            Trace.WriteLine(string.IsNullOrEmpty(category) ? message : "[" + category + "] " + message);
        }
    }
}
