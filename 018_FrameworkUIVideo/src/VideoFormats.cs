/*
 * Builds a dictionary of video_settings_type messages the first time it is read, one per entry in
 * XDFormats.Formats and keyed by format name. Each message carries the format's resolution,
 * interlacing, aspect ratio, color space, frame rate and NTSC/PAL coding. Later reads return the
 * same dictionary.
 */
using FrameWork.Data.Launcher;
using static FrameWork.Data.Launcher.configuration.Types;
using Framework.UI.Admin;
using System.Collections.Generic;
using System.Linq;

namespace Framework.UI.Video
{
    static public class VideoFormats
    {

        /// <summary>
        /// Stays null until FormatMessages is first read.
        /// </summary>
        static private Dictionary<string, video_settings_type> _FormatMessages;

        static public Dictionary<string, video_settings_type> FormatMessages
        {
            get
            {
                if (_FormatMessages == null)
                {
                    _FormatMessages = new Dictionary<string, video_settings_type>();
                    foreach (XDFormat format in XDFormats.Formats)
                    {
                        video_settings_type.Builder m = new video_settings_type.Builder();
                        m.Xres = format.XRes;
                        m.Yres = format.YRes;
                        m.Fielded = format.Interlaced;

                        // Aspect text is read as "W:H", e.g. "4:3" gives 1.333; text that does not
                        // split into exactly two parts keeps the 16:9 default.
                        int arNum = 16;
                        int arDen = 9;
                        var ar = format.AspectRatio.Split(':');
                        if (ar.Count() == 2)
                        {
                            int.TryParse(ar.First(), out arNum);
                            int.TryParse(ar.Last(), out arDen);
                        }
                        m.AspectRatio = ((float)arNum) / ((float)arDen);

                        // The tests run in order, so the first of "601", "709" and "HLG" found
                        // decides; anything else is unknown.
                        if (format.ColorSpace.Contains("601")) m.ColorSpace = video_settings_type.Types.e_color_space.e_cs_601;
                        else if (format.ColorSpace.Contains("709")) m.ColorSpace = video_settings_type.Types.e_color_space.e_cs_709;
                        else if (format.ColorSpace.Contains("HLG")) m.ColorSpace = video_settings_type.Types.e_color_space.e_cs_hlg;
                        else m.ColorSpace = video_settings_type.Types.e_color_space.e_cs_unknown;

                        m.FrameRate = (new video_settings_type.Types.frame_rate_type.Builder
                        {
                            D = format.FramerateDenominator,
                            N = format.FramerateNumerator
                        }).Build();

                        // Any format not flagged as NTSC is coded as PAL.
                        m.ColorCoding = format.IsNTSC ? video_settings_type.Types.e_color_coding.e_c_ntsc : video_settings_type.Types.e_color_coding.e_c_pal;

                        // Assigning through the indexer means a later format with the same name
                        // replaces the earlier one.
                        _FormatMessages[format.Name] = m.Build();
                    }
                }

                return _FormatMessages;
            }
        }
    }
}
