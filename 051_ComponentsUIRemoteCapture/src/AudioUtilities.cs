/*
 * Converts between linear amplitude ratios and decibels with 20·log10, so a ratio of 10 is 20 dB
 * and 20 dB maps back to 10.
 */
using System;
using Framework.UI;

namespace Components.UI.RemoteCapture
{
    public class AudioUtilities
    {
        public static double RatioToDB(double ratio_value)
        {
            if (ratio_value == 0.0)
                return -59.8;

            return 20.0 * Math.Log10(ratio_value);
        }

        public static double DBToRatio(double db_value)
        {
            return Math.Pow(10.0, db_value * 0.05);
        }
    }
}
