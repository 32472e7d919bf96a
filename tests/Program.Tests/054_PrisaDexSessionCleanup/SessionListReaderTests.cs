using System;
using System.IO;
using PrisaDex.SessionCleanup;
using Xunit;

namespace Program.Tests.PrisaDexSessionCleanup
{
    // Stands for ProgressWindow's cleanup run (054's first-commit caller, a WPF window, so it does not
    // run here): GatherClipLists/GatherPlaylists and ExtractFromCliplist/ExtractFromPlaylist export
    // every clip of a session's clip lists and playlists, as the replay saves them, before the
    // session is deleted.
    public sealed class SessionListReaderTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "p054-" + Guid.NewGuid().ToString("N"));

        public SessionListReaderTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        private string Write(string name, string xml)
        {
            string path = Path.Combine(m_dir, name);
            File.WriteAllText(path, xml);
            return path;
        }

        [Fact]
        public void ClipListGivesEachClipsInputsAndFrames()
        {
            string path = Write("ClipList0", @"<clip_list name=""CLIPS 1"">
  <clip id=""7"" frame_rate=""59.94"" audio_level=""0"" audio_enabled=""true"" start=""100"" end=""200"" in=""110"" out=""112.5"" track=""3"">
    <setting alias=""Goal"" /><setting /><setting alias=""Started Recording 12:00"" />
  </clip>
  <clip id=""8"" frame_rate=""30"" start=""0"" end=""0"" in=""1"" out=""1.7976931348623157E+308"" track=""-1"" path=""*0*\imports\a.mov"">
    <setting alias=""Replay"" />
  </clip>
</clip_list>");

            var list = new ClipListReader(path);

            Assert.Equal("CLIPS 1", list.ListName);
            Assert.Equal(2, list.Clips.Count);
            ClipDetails recorded = list.Clips[0];
            Assert.Equal(7, recorded.ClipID);
            Assert.Equal(3, recorded.TrackNum);
            Assert.Null(recorded.FilePath);
            // One name an input, in input order; an input without a name is unnamed.
            Assert.Equal(new[] { "Goal", "", "Started Recording 12:00" }, recorded.AliasList);
            Assert.Equal((599, 749), recorded.GetInOutFrames("source.mov"));

            ClipDetails imported = list.Clips[1];
            Assert.Equal(-1, imported.TrackNum);
            Assert.Equal(@"*0*\imports\a.mov", imported.FilePath);
            // A clip still open at the end of its file runs to the last frame.
            Assert.Equal((30, int.MaxValue), imported.GetInOutFrames("a.mov"));

            // Read as empty, a damaged list would let its session be deleted with nothing exported.
            Assert.ThrowsAny<Exception>(() => new ClipListReader(Write("ClipList1", "<clip_list name=\"CLIPS 2\"><clip id=\"1\"")));
        }

        [Fact]
        public void PlaylistGivesItemsWithInputsFromOne()
        {
            string path = Write("Playlist0", @"<playlist name=""PLAYLIST 1"" boost_audio_level=""false"">
  <music_track />
  <playlist_item id=""12-3"" name=""Save"" frame_rate=""50"" in=""20"" out=""24"" start=""10"" track_num=""4"" input_num=""1"" />
  <playlist_item id=""13"" frame_rate=""25"" in=""0"" out=""2"" start=""0"" file_path=""?MEDIA01?clips\b.mov"" track_num=""-1"" input_num=""-1"" />
</playlist>");

            var list = new PlayListReader(path);

            Assert.Equal("PLAYLIST 1", list.ListName);
            Assert.Equal(2, list.Items.Count);
            PlayListClip recorded = list.Items[0];
            Assert.Equal("12-3", recorded.ItemID);
            Assert.Equal("Save", recorded.Name);
            Assert.Equal(4, recorded.TrackNum);
            // The replay saves the second input as 1; its recorded files are named Stream2.
            Assert.Equal(2, recorded.InputNum);
            Assert.Equal((500, 700), recorded.GetInOutFrames("source.mov"));

            PlayListClip file = list.Items[1];
            Assert.Equal("", file.Name);
            Assert.Equal(-1, file.InputNum);
            Assert.Equal(@"?MEDIA01?clips\b.mov", file.FilePath);
            Assert.Equal((0, 50), file.GetInOutFrames("b.mov"));

            Assert.ThrowsAny<Exception>(() => new PlayListReader(Write("Playlist1", "")));
        }
    }
}
