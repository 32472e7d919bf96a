using Components.UI.Shortcuts;
using Xunit;

namespace Program.Tests.ComponentsUIShortcuts
{
    // The name shown in the surface connected / lost connection notifications.
    public class SurfaceLookupTableTests
    {
        [Fact]
        public void SurfaceIsShownUnderItsProductNameIgnoringCase()
        {
            SurfaceLookupTable.SetHumanReadable("TestSurfaceCode", "Test Panel 1");

            Assert.Equal("Test Panel 1", SurfaceLookupTable.GetHumanReadable("testsurfacecode"));
            Assert.Equal("UnmappedSurface", SurfaceLookupTable.GetHumanReadable("UnmappedSurface"));
        }
    }
}
