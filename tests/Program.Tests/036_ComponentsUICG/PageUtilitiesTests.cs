using System;
using System.IO;
using Components.UI.CG;
using Xunit;

namespace Program.Tests.ComponentsUICG
{
    /// <summary>
    /// PageUtilities.ConvertLiveGfx runs the converter that a .livegfx file names on the animation
    /// beside it, but only a converter in the program's own folder.
    /// </summary>
    public class PageUtilitiesTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "p036_" + Guid.NewGuid().ToString("N"));

        public PageUtilitiesTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void ConvertLiveGfxRunsNoProgramOutsideTheProgramFolder()
        {
            // A title and the animation effect that the converter works on
            // ("title\Animation\Animation.effect" beside "title.livegfx").
            string effect = Path.Combine(Path.Combine(_dir, "title"), "Animation\\Animation.effect");
            Directory.CreateDirectory(Path.GetDirectoryName(effect));
            File.WriteAllText(effect, "effect");
            string liveGfx = Path.Combine(_dir, "title.livegfx");

            // true exits 0 whatever it is given, so it would count as a successful conversion.
            File.WriteAllText(liveGfx, "<convert converter_x64=\"/bin/true\" time=\"5\"/>");

            Assert.False(PageUtilities.ConvertLiveGfx(liveGfx));
        }
    }
}
