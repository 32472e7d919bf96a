using NDI_Telestrator.Replay;
using Xunit;

namespace Program.Tests.NDITelestrator
{
    public class ShortcutClientTests
    {
        [Theory]
        [InlineData("127.0.0.1:5960", "127.0.0.1")]
        [InlineData(":5960", "")]
        [InlineData(null, "")]
        public void HostIsTheTextBeforeThePort(string address, string host)
        {
            Assert.Equal(host, NetworkUtilities.GetUntilOrEmpty(address, ":"));
        }
    }
}
