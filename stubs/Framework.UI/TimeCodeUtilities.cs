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
        /// A typed time in seconds: "HH:MM:SS:FF" or its right-hand fields ("SS:FF", "MM:SS:FF";
        /// ';' may stand for ':'), the frame counted at the nearest whole rate as in
        /// ConvertSecondsToString, or plain seconds ("2.5"). A leading '+' or '-' makes it a change
        /// of current; text that is not a time gives current. For example "00:00:02:12" at 25
        /// gives 2.48, and "+1" with current 4 gives 5.
        /// </summary>
        public static double ConvertStringToSeconds(string text, double framerate, double current = 0)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return current;
            }
            string s = text.Trim();
            int sign = 0;
            if (s.StartsWith("+", StringComparison.Ordinal) || s.StartsWith("-", StringComparison.Ordinal))
            {
                sign = s[0] == '-' ? -1 : 1;
                s = s.Substring(1).Trim();
            }

            double seconds;
            if (s.IndexOf(':') >= 0 || s.IndexOf(';') >= 0)
            {
                string[] fields = s.Split(':', ';');
                if (fields.Length > 4)
                {
                    return current;
                }
                int rate = Math.Max(1, (int)Math.Round(framerate));
                double[] values = new double[4];
                for (int i = 0; i < fields.Length; i++)
                {
                    if (!double.TryParse(fields[fields.Length - 1 - i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]) || values[i] < 0)
                    {
                        return current;
                    }
                }
                seconds = values[3] * 3600 + values[2] * 60 + values[1] + values[0] / rate;
            }
            else if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
            {
                return current;
            }

            return sign == 0 ? seconds : current + sign * seconds;
        }
    }
}
