using System;
using System.IO;
using System.Xml.Linq;
using Components.UI.Config;
using XD300_Launcher;
using Xunit;

namespace Program.Tests.XD300Launcher
{
    // A session's media lie in its folder in each "session_dirs" folder of the launcher
    // configuration, which the launcher reads with ConfigParser.
    public sealed class SessionMediaTests : IDisposable
    {
        private readonly string m_root = Directory.CreateTempSubdirectory("p039").FullName;
        private readonly string m_clips;

        public SessionMediaTests()
        {
            m_clips = Path.Combine(m_root, "Clips");
            new ConfigParser("3P2", "Game", null).Parse(new XElement("product",
                new XElement("directories", new XElement("dir", new XAttribute("tag", "session_dirs"), new XAttribute("path", m_clips)))), false);
        }

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        // Media import skips a file already in the session, at any depth below its folder.
        [Fact]
        public void FileBelowTheSessionFolderIsInternal()
        {
            string session = Path.Combine(m_clips, "Game");
            Directory.CreateDirectory(Path.Combine(session, "Take 1"));
            File.WriteAllText(Path.Combine(session, "Take 1", "b.mov"), "take");

            Assert.True(new BackupAgent("Game").IsFileInternalToSession(Path.Combine(session, "Take 1", "b.mov")));
        }

        [Fact]
        public void FilesOutsideTheSessionOrMissingAreExternal()
        {
            File.WriteAllText(Path.Combine(m_root, "outside.mov"), "clip");
            var agent = new BackupAgent("Game");
            Assert.False(agent.IsFileInternalToSession(Path.Combine(m_root, "outside.mov")));
            Assert.False(agent.IsFileInternalToSession(Path.Combine(m_clips, "Game", "gone.mov")));
            Assert.Throws<DirectoryNotFoundException>(() => agent.CopyDirectory(Path.Combine(m_root, "none"), Path.Combine(m_root, "copy")));
        }
    }
}
