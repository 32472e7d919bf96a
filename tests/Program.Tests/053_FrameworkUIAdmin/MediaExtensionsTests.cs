using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Components.UI.Config;
using Framework.UI.Admin;
using Xunit;

namespace Program.Tests.FrameworkUIAdmin
{
    public class MediaExtensionsTests
    {
        // Each product of the shipped replay and switcher scripts names, in its config, the
        // extensions file that 053 ships into the config folder (%AppDir%Configuration\, here the
        // test's folder); read as 022's TCHDCommand, 025's MainController and 039's start read it,
        // it gives a recorded clip the video kind and a sound the audio kind that 039's import asks.
        [Fact]
        public void ScriptsNameTheShippedExtensionsFile_WhichGivesTheImportsKinds()
        {
            Assembly admin = typeof(ProductConfig).Assembly;
            (string, string)[] named;
            using (var resources = new ResourceReader(admin.GetManifestResourceStream(admin.GetName().Name + ".g.resources")))
            {
                named = resources.Cast<DictionaryEntry>().Where(e => (string)e.Key is "3play.xml" or "vectar.xml")
                    .SelectMany(e => XElement.Load((Stream)e.Value).Elements("product"))
                    .Select(p => p.Element("message").Element("config").Element("extensions"))
                    .Select(x => ((string)x?.Attribute("filename"), (string)x?.Attribute("dir"))).ToArray();
            }
            Assert.Equal(16, named.Length);
            (string filename, string dir) = Assert.Single(named.Distinct());
            Assert.Equal(DirectoryProperties.ShortcutType.CONFIG, DirectoryProperties.GetShortcutType(dir));

            ExtensionHandler.GetExtensionHandler().ParseExtensionsXML(Path.Combine(AppContext.BaseDirectory, "Configuration", filename));

            Assert.Equal(ExtensionHandler.FilterType.Video, ExtensionHandler.GetExtensionHandler().GetExtensionType(".MOV"));
            Assert.Equal(ExtensionHandler.FilterType.Audio, ExtensionHandler.GetExtensionHandler().GetExtensionType(".wav"));
        }
    }
}
