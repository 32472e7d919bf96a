using System;
using System.IO;
using System.Linq;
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

        // The list that ships with the part: every entry reads, names are unique (018 keys its
        // messages by name), and each broadcast system has the formats that 052 looks up.
        [Fact]
        public void ShippedListHoldsEachSystemsFormats()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "053_FrameworkUIAdmin", "src", "XML", "XD Formats.xml")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            var formats = XElement.Load(Path.Combine(dir, "053_FrameworkUIAdmin", "src", "XML", "XD Formats.xml"))
                .Elements("format").Select(x => new XDFormat(x)).ToList();

            Assert.Equal(formats.Count, formats.Select(f => f.Name).Distinct().Count());
            foreach (var (isPal, isNtsco) in new[] { (false, false), (false, true), (true, false) })
            {
                var system = formats.Where(f => f.IsPal == isPal && f.IsNTSCO == isNtsco).ToList();
                Assert.Contains(system, f => f.XRes == 3840 && f.YRes == 2160 && !f.Interlaced && f.FramerateNumerator == 60000);
                Assert.Contains(system, f => f.XRes == 1920 && f.YRes == 1080 && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 60000);
                Assert.Contains(system, f => f.XRes == 1920 && f.YRes == 1080 && f.Interlaced && f.FramerateNumerator == 30000);
            }
        }
    }
}
