using System;
using System.IO;
using System.Linq;
using Components.UI.VideoControls;
using Xunit;

namespace Program.Tests.ComponentsUIVideoControls
{
    // A typed path with a drive letter is completed with the folders that start with its last part.
    // (Off Windows a backslash is a plain character, so "C:\p052-…\" is one folder in the current
    // directory.)
    public sealed class FileSysPathDataProviderTests : IDisposable
    {
        private readonly string m_drive = "C:\\p052-" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Directory.Delete(Path.GetFullPath(m_drive + "\\"), true);
        }

        [Fact]
        public void FoldersStartingWithTheTypedNameAreSuggested()
        {
            foreach (string folder in new[] { "clips", "cuts", "audio" })
                Directory.CreateDirectory(Path.Combine(Path.GetFullPath(m_drive + "\\"), folder));

            var suggested = new FileSysPathDataProvider().GetItems(m_drive + "\\c", 0);

            Assert.Equal(new[] { "clips", "cuts" }, suggested.Select(Path.GetFileName).OrderBy(name => name));
        }
    }
}
