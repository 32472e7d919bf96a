using System;
using Google.ProtocolBuffers;
using Xunit;
using Regions = FrameWork.Data.RegionCapture;

namespace Program.Tests.FrameWorkData
{
    /// <summary>
    /// A message family of 007 built through its own builders, written to bytes and parsed back
    /// with its own ParseFrom.
    /// </summary>
    public class FrameWorkDataTests
    {
        private static T RoundTrip<T>(T message, Func<byte[], T> parse) where T : IMessageLite
        {
            byte[] bytes = message.ToByteArray();
            Assert.Equal(message.SerializedSize, bytes.Length);
            T parsed = parse(bytes);
            Assert.Equal((object)message, parsed);
            return parsed;
        }

        [Fact]
        public void RegionCaptureRoundTrip()
        {
            Regions.settings settings = Regions.settings.CreateBuilder()
                .AddRegioncapturePresets(Regions.settings.Types.preset_type.CreateBuilder().SetName("Browser").SetAppName("Chrome")
                    .SetExePath(@"C:\chrome.exe").SetBrowserUrl("http://127.0.0.1/").SetWindowWidth(1280)
                    .AddRegions(Regions.settings.Types.region_type.CreateBuilder().SetLeft(1).SetTop(2).SetRight(3).SetBottom(4).SetName("top-left").SetAssignedInput(5))
                    .AddRegions(Regions.settings.Types.region_type.CreateBuilder().SetAutoAssignable(true)))
                .Build();

            Regions.settings parsed = RoundTrip(settings, Regions.settings.ParseFrom);

            Assert.Equal("top-left", parsed.GetRegioncapturePresets(0).GetRegions(0).Name);
            Assert.True(parsed.GetRegioncapturePresets(0).GetRegions(1).AutoAssignable);
        }
    }
}
