using FrameWork.Communication3.CLR;
using Modules2.Replay.WPF;
using Xunit;

namespace Program.Tests.Modules2ReplayWPF
{
    // A computer display as the replay window creates it (ComputerDisplayController with its
    // index alone): switching it sends its state to display|<index>:command, and a refresh sent to
    // display|<index>:response sends the last state again.
    public class ComputerDisplayControllerTests
    {
        [Fact]
        public void SwitchingSendsTheStateAndARefreshSendsItAgain()
        {
            var display = new Mailbox("display|1:command");
            var controller = new ComputerDisplayController(1, string.Empty, string.Empty);

            controller.EnableDisplay(true);
            controller.EnableDisplay(false);
            new Xml("<refresh />").Send("display|1:response");

            Assert.Equal(new[] { "<display enabled=\"true\" />", "<display enabled=\"false\" />", "<display enabled=\"false\" />" }, display.Messages);
        }
    }
}
