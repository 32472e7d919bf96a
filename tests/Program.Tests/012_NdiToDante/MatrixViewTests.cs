using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
