using System.Collections.ObjectModel;
using System.Net;
using Components.UI.SurfaceCommManager;
using Xunit;

namespace Program.Tests.SurfaceCommManager
{
    public class SurfaceConfigurationManagerTests
    {
        // The probe gives a MAC as its six bytes in the low bytes of a long, first byte lowest.
        private const long ProbedMac = 0x0000665544332211L;

        [Fact]
        public void SurfaceSavedUnderItsMacAddressMatchesTheProbedSurface()
        {
            var probed = new SurfaceModel(ProbedMac, IPAddress.Parse("192.168.1.20"), 1);
            var other = new SurfaceModel(0x0000AA5544332211L, IPAddress.Parse("192.168.1.21"), 2);
            var list = new ObservableCollection<SurfaceModel> { other, probed };

            // SaveSurfacesToRegistry writes the address as the MAC's bytes in reading order; a
            // refresh finds the surface's saved settings by that value.
            long saved = 0x112233445566L;
            Assert.Equal(1, list.IndexOf(new SurfaceModel(saved)));
            Assert.Equal(-1, list.IndexOf(new SurfaceModel(0x112233445599L)));
        }

        [Fact]
        public void ConnectionStatusReachesOnlyTheEnabledSurfaceAtThatAddress()
        {
            var manager = ManagerWith(out SurfaceModel first, out SurfaceModel second, out SurfaceModel disabled);

            manager.SetSurfaceConnected("192.168.1.10", false);
            manager.SetSurfaceConnected("192.168.1.12", false);

            Assert.True(first.Connected);
            Assert.False(second.Connected);
            Assert.False(disabled.Connected);

            // True tells that the surface was connected and has dropped; connecting again after
            // that raises the signal.
            manager.SetSurfaceConnected("192.168.1.10", true);
            Assert.False(first.Connected);
            Assert.True(first.WasConnected);
            Assert.False(first.SignalWasConnected);

            manager.SetSurfaceConnected("192.168.1.10", false);
            Assert.True(first.Connected);
            Assert.True(first.SignalWasConnected);
        }

        [Fact]
        public void OnceOneSurfaceConnectedEveryEnabledSurfaceMustHaveConnected()
        {
            var manager = ManagerWith(out SurfaceModel first, out SurfaceModel second, out SurfaceModel disabled);

            // No surface has connected yet: every enabled surface takes the status.
            Assert.True(manager.SetSurfacesConnected(false));
            Assert.True(first.Connected);
            Assert.True(second.Connected);
            Assert.False(disabled.Connected);

            // Both have now connected once, so the status changes nothing and the answer is
            // whether every enabled surface has.
            Assert.True(manager.SetSurfacesConnected(true));
            Assert.True(first.Connected);

            disabled.Enabled = true;
            Assert.False(manager.SetSurfacesConnected(true));

            // No status clears the flags of every enabled surface.
            Assert.True(manager.SetSurfacesConnected(null));
            Assert.False(first.Connected);
            Assert.False(first.WasConnected);
        }

        [Fact]
        public void RemoteSurfaceAddressIsStoredAsANumberAndReadBack()
        {
            var manager = new SurfaceConfigurationManager();

            Assert.True(manager.TrySetRemoteSurfIPAddr("10.1.2.3", out IPAddress ip));
            Assert.Equal(IPAddress.Parse("10.1.2.3"), ip);
            Assert.Equal(0x0A010203, manager.RemoteSurfAddr);

            // RefreshSurfaceList sets the number it reads from cs_switcher_ip.
            var reloaded = new SurfaceConfigurationManager();
            reloaded.RemoteSurfAddr = 0x0A010203;
            Assert.Equal("10.1.2.3", reloaded.RemoteSurfIPAddr);

            reloaded.RemoteSurfPortStr = "6000";
            Assert.Equal(6000, reloaded.RemoteSurfPort);
            reloaded.RemoteSurfPortStr = "port";
            Assert.Equal(5958, reloaded.RemoteSurfPort);
        }

        private static SurfaceConfigurationManager ManagerWith(out SurfaceModel first, out SurfaceModel second, out SurfaceModel disabled)
        {
            first = new SurfaceModel(0x0000000000000011L, IPAddress.Parse("192.168.1.10"), 1) { Enabled = true };
            second = new SurfaceModel(0x0000000000000022L, IPAddress.Parse("192.168.1.11"), 2) { Enabled = true };
            disabled = new SurfaceModel(0x0000000000000033L, IPAddress.Parse("192.168.1.12"), 3);
            var manager = new SurfaceConfigurationManager();
            manager.SurfaceList = new ObservableCollection<SurfaceModel> { first, second, disabled };
            return manager;
        }
    }
}
