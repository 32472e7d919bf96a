/*
 * Converts a linear gain ratio to decibels and back, treating a ratio of 0 as -59.8 dB and any
 * value at or below -59.8 dB as 0.
 */
using System;

namespace Components.UI.VideoControls
{
    public class AudioUtilities
    {
        public static double RatioToDB(double ratio_value)
        {
            return (ratio_value == 0) ? (double)-59.8 : 20.0 * Math.Log10(ratio_value);
        }

        public static double DBToRatio(double db_value)
        {
            return (db_value <= -59.8) ? 0 : Math.Pow(10.0, db_value * 0.05);
        }

        /// <summary>
        /// Example: -60 dB maps to 0 and 20 dB maps to 1.
        /// </summary>
        public static double DBToRange(double db_value)
        {
            return (db_value + 60.0) / 80.0;
        }
    }
}
