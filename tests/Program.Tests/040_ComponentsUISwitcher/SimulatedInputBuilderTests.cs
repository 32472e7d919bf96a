using System.Collections.Generic;
using System.Xml.Linq;
using Components.UI.Switcher.SimulatedInputNS;
using Xunit;

namespace Program.Tests.ComponentsUISwitcher
{
    // The simulated-input XML builders: each piece of a simulated input (a source, an overlay,
    // their positions) records only what changed since its last send, and the pieces together
    // give the fragment that goes into the switcher update; each change is also reported to the
    // whole input under its dotted path.
    public class SimulatedInputBuilderTests
    {
        private sealed class RecordingInput : IMESimulatedInput
        {
            public int simulated_input_number { get; set; } = 2;

            public List<AttributeChangedEventArgs> Changes { get; } = new List<AttributeChangedEventArgs>();

            public void OnAttributeChanged(AttributeChangedEventArgs e)
            {
                Changes.Add(e);
            }
        }

        // A simulated input whose only part is its background tbar, as a DDR input holds it.
        private sealed class TBarOnlyInput : ASimulatedInput
        {
            public TBarOnlyInput(MainTBar tbar)
            {
                CurrentXml = new XElement("simulated_input");
                ListOfXmlPartialBuilders = new List<IXmlPartialBuilder> { tbar };
            }
        }

        [Fact]
        public void AScaleChangeGivesOnlyTheChangedPositionAttributes()
        {
            var input = new RecordingInput();
            var source = new SourceABCD("v1", "source_a", input, "simulated_input");

            source.position.scale_x = 0.5;
            source.position.scale_y = 0.75;

            XElement xml = source.BuildAttributeXml(out bool changed);

            Assert.True(changed);
            Assert.True(XNode.DeepEquals(
                XElement.Parse("<source_a><position scale_x=\"0.5\" scale_y=\"0.75\" /></source_a>"), xml));

            var first = input.Changes[0];
            Assert.Equal("simulated_input.source_a.position.scale_x", first.attrChgd);
            Assert.Equal(0.5, first.NewValue);
            Assert.Equal(1.0, first.OldValue);
        }

        [Fact]
        public void AfterASendOnlyLaterChangesAreBuilt()
        {
            var input = new RecordingInput();
            var source = new SourceABCD("v1", "source_b", input, "simulated_input");
            source.position.offset_x = 0.25;
            source.BuildAttributeXml(out _);

            source.ClearCurrentXml();
            // Setting a value it already has is no change.
            source.position.offset_x = 0.25;
            XElement unchanged = source.BuildAttributeXml(out bool changedAfterClear);
            Assert.False(changedAfterClear);
            Assert.False(unchanged.HasElements || unchanged.HasAttributes);

            source.source = "ddr1";
            source.position.offset_y = -0.5;
            XElement xml = source.BuildAttributeXml(out bool changed);
            Assert.True(changed);
            Assert.True(XNode.DeepEquals(
                XElement.Parse("<source_b source=\"ddr1\"><position offset_y=\"-0.5\" /></source_b>"), xml));
        }

        [Fact]
        public void AnOverlayPositionChangeIsSentWithItsLayer()
        {
            var input = new RecordingInput();
            var overlay = new Overlay("stills1", 1, input, "simulated_input");

            overlay.position.scale_x = 0.5;
            overlay.position.offset_x = 0.25;
            overlay.BuildAttributeXml(out _);
            // A second change before the send replaces the position element, it is not repeated.
            overlay.position.offset_x = 0.3;
            XElement xml = overlay.BuildAttributeXml(out bool changed);

            Assert.True(changed);
            Assert.True(XNode.DeepEquals(
                XElement.Parse("<overlay z_order_position=\"1\"><position scale_x=\"0.5\" offset_x=\"0.3\" /></overlay>"), xml));
            Assert.Contains(input.Changes, c => c.attrChgd == "simulated_input.overlay#1.position.offset_x");
        }

        [Fact]
        public void TheFadeToBlackLayerStartsAboveTheOthersWithoutSendingIt()
        {
            var input = new RecordingInput();
            var ftb = new Position(input, "simulated_input.overlay#4", IsFTB: true);
            var layer = new Position(input, "simulated_input.overlay#0");

            Assert.Equal(210, ftb.layer_priority);
            Assert.Equal(0, layer.layer_priority);
            ftb.BuildAttributeXml(out bool changed);
            Assert.False(changed);
            Assert.Empty(input.Changes);
        }

        [Fact]
        public void ASecondTBarChangeBeforeTheSendReplacesTheTBarElement()
        {
            var tbar = new MainTBar(new RecordingInput(), "simulated_input");
            var input = new TBarOnlyInput(tbar);

            tbar.position = "0.25";
            input.BuildAttributeXml(out _);
            tbar.position = "0.5";
            XElement xml = input.BuildAttributeXml(out bool changed);

            Assert.True(changed);
            XElement sent = Assert.Single(xml.Elements("tbar"));
            Assert.Equal("0.5", (string)sent.Attribute("position"));
        }
    }
}
