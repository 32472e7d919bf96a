using System;
using System.IO;
using Components.UI.Switcher;
using Xunit;

namespace Program.Tests.ComponentsUISwitcher
{
    // The router's channel names that the crosspoint rows show, read from avconfig.xml (the
    // static constructor reads the system one; here a file made in a temporary folder).
    public class VerdiCrosspointConfigTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "avconfig-" + Guid.NewGuid().ToString("N"));

        public VerdiCrosspointConfigTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string Write(string xml)
        {
            string path = Path.Combine(_folder, "avconfig.xml");
            File.WriteAllText(path, xml);
            return path;
        }

        [Fact]
        public void ChannelNamesAreFoundByInputNumber()
        {
            VerdiCrosspointConfig.Load(Write(
                "<avconfig>" +
                "  <videoconfig><vchannels>" +
                "    <channel name=\"Cam 1\" inputchannel=\"0\"/>" +
                "    <channel name=\"Cam 2\" inputchannel=\"1\"/>" +
                "    <channel name=\"Spare\"/>" +
                "    <channel name=\"Cam 2 again\" inputchannel=\"1\"/>" +
                "  </vchannels></videoconfig>" +
                "  <audioconfig><audio_channels>" +
                "    <fader s3000_name=\"Mic 1\" faderNr=\"2\"/>" +
                "  </audio_channels></audioconfig>" +
                "</avconfig>"));

            Assert.Equal(4, VerdiCrosspointConfig.VideoConfigList.Count);
            Assert.Equal("Cam 1", VerdiCrosspointConfig.GetVideoChannelName(0));
            // The first of two channels with the same input wins.
            Assert.Equal("Cam 2", VerdiCrosspointConfig.GetVideoChannelName(1));
            // A channel without an input number is never found, not even as -1.
            Assert.Null(VerdiCrosspointConfig.GetVideoChannelName(-1));
            Assert.Null(VerdiCrosspointConfig.GetVideoChannelName(7));

            Assert.Equal("Mic 1", VerdiCrosspointConfig.GetAudioChannelName(2));
            Assert.Null(VerdiCrosspointConfig.GetAudioChannelName(0));
        }

        [Fact]
        public void AFileThatCannotBeReadClearsBothLists()
        {
            VerdiCrosspointConfig.Load(Write(
                "<avconfig><videoconfig><vchannels><channel name=\"Cam 1\" inputchannel=\"0\"/></vchannels></videoconfig>" +
                "<audioconfig><audio_channels><fader s3000_name=\"Mic 1\" faderNr=\"2\"/></audio_channels></audioconfig></avconfig>"));
            Assert.Equal("Cam 1", VerdiCrosspointConfig.GetVideoChannelName(0));

            // An input number that is not a number stops the parse: nothing half-loaded stays.
            VerdiCrosspointConfig.Load(Write(
                "<avconfig><videoconfig><vchannels><channel name=\"Cam 1\" inputchannel=\"one\"/></vchannels></videoconfig></avconfig>"));

            Assert.Null(VerdiCrosspointConfig.VideoConfigList);
            Assert.Null(VerdiCrosspointConfig.AudioConfigList);
            Assert.Null(VerdiCrosspointConfig.GetVideoChannelName(0));
            Assert.Null(VerdiCrosspointConfig.GetAudioChannelName(2));
        }
    }
}
