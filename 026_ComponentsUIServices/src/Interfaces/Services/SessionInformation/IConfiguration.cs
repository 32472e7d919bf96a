/*
 * Read-only session configuration: name, tag, exit flag, video and audio settings, and tagged
 * directory lists. Video settings expose resolution, fielding, aspect ratio, colour space, colour
 * coding and a frame rate object.
 */
using System;
using System.Collections.Generic;

namespace Components.UI.Services.Interfaces.Services.SessionInformation
{
    #pragma warning disable CA1707 // Identifiers should not contain underscores
    #pragma warning disable CA1716 // Identifiers should not match keywords
    public interface IAudioSettings
    {
        int SampleRate { get; }
        int NumChannels { get; }
    }

    public interface IDirectoryPair
    {
        /// <summary>
        /// Each directory pair links one Tag to a list of paths.
        /// </summary>
        string Tag { get; }
        IList<string> Paths { get; }
    }

    public interface IFrameRate
    {
        event EventHandler FrameRateChanged;
        int N { get; }
        int D { get; }
    }

    public interface IVideoSettings
    {
        /// <summary>
        /// Separate events signal frame rate and colour coding changes; IFrameRate also raises its
        /// own FrameRateChanged.
        /// </summary>
        event EventHandler FrameRateChanged;
        event EventHandler ColorCodingChanged;
        int XRes { get; }
        int YRes { get; }
        bool Fielded { get; }
        float AspectRatio { get; }
        IFrameRate FrameRate { get; }
        /// <summary>
        /// Colour space and colour coding are enum types from the launcher configuration data.
        /// </summary>
        FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_space ColorSpace { get; }
        FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding ColorCoding { get; }
    }

    public interface IConfiguration
    {
        bool Exit { get; }
        string SessionName { get; }
        string SessionTag { get; }
        IVideoSettings VideoSettings { get; }
        IAudioSettings AudioSettings { get; }
        IEnumerable<IDirectoryPair> Directories { get; }
    }
}
