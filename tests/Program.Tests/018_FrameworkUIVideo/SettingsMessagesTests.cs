using System;
using Google.ProtocolBuffers;
using Xunit;
using Codecs = FrameWork.Data.HardwareCodecs;
using Launcher = FrameWork.Data.Launcher;
using Playback = FrameWork.Data.Playback;
using Sw = FrameWork.Data.Switcher;

namespace Program.Tests.FrameworkUIVideo
{
    /// <summary>
    /// The settings messages that 018's view models bind, written to bytes and parsed back: nested
    /// messages, enums, repeated messages and repeated values.
    /// </summary>
    public class SettingsMessagesTests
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
        public void LauncherConfigurationRoundTrip()
        {
            var video = Launcher.configuration.Types.video_settings_type.CreateBuilder()
                .SetXres(1280).SetYres(720).SetFielded(false).SetAspectRatio(16f / 9f)
                .SetColorSpace(Launcher.configuration.Types.video_settings_type.Types.e_color_space.e_cs_hlg)
                .SetColorCoding(Launcher.configuration.Types.video_settings_type.Types.e_color_coding.e_c_pal)
                .SetFrameRate(Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.CreateBuilder().SetN(30000).SetD(1001));
            Launcher.configuration message = Launcher.configuration.CreateBuilder()
                .SetSessionName("Show").SetExit(true).SetVideoSettings(video)
                .AddDirectoryPair(Launcher.configuration.Types.directory_pair_type.CreateBuilder().SetTag("clips").AddPaths("D:\\a").AddPaths("E:\\b"))
                .AddDefinedConstant(Launcher.configuration.Types.defined_constant_type.CreateBuilder().SetName("n").SetValue("1"))
                .Build();

            Launcher.configuration parsed = RoundTrip(message, Launcher.configuration.ParseFrom);

            Assert.Equal(720, parsed.VideoSettings.Yres);
            Assert.Equal(1001, parsed.VideoSettings.FrameRate.D);
            Assert.Equal(Launcher.configuration.Types.video_settings_type.Types.e_color_space.e_cs_hlg, parsed.VideoSettings.ColorSpace);
            Assert.Equal(new[] { "D:\\a", "E:\\b" }, parsed.GetDirectoryPair(0).PathsList);
            // Unset fields read their defaults: the launcher's 1920x1080 and no audio settings.
            Assert.Equal(1920, Launcher.configuration.Types.video_settings_type.DefaultInstance.Xres);
            Assert.False(parsed.HasAudioSettings);
        }

        [Fact]
        public void SwitcherUiAndPlaybackStatesRoundTrip()
        {
            var ui = Sw.input_settings_ui.CreateBuilder()
                .SetHotspotsEnabled(true)
                .AddPhysical(Sw.input_settings_ui.Types.physical_input_type.CreateBuilder()
                    .SetPhysicalInputIndex(4)
                    .SetCrop(Sw.input_settings_ui.Types.cropping_type.CreateBuilder().SetEnabled(true))
                    .AddHotSpots(Sw.input_settings_ui.Types.physical_input_type.Types.hot_spot_type.DefaultInstance)
                    .SetObjectTracking(Sw.input_settings_ui.Types.physical_input_type.Types.object_tracking_type.CreateBuilder()
                        .SetLimit(Sw.input_settings_ui.Types.limit_type.CreateBuilder().SetEnabled(true).SetLeft(0.25f))))
                .Build();
            Sw.input_settings_ui parsedUi = RoundTrip(ui, Sw.input_settings_ui.ParseFrom);
            Assert.Equal(0.25f, parsedUi.GetPhysical(0).ObjectTracking.Limit.Left);
            Assert.Equal(1, parsedUi.GetPhysical(0).HotSpotsCount);
            Assert.Equal(-1, Sw.input_settings_ui.Types.physical_input_type.DefaultInstance.PhysicalInputIndex);

            var player = Playback.configuration.Types.player_type.CreateBuilder()
                .AddVideoDestinations("out1").AddAudioDestinations("mix").SetLoop(true)
                .SetState(Playback.configuration.Types.player_type.Types.state_type.CreateBuilder()
                    .SetPlaying(true).SetDuration(long.MaxValue)
                    .SetFrameRate(Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.CreateBuilder().SetN(25).SetD(1)));
            Playback.configuration playback = RoundTrip(Playback.configuration.CreateBuilder().AddPlayers(player).Build(), Playback.configuration.ParseFrom);
            Assert.Equal(long.MaxValue, playback.GetPlayers(0).State.Duration);

            Codecs.stream_out.Types.h264.Types.settings h264 = Codecs.stream_out.Types.h264.Types.settings.CreateBuilder()
                .SetXres(1920).SetKeyframeRate(60).SetAvgBitrate(6000)
                .SetCodecProfile(Codecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_hevc_main10)
                .Build();
            Assert.Equal(Codecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_hevc_main10,
                RoundTrip(h264, Codecs.stream_out.Types.h264.Types.settings.ParseFrom).CodecProfile);
        }
    }
}
