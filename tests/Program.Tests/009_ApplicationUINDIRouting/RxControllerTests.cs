using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Application.UI.NDIRouting;
using FrameWork.Communication4.CLR;
using FrameWork.Data.Network.NDI;
using Xunit;
using static FrameWork.Data.Network.NDI.router.Types;

namespace Program.Tests.ApplicationUINDIRouting
{
    /// <summary>
    /// The routing-server state "Network.ndi_routing_server" as the routing service publishes it
    /// (receivers sorted by name), and the one RxController of this test process reading it. A
    /// change published by another holder while an RxController exists is handed to the WPF
    /// dispatcher, so the state is published once, before the controller is made.
    /// </summary>
    public sealed class RoutingServerFixture
    {
        public const string StateName = "Network.ndi_routing_server";

        public RoutingServerFixture()
        {
            var server = new StateData<router.Builder>(StateName, router.CreateBuilder());
            server.GetData()
                .AddReceiver(Receiver(" (Bad)", true, false))
                .AddReceiver(Receiver("CAM-PC (Preview)", true, false))
                .AddReceiver(Receiver("CAM-PC (Preview)", false, true))
                .AddReceiver(Receiver("CAM-PC (Program)", false, true))
                .AddReceiver(Receiver("CAM-PC (Program)", true, false))
                .AddReceiver(Receiver("Lonely", true, false))
                .AddReceiver(Receiver("MIXER (Out 1)", true, false))
                .AddReceiver(Receiver("STUDIO (Cam", true, false))
                .SetRepeatedChangeTime(1);
            Assert.True(server.ChangedAndSync());

            Controller = new RxController(Tree);
        }

        public ObservableCollection<RxHostTreeItemVM> Tree { get; } = new ObservableCollection<RxHostTreeItemVM>();

        public RxController Controller { get; }

        public static receiver_type Receiver(string name, bool video, bool audio)
        {
            return receiver_type.CreateBuilder()
                .SetRxId(rx_id_type.CreateBuilder().SetName(name))
                .SetRxBasicNfo(rx_basic_nfo_type.CreateBuilder().SetForVideo(video).SetForAudio(audio).SetWantedSender(""))
                .Build();
        }

        /// <summary>The receivers as last published under the state's name.</summary>
        public static IList<receiver_type> Published()
        {
            return new StateData<router.Builder>(StateName, router.CreateBuilder()).GetData().ReceiverList.ToList();
        }
    }

    public class RxControllerTests : IClassFixture<RoutingServerFixture>
    {
        private readonly RoutingServerFixture m_server;

        public RxControllerTests(RoutingServerFixture server)
        {
            m_server = server;
        }

        private RxTreeItemVM Shown(string host, string name, bool video)
        {
            return m_server.Tree.Single(h => h.HostName == host).Receivers.Single(r => r.Name == name && r.ForVideo == video);
        }

        private static string WantedSender(string fullName, bool video)
        {
            return RoutingServerFixture.Published().Single(r => r.RxId.Name == fullName && r.RxBasicNfo.ForVideo == video).RxBasicNfo.WantedSender;
        }

        [Fact]
        public void ReceiversOfTheRoutingServerAreShownByHost()
        {
            // "HOST (Name)" gives host and name; names without that shape are left out.
            Assert.Equal(new[] { "CAM-PC", "MIXER" }, m_server.Tree.Select(h => h.HostName));
            Assert.Equal(new[] { "Preview", "Preview", "Program", "Program" }, m_server.Tree[0].Receivers.Select(r => r.Name));
            Assert.Equal(new[] { true, false, false, true }, m_server.Tree[0].Receivers.Select(r => r.ForVideo));
            Assert.Equal(new[] { false, true, true, false }, m_server.Tree[0].Receivers.Select(r => r.ForAudio));
            RxTreeItemVM output = Assert.Single(m_server.Tree[1].Receivers);
            Assert.Equal("MIXER (Out 1)", output.FullName);
            Assert.Equal("Out 1", output.Name);
        }

        [Fact]
        public void RouteIsSetOnTheReceiverOfTheSameNameAndMediaAndClearedAgain()
        {
            // Each name has a video and an audio receiver, one pair with video first, one with audio first.
            m_server.Controller.AssignRoute(Shown("CAM-PC", "Program", true), "STUDIO (Camera 1)");
            m_server.Controller.AssignRoute(Shown("CAM-PC", "Program", false), "STUDIO (Mics)");
            m_server.Controller.AssignRoute(Shown("CAM-PC", "Preview", false), "STUDIO (Ambience)");

            Assert.Equal("STUDIO (Camera 1)", WantedSender("CAM-PC (Program)", true));
            Assert.Equal("STUDIO (Mics)", WantedSender("CAM-PC (Program)", false));
            Assert.Equal("STUDIO (Ambience)", WantedSender("CAM-PC (Preview)", false));
            Assert.Equal("", WantedSender("CAM-PC (Preview)", true));

            m_server.Controller.ClearRoute(Shown("CAM-PC", "Program", true));

            Assert.Equal("", WantedSender("CAM-PC (Program)", true));
            Assert.Equal("STUDIO (Mics)", WantedSender("CAM-PC (Program)", false));
        }

        [Fact]
        public void RouteToAReceiverTheServerNoLongerHasChangesNothing()
        {
            IList<receiver_type> before = RoutingServerFixture.Published();
            var gone = new RxTreeItemVM("GONE (Cam)", "Cam", RoutingServerFixture.Receiver("GONE (Cam)", true, false));

            m_server.Controller.AssignRoute(gone, "STUDIO (Camera 1)");

            Assert.Equal(before, RoutingServerFixture.Published());
        }
    }
}
