using System;
using System.IO;
using Components.UI.LiveSetControls.Entities;
using Xunit;

namespace Program.Tests.ComponentsUILiveSetControls
{
    // Stands for LiveSetModel.LoadInfo (030's first-commit caller, a WPF FrameworkElement, so it does
    // not run here): it reads a set through LiveSetConfig.Load, and falls back to the embedded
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
        public void LoadsASetFileAndRefusesAnotherRoot()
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

            // What LoadInfo catches to fall back on the embedded set.
            Assert.Throws<InvalidDataException>(() => LiveSetConfig.Load(Write("Other.LiveSet", "<holoset_project/>")));
        }
    }
}
