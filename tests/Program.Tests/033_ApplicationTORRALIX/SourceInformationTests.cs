using System;
using System.Runtime.InteropServices;
using Application.TORRALIX.DiscoveryService.PInvoke;
using Application.TORRALIX.DiscoveryService.UI.Models;
using Xunit;

namespace Program.Tests.ApplicationTORRALIX
{
    // A source's or receiver's details come from the listeners' events (name/value pairs), copied
    // out of native memory by EventModel and applied by SourceInformation.ParseEvent.
    public class SourceInformationTests
    {
        private static EventModel Event(string name, string value)
        {
            var ndiEvent = new NDIlibAdvanced.NDIlib_listener_event
            {
                p_uuid = Marshal.StringToCoTaskMemUTF8("receiver-1"),
                p_name = Marshal.StringToCoTaskMemUTF8(name),
                p_value = value == null ? IntPtr.Zero : Marshal.StringToCoTaskMemUTF8(value)
            };
            try
            {
                return new EventModel(ndiEvent);
            }
            finally
            {
                Marshal.FreeCoTaskMem(ndiEvent.p_uuid);
                Marshal.FreeCoTaskMem(ndiEvent.p_name);
                Marshal.FreeCoTaskMem(ndiEvent.p_value);
            }
        }

        [Fact]
        public void EventsFillTheDetails()
        {
            var information = new SourceInformation();

            information.ParseEvent(Event("source-name", "STUDIO (Camera 1)"));
            information.ParseEvent(Event("connection-state", "connected"));
            information.ParseEvent(Event("video-present", "true"));
            information.ParseEvent(Event("video-frame-rate", "30000/1001"));
            information.ParseEvent(Event("video-bytes-sent", "1536"));
            information.ParseEvent(Event("audio-sample-rate", "48000"));
            information.ParseEvent(Event("metadata-bytes-sent", "1048576"));

            Assert.Equal("STUDIO (Camera 1)", information.Name);
            Assert.True(information.IsConnected);
            Assert.True(information.VideoPresent);
            Assert.Equal("29.97 fps", information.VideoFrameRate);
            Assert.Equal("1.5 KB", information.VideoBytesSent);
            Assert.Equal("48000 Hz", information.AudioSampleRate);
            Assert.Equal("1 MB", information.MetadataBytesSent);
        }

        [Fact]
        public void UnreadableValuesGiveEmptyOrUnchangedDetails()
        {
            var information = new SourceInformation();
            information.ParseEvent(Event("audio-present", "true"));

            information.ParseEvent(Event("audio-present", "maybe"));
            information.ParseEvent(Event("video-bytes-sent", "lots"));
            information.ParseEvent(Event("audio-bytes-sent", "0"));
            information.ParseEvent(Event("video-frame-rate", "fast"));
            information.ParseEvent(Event("audio-sample-rate", ""));
            information.ParseEvent(Event("connection-state", "disconnected"));

            Assert.True(information.AudioPresent);
            Assert.Equal(string.Empty, information.VideoBytesSent);
            Assert.Equal("0 B", information.AudioBytesSent);
            Assert.Equal("0 fps", information.VideoFrameRate);
            Assert.Equal(string.Empty, information.AudioSampleRate);
            Assert.False(information.IsConnected);
        }

        [Fact]
        public void AfterABatchTheDetailsOfAMissingStreamAreCleared()
        {
            var information = new SourceInformation();
            information.ParseEvent(Event("connection-state", "connected"));
            information.ParseEvent(Event("audio-present", "true"));
            information.ParseEvent(Event("audio-codec", "AAC"));
            information.ParseEvent(Event("video-codec", "SpeedHQ"));

            // Audio without video: the video details are stale.
            information.PostEventsProcess();
            Assert.Equal(string.Empty, information.VideoCodec);
            Assert.Equal("AAC", information.AudioCodec);

            // Video without audio: the audio details go, and so does the audio flag.
            information.ParseEvent(Event("audio-present", "false"));
            information.ParseEvent(Event("video-present", "true"));
            information.PostEventsProcess();
            Assert.Equal(string.Empty, information.AudioCodec);
            Assert.False(information.AudioPresent);
        }
    }
}
