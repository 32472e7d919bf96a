using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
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
            Process viewer = Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            if (viewer != null)
            {
                lock (s_PdfViewers)
                {
                    s_PdfViewers.Add(viewer);
                }
            }
        }

        /// <summary>
        /// The viewers that OpenPDFWindow started (a document opened in a viewer already running
        /// starts none).
        /// </summary>
        private static readonly List<Process> s_PdfViewers = new List<Process>();

        /// <summary>
        /// Closes the document viewers that OpenPDFWindow started and that still run.
        /// </summary>
        public static void KillAllPDFs()
        {
            lock (s_PdfViewers)
            {
                foreach (Process viewer in s_PdfViewers)
                {
                    try
                    {
                        if (!viewer.HasExited)
                        {
                            viewer.Kill();
                        }
                    }
                    catch (System.Exception)
                    {
                        // Gone already, or not ours to stop.
                    }
                }
                s_PdfViewers.Clear();
            }
        }

        /// <summary>
        /// Opens the product's registration window; with shutDownWhenFailed the program ends when
        /// the product stays unregistered.
        /// </summary>
        public static void OpenRegistrationWindow(bool shutDownWhenFailed)
        {
            using (var registrationWindow = new RegistrationWindow(shutDownWhenFailed))
            {
                registrationWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Stand-in for the product's online update dialog (the updater and its server are not
        /// here): it tells the user that no update can be fetched for the product.
        /// </summary>
        public static void OpenUpdateDialog(ProductConfig productConfig)
        {
            MessageBox.Show("No update can be fetched for " + productConfig?.Name + " here.", "Update");
        }

        /// <summary>
        /// Sets the priority of the Windows shell (explorer.exe) processes.
        /// </summary>
        public static void SetExplorerPriority(ProcessPriorityClass priority)
        {
            foreach (Process explorer in Process.GetProcessesByName("explorer"))
            {
                try
                {
                    explorer.PriorityClass = priority;
                }
                catch (System.Exception)
                {
                    // Another user's shell: left as it is.
                }
            }
        }

        /// <summary>
        /// The browser engine that the WebBrowser control uses, as Internet Explorer writes it
        /// (the svcVersion under HKLM\Software\Microsoft\Internet Explorer, 11001 for 11.0.1):
        /// major * 1000 + minor; 0 when none is recorded.
        /// </summary>
        public static int GetIEVersion()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer"))
            {
                string version = (key?.GetValue("svcVersion") ?? key?.GetValue("Version")) as string;
                string[] parts = (version ?? "").Split('.');
                if (parts.Length < 2 || !int.TryParse(parts[0], out int major) || !int.TryParse(parts[1], out int minor))
                {
                    return 0;
                }
                return major * 1000 + minor;
            }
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
