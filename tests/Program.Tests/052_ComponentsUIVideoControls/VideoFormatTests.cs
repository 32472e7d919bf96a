using System.Xml.Linq;
using Components.UI.VideoControls;
using Framework.UI.Admin;
using Xunit;

namespace Program.Tests.ComponentsUIVideoControls
{
    // The session's video format as the new-session and format panels keep it: VideoFormat writes
    // it as a <video_format> element. (Reading it back goes through 032's XElement extensions,
    // whose class names WPF types, so that half has no test here.)
    public class VideoFormatTests
    {
        [Fact]
        public void FormatIsWrittenAsItsElement()
        {
            var format = new VideoFormat
            {
                Name = "Show",
                BroadcastFormat = BroadcastFormatType.PAL,
                XRes = 1920,
                YRes = 1080,
                IsInterlaced = true,
                Framerate = VideoFramerateCollection.PAL
            };

            XElement written = format.SerializeDataObject();

            Assert.Equal("video_format", written.Name.LocalName);
            Assert.Equal("Show", (string)written.Attribute("name"));
            Assert.Equal("PAL", (string)written.Attribute("broadcast_format"));
            Assert.Equal("Landscape", (string)written.Attribute("orientation"));
            XElement properties = written.Element("properties");
            Assert.Equal("16:9", (string)properties.Attribute("aspect_ratio_type"));
            Assert.Equal("1920", (string)properties.Attribute("width"));
            Assert.Equal("1080", (string)properties.Attribute("height"));
            Assert.Equal("true", (string)properties.Attribute("interlaced"));
            Assert.Equal("false", (string)properties.Attribute("is_psf"));
            Assert.Equal("30000", (string)properties.Attribute("framerate_n"));
            Assert.Equal("1200", (string)properties.Attribute("framerate_d"));
            Assert.Equal("ccir_709", (string)properties.Attribute("color_space"));
            // An interlaced format is named by its field rate: 25 frames make 50i.
            Assert.Equal("1080/50i", format.ShortTag);
        }

        [Fact]
        public void NamesAndColourSpaceRules()
        {
            var portrait = new VideoFormat { SupportsAdvancedAspectRatio = true, XRes = 1080, YRes = 1920, IsInterlaced = false, Framerate = VideoFramerateCollection.NTSC60 };
            portrait.Orientation = Orientation.Portrait;
            Assert.Equal("1080x1920/59.94p", portrait.ShortTag);
            Assert.Equal("9:16", portrait.AspectRatioString);

            // Turning advanced aspect ratios off puts the format back to landscape.
            portrait.SupportsAdvancedAspectRatio = false;
            Assert.Equal(Orientation.Landscape, portrait.Orientation);
            Assert.Equal("1080/59.94p", portrait.ShortTag);

            // Without HDR options the colour space follows the width alone.
            var sd = new VideoFormat { XRes = 640, YRes = 480, Framerate = VideoFramerateCollection.NTSC };
            Assert.Equal("ccir_601", (string)sd.SerializeDataObject().Element("properties").Attribute("color_space"));
            // With them, the one flag chosen is written.
            var hdr = new VideoFormat { SupportsHDROptions = true, Framerate = VideoFramerateCollection.NTSC };
            hdr.UseColorSpace2100HLG = true;
            Assert.False(hdr.UseColorSpace709);
            Assert.Equal("bt_2100_hlg", (string)hdr.SerializeDataObject().Element("properties").Attribute("color_space"));
            Assert.Equal("16", hdr.BitDepth);

            // No framerate is written for an unknown rate, no element for no name.
            Assert.Null(new VideoFormat { Framerate = new VideoFramerate(0, 0) }.SerializeDataObject().Element("properties").Attribute("framerate_n"));
            Assert.Null(new VideoFormat().SerializeDataObject(""));
        }

        [Fact]
        public void StandardDefinitionWidthIsSd()
        {
            var pal = new VideoFormat { XRes = 720, YRes = 576, Framerate = VideoFramerateCollection.PAL };

            Assert.False(pal.IsHD);
            Assert.Equal("ccir_601", pal.ColorSpace);
            Assert.Equal(0, pal.AudioLatency);
        }

        [Fact]
        public void TagsAreEmptyUntilAFramerateIsSet()
        {
            var format = new VideoFormat { XRes = 1920, YRes = 1080 };

            Assert.Equal("", format.ShortTag);
            Assert.Equal("", format.VerboseTag);
        }
    }
}
