using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Services.InputService;
using Components.UI.Services.Services;
using Framework.UI.Video.Lut;
using Xunit;

namespace Program.Tests.ComponentsUIServices
{
    // The host (022) registers the LUT service by contract; 018's DisplayLutSourceWrapper (which 052's
    // monitor procamp panel shows) resolves it and reads and writes the display sources' LUTs.
    public class ServiceResolverTests
    {
        // As 018's DisplaySettings, which registers itself as a display source (a WPF object).
        private sealed class Display : ILutSource
        {
            public ILut Lut { get; } = new Lut { Name = "Rec709" };
        }

        [Fact]
        public void DisplayLutWrapperWorksOnTheLutServiceTheHostRegistered()
        {
            var service = new LutSourceService();
            ServiceResolver.Register<ILutSourceService>(service);
            var display = new Display();
            service.RegisterDisplayLutSource(display);

            var wrapper = new DisplayLutSourceWrapper();
            Assert.Equal("Rec709", wrapper.Name);

            wrapper.Name = "HLG";
            Assert.Equal("HLG", display.Lut.Name);
        }
    }
}
