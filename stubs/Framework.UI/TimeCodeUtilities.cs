// Replacement for Framework.UI's timecode formatting (TimeCodeUtilities), written from its callers.
using System;
using System.Globalization;

namespace Framework.UI
{
    public static class TimeCodeUtilities
    {
        /// <summary>
        /// Seconds as "HH:MM:SS:FF" at the frame rate, the frame counted at the whole rate that is
        /// nearest (30 for 29.97); for example 3661.5 s at 25 gives "01:01:01:12".
        /// </summary>
        public static string ConvertSecondsToString(double seconds, double framerate)
        {
            int rate = Math.Max(1, (int)Math.Round(framerate));
            long totalFrames = (long)Math.Floor(Math.Max(0, seconds) * rate + 1e-6);
            long frames = totalFrames % rate;
            long totalSeconds = totalFrames / rate;
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}:{3:00}",
                totalSeconds / 3600, (totalSeconds / 60) % 60, totalSeconds % 60, frames);
        }

        /// <summary>
        /// Frames as seconds at the frame rate (frames / rate); 0 when the rate is not positive.
        /// For example 2997 frames at 29.97 give 100 s.
        /// </summary>
        public static double ConvertFramesToSeconds(long frames, double framerate)
        {
            return framerate > 0 ? frames / framerate : 0;
        }

        /// <summary>
        /// An "HH:MM:SS:FF" time without its leading zero fields, down to "MM:SS:FF": "00:01:05:10"
        /// gives "01:05:10", "01:00:00:00" stays as it is.
        /// </summary>
        public static string TrimTimeString(string timecode)
        {
            if (string.IsNullOrEmpty(timecode))
            {
                return timecode;
            }
            while (timecode.Length > 8 && timecode.StartsWith("00:"))
            {
                timecode = timecode.Substring(3);
            }
            return timecode;
        }
    

        /// <summary>
        /// The inverse of ConvertSecondsToString: "HH:MM:SS:FF" (leading fields may be left out)
        /// at the frame rate, counted at the whole rate that is nearest; for example "01:01:01:12"
        /// at 25 gives 3661.48 s. Text that does not parse gives 0.
        /// </summary>
        public static double ConvertStringToSeconds(string timecode, double framerate)
        {
            if (string.IsNullOrWhiteSpace(timecode))
            {
                return 0;
            }
            int rate = Math.Max(1, (int)Math.Round(framerate));
            string[] fields = timecode.Trim().Split(':', ';', '.');
            double[] weights = { 1.0 / rate, 1, 60, 3600 };
            double seconds = 0;
            for (int i = 0; i < fields.Length && i < weights.Length; i++)
            {
                if (!int.TryParse(fields[fields.Length - 1 - i], NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
                {
                    return 0;
                }
                seconds += value * weights[i];
            }
            return seconds;
        }
    }
}
