using System;
using System.Collections.Generic;
using System.IO;
using Google.ProtocolBuffers;
using Xunit;
using Alpha = FrameWork.Data.AlphaCompose;
using Assets = FrameWork.Data.HardwareAssets;
using AutoColor = FrameWork.Data.AutoColor;
using Codecs = FrameWork.Data.HardwareCodecs;
using ExtIn = FrameWork.Data.Ext.Input;
using ExtOut = FrameWork.Data.Ext.Output;
using Mixer = FrameWork.Data.AudioMixer;
using Recorder = FrameWork.Data.Network.Output;
using Regions = FrameWork.Data.RegionCapture;
using Sw = FrameWork.Data.Switcher;
using Tele = FrameWork.Data.Teleconferencing;

namespace Program.Tests.FrameWorkData
{
    /// <summary>
    /// Each message family of 007 built through its own builders, written to bytes and parsed back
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
        public void SwitcherInputSettingsRoundTrip()
        {
            var physical = Sw.input_settings.Types.physical_input_type.CreateBuilder()
                .SetProcamp(Sw.input_settings.Types.procamp_type.CreateBuilder().SetEnabled(true).SetContrast(1.25F).SetBGain(0.5F)
                    .SetWhiteBalance(Sw.input_settings.Types.color_type.CreateBuilder().SetRed(0.9F).SetBlue(0.1F)))
                .SetMatte(Sw.input_settings.Types.matte_type.CreateBuilder().SetEnabled(true).SetToleranceC(0.4F)
                    .SetSpillSuppression(Sw.input_settings.Types.matte_type.Types.spill_suppression_type.CreateBuilder().SetTolerance(0.2F))
                    .SetGarbageMatte(Sw.input_settings.Types.cropping_type.CreateBuilder().SetLeft(0.1F).SetSmoothVertical(0.3F)))
                .SetCrop(Sw.input_settings.Types.cropping_type.CreateBuilder().SetTop(0.05F))
                .SetLut(Sw.display_settings.Types.lut_type.CreateBuilder().SetName("warm").SetFilePath("warm.cube"))
                .SetFrameSyncType(Sw.input_settings.Types.physical_input_type.Types.frame_sync_type_enum.frame_sync_type_on)
                .SetActAsAlphaFor(3)
                .AddHotSpots(Sw.input_settings.Types.physical_input_type.Types.hot_spot_type.CreateBuilder().SetEnabled(true).SetX(0.25F).SetY(0.75F))
                .AddHotSpots(Sw.input_settings.Types.physical_input_type.Types.hot_spot_type.CreateBuilder().SetSize(0.1F))
                .SetObjectTracking(Sw.input_settings.Types.physical_input_type.Types.object_tracking_type.CreateBuilder().SetEnabled(true)
                    .SetLimit(Sw.input_settings.Types.limit_type.CreateBuilder().SetRight(0.8F))
                    .SetConstraints(Sw.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.constraints_type.CreateBuilder().SetTrackSize(false).SetAspectRatio(1.5F))
                    .SetPreview(Sw.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum.preview_outline))
                .SetTransform(Sw.input_settings.Types.physical_input_type.Types.image_transform_type.CreateBuilder()
                    .SetRotation(Sw.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type.rotation_flip_vertical)
                    .SetAspectRatio(1.777F));
            Sw.input_settings settings = Sw.input_settings.CreateBuilder()
                .AddPhysical(physical)
                .AddSimulated(Sw.input_settings.Types.simulated_input_type.CreateBuilder().SetGenerateAlpha(true)
                    .SetCrop(Sw.input_settings.Types.cropping_type.CreateBuilder().SetBottom(0.2F)))
                .SetSyncSettings(Sw.input_settings.Types.sync_settings_type.CreateBuilder()
                    .SetClock(Sw.input_settings.Types.sync_settings_type.Types.clock_type.clock_type_external_NDI_genlock)
                    .SetNdiGenlockSourceName("GENLOCK (studio)"))
                .Build();

            Sw.input_settings parsed = RoundTrip(settings, Sw.input_settings.ParseFrom);

            var input = parsed.GetPhysical(0);
            Assert.Equal(0.9F, input.Procamp.WhiteBalance.Red);
            Assert.Equal(0.2F, input.Matte.SpillSuppression.Tolerance);
            Assert.Equal(2, input.HotSpotsCount);
            Assert.Equal(0.75F, input.GetHotSpots(0).Y);
            Assert.False(input.ObjectTracking.Constraints.TrackSize);
            Assert.Equal(Sw.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type.rotation_flip_vertical, input.Transform.Rotation);
            Assert.Equal("warm.cube", input.Lut.FilePath);
            Assert.Equal("GENLOCK (studio)", parsed.SyncSettings.NdiGenlockSourceName);
            Assert.True(parsed.GetSimulated(0).GenerateAlpha);
        }

        [Fact]
        public void SwitcherDisplaySettingsRoundTrip()
        {
            Sw.display_settings settings = Sw.display_settings.CreateBuilder()
                .SetHwndToUse(0x1234567890L)
                .SetDevelopperMode(true)
                .AddWindows(Sw.display_settings.Types.video_source_type.CreateBuilder()
                    .SetVideoType(Sw.display_settings.Types.video_source_type.Types.video_source_enum.program_out)
                    .SetAudioType(Sw.display_settings.Types.video_source_type.Types.audio_source_enum.switcher_output)
                    .SetVideoRowNumber(4)
                    .SetRect(Sw.display_settings.Types.video_source_type.Types.region_type.CreateBuilder().SetLeft(10).SetRight(1290).SetTop(-5).SetBottom(720))
                    .SetWindowSettings(Sw.display_settings.Types.video_source_type.Types.window_settings_type.CreateBuilder()
                        .SetCheckerboard(true).SetSafeArea916(true).SetConfigGearAlpha(0.5F)
                        .SetConfigGearColor(Sw.input_settings.Types.color_type.CreateBuilder().SetGreen(1F))))
                .AddWindows(Sw.display_settings.Types.video_source_type.CreateBuilder().SetEnabled(false))
                .SetScopes(Sw.display_settings.Types.scopes_visual_type.CreateBuilder()
                    .SetScopesType(Sw.display_settings.Types.scopes_visual_type.Types.scopes_source_enum.Preview).SetScopesRowNumber(2))
                .SetLut(Sw.display_settings.Types.lut_type.CreateBuilder().SetId("lut-1"))
                .AddWindowProcamps(Sw.input_settings.Types.procamp_type.CreateBuilder().SetHue(12F))
                .SetSwitcherWindows(Sw.display_settings.Types.switcher_windows_type.CreateBuilder().SetHwndPreviews(77L))
                .Build();

            Sw.display_settings parsed = RoundTrip(settings, Sw.display_settings.ParseFrom);

            Assert.Equal(0x1234567890L, parsed.HwndToUse);
            Assert.Equal(-5, parsed.GetWindows(0).Rect.Top);
            Assert.Equal(1F, parsed.GetWindows(0).WindowSettings.ConfigGearColor.Green);
            Assert.True(parsed.GetWindows(0).WindowSettings.SafeArea916);
            Assert.True(parsed.GetWindows(1).HasEnabled);
            Assert.False(parsed.GetWindows(1).Enabled);
            Assert.Equal(Sw.display_settings.Types.scopes_visual_type.Types.scopes_source_enum.Preview, parsed.Scopes.ScopesType);
            Assert.Equal("lut-1", parsed.Lut.Id);
            Assert.Equal(12F, parsed.GetWindowProcamps(0).Hue);
            Assert.Equal(77L, parsed.SwitcherWindows.HwndPreviews);
        }

        [Fact]
        public void HardwareCodecMessagesRoundTrip()
        {
            var h264 = Codecs.stream_out.Types.h264.Types.settings.CreateBuilder().SetXres(1920).SetYres(1080)
                .SetFramerate(Codecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type.CreateBuilder().SetN(60000).SetD(1001))
                .SetAvgBitrate(8000000);
            Codecs.switcher.Types.encoder.Types.settings encoder = Codecs.switcher.Types.encoder.Types.settings.CreateBuilder()
                .AddStreams(Codecs.switcher.Types.encoder.Types.settings.Types.stream_type.CreateBuilder()
                    .SetCodecSettings(h264).SetOutputToUse(2).SetFc3Destination("rtmp-1")
                    .SetStatus(Codecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.CreateBuilder()
                        .SetCodecStatus(Codecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.Types.e_codec_status.codec_status_open)))
                .Build();
            var parsedEncoder = RoundTrip(encoder, Codecs.switcher.Types.encoder.Types.settings.ParseFrom);
            Assert.Equal(1001, parsedEncoder.GetStreams(0).CodecSettings.Framerate.D);

            Codecs.switcher.Types.ntrecord.Types.settings record = Codecs.switcher.Types.ntrecord.Types.settings.CreateBuilder()
                .AddOutputs(Codecs.switcher.Types.ntrecord.Types.settings.Types.output_type.CreateBuilder()
                    .SetVideoCodecSettings(h264)
                    .SetAudioCodecSettings(Codecs.stream_out.Types.aac.Types.settings.CreateBuilder().SetSampleRate(48000).SetNoChannels(2))
                    .SetAudioSettings(Codecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type.CreateBuilder().SetLevelDb(-12F).SetAgcEnabled(true))
                    .AddMuxers(Codecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.CreateBuilder()
                        .SetMuxerSettings(Codecs.muxer.Types.settings.CreateBuilder().SetFormat(Codecs.muxer.Types.settings.Types.e_container_format.container_format_mkv))
                        .SetFilename("take1.mkv")
                        .SetStatus(Codecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.CreateBuilder()
                            .SetNoFramesWritten(1L << 40).SetCodecError("disk full")))
                    .SetSwitcherOutputNo(1))
                .Build();
            var parsedRecord = RoundTrip(record, Codecs.switcher.Types.ntrecord.Types.settings.ParseFrom);
            Assert.Equal(1L << 40, parsedRecord.GetOutputs(0).GetMuxers(0).Status.NoFramesWritten);
            Assert.Equal(-12F, parsedRecord.GetOutputs(0).AudioSettings.LevelDb);

            Codecs.stream_in.Types.compressed.Types.stream_settings stream = Codecs.stream_in.Types.compressed.Types.stream_settings.CreateBuilder()
                .SetXres(3840).SetYres(2160).SetProgressive(true)
                .SetFrameRate(Codecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type.CreateBuilder().SetN(50).SetD(1))
                .Build();
            Assert.Equal(50, RoundTrip(stream, Codecs.stream_in.Types.compressed.Types.stream_settings.ParseFrom).FrameRate.N);
        }

        [Fact]
        public void NetworkRecorderRoundTrip()
        {
            Recorder.ntrecord record = Recorder.ntrecord.CreateBuilder()
                .AddRecorders(Recorder.ntrecord.Types.recorder_type.CreateBuilder().SetPath(@"D:\rec\cam1.mov").SetStartTimecode(3600L * 30)
                    .SetNumFramesWritten(123456L).SetAudioVu(-6.5F).SetEnabled(true))
                .AddRecorders(Recorder.ntrecord.Types.recorder_type.CreateBuilder().SetPath(@"D:\rec\cam2.mov").SetError(true))
                .SetTimestampIn(1000L)
                .Build();

            Recorder.ntrecord parsed = RoundTrip(record, Recorder.ntrecord.ParseFrom);

            Assert.Equal(2, parsed.RecordersCount);
            Assert.Equal(123456L, parsed.GetRecorders(0).NumFramesWritten);
            Assert.True(parsed.GetRecorders(1).Error);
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

        public static IEnumerable<object[]> OtherSettings()
        {
            yield return new object[] { "alpha compose", Alpha.configuration.CreateBuilder()
                .AddInputs(Alpha.configuration.Types.input_res.CreateBuilder().SetXRes(1920).SetYRes(1080).SetBufferInd(2).SetEnabled(true))
                .Build(), (Func<byte[], IMessageLite>)(b => Alpha.configuration.ParseFrom(b)) };
            yield return new object[] { "auto color", AutoColor.configuration.CreateBuilder()
                .AddInputType(AutoColor.configuration.Types.input_enum.input_global).AddInputType(AutoColor.configuration.Types.input_enum.input_local)
                .Build(), (Func<byte[], IMessageLite>)(b => AutoColor.configuration.ParseFrom(b)) };
            yield return new object[] { "ext input", ExtIn.input_settings.CreateBuilder()
                .AddVideoInputs(ExtIn.input_settings.Types.video_input_type.CreateBuilder().SetName("SDI 1").AddFormatNames("1080p50").AddFormatNames("720p50")
                    .AddSwitcherRows(3).AddAlphaInputNames("SDI 2").SetTallyProgram(true))
                .AddAudioInputs(ExtIn.input_settings.Types.audio_input_type.CreateBuilder().SetName("Mic").SetAudioGainDb(-3F).SetWindowsDeviceMicGain(40))
                .Build(), (Func<byte[], IMessageLite>)(b => ExtIn.input_settings.ParseFrom(b)) };
            yield return new object[] { "ext output", ExtOut.input_settings.CreateBuilder()
                .AddVideoOutputs(ExtOut.input_settings.Types.video_input_type.CreateBuilder().SetName("Out 1").SetFormatNo(2).SetClocked(true))
                .AddAudioOutputs(ExtOut.input_settings.Types.audio_input_type.CreateBuilder().SetName("Out L/R").SetAudioGainDb(1.5F))
                .SetGenlockType(ExtOut.input_settings.Types.genlock_input_type.CreateBuilder().SetGenlockEnabled(true)
                    .SetGenlockOffset(ulong.MaxValue).SetVerticalFrameDelay(0.125))
                .Build(), (Func<byte[], IMessageLite>)(b => ExtOut.input_settings.ParseFrom(b)) };
            yield return new object[] { "teleconferencing", Tele.teleconferencing_application.CreateBuilder().SetName("Teams")
                .SetControl(Tele.teleconferencing_application.Types.application_control.CreateBuilder().SetCallId("call-9")
                    .SetState(Tele.teleconferencing_application.Types.application_control.Types.state_enum.in_call)
                    .SetAction(Tele.teleconferencing_application.Types.application_control.Types.action_enum.focus_window))
                .AddParticipants(Tele.teleconferencing_application.Types.call_participant.CreateBuilder().SetUserId(7).SetUserName("Ann")
                    .SetStatus(Tele.teleconferencing_application.Types.call_participant.Types.state_enum.speaking))
                .SetAuthentication(Tele.teleconferencing_application.Types.application_authentication.CreateBuilder()
                    .SetState(Tele.teleconferencing_application.Types.application_authentication.Types.state_enum.errored).SetError("expired"))
                .SetMaxParticipantCount(4)
                .Build(), (Func<byte[], IMessageLite>)(b => Tele.teleconferencing_application.ParseFrom(b)) };
            yield return new object[] { "audio mixer", Mixer.ui_configuration.Types.input_stream.CreateBuilder().SetId("in-1").SetIndex(3)
                .SetInputType(Mixer.ui_configuration.Types.input_type.Talkback).SetFaderLevelDb(-10F).SetMute(true)
                .AddGain(0.5).AddGain(0.25).AddPan(-1).AddSupportedTypes(Mixer.ui_configuration.Types.input_type.Inputs)
                .AddRoutingMasks(ulong.MaxValue).AddSlaveIndicies(-1).AddIsNeuralVoiceIsolationEnabledChannel(true)
                .SetCompressor(Mixer.ui_configuration.Types.compressor_type.CreateBuilder().SetIsEnabled(true).SetRatio(4F))
                .SetEq(Mixer.ui_configuration.Types.eq_type.CreateBuilder().AddBands(1F).AddBands(-2F))
                .SetDisplayName("Host")
                .Build(), (Func<byte[], IMessageLite>)(b => Mixer.ui_configuration.Types.input_stream.ParseFrom(b)) };
            yield return new object[] { "hardware assets", Assets.assets.CreateBuilder().AddAsset("ndi").AddAsset("").AddAsset("ndi")
                .Build(), (Func<byte[], IMessageLite>)(b => Assets.assets.ParseFrom(b)) };
            yield return new object[] { "caller tally", FrameWork.Data.WDM.Settings.configuration.CreateBuilder()
                .SetTallyWatermarkEnabled(true).SetTallyWatermarkPath(@"Media\Stills\OnAir_32.png")
                .Build(), (Func<byte[], IMessageLite>)(b => FrameWork.Data.WDM.Settings.configuration.ParseFrom(b)) };
            yield return new object[] { "talk show return AGC", FrameWork.Data.TalkShow.Audio.Return.settings.CreateBuilder()
                .AddAudioGainControl(FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type.CreateBuilder().SetEnabled(true))
                .AddAudioGainControl(FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type.DefaultInstance)
                .Build(), (Func<byte[], IMessageLite>)(b => FrameWork.Data.TalkShow.Audio.Return.settings.ParseFrom(b)) };
        }

        [Theory]
        [MemberData(nameof(OtherSettings))]
        public void OtherSettingsRoundTrip(string family, IMessageLite message, Func<byte[], IMessageLite> parse)
        {
            byte[] bytes = message.ToByteArray();
            Assert.True(bytes.Length > 0, family);
            Assert.Equal(message.SerializedSize, bytes.Length);
            Assert.Equal((object)message, parse(bytes));
        }

        /// <summary>
        /// Two messages written one after the other parse as one merged message: the repeated field
        /// holds the elements of both, in order, and the nested message is merged field by field.
        /// </summary>
        [Fact]
        public void RepeatedFieldsAppendAndNestedMessagesMerge()
        {
            Sw.display_settings first = Sw.display_settings.CreateBuilder()
                .AddWindows(Sw.display_settings.Types.video_source_type.CreateBuilder().SetVideoRowNumber(1))
                .SetLut(Sw.display_settings.Types.lut_type.CreateBuilder().SetName("first").SetFilePath("a.cube"))
                .Build();
            Sw.display_settings second = Sw.display_settings.CreateBuilder()
                .AddWindows(Sw.display_settings.Types.video_source_type.CreateBuilder().SetVideoRowNumber(2))
                .SetLut(Sw.display_settings.Types.lut_type.CreateBuilder().SetName("second"))
                .Build();
            MemoryStream stream = new MemoryStream();
            first.WriteTo(stream);
            second.WriteTo(stream);

            Sw.display_settings merged = Sw.display_settings.ParseFrom(stream.ToArray());

            Assert.Equal(new[] { 1, 2 }, new[] { merged.GetWindows(0).VideoRowNumber, merged.GetWindows(1).VideoRowNumber });
            Assert.Equal("second", merged.Lut.Name);
            Assert.Equal("a.cube", merged.Lut.FilePath);
            Assert.Equal(merged, Sw.display_settings.CreateBuilder(first).MergeFrom(second).Build());
        }
    }
}
