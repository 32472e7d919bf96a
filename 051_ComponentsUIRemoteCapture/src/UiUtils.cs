using System.Diagnostics;
using System.IO;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// The part of UiUtils that the remote-capture windows add to the replay module's searches,
    /// popup helpers and preview sizing: folders shared on the network.
    /// </summary>
    public static partial class UiUtils
    {
        /// <summary>
        /// Shares the folder on the network under the name, with full access for everyone (Windows'
        /// "net share"); a folder that does not exist is made first.
        /// </summary>
        public static void SharePath(string path, string shareName)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(shareName) || path.Contains('"') || shareName.Contains('"'))
            {
                return;
            }

            string folder = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            Directory.CreateDirectory(folder);
            RunNetShare(string.Format("share \"{0}\"=\"{1}\" /Grant:Everyone,Full /unlimited", shareName, folder));
        }

        /// <summary>
        /// Stops sharing the folder shared under the name.
        /// </summary>
        public static void UnshareSharePath(string shareName)
        {
            if (string.IsNullOrEmpty(shareName) || shareName.Contains('"'))
            {
                return;
            }

            RunNetShare(string.Format("share \"{0}\" /delete /y", shareName));
        }

        private static void RunNetShare(string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("net.exe", arguments) { UseShellExecute = false, CreateNoWindow = true }))
            {
                process.WaitForExit(5000);
            }
        }
    }
}
