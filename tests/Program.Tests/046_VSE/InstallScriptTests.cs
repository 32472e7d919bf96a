using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using VSE;
using Xunit;

namespace Program.Tests.VSE
{
    // Create installer: the Installer window (Create_Button_Click, WPF) loads the shipped template
    // (VSE.Resources.InstallerTemplate.iss) and writes InstallScript.iss into the build folder
    // through InstallScript.Write, its #define lines ahead of the template, for Inno Setup's
    // ISCC.exe to compile.
    public class InstallScriptTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "p046_" + Guid.NewGuid().ToString("N"));

        public InstallScriptTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        private static string ShippedTemplate()
        {
            using (Stream stream = typeof(InstallScript).Assembly.GetManifestResourceStream("VSE.Resources.InstallerTemplate.iss"))
            {
                Assert.NotNull(stream);
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private string Write(bool defaults)
        {
            string path = Path.Combine(m_dir, "InstallScript.iss");
            InstallScript.Write(path, "Studio Set", "Acme", "https://acme.test", @"D:\Out", "StudioSetup",
                defaults, defaults, "eula.rtf", defaults, "readme.txt", defaults, ShippedTemplate());
            return File.ReadAllText(path);
        }

        [Fact]
        public void WritesTheProjectsDefinesAheadOfTheShippedTemplate()
        {
            string script = Write(true);

            Assert.StartsWith("#define ZennoNiaAppName \"Studio Set\"", script);
            Assert.Contains("#define ZennoNiaAppPublisher \"Acme\"", script);
            Assert.Contains("#define ZennoNiaOutputDir \"D:\\Out\"", script);
            Assert.Contains("#define ZennoNiaOutputName \"StudioSetup\"", script);
            Assert.Contains("#define ZennoNiaTCDir \"Effects\\LiveSets\"", script);
            Assert.Matches("#define ZennoNiaAppId_raw \"\\{[0-9a-f-]{36}\\}\"", script);
            Assert.DoesNotContain("ZennoNiaLicense \"", script);
            Assert.EndsWith(ShippedTemplate(), script);

            // Every name that the template uses is defined by the script or only used where defined.
            string[] lines = script.Split('\n').Where(l => !l.TrimStart().StartsWith(";")).ToArray();
            var defined = Regex.Matches(string.Join("\n", lines), @"^#define\s+(\w+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
            var guarded = Regex.Matches(string.Join("\n", lines), @"^#ifdef\s+(\w+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
            var used = Regex.Matches(string.Join("\n", lines), @"\{#(\w+)\}").Select(m => m.Groups[1].Value);
            Assert.All(used, name => Assert.True(defined.Contains(name) || guarded.Contains(name), name));
            Assert.Contains("[Files]", script);

            // The files the user chose (not the defaults) add their defines.
            script = Write(false);
            Assert.Contains("#define UseCustomBackground 1", script);
            Assert.Contains("#define ZennoNiaLicense \"eula.rtf\"", script);
            Assert.Contains("#define ZennoNiaReadme \"readme.txt\"", script);
            Assert.Contains("#define ZennoNiaIcon \"InstallIcon.ico\"", script);
        }
    }
}
