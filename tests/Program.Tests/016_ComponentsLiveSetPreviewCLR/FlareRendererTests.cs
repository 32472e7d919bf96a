using Components.LiveSet.Preview.CLR;
using Xunit;

namespace Program.Tests.ComponentsLiveSetPreviewCLR
{
    // An angle's lens flares share their renderers, which count the layers that use them.
    public sealed class FlareRendererTests
    {
        [Fact]
        public void FlareRendererCountsTheLayersThatShareIt()
        {
            FlareRender sun = new FlareRender();
            FlareRender moon = new FlareRender();
            FlareLayer first = new FlareLayer();
            FlareLayer second = new FlareLayer();
            VSEAngle angle = new VSEAngle();
            angle.LensFlares.Add(first);
            angle.LensFlares.Add(second);

            first.SetFlareRender(sun);
            second.SetFlareRender(sun);
            second.SetFlareRender(sun);
            Assert.Equal(2, sun.ref_count());

            second.SetFlareRender(moon);
            Assert.Equal((1, 1), (sun.ref_count(), moon.ref_count()));

            // Disposing the angle disposes its flares, which give their renderers back.
            angle.Dispose();
            Assert.Equal((0, 0), (sun.ref_count(), moon.ref_count()));
            Assert.Empty(angle.LensFlares);
        }
    }
}
