using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Reflection;
using System.Xml.Linq;
using Framework.UI.Admin;
using Xunit;

namespace Program.Tests.FrameworkUIAdmin
{
    // ThreePlayBaseConfig prepares a replay session: the drives that record each camera, the
    // session (Config2.Show) and the record paths of the launcher configuration.
    public sealed class ReplaySessionTests : IDisposable
    {
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "p053-" + Guid.NewGuid().ToString("N"));
        private readonly string m_sessions;
        private readonly string m_driveA;
        private readonly string m_driveB;
        private readonly string m_launcher;

        public ReplaySessionTests()
        {
            m_sessions = Path.Combine(m_root, "sessions");
            m_driveA = Path.Combine(m_root, "drivea");
            m_driveB = Path.Combine(m_root, "driveb");
            Directory.CreateDirectory(m_sessions);
            Directory.CreateDirectory(m_driveA);
            Directory.CreateDirectory(m_driveB);
            m_launcher = Path.Combine(m_root, "launcher.xml");
            new XElement("launcher",
                new XElement("constants", new XElement("define", new XAttribute("key", "#DEDICATED_THUMB_VOLUME"), new XAttribute("value", ""))),
                new XElement("module", new XAttribute("filename", "Modules2.Replay.WPF.dll"),
                    new XElement("parameters",
                        new XElement("input_tee_config", new XElement("outputs",
                            new XElement("video", Output("2"), Output("3")),
                            new XElement("audio", Output("2")))),
                        new XElement("config", new XElement("record_configs",
                            Enumerable.Range(0, 4).Select(i => new XElement("settings"))))))).Save(m_launcher);
        }

        private static XElement Output(string channel)
        {
            return new XElement("output", new XAttribute("channel", channel), new XAttribute("category", "ndi"));
        }

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        private string Recording(string drive, int camera)
        {
            return Path.Combine(drive, "sessions", "Game", $"Zennonia_ReplayX_Stream{camera}_Track%d.mov");
        }

        // A backup drive records the same cameras again: each second recording takes a settings
        // slot that no camera uses, and the NDI output of that slot follows it.
        [Fact]
        public void BackupRecordingsTakeFreeSlotsAndTheirOutputs()
        {
            var config = new ThreePlay3P2();
            config.SetDriveRecordings(1, 2, m_driveA, true);
            config.SetDriveRecordings(1, 2, m_driveB, false);

            Assert.True(config.CreateNewSession(m_sessions, "Game"));
            Assert.True(config.CustomizeLauncherScript(m_launcher, m_sessions, "Game"));

            XElement launcher = XElement.Load(m_launcher);
            XElement[] settings = launcher.Descendants("settings").ToArray();
            Assert.Equal(Recording(m_driveA, 1), (string)settings[0].Attribute("path"));
            Assert.Equal(Recording(m_driveA, 2), (string)settings[1].Attribute("path"));
            Assert.Equal(Recording(m_driveB, 1), (string)settings[2].Attribute("path"));
            Assert.Equal(Recording(m_driveB, 2), (string)settings[3].Attribute("path"));
            Assert.Equal(new[] { "1", "2", "1", "2" }, settings.Select(s => (string)s.Attribute("camera_num")));
            Assert.Equal(new[] { "0", "1" }, launcher.Descendants("video").Elements("output").Select(o => (string)o.Attribute("channel")));
            Assert.Equal(new[] { "0" }, launcher.Descendants("audio").Elements("output").Select(o => (string)o.Attribute("channel")));
        }

        [Fact]
        public void SpanningPathsListOnlyTheDrivesThatAreThere()
        {
            var config = new ThreePlay3P2();
            config.SetDriveRecordings(m_driveA, 1, 2);
            config.SetDriveRecordings(m_driveB, 3, 4);
            Assert.True(config.CustomizeLauncherScript(m_launcher, m_sessions, "Game"));
            Assert.True(config.AreAllSpannedDisksMounted(m_sessions, "Game"));

            Directory.Delete(m_driveB, true);

            Assert.Equal(new[] { Path.Combine(m_driveA, "sessions", "Game") }, config.GetDiskSpanningPaths(m_sessions, "Game"));
            Assert.False(config.AreAllSpannedDisksMounted(m_sessions, "Game"));
        }

        // The replay launcher's start of a session: its product's entry of the shipped launcher
        // script (a resource of Framework.UI.Admin, which it loads by pack URI) is saved as
        // qkt44h.xml, and the product config writes the session's record paths into it.
        [Fact]
        public void TheShippedScriptBecomesTheSessionsLauncherConfiguration()
        {
            var config = new ThreePlay440Config();
            Assembly assembly = typeof(ProductConfig).Assembly;
            XElement shipped;
            using (var resources = new ResourceReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources")))
            {
                shipped = XElement.Load((Stream)resources.Cast<System.Collections.DictionaryEntry>()
                    .Single(e => (string)e.Key == config.LauncherScriptPath.ToLowerInvariant()).Value);
            }
            string qkt44h = Path.Combine(m_root, "qkt44h.xml");
            XElement script = new XElement("product", shipped.Elements("product").Single(p => (string)p.Attribute("name") == config.Name).Elements());
            script.Save(qkt44h);
            config.SetDriveRecordings(m_driveA, 1, 2);
            config.SetDriveRecordings(m_driveB, 3, 4);

            Assert.True(config.CreateNewSession(m_sessions, "Game"));
            Assert.True(config.CustomizeLauncherScript(qkt44h, m_sessions, "Game"));

            XElement launcher = XElement.Load(qkt44h);
            Assert.Contains("Modules2.Replay.WPF.dll", launcher.Elements("module").Select(m => (string)m.Attribute("filename")));
            Assert.Equal(new[] { Recording(m_driveA, 1), Recording(m_driveA, 2), Recording(m_driveB, 3), Recording(m_driveB, 4) },
                launcher.Descendants("record_configs").Elements("settings").Select(s => (string)s.Attribute("path")));

            // The session now exists: a config that knows no drives finds the same paths in it.
            script.Save(qkt44h);
            Assert.True(new ThreePlay440Config().CustomizeLauncherScript(qkt44h, m_sessions, "Game"));
            Assert.Equal(Recording(m_driveB, 4), (string)XElement.Load(qkt44h).Descendants("record_configs").Elements("settings").Last().Attribute("path"));
        }

        [Fact]
        public void NoSessionWithoutACameraToRecord()
        {
            var config = new ThreePlay3P2();
            config.SetDriveRecordings(m_driveA, 0, 0);
            Assert.False(config.CreateNewSession(m_sessions, "Game"));
        }
    }
}
