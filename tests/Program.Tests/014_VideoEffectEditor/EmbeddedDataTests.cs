using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Video_Effect_Editor;
using Xunit;

namespace Program.Tests.VideoEffectEditor
{
    // The data that the program reads from its own assembly, by the names that the code gives.
    public class EmbeddedDataTests
    {
        private static string ReadResource(string name)
        {
            using (Stream stream = typeof(AnimationStroreProject).Assembly.GetManifestResourceStream(name))
            {
                Assert.NotNull(stream);
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        // Make installer: Installer writes these #define lines ahead of the template into
        // InstallScript.iss (the last four only when the user picked the file), then Inno Setup
        // compiles it; a name that the template uses and nothing defines stops the compiler.
        [Fact]
        public void InstallerTemplateUsesOnlyTheDefinesThatInstallerWrites()
        {
            var written = new HashSet<string>
            {
                "ZennoNiaAppName", "ZennoNiaMyAppVerName", "ZennoNiaAppId_raw", "ZennoNiaAppPublisher",
                "ZennoNiaAppURL", "ZennoNiaOutputDir", "ZennoNiaOutputName", "ZennoNiaTCDir",
                "UseCustomBackground", "ZennoNiaLicense", "ZennoNiaReadme", "ZennoNiaIcon"
            };
            string[] optional = { "UseCustomBackground", "ZennoNiaLicense", "ZennoNiaReadme", "ZennoNiaIcon" };

            string template = ReadResource("Video_Effect_Editor.Resources.InstallerTemplate.iss");
            string[] lines = template.Split('\n').Where(l => !l.TrimStart().StartsWith(";")).ToArray();
            var defined = new HashSet<string>(written);
            foreach (Match m in Regex.Matches(string.Join("\n", lines), @"^#define\s+(\w+)", RegexOptions.Multiline))
            {
                defined.Add(m.Groups[1].Value);
            }
            var used = Regex.Matches(string.Join("\n", lines), @"\{#(\w+)\}").Select(m => m.Groups[1].Value).ToList();
            var tested = Regex.Matches(string.Join("\n", lines), @"^#ifn?def\s+(\w+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();

            Assert.Contains("[Setup]", template);
            Assert.Contains("[Files]", template);
            Assert.All(used, name => Assert.Contains(name, defined));
            Assert.All(optional, name => Assert.Contains(name, tested));
        }

        // Started without a configuration, Window1 reads this one (ParseCmdArgs): its root holds
        // the version section that the window looks for.
        [Fact]
        public void StandaloneConfigurationIsEmbedded()
        {
            XElement config = XElement.Parse(ReadResource("Video_Effect_Editor.Resources.main_script_debug.xml"));

            Assert.NotNull(config.Element("version"));
        }
    }
}
