using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NDI_Telestrator.Replay;
using Xunit;

namespace Program.Tests.NDITelestrator
{
    // ShortcutClient follows the replay host's shortcut states over TCP (port 5951); here the host
    // is a listener on 127.0.0.1. The client is built without a WPF application.
    public class ShortcutClientTests : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 5951);

        public ShortcutClientTests()
        {
            _listener.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private static string ReadLine(NetworkStream stream)
        {
            var bytes = new System.Collections.Generic.List<byte>();
            stream.ReadTimeout = 5000;
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                bytes.Add((byte)b);
                if (b == '\n')
                {
                    break;
                }
            }
            return Encoding.ASCII.GetString(bytes.ToArray());
        }

        private static void Send(NetworkStream stream, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        private static string State(string name, string value)
        {
            return $"<shortcut_state name=\"{name}\" value=\"{value}\" type=\"bool\"/>";
        }

        private static void WaitFor(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, 5000));
        }

        [Fact]
        public void RegistersAndKeepsTheLatestStatesOfItsOutput()
        {
            var model = new FeedbackModel(0);
            using var client = new ShortcutClient(IPAddress.Loopback, 0, model, followApplication: false);
            Assert.True(client.IsConnected());
            using TcpClient host = _listener.AcceptTcpClient();
            NetworkStream stream = host.GetStream();

            Assert.Equal("<register name=\"NTK_states\"/>\n", ReadLine(stream));

            // One message over two writes; prog_play and dsk2_take belong to output 1.
            Send(stream, "<shortcut_states>" + State("prog_play", "true") + State("dsk2_take", "true"));
            Send(stream, State("dsk1_net_input_sel", "HOST (Telestrator 1)") + State("dsk1_source_select", "NetInputs")
                + State("prev_play", "false") + "</shortcut_states>\0");
            Send(stream, "<shortcut_states>" + State("prev_play", "true") + State("dsk1_take", "true") + "</shortcut_states>\0");

            WaitFor(() => model.IsPlaying && model.DskTakeOn);
            Assert.Equal("HOST (Telestrator 1)", model.DskNetSelection);
            Assert.Equal("NetInputs", model.DskSourceType);
            Assert.Equal(new[] { "dsk1_net_input_sel", "dsk1_source_select", "prev_play", "dsk1_take" },
                client.ShortcutFeedbackList.Select(f => f.Name));
            Assert.Equal("true", client.ShortcutFeedbackList.Single(f => f.Name == "prev_play").Value);
        }

        [Fact]
        public void MainTakeIsAppliedOnce()
        {
            var model = new FeedbackModel(0);
            using var client = new ShortcutClient(IPAddress.Loopback, 0, model, followApplication: false);
            using TcpClient host = _listener.AcceptTcpClient();
            NetworkStream stream = host.GetStream();
            ReadLine(stream);

            Send(stream, "<shortcut_states>" + State("main_take", "true") + "</shortcut_states>\0");
            WaitFor(() => model.MainTake);

            // MainWindow resets the take once it has acted on it; later states must not bring it back.
            model.MainTake = false;
            Send(stream, "<shortcut_states>" + State("prev_play", "true") + "</shortcut_states>\0");
            WaitFor(() => model.IsPlaying);

            Assert.False(model.MainTake);
            Assert.DoesNotContain(client.ShortcutFeedbackList, f => f.Name == "main_take");
        }

        [Fact]
        public void BadMessagesAreSkippedAndAClosedFeedDisconnects()
        {
            var model = new FeedbackModel(1);
            using var client = new ShortcutClient(IPAddress.Loopback, 1, model, followApplication: false);
            using TcpClient host = _listener.AcceptTcpClient();
            NetworkStream stream = host.GetStream();
            ReadLine(stream);

            Send(stream, "not xml\0<states/>\0<shortcut_states>" + State("prog_play", "true") + "</shortcut_states>\0");
            WaitFor(() => model.IsPlaying);

            host.Close();
            WaitFor(() => !client.IsConnected());

            _listener.Stop();
            using var unreachable = new ShortcutClient(IPAddress.Loopback, 1, new FeedbackModel(1), followApplication: false);
            Assert.False(unreachable.IsConnected());
        }

        [Theory]
        [InlineData("127.0.0.1:5960", "127.0.0.1")]
        [InlineData(" replay-host :5960", "replay-host")]
        [InlineData(":5960", "")]
        [InlineData("replay-host", "")]
        [InlineData(null, "")]
        public void HostIsTheTextBeforeThePort(string address, string host)
        {
            Assert.Equal(host, NetworkUtilities.GetUntilOrEmpty(address, ":"));
        }
    }
}
