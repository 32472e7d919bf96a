using System;
using System.IO;
using Components.UI.FileBrowsers;
using Xunit;

namespace Program.Tests.ComponentsUIFileBrowsers
{
    // LnkFileDetails resolves a shortcut through Windows Script Host (052's app chooser lists the
    // programs of the Start menu with it). A shortcut that cannot be read must come back invalid
    // and empty, so that the caller skips it, instead of throwing.
    public sealed class LnkFileDetailsTests : IDisposable
    {
        private readonly string m_root = Directory.CreateTempSubdirectory("p017-").FullName;

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        [Fact]
        public void AShortcutThatCannotBeReadIsInvalidAndEmpty()
        {
            string lnk = Path.Combine(m_root, "Broken.lnk");
            File.WriteAllText(lnk, "not a shortcut");

            // Here Windows Script Host is not there at all: WshShell cannot be created.
            var details = new LnkFileDetails(lnk, m_root);

            Assert.False(details.IsValid);
            Assert.Null(details.FullName);
            Assert.Null(details.TargetPath);
            Assert.Null(details.IconLocation);
        }
    }
}
