using System;
using System.IO;
using System.Xml.Linq;
using Components.UI.Config;
using Modules.UI.Importing.ViewModels;
using Xunit;

namespace Program.Tests.ModulesUI
{
    /// <summary>
    /// The import queue is kept in the session element "ImportConfigurationItems", one "item" per
    /// queued file: ImportConfiguration.SaveContent writes each with Serialize, LoadContent reads
    /// each back with ImportItem.Create. (ImportConfiguration itself starts with WPF's dispatcher,
    /// so the items are taken through that path here.)
    /// </summary>
    public class ImportQueueSessionTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "p022_" + Guid.NewGuid().ToString("N"));

        public ImportQueueSessionTests()
        {
            Directory.CreateDirectory(_dir);
            SessionHandler.GetSessionHandler().InitSessionHandler(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void AQueuedClipComesBackFromTheSessionWithItsTrim()
        {
            var item = new ImportItem(Guid.Empty)
            {
                FileLocation = Path.Combine(_dir, "clip.mov"),
                Title = "Opening",
                FrameWidth = 1920,
                FrameHeight = 1080,
                IsClip = true,
                Framerate = 59.94,
                FullDuration = 10,
            };
            item.Inpoint = 2;
            item.Outpoint = 8;

            var session = SessionHandler.GetSessionHandler();
            session.SetXmlElement(new XElement("ImportConfigurationItems", item.Serialize()), true);

            var loaded = ImportItem.Create(session.GetXmlElement("ImportConfigurationItems").Element("item"));

            Assert.Equal(item.ID, loaded.ID);
            Assert.Equal(item.FileLocation, loaded.FileLocation);
            Assert.Equal("Opening", loaded.Title);
            Assert.True(loaded.IsClip);
            Assert.Equal(10, loaded.FullDuration);
            Assert.Equal(2, loaded.Inpoint);
            Assert.Equal(8, loaded.Outpoint);
            Assert.Equal(6, loaded.ClipDuration);
        }

        [Fact]
        public void AnEntryThatCannotBeReadLeavesTheItemAsItWas()
        {
            var entry = new XElement("item", new XAttribute("id", Guid.NewGuid()),
                new XElement("properties", new XAttribute("filelocation", "clip.mov"), new XAttribute("title", "Opening"),
                    new XElement("metadata", new XAttribute("width", "wide"), new XAttribute("height", "1080"))));

            var item = new ImportItem(Guid.Empty);
            var id = item.ID;

            Assert.False(item.Load(entry));
            Assert.Equal(id, item.ID);
            Assert.Equal(string.Empty, item.FileLocation);
            Assert.Equal(string.Empty, item.Title);
        }
    }
}
