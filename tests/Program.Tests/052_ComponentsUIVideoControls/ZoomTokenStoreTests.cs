using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Components.UI.VideoControls.AppDesktop.Zoom;
using Xunit;

namespace Program.Tests.ComponentsUIVideoControls
{
    // The Zoom sign-in is remembered as a hashed code in %ProgramData%\selroto\zoom.json; signing
    // out deletes it. (ProgramData has no value on Linux: the test gives it a temporary folder
    // before the store first reads it.)
    public sealed class ZoomTokenStoreTests : IDisposable
    {
        private readonly string m_root = Directory.CreateTempSubdirectory("p052-zoom-").FullName;

        public ZoomTokenStoreTests()
        {
            Environment.SetEnvironmentVariable("ProgramData", m_root);
        }

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        [Fact]
        public void SignInIsKeptAsAHashedCodeAndSignOutDeletesIt()
        {
            string file = Path.Combine(m_root, "selroto", "zoom.json");
            ZoomTokenStore.Logout();
            Assert.False(File.Exists(file));

            ZoomTokenStore.Save(new ServiceResponse { Jwt = "token-1", UserInfo = new UserInfo { Email = "director@example.com" } });

            string expected = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("director@example.com_token-1"))).ToLowerInvariant();
            using (JsonDocument stored = JsonDocument.Parse(File.ReadAllText(file)))
            {
                Assert.Equal(expected, stored.RootElement.GetProperty("code").GetString());
            }

            ZoomTokenStore.Logout();

            Assert.False(File.Exists(file));
        }
    }
}
