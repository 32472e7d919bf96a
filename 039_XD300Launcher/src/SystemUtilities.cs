/*
 * Starts Windows system tools by launching their executables. SetBootTimeout runs bcdedit to set
 * the boot menu timeout and returns without waiting for it. ShutDownIxteZo powers off or reboots
 * through Shutdown.exe, searching several folders for it, and then blocks until that process
 * exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using FrameWork.Win32Utilities;

namespace Framework.UI.Admin
{
    public static partial class SystemUtilities
    {
        public const String BOOT_CONFIG_EXE_FILENAME = "bcdedit.exe";

        /// <summary>
        /// Returns the started process without waiting, so the caller decides whether to wait. On a
        /// start failure it logs and returns null. For example, a timeout of 5 runs bcdedit with
        /// the arguments "/timeout 5".
        /// </summary>
        public static Process SetBootTimeout(Int32 timeout)
        {
            String bootConfigFile = System.Environment.SystemDirectory + @"\" + BOOT_CONFIG_EXE_FILENAME;
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = bootConfigFile;
            psi.Arguments = @"/timeout " + timeout.ToString();
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            try
            {
                return Process.Start(psi);
            }
            catch // process failed to start
            {
                Utilities.FrameworkDebugOutput("Boot timeout was not set. Could not run bcdedit.exe.");
                return null; // let caller decide how to proceed without a valid Process object being returned.
            }
        }

        public static void ShutDownIxteZo(Boolean reboot)
        {
            string root = GetParentRoot();
            string exe = "Shutdown.exe";

            string arguments = @"/p"; // power off the local computer
            if (reboot)
            {
                arguments = @"/r /t 0"; // reboot immediately
            }

            // Each fallback path is tried only if the previous one does not exist. If none exists,
            // the last candidate is still used, and Process.Start then throws, which is not caught
            // here.
            string full_path = System.Environment.SystemDirectory + @"\" + exe;
            if (!File.Exists(full_path))
            {
                full_path = root + @"bin64\utilities\" + exe;
            }
            if (!File.Exists(full_path))
            {
                full_path = root + @"bin64\cmd\" + exe;
            }
            if (!File.Exists(full_path))
            {
                full_path = root + @"cmd\" + exe;
            }
            if (!File.Exists(full_path))
            {
                full_path = root + @"..\Common\Bin\Debug\Utilities\" + exe;
            }
            var process = Process.Start(new ProcessStartInfo { FileName = full_path, Arguments = arguments, WindowStyle = ProcessWindowStyle.Normal });
            // Blocks the caller until Shutdown.exe itself returns.
            if (process != null && !process.HasExited)
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Returns the parent of the application base folder with a trailing backslash. For
        /// example, a base of C:\App\bin\ gives C:\App\. It falls back to C:\ when the base has no
        /// parent.
        /// </summary>
        private static string GetParentRoot()
        {
            string parentStr = @"C:\";

            var parentDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent;
            if (parentDir != null)
            {
                parentStr = parentDir.FullName + @"\";
            }

            return parentStr;
        }
    }
}
