using System;
using System.Xml.Linq;
using Framework.UI.Admin;
using Xunit;

namespace Program.Tests.FrameworkUIAdmin
{
    // The video formats: XDFormat reads one <format> of XML/XD Formats.xml, the list that
    // XDFormats loads.
    public class XDFormatTests
    {
        private static XElement Format(int x, int y, bool interlaced, int numerator, int denominator, string encoding, string aspect = "16:9")
        {
            return new XElement("format",
                new XAttribute("format_name", "f"), new XAttribute("short_tag", "f"),
                new XAttribute("xres", x), new XAttribute("yres", y), new XAttribute("interlaced", interlaced),
                new XAttribute("aspect_ratio", aspect), new XAttribute("color_space", "ccir_709"),
                new XAttribute("frame_rate_numerator", numerator), new XAttribute("frame_rate_denominator", denominator),
                new XAttribute("encoding_system", encoding), new XAttribute("audio_latency", 0));
        }

        [Fact]
        public void FormatIsReadFromItsElement()
        {
            var format = new XDFormat(Format(1920, 1080, true, 30000, 1001, "ntsc"));

            Assert.Equal(30, format.Framerate);
            Assert.True(format.IsNTSC);
            Assert.True(format.HD);
            Assert.Equal("1080i", format.SignalType);
            Assert.Equal("1080/59.94i", format.SessionTag);
        }

        [Fact]
        public void PortraitSdSwapsSidesAndAspect()
        {
            var format = new XDFormat(Format(720, 576, true, 30000, 1200, "pal", "4:3")) { Orientation = Orientation.Portrait };

            Assert.True(format.IsPal);
            Assert.True(format.SD);
            Assert.Equal("576x720/50i (3:4)", format.SessionTag);
            Assert.Equal("3:4", format.EffectiveAspectRatio);
        }

        [Fact]
        public void FormatWithoutItsSizeIsRefused()
        {
            XElement element = Format(1920, 1080, false, 60000, 1001, "ntsc");
            element.Attribute("xres").Remove();
            Assert.ThrowsAny<Exception>(() => new XDFormat(element));
        }
    }
}
