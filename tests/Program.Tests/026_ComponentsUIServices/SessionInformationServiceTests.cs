using System;
using System.Collections.Generic;
using Components.UI.Services.Interfaces.Services.SessionInformation;
using Components.UI.Services.Services;
using FrameWork.Data.Launcher;
using Xunit;

namespace Program.Tests.ComponentsUIServices
{
    // The session information comes from the launcher configuration's video settings.
    public class SessionInformationServiceTests
    {
        private sealed class VideoSettings : IVideoSettings
        {
            public event EventHandler FrameRateChanged;
            public event EventHandler ColorCodingChanged;
            public int XRes => 3840;
            public int YRes => 2160;
            public bool Fielded => false;
            public float AspectRatio => 16f / 9f;
            public IFrameRate FrameRate => null;
            public configuration.Types.video_settings_type.Types.e_color_space ColorSpace { get; set; }
            public configuration.Types.video_settings_type.Types.e_color_coding ColorCoding => default;
        }

        private sealed class Configuration : IConfiguration
        {
            public bool Exit => false;
            public string SessionName => "Show";
            public string SessionTag => "";
            public IVideoSettings VideoSettings { get; set; }
            public IAudioSettings AudioSettings => null;
            public IEnumerable<IDirectoryPair> Directories => new IDirectoryPair[0];
        }

        [Fact]
        public void SessionIsHdrWhenItsColourSpaceIsHlg()
        {
            var hlg = new VideoSettings { ColorSpace = configuration.Types.video_settings_type.Types.e_color_space.e_cs_hlg };
            var sdr = new VideoSettings();

            ISessionInformationService hdrSession = new SessionInformationService(new Configuration { VideoSettings = hlg });
            ISessionInformationService sdrSession = new SessionInformationService(new Configuration { VideoSettings = sdr });

            Assert.Same(hlg, hdrSession.SessionVideoSettings);
            Assert.True(hdrSession.IsHdrSession);
            Assert.False(sdrSession.IsHdrSession);
        }
    }
}
