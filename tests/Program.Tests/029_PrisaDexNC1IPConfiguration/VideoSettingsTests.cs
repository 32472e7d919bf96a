using System.Xml.Linq;
using PrisaDex.NC1IPConfiguration;
using Xunit;

namespace Program.Tests.PrisaDexNC1IPConfiguration
{
    // A session format of VideoFormats.xml, as the configurator reads it for the card's XML: its
    // audio latency is 1 for HD and 0 for standard definition.
    public class VideoSettingsTests
    {
        [Theory]
        [InlineData("576i50", "720", "576", 0)]
        [InlineData("720p50", "1280", "720", 1)]
        public void StandardDefinitionHasNoAudioLatency(string tag, string xres, string yres, int latency)
        {
            var format = new XElement("format", new XAttribute("session_tag", tag), new XAttribute("xres", xres), new XAttribute("yres", yres));

            Assert.Equal(latency, new VideoSettings(format).AudioLatency);
        }
    }
}
