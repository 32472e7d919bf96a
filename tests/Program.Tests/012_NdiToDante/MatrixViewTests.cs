using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NdiToDante;
using Xunit;

namespace Program.Tests.NdiToDante
{
    // The routing matrix model behind both tabs. NdiInMatrixView and NdiOutMatrixView push each
    // change to the native Dante bridge, which is not here; this view records the changes instead.
    public class MatrixViewTests : IDisposable
    {
        private sealed class RecordingMatrixView : MatrixView
        {
            // Read by the base constructor, before a field of this class could be set.
            public static string Path;

            public readonly List<(Row Row, AggregatedMapping Mapping)> Changes = new List<(Row, AggregatedMapping)>();

            public override string SerializationPath => Path;

            public override void HandleMappingsChange(Row row, AggregatedMapping aggregatedMapping)
            {
                Changes.Add((row, aggregatedMapping));
            }
        }

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "NdiToDante-" + Guid.NewGuid().ToString("N"));

        public MatrixViewTests()
        {
            RecordingMatrixView.Path = Path.Combine(_folder, "Routing", "NdiInMatrix.xml");
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void MappingsAreSavedAndRestoredWithTheirSource()
        {
            var view = new RecordingMatrixView();
            view.UpdateRows(new List<string> { "HOST (CAM 2)", "HOST (CAM 1)", "HOST (CAM 3)" });
            Row cam1 = view.Rows[0];
            cam1.Mappings[0, 0].IsEnabled = true;
            cam1.Mappings[0, 3].IsEnabled = true;
            cam1.Mappings[7, 63].IsEnabled = true;
            view.Rows[2].Mappings[1, 1].IsEnabled = true;
            view.Serialize();

            var restored = new RecordingMatrixView();
            restored.UpdateRows(new List<string> { "HOST (CAM 1)", "HOST (CAM 2)" });

            Row row = restored.Rows.Single(r => r.NdiSource == "HOST (CAM 1)");
            Assert.True(row.Mappings[0, 0].IsEnabled);
            Assert.True(row.Mappings[0, 3].IsEnabled);
            Assert.True(row.Mappings[7, 63].IsEnabled);
            Assert.Equal(3, Enumerable.Range(0, 8).Sum(c => Enumerable.Range(0, 64).Count(d => row.Mappings[c, d].IsEnabled == true)));
            // The restored row is pushed out at once; a row without saved mappings is not.
            Assert.Equal(new[] { "HOST (CAM 1)" }, restored.Changes.Select(c => c.Row.NdiSource));
            Assert.Null(restored.Changes[0].Mapping);

            // CAM 3 is absent now; its mappings stay in the file for when it returns.
            restored.Serialize();
            XElement saved = XElement.Load(RecordingMatrixView.Path);
            Assert.Equal(new[] { "HOST (CAM 1)", "HOST (CAM 3)" }, saved.Elements("row").Select(r => (string)r.Attribute("name")));
            Assert.Equal("9", (string)saved.Elements("row").First().Elements("channel").First().Attribute("mappings"));
        }

        [Fact]
        public void TickingAGroupRoutesItsChannelsOneToOne()
        {
            var view = new RecordingMatrixView();
            view.UpdateRows(new List<string> { "HOST (CAM 1)", "HOST (CAM 2)" });

            // Rows collapsed: one line per source; Dante group 0 shows its 8 channels, the other 7
            // groups one column each.
            Assert.Equal(new[] { 15, 15, 0 }, view.Mappings.Select(line => line.Count));
            var group2 = (AggregatedMapping)view.Mappings[1][9];
            group2.IsEnabled = true;

            Row cam2 = view.Rows[1];
            for (int channel = 0; channel < 8; channel++)
            {
                for (int dante = 0; dante < 64; dante++)
                {
                    Assert.Equal(dante == 16 + channel, cam2.Mappings[channel, dante].IsEnabled);
                }
            }

            cam2.Mappings[5, 21].IsEnabled = false;
            Assert.Null(group2.IsEnabled);
            cam2.Mappings[5, 21].IsEnabled = true;
            Assert.True(group2.IsEnabled);

            // Expanding a source's label gives it one line per channel; expanding group 2 splits it
            // into its channels 17 to 24.
            view.MachineLabels[1].ToggleExpander();
            view.SelectedDanteGroup = 2;
            Assert.Same(cam2, view.SelectedRow);
            Assert.Equal(1 + 8 + 1, view.Mappings.Count);
            Assert.Equal(new bool?[] { false, false, false, false, false, false, false, true, false, false, false, false, false, false, false },
                view.Mappings[1 + 5].Select(m => m.IsEnabled));
        }

        [Fact]
        public void UnreadableFileStartsEmpty()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(RecordingMatrixView.Path));
            File.WriteAllText(RecordingMatrixView.Path, "<matrix_view><row name=");

            var view = new RecordingMatrixView();
            view.UpdateRows(new List<string> { "HOST (CAM 1)" });

            Assert.Empty(view.Changes);
            Assert.DoesNotContain(view.Rows[0].Mappings.Cast<Mapping>(), m => m.IsEnabled == true);
        }
    }
}
