using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Utilities.NDI.DiskSpeedCheck;
using Xunit;

namespace Program.Tests.DiskSpeedCheck
{
    [Collection("Console")]
    public class DiskSpeedCheckTests
    {
        // The program's Main, on a path that no drive holds (as a missing drive letter on Windows), so
        // the test file goes to the temporary folder, here one of the test's own. /size=2048 is above
        // the 512 MB maximum: without the clamp the reader's buffer size (the size as an int) would be
        // negative and the run would throw.
        [Fact]
        public void RunAboveTheMaximumSizeReportsBothSpeedsAndDeletesItsTestFile()
        {
            string folder = Directory.CreateTempSubdirectory("ndidiskspeed").FullName;
            string temp = Environment.GetEnvironmentVariable("TMPDIR");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                Environment.SetEnvironmentVariable("TMPDIR", folder);
                Console.SetOut(output);
                Assembly.Load(new AssemblyName("DiskSpeedCheck")).EntryPoint.Invoke(null, new object[] { new[] { "/path=x:", "/size=2048" } });
            }
            finally
            {
                Console.SetOut(console);
                Environment.SetEnvironmentVariable("TMPDIR", temp);
            }

            XElement result = XElement.Parse(output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Last());
            Assert.Equal("complete", (string)result.Attribute("result"));
            Assert.True(double.Parse((string)result.Element("reader").Attribute("value")) > 0);
            Assert.True(double.Parse((string)result.Element("recording").Attribute("value")) > 0);
            Assert.Empty(Directory.GetFileSystemEntries(folder));
            Directory.Delete(folder);
        }

        // The reader on an existing empty file (as a writer that wrote nothing leaves it) ends and reports 0.
        [Fact]
        public void ReaderOnAnEmptyFileEndsAndReportsZero()
        {
            string file = Path.GetTempFileName();
            try
            {
                var reader = new global::Utilities.NDI.DiskSpeedCheck.Tests.DiskSpeedReader(file, 32 * 1024 * 1024, 1.0f);
                Assert.True(System.Threading.Tasks.Task.Run(() => reader.Execute()).Wait(TimeSpan.FromSeconds(20)));
                Assert.Equal(0.0f, reader.CalculatedSpeed);
            }
            finally
            {
                File.Delete(file);
            }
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
