using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PrisaDex.NdiSourceManager;
using Xunit;

namespace Program.Tests.NdiSourceManager
{
    public class CameraModelTests
    {
        // The values MainWindow reads from one camera's registry key.
        private static Dictionary<string, string> Config(string ip = "127.0.0.1", string udpMode = "False") => new()
        {
            ["cameraType"] = "",
            ["name"] = "Cam",
            ["memo"] = "",
            ["ip"] = ip,
            ["port"] = "8554",
            ["username"] = "admin",
            ["password"] = "secret",
            ["cameraPath"] = "live",
            ["streamIndex"] = "1",
            ["previewMode"] = "True",
            ["udpMode"] = udpMode,
            ["listenMode"] = "True",
        };

        [Fact]
        public void EachBrandBuildsItsStreamUrlFromTheStoredValues()
        {
            var expected = new Dictionary<string, string>
            {
                ["JVC"] = "rtsp://admin:secret@127.0.0.1:8554/stream",
                ["Lorvolin Handheld"] = "rtsp://admin:secret@127.0.0.1:8554/stream",
                ["Lorvolin PTZ"] = "rtsp://admin:secret@127.0.0.1:8554/MediaInput/h264/stream_2",
                ["PTZ Optics"] = "rtsp://admin:secret@127.0.0.1:8554/2",
                ["Sony"] = "rtsp://admin:secret@127.0.0.1:8554/media/video2",
                ["Vaddio RoboSHOT HD-SDI"] = "rtsp://admin:secret@127.0.0.1:8554/live",
                ["Vaddio RoboSHOT USB"] = "rtsp://admin:secret@127.0.0.1:8554/live",
                ["Vaddio RoboSHOT UHD"] = "rtsp://admin:secret@127.0.0.1:8554/live",
                ["Vaddio ClearSHOT USB"] = "rtsp://admin:secret@127.0.0.1:8554/live",
                ["SRT Input Stream"] = "srt://127.0.0.1:8554?mode=listener",
                ["Custom"] = "127.0.0.1",
                ["Webstream"] = "127.0.0.1",
            };

            var brands = new PrisaDex.NdiSourceManager.NdiSourceManager().CameraBrands.Where(b => b != null).ToList();
            Assert.Equal(expected.Keys.OrderBy(k => k), brands.Select(b => b.CameraType).OrderBy(k => k));

            foreach (var brand in brands)
            {
                var model = brand.CreateCameraModel(Config());
                Assert.Equal(brand.CameraType, model.CameraType);
                Assert.Equal(expected[brand.CameraType], model.Url);
                // A cancelled edit puts the clone back in the list, so it must give the same URL.
                Assert.Equal(model.Url, ((IpCameraModel)model.Clone()).Url);
            }
        }

        [Fact]
        public void JvcInUdpModeReadsTheLocalPort()
        {
            var model = new JvcCameraBrand().CreateCameraModel(Config(udpMode: "True"));
            Assert.Equal("udp://127.0.0.1:8554/", model.Url);
        }

        [Fact]
        public void SrtKeepsAGivenSchemeAndListensOnlyWhenAsked()
        {
            var config = Config(ip: "srt://127.0.0.1");
            config["listenMode"] = "False";
            Assert.Equal("srt://127.0.0.1:8554", new SrtSourceBrand().CreateCameraModel(config).Url);
        }

        [Theory]
        [InlineData(null, null, "")]
        [InlineData("user", null, "user:@")]
        [InlineData("user", "pw", "user:pw@")]
        public void UserInfoOfTheUrl(string username, string password, string expected)
        {
            Assert.Equal(expected, IpCameraModel.formatUsernameAndPassword(username, password));
        }

        [Theory]
        [InlineData("127.0.0.1", true)]
        [InlineData("example.com", true)]
        [InlineData("http://example.com", true)]
        [InlineData("localhost", false)]
        [InlineData("not an address", false)]
        [InlineData("127.0.0.1/stream", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void CameraAddressMustBeAnIpOrDomain(string ip, bool valid)
        {
            var model = new PtzOpticsCameraModel { Ip = ip };
            string error = ((IDataErrorInfo)model)["Ip"];
            Assert.Equal(valid, error == null);
            Assert.Equal(valid, model.IsValid);
        }

        [Fact]
        public void SrtAcceptsLocalhostAndItsSchemeButNoOtherWord()
        {
            Assert.Null(((IDataErrorInfo)new SrtSourceModel { Ip = "localhost" })["Ip"]);
            Assert.Null(((IDataErrorInfo)new SrtSourceModel { Ip = "srt://example.com" })["Ip"]);
            Assert.NotNull(((IDataErrorInfo)new SrtSourceModel { Ip = "camera" })["Ip"]);
        }

        [Fact]
        public void JvcChecksTheAddressOnlyOutsideUdpMode()
        {
            var model = new JvcCameraModel { Ip = "not an address" };
            Assert.NotNull(((IDataErrorInfo)model)["Ip"]);
            model.UdpMode = true;
            Assert.Null(((IDataErrorInfo)model)["Ip"]);
            Assert.True(model.IsValid);
        }
    }
}
