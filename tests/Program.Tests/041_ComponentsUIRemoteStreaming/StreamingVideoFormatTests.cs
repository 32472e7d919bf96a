using System.Collections.Generic;
using System.Xml.Linq;
using Components.UI.RemoteStreaming.ViewModels;
using Components.UI.VideoControls;
using Xunit;

namespace Program.Tests.ComponentsUIRemoteStreaming
{
    // The broadcast video format of one encoder (Low/Medium/High/Session/Custom): what
    // VideoFormatController saves through SerializeDataObject, what it tells the macros when a
    // setting changes, and the compare that picks the preset a custom format matches.
    // (StreamingConfiguration, the profiles and the destinations keep WPF dispatcher fields, and
    // loading a format goes through 032's XElement helpers, whose class names WPF types: those
    // have no test here.)
    public class StreamingVideoFormatTests
    {
        private static StreamingVideoFormat HighPal()
        {
            return new StreamingVideoFormat
            {
                Name = "High",
                BroadcastFormat = BroadcastFormatType.SD576I25,
                Framerate = VideoFramerateCollection.PAL,
                IsInterlaced = false,
                XRes = 1920,
                YRes = 1080,
                VideoBitrate = VideoBitrates._4510.Value,
                SelectedAudioBitrate = AudioBitrates._192,
                SelectedAudioChannelFormat = AudioChannelFormatCollection.QuadChannel,
                SelectedAudioSampleRate = AudioSampleRateCollection._48k,
                SelectedKeyframeRate = KeyframeRateCollection._4S,
                SelectedMode = EncodingModeCollection._CBR,
                SelectedProfile = H264Profile.High
            };
        }

        [Fact]
        public void FormatIsSavedWithItsEncoderSettings()
        {
            XElement saved = HighPal().SerializeDataObject();

            Assert.Equal("video_format", saved.Name.LocalName);
            Assert.Equal("High", (string)saved.Attribute("name"));
            Assert.Equal("SD576I25", (string)saved.Attribute("broadcast_format"));
            XElement properties = saved.Element("properties");
            Assert.Equal("1920", (string)properties.Attribute("width"));
            Assert.Equal("1080", (string)properties.Attribute("height"));
            Assert.Equal("30000", (string)properties.Attribute("framerate_n"));
            Assert.Equal("1200", (string)properties.Attribute("framerate_d"));

            // The settings are written as the numbers that loading parses back.
            XElement settings = saved.Element("settings");
            Assert.Equal("4510", (string)settings.Attribute("bitrate"));
            Assert.Equal("192", (string)settings.Attribute("audio_rate"));
            Assert.Equal("4", (string)settings.Attribute("audio_channels"));
            Assert.Equal("48000", (string)settings.Attribute("samplerate"));
            Assert.Equal("4", (string)settings.Attribute("keyframes"));

            // No element name, no element.
            Assert.Null(HighPal().SerializeDataObject(""));
        }

        [Fact]
        public void SettingChangesAreReportedAsTextForMacros()
        {
            var format = HighPal();
            var reported = new List<(string Name, string Value)>();
            int selectionChanges = 0;
            format.FormatPropertyChanged += (sender, e) => reported.Add((e.Name, e.Value));
            format.IsSelectedChanged += (sender, e) => selectionChanges++;

            // A size change reports both sides as "width:height", the form the streaming button's
            // "encoder_setting" handler splits; the frame rate as "numerator:denominator".
            format.XRes = 1280;
            format.YRes = 720;
            format.Framerate = VideoFramerateCollection.NTSC;
            format.SelectedKeyframeRate = KeyframeRateCollection._2S;
            format.SelectedMode = EncodingModeCollection._VBR;
            format.SelectedAudioBitrate = AudioBitrates._128;
            Assert.Equal(new[]
            {
                ("XRes", "1280:1080"),
                ("YRes", "1280:720"),
                ("Framerate", "30000:1001"),
                ("SelectedKeyframeRate", "2"),
                ("SelectedMode", "VBR"),
                ("SelectedAudioBitrate", "128")
            }, reported);

            // Selection is announced on its own event only, and ignored changes are not reported.
            reported.Clear();
            format.IsSelected = true;
            format.IgnoreNotificationChanges = true;
            format.VideoBitrate = 1224;
            Assert.Empty(reported);
            Assert.Equal(1, selectionChanges);
            Assert.Equal(1224, format.VideoBitrate);
        }

        [Fact]
        public void CustomFormatMatchesAPresetOnlyWhenEverySettingAgrees()
        {
            var preset = HighPal();
            var custom = HighPal();
            custom.Name = "Custom";

            // The name plays no part: equal settings select the preset.
            Assert.True(preset.Equals(custom));

            custom.SelectedKeyframeRate = KeyframeRateCollection._2S;
            Assert.False(preset.Equals(custom));

            custom.SelectedKeyframeRate = KeyframeRateCollection._4S;
            custom.VideoBitrate = 4000;
            Assert.False(preset.Equals(custom));

            custom.VideoBitrate = preset.VideoBitrate;
            custom.SelectedMode = EncodingModeCollection._VBR;
            Assert.False(preset.Equals(custom));

            Assert.False(preset.Equals((object)null));
        }
    }
}
