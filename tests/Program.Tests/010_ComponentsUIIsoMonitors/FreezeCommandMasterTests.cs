using System;
using Components.UI.IsoMonitors;
using Xunit;

namespace Program.Tests.ComponentsUIIsoMonitors
{
    // The freeze and live commands of the monitor tiles (FreezeCommandMaster): each change sends
    // the freeze state of every physical input to the output command server.
    public class FreezeCommandMasterTests
    {
        private static string Inputs(params bool[] frozen)
        {
            string xml = "<switcher_update><inputs>";
            for (int i = 0; i < frozen.Length; i++)
                xml += "<physical_input physical_input_number=\"" + i + "\" frozen=\"" + (frozen[i] ? "true" : "false") + "\"/>";
            return xml + "</inputs></switcher_update>";
        }

        [Fact]
        public void FreezingAnInputSendsEveryInputAndLiveSetsItBack()
        {
            var server = new Mailbox("iso_freeze_test:output");
            var master = new FreezeCommandMaster("iso_freeze_test:output");

            master.FreezeInputCommand.Execute("1");
            master.FreezeInputCommand.Execute("1");
            master.LiveInputCommand.Execute("1");
            master.LiveInputCommand.Execute("1");

            // A second freeze or live of the same input sends nothing.
            Assert.Equal(new[] { Inputs(false, true), Inputs(false, false) }, server.Messages);
            Assert.Equal(new[] { false, false }, master.Frozen_State_Collection);
        }

        // The toggle takes the index as text or as a number and always sends; anything but a
        // number in the text is refused.
        [Fact]
        public void ToggleFlipsTheInputWhicheverWayItsIndexComes()
        {
            var server = new Mailbox("iso_toggle_test:output");
            var master = new FreezeCommandMaster("iso_toggle_test:output");

            master.Toggle_Freeze_Live_Input.Execute(2);
            master.Toggle_Freeze_Live_Input.Execute("2");

            Assert.Equal(new[] { Inputs(false, false, true), Inputs(false, false, false) }, server.Messages);
            Assert.Throws<FormatException>(() => master.Toggle_Freeze_Live_Input.Execute("two"));
        }
    }
}
