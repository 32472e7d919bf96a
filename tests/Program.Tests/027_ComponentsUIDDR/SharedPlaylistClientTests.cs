using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Components.UI.DDR;
using Xunit;

namespace Program.Tests.ComponentsUIDDR
{
    /// <summary>
    /// A machine that shares its playlists answers SharedPlaylistClient's registration on port 5951
    /// with its playlists, each message ended by a NUL byte; ProcessPayload makes them the client's
    /// playlists, which the DDR's shared-playlist menu lists.
    /// </summary>
    public class SharedPlaylistClientTests
    {
        [Fact]
        public void TheHostsPlaylistsBecomeTheClients()
        {
            var host = new TcpListener(IPAddress.Loopback, 5951);
            host.Start();
            try
            {
                using (var client = new SharedPlaylistClient("Replay 1", IPAddress.Loopback))
                using (TcpClient connection = host.AcceptTcpClient())
                {
                    NetworkStream stream = connection.GetStream();
                    var buffer = new byte[256];
                    string register = Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                    Assert.Equal("<register name=\"3P_playlists\"/>\n", register);

                    // Sent in two pieces: the message is processed only when its NUL arrives.
                    Send(stream, "<playlists><playlist name=\"Highlights\">" +
                                 "<clip name=\"Goal\" path=\"D:\\Clips\\goal.mov\" frame_rate=\"50\" in_time=\"2\" out_time=\"7.5\"/>");
                    Send(stream, "<clip name=\"Save\"/></playlist><playlist name=\"\"><clip name=\"Lost\"/></playlist></playlists>\0");

                    var watch = Stopwatch.StartNew();
                    while (client.PlaylistNames.Count == 0 && watch.Elapsed < TimeSpan.FromSeconds(10))
                        Thread.Sleep(20);

                    // A playlist without a name is left out.
                    Assert.Equal(new[] { "Highlights" }, client.PlaylistNames);
                    var clips = client.PlaylistClips("Highlights");
                    Assert.Equal(2, clips.Count);
                    Assert.Equal("Goal", clips[0].Name);
                    Assert.Equal("D:\\Clips\\goal.mov", clips[0].Path);
                    Assert.Equal(50, clips[0].FrameRate);
                    Assert.Equal(7.5, clips[0].OutTime);
                    // Times not sent are -1.
                    Assert.Equal(-1, clips[1].InTime);
                    Assert.Null(client.PlaylistClips("Lost"));
                }
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ClipTimesAreReadWithADotInAnyCulture()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<clip name=\"Goal\" frame_rate=\"59.94\" in_time=\"2.5\" out_time=\"7.5\">" +
                        "<keyframe pan=\"0.25\"/></clip>");

            // A machine set to a culture with a decimal comma reads the host's dot decimals.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var clip = new SharedPlaylistClip(doc.DocumentElement);

                Assert.Equal(59.94, clip.FrameRate);
                Assert.Equal(2.5, clip.InTime);
                Assert.Equal(7.5, clip.OutTime);
                Assert.Equal(0.25, clip.Keyframes[0].Pan);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        private static void Send(NetworkStream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            Thread.Sleep(100);
        }
    }
}
