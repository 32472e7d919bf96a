using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace XD300_Launcher
{
    /// <summary>
    /// The Windows calls that the launcher makes (user32, kernel32, dwmapi), and its look for a
    /// running program by process name.
    /// </summary>
    internal static class NativeMethods
    {
        [Flags]
        public enum SetErrorModeFlags : uint
        {
            SEM_FAILCRITICALERRORS = 0x0001,
            SEM_NOGPFAULTERRORBOX = 0x0002,
            SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
            SEM_NOOPENFILEERRORBOX = 0x8000,
        }

        [Flags]
        public enum NativeFileAccess : uint
        {
            GenericRead = 0x80000000,
            GenericWrite = 0x40000000,
        }

        /// <summary>A 64-bit size as kernel32 gives it.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct LargeInteger
        {
            public long QuadPart;

            public long ToInt64()
            {
                return QuadPart;
            }
        }

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32.dll")]
        public static extern uint SetErrorMode(uint uMode);

        [DllImport("kernel32.dll")]
        public static extern SetErrorModeFlags SetErrorMode(SetErrorModeFlags uMode);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern SafeFileHandle CreateFile(string lpFileName, NativeFileAccess dwDesiredAccess, FileShare dwShareMode,
            IntPtr lpSecurityAttributes, FileMode dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetFileSizeEx(SafeFileHandle hFile, out LargeInteger lpFileSize);

        [DllImport("dwmapi.dll")]
        public static extern int DwmEnableComposition(bool fEnable);

        /// <summary>Whether a program with that process name (without .exe) runs now.</summary>
        public static bool DoesProcessExist(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            foreach (Process process in processes)
            {
                process.Dispose();
            }
            return processes.Length > 0;
        }
    }

    /// <summary>The process names of the programs that the launcher starts.</summary>
    internal static class AppProcessInfo
    {
        /// <summary>
        /// The replay program: the product's application launcher, which hosts the replay modules
        /// (MainWindow starts it as Application.Launcher.x64.exe).
        /// </summary>
        public const string ZennoNia3Play = "Application.Launcher.x64";
    }
}
