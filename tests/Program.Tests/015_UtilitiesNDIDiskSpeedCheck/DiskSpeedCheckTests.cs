using System;
using System.IO;
using Utilities.NDI.DiskSpeedCheck;
using Utilities.NDI.DiskSpeedCheck.Tests;
using Xunit;

namespace Program.Tests.DiskSpeedCheck
{
    public class DiskSpeedCheckTests
    {
        [Fact]
        public void WriterThenReaderMeasureA32MegabyteFile()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string file = Path.Combine(folder, "test.ndst");
            const long size = 32 * 1024 * 1024;

            try
            {
                var writer = new DiskSpeedWriter(file, size);
                var reader = new DiskSpeedReader(file, size);
                writer.Execute();
                long written = new FileInfo(file).Length;
                reader.Execute();

                Assert.Equal(size, written);
                Assert.True(writer.CalculatedSpeed > 0 && writer.TestDuration > 0);
                Assert.True(reader.CalculatedSpeed > 0 && reader.TestDuration > 0);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ReaderWithoutAFileMeasuresNothing()
        {
            var reader = new DiskSpeedReader(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ndst"), 32 * 1024 * 1024);
            reader.Execute();

            Assert.Equal(0f, reader.CalculatedSpeed);
        }

        [Fact]
        public void CommandLineAcceptsEveryArgumentForm()
        {
            CommandParser.ReadCommandLine(new[] { "/PATH=/tmp/media", "-size", "64", "/itest", "-size", "128" });

            Assert.Equal("/tmp/media", CommandParser.GetCommandLineArg("path"));
            Assert.Equal("128", CommandParser.GetCommandLineArg("size"));
            Assert.Equal(string.Empty, CommandParser.GetCommandLineArg("itest"));
            Assert.True(CommandParser.ContainsSwitch("ITEST"));
            Assert.Null(CommandParser.GetCommandLineArg("other"));
        }
    }
}
