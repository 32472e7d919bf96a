/*
 * Formats one of a Clip's double-valued time properties as a timecode string for WPF binding, with
 * the converter parameter naming the property. Reflection finds the property by name, and the
 * clip's own FrameRate is passed to the formatter. A wrong input type, an unknown or non-double
 * property, or a reflection failure gives null, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using Framework.UI;

namespace XD300_Launcher
{
    public class ClipTimeConverter : IValueConverter
    {
        public object Convert(object value, Type TargetType, object param, CultureInfo Culture)
        {
            // The exact type test also rejects subclasses of Clip.
            if (value == null || value.GetType() != typeof(Clip) || param == null || param.GetType() != typeof(string))
            {
                return null;
            }

            Clip tempClip = value as Clip;
            if (tempClip == null)
            {
                return null;
            }

            string propValue = param as string;
            if (String.IsNullOrEmpty(propValue))
            {
                return null;
            }

            double time = Double.MaxValue;
            try
            {
                PropertyInfo info = typeof(Clip).GetProperty(propValue);
                if (info == null)
                {
                    return null;
                }
                if (info.PropertyType != typeof(Double))
                {
                    return null;
                }

                // For example, the parameter "Duration" reads OutTC - InTC through the property
                // getter.
                time = (double)info.GetValue(tempClip, null);
            }
            catch
            {
                return null;
            }

            return TimeCodeUtilities.ConvertSecondsToString(time, tempClip.FrameRate);
        }

        public object ConvertBack(object value, Type TargetType, object param, CultureInfo Culture)
        {
            return null;
        }
    }
}
