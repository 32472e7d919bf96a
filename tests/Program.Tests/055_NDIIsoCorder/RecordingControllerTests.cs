using System;
using System.IO;
using NDIIsoCorder;
using Xunit;

namespace Program.Tests.NDIIsoCorder
{
    // IsoCorder's recordings: each input records to the next free "name (n).mov" in its folder.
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
    }
}
