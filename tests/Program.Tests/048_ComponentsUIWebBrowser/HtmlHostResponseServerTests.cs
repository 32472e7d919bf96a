using Components.UI.WebBrowser;
using FrameWork.Communication3.CLR;
using Xunit;

namespace Program.Tests.ComponentsUIWebBrowser
{
    // The answers of the HTML host reach the host part under its receiver name. Reading them goes
    // on into shortcuts and the viewer window (WPF), so only an unreadable one runs here.
    public class HtmlHostResponseServerTests
    {
        // An answer that is not XML is dropped, as one it cannot read is, instead of throwing on
        // the messaging thread (here: into the sender).
        [Fact]
        public void AnswerThatIsNotXmlIsDropped()
        {
            var server = new HtmlHostResponseServer("htmlhost:response:test048", false);

            Assert.True(new Xml("<html_response action=\"memory_warning\"").Send(server.ReceiverName));
        }
    }
}
