using System;
using System.IO;
using Components.UI.Record;
using Xunit;

namespace Program.Tests.ComponentsUIRecord
{
    /// <summary>
    /// A grab is saved as "&lt;folder&gt;/&lt;name&gt;.png", or "&lt;name&gt; (n).png" with the first n
    /// that names no file yet, so an earlier grab is never overwritten (GrabConfigurationData).
    /// </summary>
    public class GrabConfigurationDataTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "p061_" + Guid.NewGuid().ToString("N"));

        public GrabConfigurationDataTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void AGrabTakesTheFirstFreeNumber()
        {
            Assert.Equal(Path.Combine(_dir, "Camera 1.png"), GrabConfigurationData.FindNextFilename(_dir, "Camera 1"));

            File.WriteAllText(Path.Combine(_dir, "Camera 1.png"), "");
            File.WriteAllText(Path.Combine(_dir, "Camera 1 (1).png"), "");
            // A number further on does not count: the first free one is taken.
            File.WriteAllText(Path.Combine(_dir, "Camera 1 (3).png"), "");

            Assert.Equal(Path.Combine(_dir, "Camera 1 (2).png"), GrabConfigurationData.FindNextFilename(_dir, "Camera 1"));
        }

        [Fact]
        public void SlashesLeaveTheNameAndTheExtensionIsKept()
        {
            File.WriteAllText(Path.Combine(_dir, "ME 1AB.jpg"), "");

            Assert.Equal(Path.Combine(_dir, "ME 1AB (1).jpg"), GrabConfigurationData.FindNextFilename(_dir, "ME 1/A\\B", ".jpg"));
        }
    }
}
