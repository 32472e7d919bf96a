using System;
using System.Xml.Linq;
using Components.UI.Config;

namespace Components.UI.Ext
{
    /// <summary>
    /// The launcher side of a host's <see cref="Controllers"/>. The launcher configures the session
    /// before it starts a module, so a host starts configured; TriggerConfigured marks it
    /// configured and, when it was not, tells the host's parts (its windows, the media controller)
    /// through Configured; Closing marks the module closing. The configuration files and offsets are those that
    /// the launcher names for the module in its &lt;parameters&gt; (empty when it names none).
    /// </summary>
    public class LauncherController
    {
        public bool IsConfigured { get; private set; } = true;

        public event EventHandler Configured;

        public string ShortcutFileName { get; set; }
        public string ShortcutServerName { get; set; }
        public string ShortcutOutputCommand { get; set; }
        public DirectoryProperties.ShortcutType ShortcutDirectoryType { get; set; } = DirectoryProperties.ShortcutType.Config;
        public string ExtensionsConfigFile { get; set; }
        public DirectoryProperties.ShortcutType ExtensionsConfigDirectoryType { get; set; } = DirectoryProperties.ShortcutType.Config;
        public string FileBrowserConfigFile { get; set; }
        public DirectoryProperties.ShortcutType FileBowserConfigDirectoryType { get; set; } = DirectoryProperties.ShortcutType.Config;
        public string NetInputOffsetStr { get; set; }
        public string NetInMediaOffsetStr { get; set; }

        /// <summary>
        /// Reads the module's &lt;parameters&gt;: &lt;shortcuts_config filename dir&gt; (its &lt;ui_output
        /// name&gt; is where the shortcut bus sends its commands), &lt;extensions filename dir&gt;,
        /// &lt;filebrowser filename dir&gt; and &lt;settings net_input_offset net_in_media_offset&gt;. The
        /// shortcut bus serves the module's command input. A directory that is not given stays
        /// Config; parameters that are not XML name no files.
        /// </summary>
        public void ReadParameters(string parameters, string commandInput)
        {
            ShortcutServerName = commandInput;

            XElement root;
            try
            {
                root = XElement.Parse(parameters);
            }
            catch (Exception)
            {
                return;
            }

            foreach (XElement element in root.Elements())
            {
                string dir = (string)element.Attribute("dir");
                switch (element.Name.LocalName)
                {
                    case "shortcuts_config":
                        ShortcutFileName = (string)element.Attribute("filename");
                        if (dir != null)
                            ShortcutDirectoryType = DirectoryProperties.GetShortcutType(dir);
                        foreach (XElement output in element.Elements("ui_output"))
                            ShortcutOutputCommand = (string)output.Attribute("name");
                        break;
                    case "extensions":
                        ExtensionsConfigFile = (string)element.Attribute("filename");
                        if (dir != null)
                            ExtensionsConfigDirectoryType = DirectoryProperties.GetShortcutType(dir);
                        break;
                    case "filebrowser":
                        FileBrowserConfigFile = (string)element.Attribute("filename");
                        if (dir != null)
                            FileBowserConfigDirectoryType = DirectoryProperties.GetShortcutType(dir);
                        break;
                    case "settings":
                        NetInputOffsetStr = (string)element.Attribute("net_input_offset") ?? NetInputOffsetStr;
                        NetInMediaOffsetStr = (string)element.Attribute("net_in_media_offset") ?? NetInMediaOffsetStr;
                        break;
                }
            }
        }

        /// <summary>
        /// Marks the host configured; Configured is raised only when it was not configured before
        /// (a host that starts configured, or has been told once, is not told again).
        /// </summary>
        public void TriggerConfigured()
        {
            if (IsConfigured)
            {
                return;
            }
            IsConfigured = true;
            Configured?.Invoke(this, EventArgs.Empty);
        }

        public void Closing()
        {
            IsConfigured = false;
        }
    }
}
