using Framework.UI.Admin.SecureSettings;
using Xunit;

namespace Program.Tests.FrameworkUIAdmin
{
    // launcher_settings.xml: the settings as XML (XmlUtil).
    public class SecureSettingsTests
    {
        private static readonly System.Type[] Known = { typeof(SecureSettings) };

        [Fact]
        public void SettingsComeBackFromTheirXml()
        {
            var settings = new SecureSettings { NetworkSettings = new NetworkSettings { EnableInsecureNetworking = true } };

            string xml = XmlUtil<SecureSettings>.Serialize(settings, Known);

            Assert.Contains("enable_insecure_networking=\"true\"", xml);
            Assert.True(XmlUtil<SecureSettings>.Deserialize(xml, Known).NetworkSettings.EnableInsecureNetworking);
        }
    }
}
