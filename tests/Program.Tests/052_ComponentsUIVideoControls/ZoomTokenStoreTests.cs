using System;
using System.IO;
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

            // SHA-256 of "director@example.com_token-1", in lower-case hex.
            using (JsonDocument stored = JsonDocument.Parse(File.ReadAllText(file)))
            {
                Assert.Equal("c794630969d653890a6a9a8167a60cbdf367179b79190bd90d4f2296353c116a", stored.RootElement.GetProperty("code").GetString());
            }

            ZoomTokenStore.Logout();

            Assert.False(File.Exists(file));
        }
    }
}
