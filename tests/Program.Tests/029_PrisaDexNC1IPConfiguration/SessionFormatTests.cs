using System;
using System.Xml.Linq;
using PrisaDex.NC1IPConfiguration;
using Xunit;

namespace Program.Tests.PrisaDexNC1IPConfiguration
{
    // The session format comes from one <format> of the card's format list, read as VideoSettings.
    public class SessionFormatTests
    {
        [Fact]
        public void FormatElementRules()
        {
            var sd = new VideoSettings(new XElement("format", new XAttribute("xres", "719"), new XAttribute("encoding_system", "ntsc")));
            Assert.True(sd.IsNTSC);
            Assert.False(sd.IsHD);
            Assert.Equal(0, sd.AudioLatency);
            Assert.False(sd.IsInterlaced);
            Assert.Equal("16:9", sd.AspectRatioString);

            // Anything but "ntsc" is PAL; 720 wide is HD.
            var hd = new VideoSettings(new XElement("format", new XAttribute("xres", "720"), new XAttribute("interlaced", "true")));
            Assert.True(hd.IsPal);
            Assert.True(hd.IsHD);
            Assert.Equal(1, hd.AudioLatency);
            Assert.True(hd.IsInterlaced);

            Assert.Throws<FormatException>(() => new VideoSettings(new XElement("format", new XAttribute("xres", "HD"))).IsHD);
        }
    }
}
