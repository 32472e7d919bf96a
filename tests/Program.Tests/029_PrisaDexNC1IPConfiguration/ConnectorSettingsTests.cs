using System;
using System.IO;
using System.Xml.Linq;
using Components.UI.Config;
using PrisaDex.NC1IPConfiguration;
using Xunit;

namespace Program.Tests.PrisaDexNC1IPConfiguration
{
    // The IP card's settings (connectors, SFP ports, SMPTE 2059, genlock) are kept as attributes
    // of the user file: every change is saved at once and the next start reads it back.
    public sealed class ConnectorSettingsTests : IDisposable
    {
        private readonly string m_userFolder = Path.Combine(Path.GetTempPath(), "p029-" + Guid.NewGuid().ToString("N"));

        public ConnectorSettingsTests()
        {
            UserHandler.GetUserHandler().InitUserHandler(m_userFolder);
        }

        public void Dispose()
        {
            if (Directory.Exists(m_userFolder))
            {
                Directory.Delete(m_userFolder, true);
            }
        }

        // As the next start of the configurator: the user file is read again from disk.
        private void Restart()
        {
            UserHandler.GetUserHandler().InitUserHandler(m_userFolder);
        }

        [Fact]
        public void ChangedSettingsAreReadBackAtTheNextStart()
        {
            var videoIn = new VideoInputConnectorSettings("2", 1);
            videoIn.EnableFlow = true;
            videoIn.DstIPv4Address = "239.1.1.2";
            videoIn.DstUDPport = 6100;
            videoIn.MulticastJoinType = "IGMPv2";
            var audioOut = new AudioOutputConnectorSettings("3", 2);
            audioOut.TrackCount = "8";
            audioOut.RTPPayloadID = 100;
            var sfp = new SFPPortSettings(0);
            sfp.Ipv4Address = "192.168.10.5";
            sfp.EnableVirtualLANTagDEI = true;
            sfp.VirtualLANTagVID = 12;
            var ptp = new Smpte2059SfpSettings("B");
            ptp.MasterClockDomainNumber = 127;

            Restart();
            XElement user = XElement.Load(Path.Combine(m_userFolder, "User.xml"));
            Assert.Equal("239.1.1.2", (string)user.Element("VideoInputConnector2").Attribute("DstIPv4Address"));

            var videoIn2 = new VideoInputConnectorSettings("2", 1);
            Assert.True(videoIn2.EnableFlow);
            Assert.Equal("239.1.1.2", videoIn2.DstIPv4Address);
            Assert.Equal(6100, videoIn2.DstUDPport);
            Assert.Equal("IGMPv2", videoIn2.MulticastJoinType);
            var audioOut2 = new AudioOutputConnectorSettings("3", 2);
            Assert.Equal("8", audioOut2.TrackCount);
            Assert.Equal(100, audioOut2.RTPPayloadID);
            var sfp2 = new SFPPortSettings(0);
            Assert.Equal("192.168.10.5", sfp2.Ipv4Address);
            Assert.True(sfp2.EnableVirtualLANTagDEI);
            Assert.Equal(12, sfp2.VirtualLANTagVID);
            Assert.Equal(127, new Smpte2059SfpSettings("B").MasterClockDomainNumber);
            // Another connector, port or SFP keeps its own values.
            Assert.False(new VideoInputConnectorSettings("1", 0).EnableFlow);
            Assert.Equal("0.0.0.0", new SFPPortSettings(1).Ipv4Address);
            Assert.Equal(42, new Smpte2059SfpSettings("A").MasterClockDomainNumber);
        }

        // Default ports go by the connector's index; outputs are rotated against the inputs.
        [Fact]
        public void ResetGivesTheDefaultsOfTheConnectorsIndexAndSavesThem()
        {
            var videoIn = new VideoInputConnectorSettings("4", 3);
            var audioIn = new AudioInputConnectorSettings("4", 3);
            var videoOut = new VideoOutputConnectorSettings("1", 0);
            var audioOut = new AudioOutputConnectorSettings("1", 0);
            Assert.Equal(8002, videoIn.DstUDPport);
            Assert.Equal(8003, audioIn.DstUDPport);
            Assert.Equal(7002, videoOut.DstUDPport);
            Assert.Equal(7003, audioOut.DstUDPport);

            videoIn.DstUDPport = 9000;
            audioIn.UseTrackCount = true;
            videoOut.TimeToLiveInSeconds = 5;
            audioOut.AudioPacketDuration = "1ms";
            videoIn.ResetSettings();
            audioIn.ResetSettings();
            videoOut.ResetSettings();
            audioOut.ResetSettings();

            Restart();
            Assert.Equal(8002, new VideoInputConnectorSettings("4", 3).DstUDPport);
            Assert.False(new AudioInputConnectorSettings("4", 3).UseTrackCount);
            var videoOut2 = new VideoOutputConnectorSettings("1", 0);
            Assert.Equal(128, videoOut2.TimeToLiveInSeconds);
            Assert.Equal(96, videoOut2.RTPPayloadID);
            var audioOut2 = new AudioOutputConnectorSettings("1", 0);
            Assert.Equal("125us", audioOut2.AudioPacketDuration);
            Assert.Equal(97, audioOut2.RTPPayloadID);
        }

        // Port 0 is SFP A; every other port is SFP B and shares its values.
        [Fact]
        public void EveryPortButTheFirstIsSfpB()
        {
            new SFPPortSettings(1).IPv4Gateway = "10.0.0.1";

            var third = new SFPPortSettings(2);
            Assert.Equal("B", third.SfpLabel);
            Assert.Equal("10.0.0.1", third.IPv4Gateway);
            Assert.Equal("A", new SFPPortSettings(0).SfpLabel);
        }

        // 039's launcher shows these settings too.
        [Fact]
        public void GenlockTypesDependOnTheBoardAndAStoredTypeOffItsListFallsBack()
        {
            var ip = new GenlockSettings();
            Assert.Equal(new[] { "Internal", "Smpte2059" }, ip.GenlockTypesList);
            Assert.Equal("Internal", ip.GenlockType);
            Assert.Equal("29.97", ip.Framerate);
            ip.GenlockType = "Smpte2059";
            ip.Framerate = "50";

            Restart();
            var sdi = new GenlockSettings(sdiOnly: true);
            Assert.Equal(new[] { "Internal", "Blackburst" }, sdi.GenlockTypesList);
            Assert.Equal("Internal", sdi.GenlockType);
            Assert.Equal("50", sdi.Framerate);

            sdi.GenlockType = "Blackburst";
            sdi.ResetSettings();
            Restart();
            var again = new GenlockSettings(sdiOnly: true);
            Assert.Equal("Internal", again.GenlockType);
            Assert.Equal("29.97", again.Framerate);
        }
    }
}
