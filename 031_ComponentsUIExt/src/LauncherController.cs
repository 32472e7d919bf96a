using System;
using Components.UI.Config;

namespace Components.UI.Ext
{
    /// <summary>
    /// The launcher side of a host's <see cref="Controllers"/>. The launcher configures the session
    /// before it starts a module, so a host starts configured; TriggerConfigured tells the host's
    /// parts (its windows, the media controller) that the host has set itself up for that session,
    /// and Closing that the module is closing. The configuration files and offsets are those that
    /// the launcher names for the module (empty when it names none).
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

        public void TriggerConfigured()
        {
            IsConfigured = true;
            Configured?.Invoke(this, EventArgs.Empty);
        }

        public void Closing()
        {
            IsConfigured = false;
        }
    }
}
