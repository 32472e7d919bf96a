using System.Linq;
using System.Xml.Linq;
using Components.UI.Services.Services;
using FrameWork.Communication3.CLR;
using Xunit;

namespace Program.Tests.ComponentsUIServices
{
    // Outside clients register on "UI|FC3ThirdParty|command" and get the record and capture events
    // they asked for, sent to the name they registered with.
    public class FC3ThirdPartyServiceTests
    {
        private const string Command = "UI|FC3ThirdParty|command";

        private static void SendCommand(string xml)
        {
            Assert.True(new Xml(xml).Send(Command));
        }

        [Fact]
        public void ClientGetsTheEventsItAddedOrChangedToUntilRemoved()
        {
            var service = new FC3ThirdPartyService();
            var client = new Mailbox("fc3_tests_client");

            SendCommand("<add_client name='fc3_tests_client' events='Record_Start|capture_finish'/>");
            service.NotifyRecordStarted(2, @"C:\rec\v.mov", @"C:\rec\a.wav");
            service.NotifyRecordFinished(2, @"C:\rec\v.mov", @"C:\rec\a.wav");

            XElement started = Assert.Single(client.Received);
            Assert.Equal("event", started.Name.LocalName);
            Assert.Equal("record_start", (string)started.Attribute("name"));
            Assert.Equal("2", (string)started.Attribute("record_module_index"));
            Assert.Equal(@"C:\rec\v.mov", (string)started.Attribute("video_file_path"));
            Assert.Equal(@"C:\rec\a.wav", (string)started.Attribute("audio_file_path"));

            // The change replaces the subscriptions.
            SendCommand("<change_client name='fc3_tests_client' events='record_finish'/>");
            service.NotifyCaptureFinished(@"C:\grab\1.png");
            service.NotifyRecordFinished(3, "v", "a");
            Assert.Equal(new[] { "record_start", "record_finish" }, client.Received.Select(e => (string)e.Attribute("name")));

            SendCommand("<remove_client name='fc3_tests_client'/>");
            service.NotifyRecordFinished(4, "v", "a");
            Assert.Equal(2, client.Received.Count);
        }

        [Fact]
        public void ClientThatCannotBeReachedIsDropped()
        {
            var service = new FC3ThirdPartyService();

            SendCommand("<add_client name='fc3_tests_late' events='capture_finish'/>");
            service.NotifyCaptureFinished("first.png");

            var client = new Mailbox("fc3_tests_late");
            service.NotifyCaptureFinished("second.png");

            Assert.Empty(client.Received);
        }
    }
}
