using System;
using System.IO;
using System.Linq;
using Components.UI.VideoControls.Models;
using Xunit;

namespace Program.Tests.ComponentsUIVideoControls
{
    // The LUTs: LutModel copies an imported .cube into the session's "luts" folder under a new id
    // and keeps the list in lut_data.xml there. The session folder is "" until a host loads a
    // session (which needs WPF's Application), so "luts" resolves in the current directory: the
    // test works in a temporary one.
    public sealed class LutModelTests : IDisposable
    {
        private readonly string m_root = Directory.CreateTempSubdirectory("p052-lut-").FullName;
        private readonly string m_previousDirectory = Environment.CurrentDirectory;

        public LutModelTests()
        {
            Environment.CurrentDirectory = m_root;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = m_previousDirectory;
            Directory.Delete(m_root, true);
        }

        private static LutData ReadLutData(string luts)
        {
            return XmlUtil<LutData>.Deserialize(File.ReadAllText(Path.Combine(luts, "lut_data.xml")), new[] { typeof(ImportedLut) });
        }

        [Fact]
        public void ImportCopiesTheCubeAndListsItDeleteTakesItOut()
        {
            string cube = Path.Combine(m_root, "Warm Look.cube");
            File.WriteAllText(cube, "LUT_3D_SIZE 2\n");
            string luts = Path.Combine(m_root, "luts");
            LutModel model = LutModel.Instance;
            ImportedLut imported = null;

            model.ImportAsync(cube, lut => imported = lut).GetAwaiter().GetResult();

            Assert.Equal("Warm Look", imported.Name);
            Assert.Equal(Path.Combine("luts", imported.Id + ".cube"), imported.FilePath);
            Assert.Equal("LUT_3D_SIZE 2\n", File.ReadAllText(Path.Combine(luts, imported.Id + ".cube")));
            Assert.Contains(imported, model.Options);
            // Only imported LUTs are written; the None entry stays out of the file.
            ImportedLut saved = Assert.IsType<ImportedLut>(Assert.Single(ReadLutData(luts).Options));
            Assert.Equal(imported.Id, saved.Id);
            Assert.Equal("Warm Look", saved.Name);
            Assert.True(saved.IsValid);

            // None cannot be deleted; the imported LUT can.
            model.DeleteAsync(LutModel.NoneOption.Id).GetAwaiter().GetResult();
            model.DeleteAsync(imported.Id).GetAwaiter().GetResult();

            Assert.Equal(new[] { LutModel.NoneOption }, model.Options.ToArray());
            Assert.Empty(ReadLutData(luts).Options);
        }
    }
}
