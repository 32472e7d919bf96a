using System;
using System.IO;
using Framework.UI.Admin;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests.FrameworkUIAdmin
{
    // FeatureRegistration keeps the paid features in zennonia-features.v1.json under the all-users
    // profile; it reads the file when it is made and writes it back after checking each feature.
    public sealed class FeatureRegistrationTests : IDisposable
    {
        private readonly string m_profile = Path.Combine(Path.GetTempPath(), "p053-" + Guid.NewGuid().ToString("N"));
        private readonly string m_previous = Environment.GetEnvironmentVariable("AllUsersProfile");
        private readonly string m_file;

        public FeatureRegistrationTests()
        {
            Directory.CreateDirectory(m_profile);
            Environment.SetEnvironmentVariable("AllUsersProfile", m_profile);
            m_file = Path.Combine(m_profile, @"ZennoNia\Features\zennonia-features.v1.json");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("AllUsersProfile", m_previous);
            Directory.Delete(m_profile, true);
        }

        [Fact]
        public void FeatureWithoutSerialOrUnlockDataIsDropped()
        {
            File.WriteAllText(m_file, new JObject { ["old_feature"] = new JObject { ["display_name"] = "Old" } }.ToString());

            var features = new FeatureRegistration();

            Assert.False(features.IsThereAtLeastOneFeature);
            Assert.False(features.IsFeatureInstalled("old_feature"));
            Assert.Empty(JObject.Parse(File.ReadAllText(m_file)));
        }

        [Fact]
        public void UnreadableFileStartsEmpty()
        {
            File.WriteAllText(m_file, "not json");

            new FeatureRegistration();

            Assert.Empty(JObject.Parse(File.ReadAllText(m_file)));
        }
    }
}
