using System.Collections.Generic;
using Components.UI.Holoset.Models;
using Xunit;

namespace Program.Tests.ComponentsUIHoloset
{
    // Stands for HolosetEditorControl.LayerModelChanged (023's first-commit caller, a WPF control, so
    // it does not run here): it updates the holoset preview by the kind of change a layer reports.
    public class VideoLayerModelTests
    {
        [Fact]
        public void EachChangeReportsItsKindOnce()
        {
            var model = new VideoLayerModel(2);
            var changes = new List<string>();
            model.Changed += (sender, e) => changes.Add(e.ChangeType);

            model.Enabled = true;
            model.SourceIndex = 3;
            model.IsMasked = true;
            model.IsKeyed = true;
            model.RotationX = 10;
            model.RotationY = 20;
            model.RotationZ = 30;
            model.Scale = 50;

            Assert.Equal(new[] { "Enabled", "Source", "IsMasked", "IsKeyed", "Position", "Position", "Position", "Position" }, changes);

            changes.Clear();
            model.Enabled = true;
            model.SourceIndex = 3;
            model.Scale = 50;
            Assert.Empty(changes);
        }
    }
}
