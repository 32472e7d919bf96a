/*
 * Multi-binding converter that turns a frame count plus a framerate numerator and denominator into
 * a trimmed timecode string; ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Components.UI.Config;
using Framework.UI;
namespace Components.UI.RemoteStreaming
{
    public class TimecodeConverter : IMultiValueConverter
    {

        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // A wrong value count or type returns Binding.DoNothing, leaving the target unchanged
            // instead of throwing.
            if (values == null || values.Length != 3)
            {
                return Binding.DoNothing;
            }

            if (!(values[0] is long) || !(values[1] is int) || !(values[2] is int))
            {
                return Binding.DoNothing;
            }

            // A zero numerator falls back to the switcher-wide framerate; otherwise numerator over
            // denominator, e.g. 30000 and 1001 give about 29.97.
            double framerate = (int)values[1] == 0 ? SwitcherProperties.Framerate : (double)((int)values[1]) / ((int)values[2]);

            // Negative frame counts are clamped to zero before converting frames to seconds, then
            // to a string.
            return TimeCodeUtilities.TrimTimeString(TimeCodeUtilities.ConvertSecondsToString(TimeCodeUtilities.ConvertFramesToSeconds( (long)values[0] < 0 ? 0 : (long)values[0],  framerate), framerate));
        }
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
