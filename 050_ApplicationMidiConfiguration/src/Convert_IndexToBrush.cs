/*
 * A WPF value converter maps between a colour's position in the "ColorDefinitions" application
 * resource and a SolidColorBrush built from that entry's BrushColor string. It is used through the
 * single shared Instance. Both directions look up the resource on every call, so the list can be
 * replaced at runtime.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Application.MidiConfiguration;


namespace Application.MidiConfiguration
{
    ///==============================================================================
    public class Convert_IndexToBrush : IValueConverter
    {
        ///==============================================================================
        private Convert_IndexToBrush()
        {
        }

        ///==============================================================================
        public static Convert_IndexToBrush Instance
        {
            ///==============================================================================
            get
            {
                return ms_instance;
            }
        }

        ///==============================================================================
        public object Convert(object value, System.Type TargetType, object param, CultureInfo Culture)
        {
            // The bound value must be a boxed int, and any other type makes this cast throw.
            int colorIndex = (int)value;
            Colors description = System.Windows.Application.Current.Resources["ColorDefinitions"] as Colors;
            // Without the resource, or with an index past the end, the result is null rather than
            // a brush.
            if (description == null || colorIndex >= description.Count)
            {
                return null;
            }
            // BrushColor may be any string ColorConverter accepts, such as "#FF0000" or "Red"; if
            // it does not produce a Color, the new brush keeps its default colour.
            Color? brushColor = ColorConverter.ConvertFromString(description[colorIndex].BrushColor) as Color?;
            SolidColorBrush resultBrush = new SolidColorBrush();
            if(brushColor.HasValue)
                resultBrush.Color = brushColor.Value;
            return resultBrush;
        }

        ///==============================================================================
        public object ConvertBack(object value, System.Type TargetType, object param, CultureInfo Culture)
        {
            SolidColorBrush brush = value as SolidColorBrush;
            Colors description = System.Windows.Application.Current.Resources["ColorDefinitions"] as Colors;
            if (description == null || brush == null)
            {
                return null;
            }
            int result = 0;
            for (int i = 0; i < description.Count; ++i)
            {
                // Color.ToString gives the "#AARRGGBB" form, so red matches only an entry written
                // "#FFFF0000", not "Red" or "#FF0000".
                if (description[i].BrushColor == brush.Color.ToString())
                {
                    return i;
                }
            }
            // When no entry matches, index 0, the first colour, is returned.
            return result;
        }

        ///==============================================================================
        static Convert_IndexToBrush ms_instance = new Convert_IndexToBrush();
    }
}
