// Replacement for Framework.UI's NativeProcess (kernel32's CreateProcess), written from its callers.
using System;
using System.Runtime.InteropServices;

namespace Framework.UI
{
    /// <summary>
    /// Starts a program through kernel32's CreateProcess (Windows only), as the apps do when they
    /// start another program on exit: the creation flags let it break away from the app's job.
    /// </summary>
    public static class NativeProcess
    {
        /// <summary>The creation flags the callers pass (kernel32's values).</summary>
        public static class CreationFlags
        {
            public const uint CREATE_BREAKAWAY_FROM_JOB = 0x01000000;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct STARTUPINFOEX
        {
            public STARTUPINFO StartupInfo;
            public IntPtr lpAttributeList;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [DllImport("kernel32.dll", EntryPoint = "CreateProcessW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CreateProcessW(string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes,
            bool bInheritHandles, uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFOEX lpStartupInfo, ref PROCESS_INFORMATION lpProcessInformation);

        /// <summary>
        /// Starts the program with its command line; false when it could not be started. A startup
        /// block that the caller left empty is given its size first.
        /// </summary>
        public static bool CreateProcess(string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes,
            bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFOEX startupInfo, ref PROCESS_INFORMATION processInformation)
        {
            if (startupInfo.StartupInfo.cb == 0)
            {
                startupInfo.StartupInfo.cb = Marshal.SizeOf<STARTUPINFO>();
            }
            return CreateProcessW(applicationName, commandLine, processAttributes, threadAttributes, inheritHandles, creationFlags, environment, currentDirectory, ref startupInfo, ref processInformation);
        }
    }
}
