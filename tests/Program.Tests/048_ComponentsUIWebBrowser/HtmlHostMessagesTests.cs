using BrowserUtilities = Components.UI.WebBrowser.Utilities;
using Xunit;

namespace Program.Tests.ComponentsUIWebBrowser
{
    // What the viewer sends to the HTML host ("htmlhost:command") and to the file watcher that
    // starts and stops host processes ("filewatcher:command").
    public class HtmlHostMessagesTests
    {
        [Fact]
        public void HostProcessesAreStartedAndStoppedThroughTheFileWatcher()
        {
            var watcher = new Mailbox("filewatcher:command");
            string product = BrowserUtilities.GetProductAndVersion();

            BrowserUtilities.LaunchStandAloneHost("webbrowser|preview|bfr:-1", "http://example.test/?a=1&b=2", 1920, 1080, true, 110);
            BrowserUtilities.LaunchHtmlHost("http://example.test/", 3, 1280, 720);
            BrowserUtilities.ShutdownHtmlHost(3);
            BrowserUtilities.ShutdownStandAloneHost();

            Assert.Equal(new[]
            {
                "<launch_html_host destination=\"webbrowser|preview|bfr:-1\" url=\"http://example.test/?a=1&amp;b=2\" width=\"1920\" height=\"1080\" is_portrait=\"1\" scale=\"110\" product=\"" + product + "\" />",
                "<launch_html_host_to_output url=\"http://example.test/\" index=\"3\" width=\"1280\" height=\"720\" is_portrait=\"0\" scale=\"0\" product=\"" + product + "\"/>",
                "<shutdown_html_host index=\"3\" />",
                "<launch_html_host />",
            }, watcher.Messages);
        }

        // A stand-alone host is handed to a buffer once, and only while it runs; a host for an
        // output needs a URL.
        [Fact]
        public void StandAloneHostIsReassignedOnlyWhileItRuns()
        {
            var watcher = new Mailbox("filewatcher:command");
            BrowserUtilities.ShutdownStandAloneHost();
            BrowserUtilities.ReassignStandAloneHost(1);
            BrowserUtilities.LaunchStandAloneHost("webbrowser|preview|bfr:-1");
            BrowserUtilities.ReassignStandAloneHost(2);
            BrowserUtilities.ReassignStandAloneHost(3);
            BrowserUtilities.LaunchHtmlHost("", 4);

            Assert.Equal(new[]
            {
                "<launch_html_host />",
                "<launch_html_host destination=\"webbrowser|preview|bfr:-1\" product=\"" + BrowserUtilities.GetProductAndVersion() + "\" />",
                "<reassign_html_host index=\"2\" />",
            }, watcher.Messages);
        }

        // The login answers an HTTP authentication request; its values are escaped to XML names,
        // and a cancelled prompt sends neither.
        [Fact]
        public void CredentialsAreEscapedAndLeftOutWhenCancelled()
        {
            var host = new Mailbox("htmlhost:command");

            BrowserUtilities.SendCredentials(2, "john doe", "p<ss>");
            BrowserUtilities.SendCredentials(2, "john", "secret", true);

            Assert.Equal(new[]
            {
                "<browser action=\"login\" id=\"2\" name=\"john_x0020_doe\" pass=\"p_x003C_ss_x003E_\" />",
                "<browser action=\"login\" id=\"2\" />",
            }, host.Messages);
        }

        [Fact]
        public void OnlyHttpHttpsAndFileAddressesAreValid()
        {
            Assert.True(BrowserUtilities.IsValidUrl("https://example.test/page"));
            Assert.True(BrowserUtilities.IsValidUrl("file://c/page.html"));
            Assert.False(BrowserUtilities.IsValidUrl("example.test"));
            Assert.False(BrowserUtilities.IsValidUrl("ftp://example.test"));
            Assert.False(BrowserUtilities.IsValidUrl("http://"));
        }
    }
}
