using Components.UI.VideoControls.LivePanel;
using Xunit;

namespace Program.Tests.ComponentsUIVideoControls
{
    // The live panel's 4x4 button grid: a button that spans columns and rows covers the slots to
    // its right and below, row by row.
    public class LivePanelMatrixTests
    {
        [Fact]
        public void SpanningButtonCoversTheSlotsRightAndBelow()
        {
            var matrix = new LivePanelMatrix();

            Assert.Equal(new[] { 5, 6, 9, 10 }, matrix.GetIndexexForSpanningColRow(5, 2, 2));
            // The spans stay with the slot.
            Assert.Equal(new[] { 5, 6, 9, 10 }, matrix.GetIndexexForSpanningColRow(5));
            Assert.Equal(new[] { 0 }, matrix.GetIndexexForSpanningColRow(0));

            Assert.Equal(new[] { 5, 6, 7 }, matrix.GetIndexexForSpanningCol(4));
            Assert.Empty(matrix.GetIndexexForSpanningCol(7));
            Assert.Equal(new[] { 5, 9, 13 }, matrix.GetIndexexForSpanningRow(1));
            Assert.Empty(matrix.GetIndexexForSpanningRow(14));
        }
    }
}
