using System;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Ext;
using Xunit;

namespace Program.Tests.ComponentsUIExt
{
    // The playback engine's progress message as PlaybackController keeps it (PlaybackProgress).
    public class PlaybackProgressTests
    {
        [Fact]
        public void ProgressMessageIsReadAndCopied()
        {
            var progress = new PlaybackProgress();
            long ticks = new DateTime(2024, 1, 1, 1, 2, 3, 500).Ticks;
            progress.Update(XElement.Parse($"<progress speed_num=\"-1\" speed_den=\"2\" proj_id=\"4\" project_time=\"900\" project_len=\"3000\" " +
                $"file_id=\"7\" stream_num=\"2\" aux_stream_num=\"3\" file_fr_num=\"25\" file_fr_den=\"1\" file_tc=\"{ticks}\" localized=\"3\" media_missing=\"2\"/>"));

            var copy = new PlaybackProgress();
            progress.Swap(copy);
            Assert.Equal(-0.5, copy.m_Speed);
            Assert.Equal(4, copy.m_ProjectId);
            Assert.Equal(900, copy.m_ProjectTime);
            Assert.Equal(3000, copy.m_ProjectLength);
            Assert.Equal(7, copy.m_ItemId);
            Assert.Equal(2, copy.m_ItemCameraAngle);
            Assert.Equal(3, copy.m_ItemThumbAngle);
            Assert.Equal(25.0, copy.m_ItemFrameRate);
            // Only the time of day of the timecode counts.
            Assert.Equal(3723.5, copy.m_ItemTime);
            // Only bit 0 of each flag is read.
            Assert.True(copy.m_Islocalized);
            Assert.False(copy.m_IsMediaMissing);
        }

        [Fact]
        public void MissingValuesFallBackToTheSwitcherRateAndNoTimecode()
        {
            var progress = new PlaybackProgress();
            progress.Update(XElement.Parse("<progress file_fr_num=\"25\"/>"));

            Assert.Equal(0.0, progress.m_Speed);
            Assert.Equal(-1, progress.m_ProjectId);
            Assert.Equal(-1, progress.m_ItemId);
            Assert.Equal(-1, progress.m_ItemThumbAngle);
            // A rate without a denominator is not taken.
            Assert.Equal(SwitcherProperties.Framerate, progress.m_ItemFrameRate);
            Assert.Equal(-1.0, progress.m_ItemTime);
        }
    }
}
