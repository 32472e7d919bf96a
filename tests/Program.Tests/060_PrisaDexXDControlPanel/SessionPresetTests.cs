using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Components.UI.Config;
using PrisaDex.XDControlPanel;
using Xunit;

namespace Program.Tests.XDControlPanel
{
    // Session presets are files in "Session Presets" of the user's documents folder; the
    // defaults come unpacked from the program.
    public sealed class SessionPresetTests : IDisposable
    {
        private readonly string m_docs = Directory.CreateTempSubdirectory("p060").FullName + Path.DirectorySeparatorChar;

        // The folder as the presets name it (Windows' separator, so on Linux its name ends in it).
        private string PresetsFolder => m_docs + "Session Presets\\";

        public SessionPresetTests()
        {
            DirectoryProperties.SetProperties(DirectoryProperties.ShortcutType.UserDocuments, m_docs);
        }

        public void Dispose()
        {
            Directory.Delete(m_docs, true);
        }

        private static XElement Format(string name)
        {
            return new XElement("video_format", new XAttribute("name", name), new XElement("properties", new XAttribute("width", 1920)));
        }

        [Fact]
        public void SavedPresetIsListedRenamedAndDeleted()
        {
            // The first listing makes the presets folder.
            SessionPreset.LoadPresetsFromDisk(false, false);
            var preset = new SessionPreset { Title = "My Show", Payload = Format("1080p59.94") };
            preset.Serialize();
            XElement saved = XElement.Load(preset.FilePath);
            Assert.Equal("1", (string)saved.Attribute("version"));
            Assert.Equal("My_x0020_Show", (string)saved.Element("title"));

            // A preset saved in the presets folder is listed first, before Custom and the defaults
            // (moved there by name, as Linux takes the Windows separator in the saved name).
            File.Move(preset.FilePath, Path.Combine(PresetsFolder, "show.session_preset"));
            var (presets, userPresets) = SessionPreset.LoadPresetsFromDisk(false, false);
            Assert.Equal(1, userPresets);
            Assert.Equal("My Show", presets[0].Title);
            Assert.Equal("1080p59.94", (string)presets[0].Payload.Attribute("name"));
            Assert.Equal("Custom", presets[1].Title);
            Assert.True(presets.Skip(1).All(p => p.IsReadOnly));

            presets[0].Rename("Evening");
            Assert.Equal("Evening", SessionPreset.LoadPresetsFromDisk(false, false).Item1[0].Title);

            Assert.True(presets[0].Delete());
            Assert.Equal(0, SessionPreset.LoadPresetsFromDisk(false, false).Item2);
        }

        [Fact]
        public void DefaultsLeaveOut4KAndHdrUnlessAsked()
        {
            var defaults = SessionPreset.LoadPresetsFromDisk(false, false).Item1.Skip(1).Select(p => p.Title).ToList();
            Assert.NotEmpty(defaults);
            Assert.DoesNotContain(defaults, title => title.Contains("4K") || title.Contains("HDR"));

            Directory.Delete(PresetsFolder, true);
            var all = SessionPreset.LoadPresetsFromDisk(true, true).Item1.Select(p => p.Title).ToList();
            Assert.Contains(all, title => title.Contains("4K"));
            Assert.Contains(all, title => title.Contains("HDR"));
        }

        [Fact]
        public void UnreadableOrForeignFilesAreNotPresets()
        {
            Directory.CreateDirectory(PresetsFolder);
            File.WriteAllText(Path.Combine(PresetsFolder, "broken.session_preset"), "<session_preset");
            new XElement("session_preset", new XAttribute("version", "2"), new XElement("title", "Later"),
                new XElement("payload", Format("x"))).Save(Path.Combine(PresetsFolder, "later.session_preset"));
            new XElement("session_preset", new XAttribute("version", "1"), new XElement("title", "Plain"),
                new XElement("payload", Format("x"))).Save(Path.Combine(PresetsFolder, "plain.txt"));

            Assert.Equal(0, SessionPreset.LoadPresetsFromDisk(false, false).Item2);
            // Custom has no payload, so it cannot be renamed or saved.
            var custom = new SessionPreset { Title = "Custom", IsReadOnly = true };
            custom.Rename("Other");
            Assert.Equal("Custom", custom.Title);
            Assert.False(custom.Delete());
        }
    }
}
