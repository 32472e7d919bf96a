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

        /// <summary>
        /// Writes "title.livegfx" with the content given and, unless told not to, the animation
        /// effect that the converter works on ("title\Animation\Animation.effect").
        /// </summary>
        private string LiveGfx(string content, bool withEffect = true)
        {
            string path = Path.Combine(_dir, "title.livegfx");
            File.WriteAllText(path, content);
            if (withEffect)
            {
                string effect = Path.Combine(Path.Combine(_dir, "title"), "Animation\\Animation.effect");
                Directory.CreateDirectory(Path.GetDirectoryName(effect));
                File.WriteAllText(effect, "effect");
            }
            return path;
        }

        [Fact]
        public void ConvertLiveGfxRefusesWhatItCannotRun()
        {
            string missingConverter = "no_converter_" + Guid.NewGuid().ToString("N");

            Assert.False(PageUtilities.ConvertLiveGfx(null));
            string cgxml = Path.Combine(_dir, "title.cgxml");
            File.WriteAllText(cgxml, "<convert converter_x64=\"" + missingConverter + "\" time=\"5\"/>");
            Assert.False(PageUtilities.ConvertLiveGfx(cgxml));

            // No animation beside the file.
            Assert.False(PageUtilities.ConvertLiveGfx(LiveGfx("<convert converter_x64=\"x\" time=\"5\"/>", withEffect: false)));

            // Not XML, another root, no converter, no time.
            Assert.False(PageUtilities.ConvertLiveGfx(LiveGfx("not xml")));
            Assert.False(PageUtilities.ConvertLiveGfx(LiveGfx("<title converter_x64=\"x\" time=\"5\"/>")));
            Assert.False(PageUtilities.ConvertLiveGfx(LiveGfx("<convert time=\"5\"/>")));
            Assert.False(PageUtilities.ConvertLiveGfx(LiveGfx("<convert converter_x64=\"x\" time=\"\"/>")));

            // A program outside the program's folder is never run, even when it is there.
            string outside = LiveGfx("<convert/>");
            Assert.False(PageUtilities.ConvertLiveGfx(LiveGfx("<convert converter_x64=\"" + outside + "\" time=\"5\"/>")));
            Assert.False(PageUtilities.ConvertLiveGfx(LiveGfx("<convert converter_x64=\"../" + missingConverter + "\" time=\"5\"/>")));

            // A converter that the program's folder does not hold.
            Assert.False(PageUtilities.ConvertLiveGfx(LiveGfx("<convert converter_x64=\"" + missingConverter + "\" time=\"5\"/>")));
        }
    }
}
