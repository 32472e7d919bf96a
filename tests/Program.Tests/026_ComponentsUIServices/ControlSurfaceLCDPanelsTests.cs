using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Components.UI.Services.Services;
using Xunit;

namespace Program.Tests.ComponentsUIServices
{
    // Each label fills a 4-character cell on the top row and one on the bottom row, followed by a
    // space; a panel's state is its top row followed by its bottom row. The rows are sent through
    // the shortcut bus, whose Shortcuts holds WPF types and does not load here, so the rows are read
    // as SendLCDStateForStrip reads them.
    public class ControlSurfaceLCDPanelsTests
    {
        private static string Row(ControlSurfaceLCDPanels panels, string field, int strip, int panel)
        {
            var rows = (ConcurrentDictionary<int, List<StringBuilder>>)typeof(ControlSurfaceLCDPanels)
                .GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panels);
            return rows[strip][panel].ToString();
        }

        [Fact]
        public void LabelsAreSplitIntoTopAndBottomCells()
        {
            var panels = new ControlSurfaceLCDPanels();

            // Short, long (cut by characters), spaced (cut at the space), a second space within
            // four characters, and a label with a leading space.
            panels.FillByStripFromList(2, new List<string> { "CAM", "CAMERA12", "CAM 1", "A B CDEF", " AB CD" });

            Assert.Equal("CAM  CAME CAM  A B   AB ".PadRight(40), Row(panels, "PanelsPerStripTopText", 2, 0));
            Assert.Equal("     RA12 1    CDEF CD  ".PadRight(40), Row(panels, "PanelsPerStripBotText", 2, 0));
            Assert.Equal(new string(' ', 40), Row(panels, "PanelsPerStripTopText", 2, 1));
        }

        [Fact]
        public void NinthLabelGoesToTheNextPanel()
        {
            var panels = new ControlSurfaceLCDPanels();

            panels.FillByStripFromList(1, new List<string> { "1", "2", "3", "4", "5", "6", "7", "8", "NINE" });

            Assert.Equal("1    2    3    4    5    6    7    8    ", Row(panels, "PanelsPerStripTopText", 1, 0));
            Assert.Equal("NINE".PadRight(40), Row(panels, "PanelsPerStripTopText", 1, 1));
        }
    }
}
