/*
 * Decides whether a plugin package needs installing, then downloads it and runs its installer.
 * IsVizAIPluginInstallationRequired reads the installed version from the registry and a three-line
 * manifest (version, download address, executable name) over HTTP, then compares the two
 * numerically. DownloadPluginInstaller saves the executable into the user's Downloads folder.
 * RunPluginInstaller starts it and, when it exits, records the new version in the registry and
 * raises InstallationFinished. The calls depend on properties set by the earlier ones, so they
 * must run in that order; network calls block on .Result.
 */
using Framework.UI;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Windows;

namespace PrisaDex.XDControlPanel {
    public class VizAIPluginsInstaller {

        /// <summary>
        /// Line positions within the manifest, used after it is split into lines.
        /// </summary>
        private const int VERSION_NUMBER = 0;
        private const int DOWNLOAD_URI = 1;
        private const int EXECUTABLE_NAME = 2;

        /// <summary>
        /// One client shared by every instance for all requests.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Static, so a version read or updated by one instance is seen by all.
        /// </summary>
        public static string PluginCurrVersion { get; set; } = String.Empty;
        public event EventHandler<PluginInstallationFinishedEventArgs>? InstallationFinished;
        

        private string uri = "https://downloads.vendor.example/Utilities/VizAI%20Dependencies/VizAIPlugins_Upgrade_list.txt";

        public VizAIPluginsInstaller() {
            string myDocumentFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // The Downloads folder under the user profile, where the installer is saved.
            UserDownloadsFolder = System.IO.Path.Combine(myDocumentFolderPath, "Downloads");
        }

        public string? PluginFileName { get; set; } = null;
        public string? PluginFullPath { get; set; } = null;
        public string? PluginCDNVersion { get; set; } = null;

        public bool PluginExecutableIsCorrupted { get; set; } = false;

        public string? DownloadUri { get; set; } = null;
        public string UserDownloadsFolder { get; set; } = String.Empty;
        public bool VersionInformationRetrieved { get; set; } = false;
        public bool InstallationRequired { get; set; } = false;
        public bool IsInstallationRequiredDueToMissingPlugins { get; set; } = false;

        public int DaysToKeepDownloadPlugin {
            get {
                return 7;
            }
        }

        /// <summary>
        /// Sets InstallationRequired to true at the first numeric part where the CDN value is
        /// higher, and never resets it. Examples: "1.2.3" against "1.3" is required; "1.10" against
        /// "1.9" is newer; "1.2" against "1.2.1" is required by the length rule. A non-numeric part
        /// ends the loop, and the length rule still applies after it.
        /// </summary>
        public void CompareVersions() {
            if (PluginCurrVersion == null || PluginCDNVersion == null)
                return;

            // Split versions into parts
            string[] currParts = PluginCurrVersion.Split('.');
            string[] cdnParts = PluginCDNVersion.Split('.');
            bool currentIsNewer = false;
            {
                int length = Math.Min(currParts.Length, cdnParts.Length);

                // Compare part by part
                for (int i = 0; i < length; i++) {
                    string currPart = currParts[i];
                    string cdnPart = cdnParts[i];

                    // Convert each part to an integer for comparison
                    if (!int.TryParse(currPart, out int currPartInt) || !int.TryParse(cdnPart, out int cdnPartInt)) {
                        // Break or handle invalid version format
                        break;
                    }

                    // Compare numeric parts
                    if (currPartInt < cdnPartInt) {
                        InstallationRequired = true;
                        break;
                    }

                    if (currPartInt > cdnPartInt) {
                        currentIsNewer = true;
                        break;
                    }
                }
            }

            // If all parts were equal in the loop, check if one has more parts than the other
            if (!InstallationRequired && !currentIsNewer && currParts.Length < cdnParts.Length) {
                // If CDN has more parts, indicate an installation may be required
                InstallationRequired = true;
            }
        }
    
        /// <summary>
        /// An empty or "0" installed version counts as a fresh install and returns true even if the
        /// manifest fetch failed. If no update is found, the registry enable flag decides the
        /// result.
        /// </summary>
        public bool IsVizAIPluginInstallationRequired() {
            try {
                RetrieveCurrentVizAIPluginVersion();
                RetrievePluginVersionFromCDN();

                if (PluginCurrVersion == "" || PluginCurrVersion == "0") { // Fresh install
                    return true;
                }

                if (VersionInformationRetrieved) {
                    CompareVersions();
                }
            } catch { }

            if (!InstallationRequired) {
                return RetrieveVizAIPluginInstallationEnabled();
            }

            return true;
        }
        
        /// <summary>
        /// Splits on CRLF and drops empty lines. If there are fewer than three lines or the third
        /// is not a plain file name, the old properties stay as they were and
        /// VersionInformationRetrieved stays false.
        /// </summary>
        public void RetrievePluginVersionFromCDN() {
            VersionInformationRetrieved = false;
            try {
                string resultText = client.GetStringAsync(uri).Result;
                if (!String.IsNullOrEmpty(resultText)) {
                    string[] separatingStrings = { "\r\n" };
                    string[] result = resultText.Split(separatingStrings, StringSplitOptions.RemoveEmptyEntries);
                    if (result.Length >= 3 && IsPlainFileName(result[EXECUTABLE_NAME])) {
                        PluginCDNVersion = result[VERSION_NUMBER];
                        DownloadUri = result[DOWNLOAD_URI];
                        PluginFileName = result[EXECUTABLE_NAME];
                        PluginFullPath = System.IO.Path.Combine(UserDownloadsFolder, PluginFileName);
                        VersionInformationRetrieved = true;
                    }
                }
            } catch {
            }
        }

        /// <summary>
        /// Rejects blank names, names with invalid file name characters (path separators among
        /// them) and names made only of dots such as "..", so the third line cannot add directory
        /// parts to PluginFullPath.
        /// </summary>
        private static bool IsPlainFileName(string name) {
            return !String.IsNullOrWhiteSpace(name)
                && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0
                && name.Trim('.').Length > 0;
        }
    
        /// <summary>
        /// File.Create truncates any earlier download with the same name; all errors are swallowed.
        /// </summary>
        public void DownloadPluginInstaller() {
            try {
                using (System.IO.Stream stream = client.GetStreamAsync(DownloadUri).Result) {
                    using (var fileStream = System.IO.File.Create(PluginFullPath)) {
                        stream.CopyTo(fileStream);
                    }
                }
            } catch{}
        }
    
        /// <summary>
        /// Registry.GetValue returns the default "1" when the value is missing but returns null
        /// when the key is missing, so a missing key gives false. Only the string "1" enables
        /// installation.
        /// </summary>
        public bool RetrieveVizAIPluginInstallationEnabled() {
            string vizRegistrykey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\ZennoNia\\Version";
            try {
                var value = Microsoft.Win32.Registry.GetValue(vizRegistrykey, "VizAIEnablePluginsInstallation", "1");
                if (value != null) {
                    return  value.ToString() == "1";
                }
            } catch { }
            return false;
        }
    
        /// <summary>
        /// Writing "2" makes the enable check return false afterwards, and the missing-plugins flag
        /// is reset to "0".
        /// </summary>
        private void SetRegisterVizAIPluginInstallationCompleted() {
            string vizRegistrykey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\ZennoNia\\Version";
            try {
                Microsoft.Win32.Registry.SetValue(vizRegistrykey, "VizAIEnablePluginsInstallation", "2");
                Microsoft.Win32.Registry.SetValue(vizRegistrykey, "VizAIInstallationDueToMissingPlugins", "0");
            } catch { }
        }
    
        /// <summary>
        /// A missing value yields "0", which the caller treats as a fresh install; if reading
        /// fails, the previous static value is returned.
        /// </summary>
        public string RetrieveCurrentVizAIPluginVersion() {
            string registryKeyValue = "HKEY_LOCAL_MACHINE\\SOFTWARE\\ZennoNia\\Version";
            try {
                var value = Microsoft.Win32.Registry.GetValue(registryKeyValue, "VizAIPluginVersion", "0");
                if (value != null) {
                    PluginCurrVersion = value.ToString();
                }
            } catch { }

            return PluginCurrVersion;
        }
        
        /// <summary>
        /// Only the string "1" counts as required, and the result is also stored in
        /// IsInstallationRequiredDueToMissingPlugins.
        /// </summary>
        public bool RetrieveInstallationRequiredDueToMissingPlugins() {
            string registryKeyValueName = "HKEY_LOCAL_MACHINE\\SOFTWARE\\ZennoNia\\Version";
            try {
                var value = Microsoft.Win32.Registry.GetValue(registryKeyValueName, "VizAIInstallationDueToMissingPlugins", "0");
                if (value != null) {
                    bool isRequired = value.ToString() == "1";
                    IsInstallationRequiredDueToMissingPlugins = isRequired;
                    return isRequired;
                }
            } catch { }

            return false;
        }
    
        /// <summary>
        /// Stores the CDN version together with a local, sortable timestamp; returns false if
        /// either write throws.
        /// </summary>
        private bool RegisterPluginVersionNumber() {
            string registryKeyValueName = "HKEY_LOCAL_MACHINE\\SOFTWARE\\ZennoNia\\Version";
            try {
                Microsoft.Win32.Registry.SetValue(registryKeyValueName, "VizAIPluginVersion", PluginCDNVersion);
                string currentDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                Microsoft.Win32.Registry.SetValue(registryKeyValueName, "VizAIPluginInstallationDate", currentDateTime);
            }
            catch { 
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing if the downloaded file is absent. The installer is started through the
        /// shell and this method returns at once; EnableRaisingEvents makes Exited fire when it
        /// finishes.
        /// </summary>
        public void RunPluginInstaller() {
            try {
                if (!System.IO.File.Exists(PluginFullPath))
                    return;

                var psi = new ProcessStartInfo {
                    FileName = PluginFullPath,
                    CreateNoWindow = false,
                    UseShellExecute = true,
                };

                var process = new Process {
                    StartInfo = psi,
                    EnableRaisingEvents = true
                };

                process.Exited += InstallerProcess_Exited;
                process.Start();       
            } catch { }
        }

        /// <summary>
        /// Process.Exited runs on a thread-pool thread, so InstallationFinished subscribers are not
        /// called on the UI thread. Exit code 0 maps to Successful, 1 to FileIsCorrupted, and
        /// anything else to OtherError.
        /// </summary>
        private void InstallerProcess_Exited(object? sender, EventArgs e) {
            if (sender is Process installerProcess) {
                if (installerProcess.ExitCode == (int)InstallationResult.Successful) {
                    // If the registry write fails, PluginCurrVersion keeps the old version, and
                    // that old version is what the Successful event reports.
                    if(RegisterPluginVersionNumber()) {
                        PluginCurrVersion = PluginCDNVersion;
                        SetRegisterVizAIPluginInstallationCompleted();
                    }

                    OnInstallationFinished(new PluginInstallationFinishedEventArgs(InstallationResult.Successful, PluginCurrVersion));
                } else if (installerProcess.ExitCode == (int)InstallationResult.FileIsCorrupted) {
                    OnInstallationFinished(new PluginInstallationFinishedEventArgs(InstallationResult.FileIsCorrupted, PluginCurrVersion));
                } else {
                    OnInstallationFinished(new PluginInstallationFinishedEventArgs(InstallationResult.OtherError, PluginCurrVersion));
                }
            }
        }

        protected virtual void OnInstallationFinished(PluginInstallationFinishedEventArgs e) {
            InstallationFinished?.Invoke(this, e);
        }
    }
}
