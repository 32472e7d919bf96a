using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Controls
{
    /// <summary>
    /// Shows which NDI Tools are installed (the newest "NDI n Tools" folder under the NDI program
    /// folder) and tells its window, through <see cref="IsNdiToolsInstalledChanged"/>, whether any
    /// are: the hosted apps' Bridge needs them.
    /// </summary>
    public class NdiVersionCheckerControl : ContentControl
    {
        private bool? m_isNdiToolsInstalled;

        public event EventHandler<bool> IsNdiToolsInstalledChanged;

        public NdiVersionCheckerControl()
        {
            Loaded += (_, _) => Check();
        }

        /// <summary>
        /// The NDI program folder the tools are looked for in.
        /// </summary>
        public static string NdiFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "NDI");

        /// <summary>
        /// Looks for the tools again; the event is raised when the answer differs from the last one.
        /// </summary>
        public void Check()
        {
            string tools = Directory.Exists(NdiFolder)
                ? Directory.GetDirectories(NdiFolder, "NDI * Tools").Select(Path.GetFileName).OrderBy(name => name.Length).ThenBy(name => name, StringComparer.Ordinal).LastOrDefault()
                : null;
            Content = tools ?? "NDI Tools are not installed";
            bool installed = tools != null;
            if (m_isNdiToolsInstalled != installed)
            {
                m_isNdiToolsInstalled = installed;
                IsNdiToolsInstalledChanged?.Invoke(this, installed);
            }
        }
    }
}
