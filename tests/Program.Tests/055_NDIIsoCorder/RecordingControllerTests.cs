using System;
using System.IO;
using System.Xml.Linq;
using NDIIsoCorder;
using Xunit;

namespace Program.Tests.NDIIsoCorder
{
    // IsoCorder's recordings: each input records to the next free "name (n).mov" in its folder, by
    // the record message sent to the input's recorder.
    public class RecordingControllerTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "isocorder-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_folder))
            {
                Directory.Delete(m_folder, true);
            }
        }

        [Fact]
        public void RecordingTakesTheNextFreeNumberedName()
        {
            string baseName = Path.Combine(m_folder, "Input 1.mov");

            // The folder is made, and a new name is used as it is.
            Assert.Equal(baseName, RecordingController.CreateAutoIncrementedFile(baseName));
            Assert.True(Directory.Exists(m_folder));

            File.WriteAllText(baseName, "");
            File.WriteAllText(Path.Combine(m_folder, "Input 1 (1).mov"), "");
            File.WriteAllText(Path.Combine(m_folder, "Input 2.mov"), "");

            Assert.Equal(Path.Combine(m_folder, "Input 1 (2).mov"), RecordingController.CreateAutoIncrementedFile(baseName));
        }

        [Fact]
        public void TheRecordMessageNamesTheFileAndTheFormat()
        {
            XElement message = RecordingController.RecordMessage("/media/rec/Input 1.mov", false);

            Assert.Equal("record", message.Name.LocalName);
            Assert.Equal("/media/rec/Input 1.mov", (string)message.Attribute("filename"));
            Assert.Equal("two_per_drive", (string)message.Attribute("hints"));
            Assert.Equal("422", (string)message.Attribute("format"));
            Assert.Equal("true", (string)message.Attribute("video"));
            Assert.Equal("true", (string)message.Attribute("audio"));
            Assert.Equal("false", (string)message.Attribute("is_shq"));
            Assert.Null(message.Attribute("support_alpha"));

            Assert.Equal("true", (string)RecordingController.RecordMessage("a.mov", true).Attribute("support_alpha"));
        }
    }
}
