using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Components.UI.SurfaceCommManager;
using Xunit;

namespace Program.Tests.SurfaceCommManager
{
    /// <summary>
    /// SurfaceConnection talks to fixed ports 23 and 26 and checks its firmware resources through
    /// WPF when it is made, so these tests hand it two streams to a fake surface on 127.0.0.1 and
    /// run its heartbeat and reply parsing on them.
    /// </summary>
    public class SurfaceConnectionTests
    {
        [Fact]
        public void HeartbeatModelCodeNamesTheSurface()
        {
            using (var jr = new FakeSurface("|011 CH02 ?000000000000\r"))
            {
                Assert.True(jr.Connection.TryGetSurfaceId(false, out string id));
                Assert.Equal("VMC1_JR", id);
            }

            // A 4-stripe unit also answers the ID query on port 26, a 2-stripe unit does not.
            using (var four = new FakeSurface("|010\r", stripeReply: "~010\r"))
            {
                Assert.True(four.Connection.TryGetSurfaceId(false, out string id));
                Assert.Equal("VMC1_4S", id);
                Assert.Contains("I\r", four.Received(26));
            }

            using (var two = new FakeSurface("|010\r"))
            {
                Assert.True(two.Connection.TryGetSurfaceId(false, out string id));
                Assert.Equal("VMC1_2S", id);
            }
        }

        [Fact]
        public void WithoutModelInTheHeartbeatTheSurfaceIsAskedOnlyWhenForced()
        {
            using (var silent = new FakeSurface("CH01\r", idReply: "~012\r"))
            {
                Assert.False(silent.Connection.TryGetSurfaceId(false, out string id));
                Assert.Equal("Unknown Surface", id);
                Assert.Equal("", silent.Received(23));
            }

            using (var tc1 = new FakeSurface("CH01\r", idReply: "~012\r"))
            {
                Assert.True(tc1.Connection.TryGetSurfaceId(true, out string id));
                Assert.Equal("TC1_L", id);
                Assert.Contains("I\r", tc1.Received(23));
            }

            using (var unknown = new FakeSurface("CH01\r", idReply: "~099\r"))
            {
                Assert.False(unknown.Connection.TryGetSurfaceId(true, out string id));
                Assert.Equal("Unknown Surface", id);
            }
        }

        [Fact]
        public void HolderFieldOfTheHeartbeatTellsWhetherTheSurfaceIsFree()
        {
            using (var free = new FakeSurface("|010 ?000000000000\r"))
            {
                Assert.True(free.Connection.GetIsAvailable(false));
            }

            // Held by some machine: without the registration check the TCP answer cannot decide,
            // so the caller falls back to the web status page.
            using (var held = new FakeSurface("|010 ?00A1B2C3D4E5\r"))
            {
                Assert.Null(held.Connection.GetIsAvailable(false));
            }

            using (var noHolder = new FakeSurface("|010 ?0000\r"))
            {
                Assert.Null(noHolder.Connection.GetIsAvailable(false));
            }
        }

        [Fact]
        public void LcdLineCarriesTheSurfaceNumberPaddedToEightyCharacters()
        {
            using (var surface = new FakeSurface("|011\r", id: "3"))
            {
                surface.Connection.UpdateLcdId();

                string expected = "L10080" + "ID: 3".PadRight(80) + "\r";
                Assert.Equal(expected, surface.WaitForReceived(23, expected.Length));
            }
        }

        /// <summary>
        /// A surface on 127.0.0.1: it sends its heartbeat on the "port 23" stream at once, answers
        /// "I\r" with the given replies on each stream and keeps what it was sent.
        /// </summary>
        private sealed class FakeSurface : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Dictionary<int, TcpClient> clients = new Dictionary<int, TcpClient>();
            private readonly Dictionary<int, Socket> servers = new Dictionary<int, Socket>();
            private readonly Dictionary<int, StringBuilder> received = new Dictionary<int, StringBuilder>();
            private readonly List<Task> responders = new List<Task>();

            public SurfaceConnection Connection { get; }

            public FakeSurface(string heartbeat, string idReply = null, string stripeReply = null, string id = "1")
            {
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var streams = new Dictionary<int, NetworkStream>();
                foreach (var (surfacePort, reply) in new[] { (23, idReply), (26, stripeReply) })
                {
                    var client = new TcpClient();
                    client.Connect(IPAddress.Loopback, port);
                    clients[surfacePort] = client;
                    servers[surfacePort] = listener.AcceptSocket();
                    received[surfacePort] = new StringBuilder();
                    streams[surfacePort] = client.GetStream();
                    responders.Add(Respond(surfacePort, reply));
                }

                servers[23].Send(Encoding.ASCII.GetBytes(heartbeat));
                Connection = LoopbackConnection.Attach(id, streams);
            }

            public string Received(int port)
            {
                lock (received)
                {
                    return received[port].ToString();
                }
            }

            public string WaitForReceived(int port, int length)
            {
                var watch = Stopwatch.StartNew();
                while (Received(port).Length < length && watch.Elapsed < TimeSpan.FromSeconds(5))
                {
                    Thread.Sleep(10);
                }
                return Received(port);
            }

            private Task Respond(int port, string reply)
            {
                Socket server = servers[port];
                return Task.Run(() =>
                {
                    var buffer = new byte[256];
                    int count;
                    try
                    {
                        while ((count = server.Receive(buffer)) > 0)
                        {
                            string text = Encoding.ASCII.GetString(buffer, 0, count);
                            lock (received)
                            {
                                received[port].Append(text);
                            }
                            if (reply != null && text.Contains("I\r"))
                            {
                                server.Send(Encoding.ASCII.GetBytes(reply));
                            }
                        }
                    }
                    catch (SocketException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                });
            }

            public void Dispose()
            {
                foreach (var client in clients.Values)
                {
                    client.Dispose();
                }
                foreach (var server in servers.Values)
                {
                    server.Dispose();
                }
                listener.Stop();
                Task.WaitAll(responders.ToArray(), TimeSpan.FromSeconds(5));
            }
        }

        /// <summary>
        /// A SurfaceConnection whose streams are handed in rather than opened to ports 23 and 26.
        /// </summary>
        private sealed class LoopbackConnection : SurfaceConnection
        {
            private LoopbackConnection() : base(null, null)
            {
            }

            public static SurfaceConnection Attach(string id, Dictionary<int, NetworkStream> streams)
            {
                var connection = (LoopbackConnection)RuntimeHelpers.GetUninitializedObject(typeof(LoopbackConnection));
                connection._IdStr = id;
                connection._hwChannel = -1;
                connection._TcpClients = new Dictionary<int, TcpClient>();
                connection._SurfStreams = streams;
                return connection;
            }
        }
    }
}
