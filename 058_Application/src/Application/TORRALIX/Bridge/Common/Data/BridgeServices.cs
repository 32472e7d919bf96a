/*
 * Enumerations for bridge runtime mode, transcoding output, encoder choice and a bit-flag error
 * set, with display attributes supplying user-facing labels.
 */
using Application.TORRALIX.Common;
using Application.TORRALIX.Common.Attributes;
using Application.TORRALIX.Common.ValueConverters;
using System;

namespace Application.TORRALIX.Bridge.Common.Data
{
    /// <summary>
    /// None is zero, so an unset mode reads as None.
    /// </summary>
    public enum RuntimeMode
    {
        None,
        Host,
        Join,
        Local
    }

    public enum TORRALIXOutputType
    {
        [DisplayName("TORRALIX | HX")]
        TORRALIX_HX,
        [DisplayName("TORRALIX High Bandwidth")]
        TORRALIX_HIGH_BANDWIDTH,
        [DisplayName("Do Not Transcode")]
        NONE
    }

    public enum EncoderType
    {
        [DisplayName("H.264")]
        H264,
        [DisplayName("HEVC")]
        HEVC,
        [DisplayName("HEVC (10-bit)")]
        HEVC10
    }

    /// <summary>
    /// Flags combine by bitwise OR, for example NO_GPU | NO_HEVC_ENC = 0x0C.
    /// </summary>
    [Flags]
    internal enum ProxyHXError
    {
        INIT = 0x01,
        WINDOWS_10_REQUIRED = 0x02,
        NO_GPU = 0x04,
        NO_HEVC_ENC = 0x08,
        NO_H264_ENC = 0x10,
        NO_HEVC_DEC = 0x20,
        NO_H264_DEC = 0x40,
        INVALID_PARAM = 0x80,
        NO_HEVC10_ENC = 0x100,
        NO_HEVC10_DEC = 0x200,
        /// <summary>
        /// UNKNOWN_ERROR sets every bit below the sign bit, so it also tests true against every
        /// other flag with HasFlag.
        /// </summary>
        UNKNOWN_ERROR = 0x7FFFFFFF,
    }
}
