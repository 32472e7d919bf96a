using System;
using System.IO;
using System.Threading;
using Components.UI.VideoControls.AppDesktop.RegionCapture;
using Xunit;

namespace Program.Tests.ComponentsUIVideoControls
{
    // The region-capture apps that the user adds to the app desktop, kept in AppsUser.xml.
    public sealed class UserAppsTests : IDisposable
    {
        private readonly string m_root = Directory.CreateTempSubdirectory("p052-apps-").FullName;

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        [Fact]
        public void AppsAreSavedAndLoadedBack()
        {
            string file = Path.Combine(m_root, "AppsUser.xml");
            var apps = new UserApps();
            apps.Apps.Add(new UserApp { DisplayName = "Slides", ExePath = @"C:\Apps\slides.exe", Arguments = "-show", ID = UserApps.GetID(), Enabled = true });
            apps.Apps.Add(new UserApp { DisplayName = "FaceTime", ID = UserApp.BuiltinToggleID, Enabled = false });

            apps.Save(file);

            // Save writes in the background.
            UserApps loaded = null;
            for (int i = 0; i < 200 && (loaded == null || loaded.Apps.Count < 2); i++)
            {
                Thread.Sleep(50);
                loaded = File.Exists(file) ? UserApps.Load(file) : null;
            }
            Assert.NotNull(loaded);
            Assert.Equal(2, loaded.Apps.Count);
            Assert.Equal("Slides", loaded.Apps[0].DisplayName);
            Assert.Equal(@"C:\Apps\slides.exe", loaded.Apps[0].ExePath);
            Assert.Equal("-show", loaded.Apps[0].Arguments);
            Assert.Equal(8, loaded.Apps[0].ID.Length);
            Assert.True(loaded.Apps[0].Enabled);
            Assert.Equal(UserApp.BuiltinToggleID, loaded.Apps[1].ID);
            Assert.False(loaded.Apps[1].Enabled);
            Assert.Contains("<UserApp DisplayName=\"Slides\"", File.ReadAllText(file));
        }

        [Fact]
        public void AFileThatIsNotAnAppListLoadsAsNull()
        {
            string file = Path.Combine(m_root, "AppsUser.xml");
            File.WriteAllText(file, string.Empty);

            Assert.Null(UserApps.Load(file));
            Assert.Null(UserApps.Load(Path.Combine(m_root, "missing.xml")));
        }
    }
}
