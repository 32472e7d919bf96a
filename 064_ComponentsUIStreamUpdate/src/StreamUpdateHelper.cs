// The daily stream update check (022's top bar takes its result).
namespace Components.UI.StreamUpdate
{
    /// <summary>
    /// The result of a stream update check, handed to the top bar; the versions it read stay in the
    /// Updater.
    /// </summary>
    public class StreamUpdateConfig
    {
    }

    public static class StreamUpdateHelper
    {
        /// <summary>
        /// Reads the plug-in's versions again into the Updater (the registry, then the version file
        /// when one is named).
        /// </summary>
        public static StreamUpdateConfig SetUpdateParams()
        {
            Updater updater = Updater.Instance;
            updater.GetCurrentValues();
            updater.GetVersionInfo();
            return new StreamUpdateConfig();
        }
    }
}
