using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.Win32;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Tidies what the app desktop's apps leave behind before it takes them over.
    /// </summary>
    public static class AppUtil
    {
        private const string AppDesktopRegistryPath = "Software\\ZennoNia\\AppDesktop\\";

        /// <summary>
        /// Microsoft Teams keeps running in the notification area when its window is closed
        /// ("runningOnClose" in its desktop-config.json). The app desktop closes an app by closing
        /// its main window and counts it as stopped when its process ends, so the setting is
        /// turned off. Nothing changes when Teams has no configuration for this user.
        /// </summary>
        public static void CleanTeamsConfig()
        {
            try
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (string.IsNullOrEmpty(appData))
                {
                    return;
                }
                string configPath = Path.Combine(appData, "Microsoft", "Teams", "desktop-config.json");
                if (!File.Exists(configPath))
                {
                    return;
                }
                JsonObject config = JsonNode.Parse(File.ReadAllText(configPath)) as JsonObject;
                JsonObject preferences = config?["appPreferenceSettings"] as JsonObject;
                if (preferences == null || preferences["runningOnClose"]?.GetValue<bool>() != true)
                {
                    return;
                }
                preferences["runningOnClose"] = false;
                File.WriteAllText(configPath, config.ToJsonString());
            }
            catch
            {
                // A configuration that cannot be read or written is left as it is.
            }
        }

        /// <summary>
        /// Removes the app desktop's per-app keys (HKCU\Software\ZennoNia\AppDesktop\&lt;FC4 name&gt;)
        /// of apps that the current app list no longer has.
        /// </summary>
        public static void CleanRegistry(List<AppModel> appModels)
        {
            try
            {
                using (RegistryKey appDesktopKey = Registry.CurrentUser.OpenSubKey(AppDesktopRegistryPath, true))
                {
                    if (appDesktopKey == null)
                    {
                        return;
                    }
                    var known = new HashSet<string>(appModels.Where(app => !string.IsNullOrEmpty(app.FC4Name)).Select(app => app.FC4Name), StringComparer.OrdinalIgnoreCase);
                    foreach (string name in appDesktopKey.GetSubKeyNames().Where(name => !known.Contains(name)))
                    {
                        appDesktopKey.DeleteSubKeyTree(name, false);
                    }
                }
            }
            catch
            {
                // Keys that cannot be removed stay.
            }
        }
    }
}
