using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ApplicationLauncherLibrary;
using Framework.UI.Admin;
using Program.Tests.ApplicationLauncherBootStrap;
using Xunit;

namespace Program.Tests.XD300Launcher
{
    // Launching the replay for a session: after the window's CreateLauncherScript (WPF) has
    // written qkt44h.xml, MainWindow.Start has the product config customize it for the session
    // (ThreePlayBaseConfig.CustomizeLauncherScript) and starts the launcher (062) on it, which
    // hands each module its parameters.
    public sealed class LaunchConfigurationTests : IDisposable
    {
        // Lower case: the config keeps drive names lower-cased, as Windows' drives compare.
        private readonly string m_root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p039-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(m_root, true);
            while (RecordingModule.Received.TryDequeue(out _)) { }
        }

        [Fact]
        public void TheLauncherStartsTheModulesWithTheSessionsRecordPaths()
        {
            while (RecordingModule.Received.TryDequeue(out _)) { }
            string sessions = Path.Combine(m_root, "sessions");
            string drive = Path.Combine(m_root, "drive");
            Directory.CreateDirectory(sessions);
            Directory.CreateDirectory(drive);
            // The module file is found beside the launcher: this test assembly stands for it.
            string module = Path.GetFileName(typeof(RecordingModule).Assembly.Location);
            string launcherPath = Path.Combine(m_root, "qkt44h.xml");
            new XElement("product",
                new XElement("module", new XAttribute("filename", module),
                    new XElement("parameters", new XElement("config", new XElement("record_configs",
                        new XElement("settings"), new XElement("settings")))))).Save(launcherPath);

            // The session was made on its recording drive (MainWindow's new session).
            var config = new ThreePlay3P2();
            config.SetDriveRecordings(drive, 1, 2);
            Assert.True(config.CreateNewSession(sessions, "Game"));
            Assert.True(config.CustomizeLauncherScript(launcherPath, sessions, "Game"));
            new ApplicationLauncherClass().Launch($"\"{launcherPath}\" /product={config.Name}");

            XElement parameters = XElement.Parse(Assert.Single(RecordingModule.Received));
            Assert.Equal(new[]
            {
                Path.Combine(drive, "sessions", "Game", "Zennonia_ReplayX_Stream1_Track%d.mov"),
                Path.Combine(drive, "sessions", "Game", "Zennonia_ReplayX_Stream2_Track%d.mov"),
            }, parameters.Descendants("settings").Select(s => (string)s.Attribute("path")));
        }
    }
}
