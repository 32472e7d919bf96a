using FrameWork.Data.PTZ;
using Google.ProtocolBuffers;
using Xunit;
using static FrameWork.Data.PTZ.config.Types;

namespace Program.Tests.FrameWorkData
{
    /// <summary>
    /// The PTZ settings of the engine state "PTZ.config" (028's cameras and protocols), built,
    /// written to bytes and parsed back.
    /// </summary>
    public class PtzConfigTests
    {
        [Fact]
        public void CamerasAndProtocolsRoundTrip()
        {
            var proto = protocol.CreateBuilder()
                .SetId("00E48927-1C33-4C5E-9339-0F7231743CA0").SetName("PTZ1").SetType(connection_type_enum.connection_ip)
                .SetCanSetIpPort(true).AddSupportedBaudRates(9600).AddSupportedBaudRates(38400).SetDefaultIpPort(52381)
                .Build();
            var cam = camera.CreateBuilder()
                .SetProtocolId(proto.Id)
                .SetConnection(connection_setting.CreateBuilder()
                    .SetType(connection_type_enum.connection_ip)
                    .SetIp(connection_ip_setting.CreateBuilder().SetAddress("10.0.0.7").SetPort(52381))
                    .SetSerial(connection_serial_setting.CreateBuilder().SetPort("COM3").SetChainIndex(2).SetSpeed(9600)))
                .SetEnabled(true).SetInputIndex(3).SetPanSpeed(0.5).SetWb(white_balance_enum.outdoor)
                .Build();
            var message = config.CreateBuilder().AddProtocols(proto).AddCameras(cam).AddCameras(camera.DefaultInstance).Build();

            byte[] bytes = message.ToByteArray();
            Assert.Equal(message.SerializedSize, bytes.Length);
            config parsed = config.ParseFrom(bytes);

            Assert.Equal(message, parsed);
            Assert.Equal(2, parsed.CamerasCount);
            camera first = parsed.GetCameras(0);
            Assert.Equal("10.0.0.7", first.Connection.Ip.Address);
            Assert.Equal("COM3", first.Connection.Serial.Port);
            Assert.Equal(3, first.InputIndex);
            Assert.Equal(white_balance_enum.outdoor, first.Wb);
            Assert.Equal(new[] { 9600, 38400 }, parsed.GetProtocols(0).SupportedBaudRatesList);
            // A camera with nothing set keeps the defaults and says so.
            Assert.False(parsed.GetCameras(1).HasEnabled);
            Assert.Equal(connection_type_enum.connection_serial, parsed.GetCameras(1).Connection.Type);
        }
    }
}
