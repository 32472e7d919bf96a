/*
 * Carries the outcome of a plugin installer run and the version recorded afterwards;
 * InstallationResult values are compared against the installer's exit code.
 */
using System;

namespace PrisaDex.XDControlPanel {
    public enum InstallationResult {
        Successful,
        FileIsCorrupted,
        OtherError
    }

    public class PluginInstallationFinishedEventArgs : EventArgs {
        public readonly InstallationResult InstallationResult;
        public readonly string PluginCurrVersion;

        public PluginInstallationFinishedEventArgs(InstallationResult installationResult, string pluginCurrVersion) {
            InstallationResult = installationResult;
            PluginCurrVersion = pluginCurrVersion;
        }
    }
}
