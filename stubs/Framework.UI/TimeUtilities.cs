// Replacement for Framework.UI's time-of-day formatting (TimeUtilities), written from its callers.
using System;
using System.Globalization;

namespace Framework.UI
{
    public static class TimeUtilities
    {
        /// <summary>
        /// A time of day as "HH:mm:ss" (24 hours); for example 13 h 5 min 9 s gives "13:05:09".
        /// </summary>
        public static string ConvertTimeSpanToString(TimeSpan time)
        {
            return time.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time of day written as ConvertTimeSpanToString writes it ("13:05:09"; "13:05" and
        /// fractions of a second are read too); TimeSpan.MinValue when the text is no time.
        /// </summary>
        public static TimeSpan ConvertStringToTimeSpan(string time)
        {
            TimeSpan result;
            if (!string.IsNullOrWhiteSpace(time) && TimeSpan.TryParse(time.Trim(), CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return TimeSpan.MinValue;
        }
    }
}
