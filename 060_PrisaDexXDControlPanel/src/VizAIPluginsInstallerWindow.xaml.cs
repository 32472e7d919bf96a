/*
 * Stages of the plugin flow: none, downloading, then installing.
 */
namespace PrisaDex.XDControlPanel {
    public enum VizAIPluginStep {
        None,
        DownloadingPlugin,
        InstallingPlugin
    }
}
