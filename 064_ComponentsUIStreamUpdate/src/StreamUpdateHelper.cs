// The streaming plug-in's installed and available versions, as the Updater keeps them (022's daily stream update check).
namespace Components.UI.StreamUpdate
{
    /// <summary>
    /// The streaming plug-in's versions and where its update is fetched from.
    /// </summary>
    public class StreamUpdateConfig
    {
        public int InstalledVersion { get; set; }
        public int AvailableVersion { get; set; }
        public string DownloadUrl { get; set; }
        public bool UserSelectedInstall { get; set; }
    }

    public static class StreamUpdateHelper
    {
        /// <summary>
        /// Reads the plug-in's versions again (the registry, then the version file when one is
        /// named) and hands them back.
        /// </summary>
        public static StreamUpdateConfig SetUpdateParams()
        {
            Updater updater = Updater.Instance;
            updater.GetCurrentValues();
            updater.GetVersionInfo();
            return new StreamUpdateConfig
            {
                InstalledVersion = updater.InstalledVersion,
                AvailableVersion = updater.AvailableVersion,
                DownloadUrl = updater.DownloadUrl,
                UserSelectedInstall = updater.UserSelectedInstall
            };
        }
    }
}
