using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Components.UI.LiveSetControls.Entities;
using Components.UI.LiveSetControls.Resources;
using Xunit;

namespace Program.Tests.ComponentsUILiveSetControls
{
    // LiveSetModel.LoadInfo reads a set through LiveSetConfig.Load, and falls back to the embedded
    // "2 Layer" set when that throws.
    public class LiveSetConfigTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "LiveSetConfigTests_" + Guid.NewGuid().ToString("N"));

        public LiveSetConfigTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string Write(string name, string xml)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, xml);
            return path;
        }

        [Fact]
        public void LoadsASetFile()
        {
            string path = Write("Studio.LiveSet",
                "<liveset version=\"5.0\" holoset=\"true\" sources=\"4\">" +
                "<details set_name=\"News\" shot_name=\"Wide\"><settings max_scale=\"3.5\"/>" +
                "<presets><preset scale=\"0.25\" offset_x=\"-0.5\" offset_y=\"0.125\"/><preset scale=\"1\"/></presets></details>" +
                "</liveset>");

            LiveSetConfig config = LiveSetConfig.Load(path);

            Assert.Equal(path, config.FilePath);
            Assert.Equal("5.0", config.Version);
            Assert.True(config.IsHoloset);
            Assert.True(config.HasLiveSet3Features);
            Assert.Equal(4, config.SourcesCount);
            Assert.Equal("News", config.Details.SetName);
            Assert.Equal("Wide", config.Details.ShotName);
            Assert.Equal(3.5, config.Details.Settings.MaxScale);
            Assert.Equal(2, config.Details.Presets.Length);
            Assert.Equal(0.25, config.Details.Presets[0].Scale);
            Assert.Equal(-0.5, config.Details.Presets[0].OffsetX);
            Assert.Equal(0.125, config.Details.Presets[0].OffsetY);
            Assert.Equal(1.0, config.Details.Presets[1].Scale);
            Assert.Equal(0.0, config.Details.Presets[1].OffsetX);
            Assert.Null(config.UI);
        }

        [Fact]
        public void MissingPartsGiveTheDefaults()
        {
            LiveSetConfig bare = LiveSetConfig.Load(Write("Bare.LiveSet", "<liveset/>"));
            Assert.Null(bare.Version);
            Assert.False(bare.IsHoloset);
            Assert.False(bare.HasLiveSet3Features);
            Assert.Equal(2, bare.SourcesCount);
            Assert.Null(bare.Details.SetName);
            Assert.Empty(bare.Details.Presets);
            Assert.Equal(5.0, bare.Details.Settings.MaxScale);

            // A version 2 set follows its start and end offsets; an offset missing a coordinate
            // is not given.
            LiveSetConfig legacy = LiveSetConfig.Load(Write("Legacy.LiveSet",
                "<liveset version=\"2\"><ui start_scale=\"1.5\" start_offset_x=\"10\" start_offset_y=\"20\" end_offset_x=\"30\"/></liveset>"));
            Assert.False(legacy.HasLiveSet3Features);
            Assert.Equal(1.5, legacy.UI.StartScale);
            Assert.Equal(10.0, legacy.UI.StartOffsetX);
            Assert.Equal(20.0, legacy.UI.StartOffsetY);
            Assert.Equal(30.0, legacy.UI.EndOffsetX);
            Assert.Null(legacy.UI.EndOffsetY);

            Assert.True(LiveSetConfig.Load(Write("Three.LiveSet", "<liveset version=\"3\"/>")).HasLiveSet3Features);
        }

        [Fact]
        public void UnreadableSetsThrow()
        {
            Assert.Throws<InvalidDataException>(() => LiveSetConfig.Load(Write("Other.LiveSet", "<holoset_project/>")));
            Assert.Throws<FormatException>(() => LiveSetConfig.Load(Write("Bad.LiveSet", "<liveset><details><settings max_scale=\"big\"/></details></liveset>")));
            Assert.Throws<XmlException>(() => LiveSetConfig.Load(Write("Broken.LiveSet", "<liveset>")));
            Assert.Throws<FileNotFoundException>(() => LiveSetConfig.Load(Path.Combine(_folder, "Missing.LiveSet")));
        }

        [Fact]
        public void TheEmbeddedDefaultSetIsTheTwoLayerSet()
        {
            // As LiveSetModel.LoadInfo reads it when no set file can be loaded.
            LiveSetConfig config = new LiveSetConfig("", XElement.Parse(Encoding.ASCII.GetString(DefaultLiveSets.Default_2_Layer_LiveSet)));

            Assert.Equal("Default", config.Details.SetName);
            Assert.Equal("2 Layer", config.Details.ShotName);
            Assert.Equal(2, config.SourcesCount);
            Assert.False(config.IsHoloset);
            Assert.True(double.Parse(config.Version, System.Globalization.CultureInfo.InvariantCulture) >= 5);
            Assert.Single(config.Details.Presets);
            Assert.Equal(0.0, config.Details.Presets[0].Scale);
        }
    }
}
