using PrisaDex.XDControlPanel;
using Xunit;

namespace Program.Tests.XDControlPanel
{
    // The AI plug-in installer compares the installed version with the one the CDN lists, part by
    // part as numbers: a newer CDN version, or one with a further part, needs the installation.
    public sealed class VizAIPluginsInstallerTests
    {
        [Theory]
        [InlineData("2.10.0", "2.9.5", false)]
        [InlineData("2.9.5", "2.10.0", true)]
        [InlineData("2.10", "2.10.1", true)]
        [InlineData("3", "2.10.1", false)]
        public void InstallationIsRequiredOnlyWhenTheCdnVersionIsNewer(string installed, string cdn, bool required)
        {
            VizAIPluginsInstaller.PluginCurrVersion = installed;
            var installer = new VizAIPluginsInstaller { PluginCDNVersion = cdn };

            installer.CompareVersions();

            Assert.Equal(required, installer.InstallationRequired);
        }
    }
}
