using System.Xml.Linq;
using Components.UI.VideoControls.Entities;
using Xunit;

namespace Program.Tests.ComponentsUIVideoControls
{
    // A tee mapping entry of the configuration: outputs and audio inputs name their source in
    // "source", the other kinds in "target".
    public class TeeElementTests
    {
        [Fact]
        public void EntryIsReadWithItsSourceAndIndex()
        {
            TeeElement output = TeeElement.Parse(TeeElementType.Output, XElement.Parse("<output source=\"program\" target=\"input\" index=\"2\"/>"), 1);
            TeeElement passthrough = TeeElement.Parse(TeeElementType.Passthrough, XElement.Parse("<passthrough source=\"program\" target=\"Input\" index=\"3\"/>"), 0);

            Assert.Equal((TeeElementType.Output, TeeSourceType.Program, 2, 1), (output.ElementType, output.SourceType, output.Index, output.ElementIndex));
            Assert.Equal((TeeSourceType.Input, 3), (passthrough.SourceType, passthrough.Index));
        }
    }
}
