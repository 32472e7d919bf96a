/*
 * Converts between linear gain ratios and decibels.
 */
using System;

namespace Components.UI.AudioMixer
{
    public class AudioUtilities
    {
        public static double RatioToDB(double ratio_value)
        {
            // Math.Log10(0) would give negative infinity, so zero maps to a finite floor instead.
            if (ratio_value == 0)
                return (-59.8);

            // For example, a ratio of 0.5 gives about -6.02 dB.
            return 20 * Math.Log10(ratio_value);
        }

        public static double DBToRatio(double db_value)
        {
            // Multiplying by 0.05 is dividing by 20, the inverse of RatioToDB; -6.02 dB gives back
            // about 0.5.
            return Math.Pow(10, (db_value * 0.05));
        }
    }
}
