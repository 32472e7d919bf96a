using System.Diagnostics;
using Microsoft.Win32;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Starting Windows tools and the settings that the product's embedded browser needs. The
    /// boot and shutdown helpers are the other piece of this class (039's SystemUtilities.cs).
    /// </summary>
    public static partial class SystemUtilities
    {
        private const string BrowserEmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        /// <summary>
        /// The Internet Explorer 11 edge mode, the latest engine that the WebBrowser control has.
        /// </summary>
        private const int InternetExplorer11Edge = 11001;

        /// <summary>
        /// Starts a command (a program, or a tool on the path such as "control") with its
        /// arguments, and does not wait for it.
        /// </summary>
        public static void RunCommandLine(string command, string arguments)
        {
            Process.Start(new ProcessStartInfo(command, arguments ?? string.Empty) { UseShellExecute = true });
        }

        public static void RunCommandLine(string command)
        {
            RunCommandLine(command, null);
        }

        /// <summary>
        /// Opens a Windows Explorer window on the folder, and does not wait for it.
        /// </summary>
        public static void OpenExplorerWindow(string folder)
        {
            RunCommandLine("explorer.exe", "\"" + folder + "\"");
        }

        /// <summary>
        /// Opens a Windows Explorer window on its default place, and does not wait for it.
        /// </summary>
        public static void OpenExplorerWindow()
        {
            RunCommandLine("explorer.exe");
        }

        /// <summary>
        /// Ends every running process of the program (its file name, such as "App.exe").
        /// </summary>
        public static void KillTask(string executableFileName)
        {
            foreach (Process process in Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(executableFileName)))
            {
                using (process)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (System.InvalidOperationException)
                    {
                        // It has ended already.
                    }
                }
            }
        }

        /// <summary>
        /// Opens a document (a PDF manual) with the program that Windows associates with it, and
        /// does not wait for it.
        /// </summary>
        public static void OpenPDFWindow(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// Lets the WebBrowser control of the program named executableFileName use the latest
        /// Internet Explorer engine, for the current user. A machine-wide setting for the program
        /// is kept as it is, unless denyMachineOverride is true.
        /// </summary>
        public static void SetBrowserVersionEmulation(string executableFileName, bool denyMachineOverride)
        {
            if (!denyMachineOverride)
            {
                using (RegistryKey machineKey = Registry.LocalMachine.OpenSubKey(BrowserEmulationKey))
                {
                    if (machineKey?.GetValue(executableFileName) != null)
                    {
                        return;
                    }
                }
            }
            using (RegistryKey userKey = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey))
            {
                userKey.SetValue(executableFileName, InternetExplorer11Edge, RegistryValueKind.DWord);
            }
        }
    }
}
