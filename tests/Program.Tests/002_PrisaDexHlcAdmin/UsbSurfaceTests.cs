using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using PrisaDex.HlcAdmin;
using Xunit;

namespace Program.Tests.PrisaDexHlcAdmin
{
    // The HLC surface's serial handshake and the port it talks through, against a pseudo-terminal:
    // the surface's end is the terminal's master side, the program opens the slave as its COM port.
    public class UsbSurfaceTests
    {
        private sealed class FakeSurfaceLine : IDisposable
        {
            [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
            [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
            [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
            [DllImport("libc", SetLastError = true)] private static extern IntPtr ptsname(int fd);
            [DllImport("libc", SetLastError = true)] private static extern nint read(int fd, byte[] buffer, nint count);
            [DllImport("libc", SetLastError = true)] private static extern nint write(int fd, byte[] buffer, nint count);
            [DllImport("libc", SetLastError = true)] private static extern int poll(PollFd[] fds, uint count, int timeout);
            [DllImport("libc", SetLastError = true)] private static extern int close(int fd);

            [StructLayout(LayoutKind.Sequential)]
            private struct PollFd { public int Fd; public short Events; public short Revents; }

            private readonly int _master;

            public FakeSurfaceLine()
            {
                _master = posix_openpt(2 | 0x100); // O_RDWR | O_NOCTTY
                Assert.True(_master >= 0 && grantpt(_master) == 0 && unlockpt(_master) == 0);
                PortName = Marshal.PtrToStringAnsi(ptsname(_master));
            }

            public string PortName { get; }

            // What the program sent, up to the first pause of 20 ms ("" when nothing came in time).
            public string Read(int timeoutMs = 2000)
            {
                var received = new StringBuilder();
                var buffer = new byte[4096];
                while (poll(new[] { new PollFd { Fd = _master, Events = 1 } }, 1, received.Length == 0 ? timeoutMs : 20) > 0)
                {
                    nint count = read(_master, buffer, buffer.Length);
                    if (count <= 0) break;
                    received.Append(Encoding.ASCII.GetString(buffer, 0, (int)count));
                }
                return received.ToString();
            }

            public void Write(string text)
            {
                byte[] bytes = Encoding.ASCII.GetBytes(text);
                Assert.Equal(bytes.Length, (int)write(_master, bytes, bytes.Length));
            }

            public void Dispose()
            {
                close(_master);
            }
        }

        private static UsbSurface Scan(FakeSurfaceLine line, ManualResetEventSlim complete)
        {
            var surface = new UsbSurface(line.PortName, App.HLC_ID);
            surface.ScanComplete += (s, e) => complete.Set();
            return surface;
        }

        // OnStartup's scan: "I\r" must be answered with the HLC's id within 200 ms, then "V\r" gives
        // the version that decides the firmware update offer.
        [Fact]
        public void SurfaceAnswersItsIdAndVersion()
        {
            using (var line = new FakeSurfaceLine())
            using (var complete = new ManualResetEventSlim())
            {
                UsbSurface surface = Scan(line, complete);
                Assert.Equal("I\r", line.Read());
                line.Write("~013\r");
                Assert.Equal("V\r", line.Read());
                line.Write("~021\r");

                Assert.True(complete.Wait(2000));
                Assert.Equal(UsbSurface.UsbSurfaceMode.GotVerResp, surface.Mode);
                Assert.Equal("021", surface.VersionString);
                Assert.True(surface.VersionInt < App.CURRENT_HLC_FIRMWARE_VERSION);
                Assert.True(surface.IsConnectionOpen);
                surface.CloseConnection();
                Assert.False(surface.IsConnectionOpen);
            }
        }

        // The surface's mode and version after it answers the id and then the version request.
        private static UsbSurface Handshake(string versionReply)
        {
            using (var line = new FakeSurfaceLine())
            using (var complete = new ManualResetEventSlim())
            {
                UsbSurface surface = Scan(line, complete);
                line.Read();
                line.Write("~013\r");
                line.Read();
                line.Write(versionReply);
                Assert.True(complete.Wait(2000));
                surface.CloseConnection();
                return surface;
            }
        }

        // OnStartup offers the update only for a version read as a number (VersionInt >= 0).
        [Fact]
        public void OtherDevicesAndBadVersionsAreRefused()
        {
            using (var line = new FakeSurfaceLine())
            using (var complete = new ManualResetEventSlim())
            {
                UsbSurface surface = Scan(line, complete);
                Assert.Equal("I\r", line.Read());
                line.Write("~099\r");
                Assert.True(complete.Wait(2000));
                Assert.Equal(UsbSurface.UsbSurfaceMode.ErrorNonMatchingId, surface.Mode);
                Assert.Equal(-1, surface.VersionInt);
                // No version is asked of a device that is not the surface.
                Assert.Equal("", line.Read(500));
                surface.CloseConnection();
            }

            UsbSurface shortReply = Handshake("~2\r");
            Assert.Equal(UsbSurface.UsbSurfaceMode.UnknownVersion, shortReply.Mode);
            Assert.Equal(-1, shortReply.VersionInt);

            UsbSurface garbled = Handshake("~1x2\r");
            Assert.Equal(UsbSurface.UsbSurfaceMode.GotVerResp, garbled.Mode);
            Assert.Equal("1x2", garbled.VersionString);
            Assert.Equal(-1, garbled.VersionInt);
        }

        // A port where nothing answers closes itself, without ScanComplete, so that OnStartup's wait
        // for open connections ends and the main window opens.
        [Fact]
        public void SilentPortClosesWithoutCompletingTheScan()
        {
            using (var line = new FakeSurfaceLine())
            using (var complete = new ManualResetEventSlim())
            {
                UsbSurface surface = Scan(line, complete);
                Assert.Equal("I\r", line.Read());
                SpinWait.SpinUntil(() => !surface.IsConnectionOpen, 3000);
                Assert.False(surface.IsConnectionOpen);
                Assert.Equal(UsbSurface.UsbSurfaceMode.ErrorNoResponse, surface.Mode);
                Assert.False(complete.IsSet);
            }
        }
    }
}
