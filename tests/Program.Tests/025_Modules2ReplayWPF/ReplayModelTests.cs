using Components.UI.Config.Config2;
using Modules2.Replay.WPF;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Program.Tests.Modules2ReplayWPF
{
    // The replay's session data that runs without WPF: the tag sets (CSV and saved state). Clips,
    // playlists (with their EDL), undo snapshots and the playlist server go through WPF (README).
    public sealed class ReplayModelTests : IDisposable
    {
        private readonly string m_root = Directory.CreateTempSubdirectory("p025-").FullName;
        private readonly Show m_show;

        public ReplayModelTests()
        {
            string sessions = Path.Combine(m_root, "sessions");
            string drive = Path.Combine(m_root, "drivea");
            Directory.CreateDirectory(sessions);
            Directory.CreateDirectory(drive);
            Show.New(sessions, "Game", new List<ShowDrive> { new ShowDrive { m_drive_name = drive, m_camA = 1, m_camB = 2 } }, "", false);
            m_show = Show.Load(sessions, "Game");
        }

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        [Fact]
        public void TagsWrittenToCsvReadBackIntoTheirSets()
        {
            var written = new ObservableCollection<Tags> { new Tags("Plays", 0, 3), new Tags("Players", 1, 3) };
            written[0][0].Name = "Goal";
            written[0][2].Name = "Save, late";
            written[1][1].Name = "No. 9";
            string session = m_show.GetSessionPathOnDrive(0);
            Directory.CreateDirectory(session);
            using (var writer = new CsvFileWriter(Path.Combine(session, "TagsList.csv")))
            {
                foreach (Tags tags in written)
                    writer.WriteTags(tags);
            }

            var read = new ObservableCollection<Tags> { new Tags("", 0, 3), new Tags("", 1, 3) };
            Assert.True(read[0].LoadFromDisk(m_show, read));
            Assert.Equal(new[] { "Plays", "Players" }, read.Select(t => t.Name));
            Assert.Equal(new[] { "Goal", "", "Save, late" }, read[0].Select(t => t.Name));
            Assert.Equal("No. 9", read[1][1].Name);
        }

        [Fact]
        public void WithoutACsvEachTagSetLoadsFromItsSavedState()
        {
            // MainModel's fallback when no drive holds TagsList.csv: every set, the first one's
            // show not yet attached to the others, loads its own "TagsList{n}".
            m_show.SaveState("TagsList1", new XElement("tags", new XAttribute("name", "Players"),
                new XElement("tag", new XAttribute("name", "No. 9")), new XElement("tag", new XAttribute("name", "No. 10"))));

            var tags = new Tags("Tags 2", 1, 3);
            Assert.True(tags.LoadFromDisk(m_show, "TagsList1"));
            Assert.Equal("Players", tags.Name);
            Assert.Equal(new[] { "No. 9", "No. 10" }, tags.Select(t => t.Name));
        }
    }
}
