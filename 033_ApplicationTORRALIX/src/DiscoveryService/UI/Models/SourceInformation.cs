/*
 * Keeps the state of one discovered source as display-ready strings and flags, updated one
 * name/value event at a time. ParseEvent sends each EventModel, by its name, to one property.
 * Along the way it formats byte counts with 1024-based units, frame rates from a
 * numerator/denominator pair and sample rates with a Hz suffix. After a batch of events,
 * PostEventsProcess clears the audio or the video group when a connected source reports only the
 * other stream. Every property is reactive, so each assignment can notify bound views.
 */
using System.Globalization;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.DiscoveryService.UI.Models;

public class SourceInformation : ReactiveObject
{
    /// <summary>
    /// Unit suffixes in steps of 1024. ParseBytes stops dividing at the last entry, so values of
    /// 1024 PB or more stay in PB.
    /// </summary>
    private static readonly string[] _units = ["B", "KB", "MB", "GB", "TB", "PB"];

    /// <summary>
    /// All text fields start as empty strings rather than null, so bound views show blanks. The
    /// bool flags start false.
    /// </summary>
    public SourceInformation()
    {
        Name = string.Empty;
        Url = string.Empty;
        ConnectedReceivers = string.Empty;
        Version = string.Empty;

        MetadataFramesSent = string.Empty;
        MetadataBytesSent = string.Empty;

        AudioReceiveMode = string.Empty;
        AudioCodec = string.Empty;
        AudioChannels = string.Empty;
        AudioSampleRate = string.Empty;
        AudioFramesSent = string.Empty;
        AudioBytesSent = string.Empty;

        VideoCodec = string.Empty;
        VideoResolution = string.Empty;
        VideoFrameRate = string.Empty;
        VideoFrameType = string.Empty;
        VideoHasAlpha = string.Empty;
        VideoColorPrimaries = string.Empty;
        VideoTransferFunction = string.Empty;
        VideoMatrixCoefficients = string.Empty;
        VideoFramesSent = string.Empty;
        VideoBytesSent = string.Empty;
        VideoReceiveMode = string.Empty;
    }

    /*
        * Source
        */

    [Reactive]
    public string Name { get; set; }

    [Reactive]
    public string Url { get; set; }

    [Reactive]
    public bool IsConnected { get; set; }

    [Reactive]
    public string ConnectedReceivers { get; set; }

    [Reactive]
    public string Version { get; set; }

    [Reactive]
    public string MetadataFramesSent { get; set; }

    [Reactive]
    public string MetadataBytesSent { get; set; }

    /*
        * Audio
        */

    [Reactive]
    public string AudioReceiveMode { get; set; }

    [Reactive]
    public bool AudioPresent { get; set; }

    [Reactive]
    public string AudioCodec { get; set; }

    [Reactive]
    public string AudioChannels { get; set; }

    [Reactive]
    public string AudioSampleRate { get; set; }

    [Reactive]
    public string AudioFramesSent { get; set; }

    [Reactive]
    public string AudioBytesSent { get; set; }

    /*
        * Video
        */
    [Reactive]
    public bool VideoPresent { get; set; }

    [Reactive]
    public string VideoCodec { get; set; }

    [Reactive]
    public string VideoResolution { get; set; }

    [Reactive]
    public string VideoFrameRate { get; set; }

    [Reactive]
    public string VideoFrameType { get; set; }

    [Reactive]
    public string VideoHasAlpha { get; set; }

    [Reactive]
    public string VideoColorPrimaries { get; set; }

    [Reactive]
    public string VideoTransferFunction { get; set; }

    [Reactive]
    public string VideoMatrixCoefficients { get; set; }

    [Reactive]
    public string VideoFramesSent { get; set; }

    [Reactive]
    public string VideoBytesSent { get; set; }

    [Reactive]
    public string VideoReceiveMode { get; set; }

    /// <summary>
    /// Resets every video text field to empty. VideoPresent itself is left as it is, while
    /// ClearAudioEvent also sets AudioPresent to false.
    /// </summary>
    public void ClearVideoEvent()
    {
        VideoCodec = string.Empty;
        VideoResolution = string.Empty;
        VideoFrameRate = string.Empty;
        VideoFrameType = string.Empty;
        VideoHasAlpha = string.Empty;
        VideoColorPrimaries = string.Empty;
        VideoTransferFunction = string.Empty;
        VideoMatrixCoefficients = string.Empty;
        VideoReceiveMode = string.Empty;
        VideoBytesSent = string.Empty;
        VideoFramesSent = string.Empty;
    }

    public void ClearAudioEvent()
    {
        AudioCodec = string.Empty;
        AudioChannels = string.Empty;
        AudioPresent = false;
        AudioSampleRate = string.Empty;
        AudioFramesSent = string.Empty;
        AudioBytesSent = string.Empty;
        AudioReceiveMode = string.Empty;
    }

    /// <summary>
    /// Event names that match no case leave every property unchanged, and the method returns true
    /// for every input. For plain text fields a null value becomes an empty string.
    /// </summary>
    public bool ParseEvent(EventModel eventModel)
    {
        switch (eventModel.Name)
        {
            case "source-name":
                Name = eventModel.Value ?? string.Empty;
                break;

            case "source-url":
                Url = eventModel.Value ?? string.Empty;
                break;

            case "connection-state":
                // Any value other than exactly "disconnected", including null, counts as
                // connected.
                IsConnected = eventModel.Value != "disconnected";
                break;

            case "connected-receivers":
                ConnectedReceivers = eventModel.Value ?? string.Empty;
                break;

            case "metadata-frames-sent":
                MetadataFramesSent = eventModel.Value ?? string.Empty;
                break;

            case "metadata-bytes-sent":
                MetadataBytesSent = ParseBytes(eventModel.Value);
                break;

            case "audio-present":
                // A value that bool.TryParse rejects, such as null or "yes", leaves AudioPresent
                // at its previous value. Matching ignores case, so "True" is accepted.
                if (bool.TryParse(eventModel.Value, out var audioPresent))
                {
                    AudioPresent = audioPresent;
                }

                break;

            case "audio-codec":
                AudioCodec = eventModel.Value ?? string.Empty;
                break;

            case "audio-channels":
                AudioChannels = eventModel.Value ?? string.Empty;
                break;

            case "audio-sample-rate":
                // For example, "48000" becomes "48000 Hz"; null or empty clears the field instead
                // of showing a bare " Hz".
                AudioSampleRate = string.IsNullOrEmpty(eventModel.Value) ? string.Empty : eventModel.Value + " Hz";
                break;

            case "audio-receive-mode":
                AudioReceiveMode = eventModel.Value ?? string.Empty;
                break;

            case "audio-frames-sent":
                AudioFramesSent = eventModel.Value ?? string.Empty;
                break;

            case "audio-bytes-sent":
                AudioBytesSent = ParseBytes(eventModel.Value);
                break;

            case "video-present":
                // As with audio, an unparsable value keeps the previous VideoPresent.
                if (bool.TryParse(eventModel.Value, out var videoPresent))
                {
                    VideoPresent = videoPresent;
                }

                break;

            case "video-codec":
                VideoCodec = eventModel.Value ?? string.Empty;
                break;

            case "video-resolution":
                VideoResolution = eventModel.Value ?? string.Empty;
                break;

            case "video-frame-rate":
                VideoFrameRate = ParseFrameRate(eventModel.Value);
                break;

            case "video-frame-type":
                VideoFrameType = eventModel.Value ?? string.Empty;
                break;

            case "video-has-alpha":
                VideoHasAlpha = eventModel.Value ?? string.Empty;
                break;

            case "video-color-primaries":
                VideoColorPrimaries = eventModel.Value ?? string.Empty;
                break;

            case "video-transfer-function":
                VideoTransferFunction = eventModel.Value ?? string.Empty;
                break;

            case "video-matrix-coefficients":
                VideoMatrixCoefficients = eventModel.Value ?? string.Empty;
                break;

            case "video-receive-mode":
                VideoReceiveMode = eventModel.Value ?? string.Empty;
                break;

            case "video-frames-sent":
                VideoFramesSent = eventModel.Value ?? string.Empty;
                break;

            case "video-bytes-sent":
                VideoBytesSent = ParseBytes(eventModel.Value);
                break;

            case "sdk-version":
                Version = eventModel.Value ?? string.Empty;
                break;
        }

        return true;
    }

    /// <summary>
    /// Meant to run after a batch of ParseEvent calls, once both presence flags are set. It does
    /// nothing when the source is disconnected or carries both streams. With audio only, the video
    /// fields are cleared; with video only, the audio fields and AudioPresent are cleared. With
    /// neither stream present, nothing is cleared.
    /// </summary>
    public void PostEventsProcess()
    {
        if (!IsConnected || (AudioPresent && VideoPresent))
        {
            return;
        }

        var source = this;
        if (source.AudioPresent)
        {
            if (source.VideoPresent)
            {
                return;
            }

            ClearVideoEvent();
        }
        else
        {
            if (source.VideoPresent)
            {
                ClearAudioEvent();
                return;
            }
        }
    }

    /// <summary>
    /// Returns an empty string for null, empty or non-numeric input, and "0 B" for zero. Otherwise
    /// it divides by 1024 until the value drops below 1024 or the units run out. For example, 1536
    /// gives 1.5 in order 1, which is "1.5 KB", and 1048576 gives "1 MB". Negative values never
    /// enter the loop and stay in B.
    /// </summary>
    private static string ParseBytes(string? bytesStr)
    {
        if (string.IsNullOrEmpty(bytesStr))
        {
            return string.Empty;
        }

        if (!long.TryParse(bytesStr, NumberStyles.Any, CultureInfo.InvariantCulture, out var bytes))
        {
            return string.Empty;
        }

        if (bytes == 0)
        {
            return "0 B";
        }

        double size = bytes;
        var order = 0;
        while (size >= 1024 && order < _units.Length - 1)
        {
            size /= 1024;
            order++;
        }

        // The 0.## format shows at most two decimals and drops trailing zeros. The invariant
        // culture keeps the decimal point as '.' on any machine.
        return string.Format(CultureInfo.InvariantCulture, "{0:0.##} {1}", size, _units[order]);
    }

    /// <summary>
    /// Expects "numerator/denominator". For example, "30000/1001" is divided in float, giving about
    /// 29.97003, which is rounded toward zero at two decimals to "29.97 fps". Input that is not
    /// exactly two integer parts, such as "30" or "29.97/1", leaves fps at 0 and returns "0 fps".
    /// Null or empty returns an empty string.
    /// </summary>
    private static string ParseFrameRate(string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }

        var parts = value.Split('/');
        var fps = 0.0;
        if (parts.Length == 2)
        {
            if (int.TryParse(parts[0], out var num))
            {
                if (int.TryParse(parts[1], out var den))
                {
                    // MidpointRounding.ToZero truncates instead of rounding to nearest, so 59.999
                    // becomes 59.99 rather than 60.
                    fps = Math.Round(num / (den * 1.0f), 2, MidpointRounding.ToZero);
                }
            }
        }

        return fps.ToString(CultureInfo.InvariantCulture) + " fps";
    }
}
