using System;
using System.IO;
using VSE.Models;
using Xunit;

namespace Program.Tests.VSE
{
    // Lens flares. FlareFile stands for its first-commit callers, which need WPF: FlareControl
    // (SetLayer, Browse_Click, RecentMenu_Click) and MainWindow.OnAddFlareClicked open a .flare as a
    // FlareFile, the layer keeps its FilePath and the flare menu shows its BaseName; an invalid file
    // throws, and they then leave the flare unset.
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
        public void OpensAValidFlareAndRefusesAnInvalidOne()
        {
            string valid = Path.Combine(m_dir, "sun_flare.flare");
            File.WriteAllText(valid, "flare");
            string empty = Path.Combine(m_dir, "empty.flare");
            File.WriteAllText(empty, "");
            string picture = Path.Combine(m_dir, "picture.png");
            File.WriteAllText(picture, "not a flare");

            var flare = new FlareFile(valid);

            Assert.Equal((valid, "sun_flare"), (flare.FilePath, flare.BaseName));
            Assert.ThrowsAny<Exception>(() => new FlareFile(empty));
            Assert.ThrowsAny<Exception>(() => new FlareFile(picture));
            Assert.ThrowsAny<Exception>(() => new FlareFile(Path.Combine(m_dir, "missing.flare")));
        }
    }
}
