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
    }
}
