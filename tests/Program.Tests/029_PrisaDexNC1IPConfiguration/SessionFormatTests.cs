using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Framework.UI.Admin;
using FrameWork.Versions.Base.CLR;
using PrisaDex.NC1IPConfiguration;
using Xunit;

namespace Program.Tests.PrisaDexNC1IPConfiguration
{
    // What the session format and the launcher configuration come from: the card's format list
    // (VideoFormats.xml) and the product's launcher script (a resource of Framework.UI.Admin),
    // both loaded by pack URI, read here from the assemblies' resources.
    public class SessionFormatTests
    {
        private static XElement Resource(Assembly assembly, string name)
        {
            using (var resources = new ResourceReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources")))
            {
                string key = name.ToLowerInvariant().Replace(" ", "%20");
                object stream = resources.Cast<System.Collections.DictionaryEntry>().SingleOrDefault(e => (string)e.Key == key).Value;
                Assert.NotNull(stream);
                return XElement.Load((Stream)stream);
            }
        }

        [Fact]
        public void ShippedFormatsGiveBothStandardsAndTheDefaultFormat()
        {
            VideoSettings[] formats = Resource(typeof(VideoSettings).Assembly, "VideoFormats.xml")
                .Elements("format").Select(x => new VideoSettings(x)).ToArray();

            // LoadSdiCardDefaultSettings picks "1080/59.94p" in the NTSC list; PAL picks its first.
            VideoSettings ntscDefault = formats.Single(f => f.FormatName == "1080/59.94p");
            Assert.True(ntscDefault.IsNTSC);
            Assert.Contains(formats, f => f.IsPal);
            // GenerateLauncherScript writes these into the session's output format.
            Assert.All(formats, f =>
            {
                int.Parse(f.XRes);
                int.Parse(f.YRes);
                Assert.False(string.IsNullOrEmpty(f.SessionTag));
                Assert.False(string.IsNullOrEmpty(f.ColorSpace));
                Assert.Equal(f.IsNTSC ? "1001" : "1200", f.FrameRateD);
            });
        }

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

        // OnStartup names the product by card and brand; ProductConfigRetriever finds the config of
        // that type, whose launcher script GenerateLauncherScript edits and saves as qkt44h.xml,
        // which 062 runs module by module.
        [Fact]
        public void EveryProductTheConfiguratorStartsHasALauncherScriptItCanEdit()
        {
            Type[] types;
            try
            {
                types = typeof(ProductConfig).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }
            ProductConfig[] configs = types
                .Where(t => t != null && typeof(ProductConfig).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (ProductConfig)Activator.CreateInstance(t, nonPublic: true))
                .ToArray();

            ProductType[] started =
            {
                ProductType.NC1_SDI_IO, ProductType.NC1_IP_IO, ProductType.SELROTO_SDI_IO_LE4, ProductType.SELROTO_SDI_IO_WOW_LE5,
                ProductType.SELROTO_CONNECT_TETRA, ProductType.SELROTO_NDI_CONFIGURATOR, ProductType.SELROTO_NDI_CONFIGURATOR_IP,
            };
            foreach (ProductType type in started)
            {
                ProductConfig config = configs.Single(c => c.ProductType == type);
                XElement launcher = Resource(typeof(ProductConfig).Assembly, config.LauncherScriptPath);

                Assert.All(launcher.Descendants("config"), c =>
                {
                    Assert.NotNull(c.Attribute("session_tag"));
                    Assert.NotNull(c.Attribute("session_name"));
                });
                XElement[] settings = launcher.Descendants("output_format").Elements("settings").ToArray();
                Assert.NotEmpty(settings);
                foreach (string name in new[] { "xres", "yres", "interlaced", "aspect_ratio", "frame_rate_numerator", "frame_rate_denominator", "encoding_system", "color_space" })
                {
                    Assert.All(settings, s => Assert.NotNull(s.Attribute(name)));
                }
                Assert.NotEmpty(launcher.Descendants("module"));
                Assert.All(launcher.Descendants("module"), m =>
                {
                    Assert.NotNull(m.Attribute("filename"));
                    Assert.NotNull(m.Element("parameters"));
                });
            }
        }
    }
}
