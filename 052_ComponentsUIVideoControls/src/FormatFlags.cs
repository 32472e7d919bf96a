using System;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// One bit per session format that NewSessionVideoFormat offers; a set bit excludes the
    /// format from the list.
    /// </summary>
    [Flags]
    public enum FormatFlags
    {
        None = 0,
        Sd = 1 << 0,
        Sd43 = 1 << 1,
        Hd720p = 1 << 2,
        Hd720p30 = 1 << 3,
        Hd720p24 = 1 << 4,
        Hd1080i = 1 << 5,
        Hd1080psf24 = 1 << 6,
        Hd1080p24 = 1 << 7,
        Hd1080psf30 = 1 << 8,
        Hd1080p = 1 << 9,
        Hd1080p60 = 1 << 10,
        Hd1440p = 1 << 11,
        FourKp30 = 1 << 12,
        FourKp60 = 1 << 13,
        Uhd3840x1080p = 1 << 14,
        Uhd1920x2160p = 1 << 15,
        Uhd3840x2880p30 = 1 << 16,
        Uhd3840x2880p60 = 1 << 17,
        // Kinds of formats rather than single formats (029 passes them): no preset is left out
        // for them.
        HD = 1 << 18,
        Video = 1 << 19,
        NDI = 1 << 20,
        // The panel options that 002 passes with its exclusions (the colour space and capture rate,
        // the resolution and picture aspect): no preset is left out for them either.
        XDROCK_ALL = 1 << 21,
        CaptureFps = 1 << 22,
        Resolution = 1 << 23,
        PictureAspectRatio = 1 << 24
    }
}
