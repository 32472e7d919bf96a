/*
 * Plain data holder for one plugin's state: its name, path, the affected feature, and flags for
 * missing state, switcher errors and posting or showing a notification.
 */
namespace Modules.UI
{
    public class GalvavikAIPlugin
    {
        public GalvavikAIPluginName PluginName { get; set; }

        public string PluginPath { get; set; }

        public bool IsPluginPreviousStateMissing { get; set; }

        public bool IsPluginMissing { get; set; }

        public bool SwitcherReportedError { get; set; }

        public bool IsNotificationPosted { get; set; }

        public bool IsShowingNotification { get; set; }

        public GalvavikAIFeatureAffected AIFeatureAffected { get; set; }
    }
}
