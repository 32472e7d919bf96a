// Replacement for FrameWork.Win32Utilities' debug output (FrameworkDebugOutput), written from its callers; stand-in for its native hardware probe (HasZennoNiaHardware: no product hardware is here, so none is found) and for its native record-level tag (SetRecordLevel: nothing is written).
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

        /// <summary>
        /// Whether the product's own video hardware is in this machine; the native hardware probe
        /// is not here, so none is found.
        /// </summary>
        public static bool HasZennoNiaHardware()
        {
            return false;
        }

        /// <summary>
        /// Tags a recording with the level (in dB) its audio was recorded at; the native writer is
        /// not here, so the file is left as it is.
        /// </summary>
        public static void SetRecordLevel(string recordPath, float levelDb)
        {
        }

        /// <summary>
        /// Whether this machine is a virtual machine, and of which software; the native probe is
        /// not here, so none is found and the arguments stay as they are.
        /// </summary>
        public static bool IsRunningOnVirtualMachine(ref string virtualMachine, ref FrameWork.Versions.Base.CLR.VMSoftwareType vmSoftwareType)
        {
            return false;
        }
    }
}
