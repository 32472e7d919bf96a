using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Components.UI.Config;
using Components.UI.StreamUpdate;
using Xunit;

namespace Program.Tests.ComponentsUIStreamUpdate
{
    // The check for a streaming plugin update: the version file (version, setup URL, setup file
    // name, a line each) is read from PluginVersionURL, here a listener on 127.0.0.1.
    public class UpdaterTests
    {
        private const string UpdateMessage = "ThereIsAStreamingPluginUpdate";

        // Runs what the download posts back on the test thread, as the program's UI thread would.
        private sealed class UiThread : SynchronizationContext
        {
            private readonly BlockingCollection<(SendOrPostCallback, object)> m_posted = new BlockingCollection<(SendOrPostCallback, object)>();

            public Exception Error { get; private set; }

            public override void Post(SendOrPostCallback d, object state)
            {
                m_posted.Add((d, state));
            }

            public void RunUntil(Func<bool> done)
            {
                var deadline = DateTime.UtcNow.AddSeconds(20);
                while (!done())
                {
                    Assert.True(m_posted.TryTake(out var posted, deadline - DateTime.UtcNow), "the check did not complete");
                    try
                    {
                        posted.Item1(posted.Item2);
                    }
                    catch (Exception e)
                    {
                        Error = e;
                    }
                }
            }
        }

        // Serves one answer to one request, then checks; the result is in Updater.Instance.
        private static UiThread Check(int status, string answer)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = status;
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });

            var updater = Updater.Instance;
            var ui = new UiThread();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(ui);
            try
            {
                updater.AvailableVersion = -1;
                updater.PluginVersionURL = $"http://127.0.0.1:{port}/version.txt";
                Assert.True(updater.GetVersionInfo());
                ui.RunUntil(() => updater.AvailableVersion != -1);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            // Storing the values needs the Windows registry (HKLM), which Linux has not: only that
            // last step may fail here.
            Assert.True(ui.Error == null || ui.Error.TargetSite?.Name == nameof(Updater.StoreCurrentValues), ui.Error?.ToString());
            return ui;
        }

        private static int UpdateNotices()
        {
            return NotificationSystem.Instance.MessageQueue.Count(m => m.Message == UpdateMessage && m.Priority == PriorityLevel.Plugin);
        }

        [Fact]
        public void NewerPluginIsAnnouncedWithItsSetupPath()
        {
            var updater = Updater.Instance;
            updater.InstalledVersion = 0;
            updater.SetupPath = null;
            int notices = UpdateNotices();

            Check(200, "900000\r\nhttp://127.0.0.1/StreamPluginSetup.exe\r\nStreamPluginSetup.exe\r\n");

            try
            {
                Assert.Equal(900000, updater.AvailableVersion);
                Assert.Equal("http://127.0.0.1/StreamPluginSetup.exe", updater.DownloadUrl);
                Assert.Equal("StreamPluginSetup.exe", Path.GetFileName(updater.SetupPath));
                Assert.True(Directory.Exists(Path.GetDirectoryName(updater.SetupPath)));
                Assert.Equal(notices + 1, UpdateNotices());
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(updater.SetupPath), true);
            }
        }

        // The installed version is not announced again, and a setup folder that exists is kept.
        [Fact]
        public void InstalledVersionIsNotAnnouncedAgain()
        {
            var updater = Updater.Instance;
            string folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                updater.InstalledVersion = 900001;
                updater.SetupPath = Path.Combine(folder, "old.exe");
                int notices = UpdateNotices();

                Check(200, "900001\nhttp://127.0.0.1/new.exe\nnew.exe");

                Assert.Equal(900001, updater.AvailableVersion);
                Assert.Equal(Path.Combine(folder, "old.exe"), updater.SetupPath);
                Assert.Equal(notices, UpdateNotices());
            }
            finally
            {
                updater.InstalledVersion = 0;
                Directory.Delete(folder, true);
            }
        }

        // An answer without all three lines, with no version, or an error from the server, means
        // no update.
        [Fact]
        public void IncompleteOrFailedAnswerMeansNoUpdate()
        {
            var updater = Updater.Instance;
            updater.DownloadUrl = "kept";

            Check(200, "900002\nhttp://127.0.0.1/new.exe\n");
            Assert.Equal(0, updater.AvailableVersion);

            Check(200, "none\nhttp://127.0.0.1/new.exe\nnew.exe");
            Assert.Equal(0, updater.AvailableVersion);

            Check(404, "");
            Assert.Equal(0, updater.AvailableVersion);
            Assert.Equal("kept", updater.DownloadUrl);
        }

        [Fact]
        public void NoCheckWithoutAUsableAddress()
        {
            var updater = Updater.Instance;

            updater.PluginVersionURL = null;
            Assert.False(updater.GetVersionInfo());

            updater.PluginVersionURL = "not an address";
            Assert.False(updater.GetVersionInfo());
        }
    }
}
