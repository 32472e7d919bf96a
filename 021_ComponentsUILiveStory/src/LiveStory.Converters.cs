/*
 * Turns a playback time and a clip's in and out points into the fraction of the clip that has
 * played, for a WPF multi-binding. Missing or non-double inputs give 0.
 */
using System;

namespace Components.UI.LiveStory
{
    using System.Windows.Data;
    public class ClipProgressConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 3 || !(values[0] is double) || !(values[1] is double) || !(values[2] is double))
            {
                return 0.0;
            }
            double currentTime = (double)values[0];
            double clipIn = (double)values[1];
            double clipOut = (double)values[2];
            if(currentTime <= clipIn)
            {
                return 0.0;
            }
            // Example: time 15, in 10, out 30 gives 5 / 20 = 0.25. The value is not capped at 1.
            double clipProgress = (currentTime - clipIn) / (clipOut - clipIn);


            return clipProgress;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
           return null;
        }
    }
}
