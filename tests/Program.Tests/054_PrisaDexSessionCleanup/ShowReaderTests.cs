using System;
using System.Collections.Generic;
using System.IO;
using Components.UI.Config.Config2;
using PrisaDex.SessionCleanup;
using Xunit;

namespace Program.Tests.PrisaDexSessionCleanup
{
    // Stands for ProgressWindow.CleanProc and GetSourceFilename (054's first-commit callers, a WPF
    // window, so they do not run here): the cleanup finds each input's recordings on the session's
    // drives, and deletes them for inputs 1 to MaxRecordingInput once the session is exported.
    public sealed class ShowReaderTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "p054-" + Guid.NewGuid().ToString("N"));
        private readonly string m_sessions;
        private readonly string m_primary;
        private readonly string m_backup;

        public ShowReaderTests()
        {
            m_sessions = Directory.CreateDirectory(Path.Combine(m_dir, "Sessions")).FullName;
            m_primary = Directory.CreateDirectory(Path.Combine(m_dir, "DriveA")).FullName;
            m_backup = Directory.CreateDirectory(Path.Combine(m_dir, "DriveB")).FullName;
            Show.New(m_sessions, "Game",
                new List<ShowDrive> { new ShowDrive { m_drive_name = m_primary, m_camA = 1, m_camB = 2 } },
                new List<ShowDrive> { new ShowDrive { m_drive_name = m_backup, m_camA = 3, m_camB = 0 } },
                "");
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void SessionGivesItsInputsDrivesAndFileNames()
        {
            var show = new ShowReader(Path.Combine(m_sessions, "Game"));

            Assert.Equal("Game", show.SessionName);
            Assert.Equal(3, show.MaxRecordingInput);
            Assert.NotNull(show.RecordingDrive(1));
            Assert.NotNull(show.RecordingDrive(3));
            Assert.Null(show.RecordingDrive(4));
            Assert.Equal("Zennonia_ReplayX_Stream2_Track5.mov", string.Format(show.FilenameFormat, 2, 5));
        }
    }
}
