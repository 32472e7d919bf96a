using System;
using System.IO;
using VSE.Models;
using Xunit;

namespace Program.Tests.VSE
{
    // Lens flares: FlareControl and MainWindow.OnAddFlareClicked open a .flare as a FlareFile; the
    // layer keeps its FilePath and the flare menu shows its BaseName. An invalid file throws, and
    // the callers then leave the flare unset.
    public class FlareFileTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "p046_" + Guid.NewGuid().ToString("N"));

        public FlareFileTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void OpensAFlareUnderItsPathAndName()
        {
            string path = Path.Combine(m_dir, "sun_flare.flare");
            File.WriteAllText(path, "flare");

            var flare = new FlareFile(path);

            Assert.Equal(path, flare.FilePath);
            Assert.Equal("sun_flare", flare.BaseName);
        }

        [Theory]
        [InlineData("empty.flare", "")]
        [InlineData("picture.png", "not a flare")]
        [InlineData("missing.flare", null)]
        public void RefusesAnInvalidFlare(string name, string content)
        {
            string path = Path.Combine(m_dir, name);
            if (content != null)
                File.WriteAllText(path, content);

            Assert.ThrowsAny<Exception>(() => new FlareFile(path));
        }
    }
}
