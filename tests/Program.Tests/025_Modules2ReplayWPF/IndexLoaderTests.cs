using Modules2.Replay.WPF;
using System;
using System.IO;
using Xunit;

namespace Program.Tests.Modules2ReplayWPF
{
    // The recorders' index files give the replay its frame positions: a header, then fixed-size
    // items read one by one (IndexLoader.Load reads them so, through the native file handle).
    public sealed class IndexLoaderTests : IDisposable
    {
        private readonly string m_root = Directory.CreateTempSubdirectory("p025-index-").FullName;

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        [Fact]
        public void AMovIndexGivesItsFormatAndTheFramesSizesAndTimes()
        {
            string path = Path.Combine(m_root, "cam1.index");
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(0UL);                                   // start time offset
                writer.Write(0x61766331u);                           // data format
                writer.Write((ushort)1920);
                writer.Write((ushort)1080);
                writer.Write((ushort)((3 << 6) | (1 << 10)));        // 25 fps, progressive
                writer.Write((ushort)3600);                          // frame duration
                writer.Write(0u);
                writer.Write(4096L);                                 // the frame's file offset
                writer.Write((90000L << 28) | 1234L);                // PTS 1 s at 90 kHz, 1234 bytes
                writer.Write(40L);                                   // time code
            }

            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                Assert.True(IndexLoader.Read(reader, out MovHeader header));
                Assert.Equal(1080, header.yRes);
                Assert.Equal(25.0, header.FrameRate);
                Assert.True(header.Progressive);
                Assert.True(IndexLoader.Read(reader, out MovItem item));
                Assert.Equal(4096L, item.FileOffset);
                Assert.Equal(1234L, item.Size);
                Assert.Equal(10000000L, item.PTS);
                Assert.False(IndexLoader.Read(reader, out MovItem _));
            }
        }
    }
}
