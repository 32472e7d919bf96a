using System;
using System.IO;
using Components.UI.CG;
using Xunit;

namespace Program.Tests.ComponentsUICG
{
    /// <summary>
    /// PageUtilities.ConvertLiveGfx runs the converter that a .livegfx file names, from the program's
    /// own folder, on the animation beside it.
    /// </summary>
    public class PageUtilitiesTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "p036_" + Guid.NewGuid().ToString("N"));
        private readonly string _converter = Path.Combine(AppContext.BaseDirectory, "p036_" + Guid.NewGuid().ToString("N") + ".sh");

        public PageUtilitiesTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
            File.Delete(_converter);
        }

        [Fact]
        public void ConvertLiveGfxRunsTheConverterOnTheAnimation()
        {
            // A title and the animation effect that the converter works on
            // ("title\Animation\Animation.effect" beside "title.livegfx").
            string effect = Path.Combine(Path.Combine(_dir, "title"), "Animation\\Animation.effect");
            Directory.CreateDirectory(Path.GetDirectoryName(effect));
            File.WriteAllText(effect, "effect");
            string liveGfx = Path.Combine(_dir, "title.livegfx");
            File.WriteAllText(liveGfx, "<convert converter_x64=\"" + Path.GetFileName(_converter) + "\" time=\"5\"/>");

            // The converter keeps what it was given.
            string given = Path.Combine(_dir, "given");
            File.WriteAllText(_converter, "#!/bin/sh\nprintf '%s|' \"$@\" > '" + given + "'\n");
            File.SetUnixFileMode(_converter, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            Assert.True(PageUtilities.ConvertLiveGfx(liveGfx));
            Assert.Equal(effect + "|" + liveGfx + "|/time|5|", File.ReadAllText(given));
        }
    }
}
