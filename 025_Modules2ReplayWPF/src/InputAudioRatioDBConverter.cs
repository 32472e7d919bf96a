using System;
using System.Windows.Data;
using System.Globalization;

namespace Modules2.Replay.WPF
{
    /// <summary>
    ///     This convertor was made for two bindings between: the input source ratio db,
    ///     and the slider that controls the source volume(display outside recoring)
    /// </summary>
    public class InputAudioRatioDBConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Binding.DoNothing;
            
            // Here we assume that the type of the value is double and it is in db format.

            double dbRatio = System.Convert.ToDouble(value);
            // Converts decibels to a linear ratio as 10^(dB / 20). For example, -6 dB is about 0.5
            // and 0 dB is 1.
            return (Math.Pow(10.0, 0.05 * dbRatio));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Binding.DoNothing;

            // Here we assume that the type of the value is double.
            float dblRatio = System.Convert.ToSingle(value);

            // A zero ratio has no logarithm, so it maps to -60 dB, the floor used by the meters.
            // For example, a ratio of 0.5 gives about -6 dB.
            return (dblRatio != 0.0 ? 20 * Math.Log10(dblRatio) : -60.0);
        }
    }
}
