// Replacement for Framework.UI's culture-fixed conversions (FixedConvert), written from its callers.
using System;
using System.Globalization;

namespace Framework.UI
{
    /// <summary>
    /// Conversions that read numbers the same way on every machine, whatever its locale.
    /// </summary>
    public static class FixedConvert
    {
        /// <summary>
        /// The culture the product formats numbers in for the engine's messages.
        /// </summary>
        public static readonly CultureInfo Cult = CultureInfo.InvariantCulture;

        public static object ChangeType(object value, Type conversionType)
        {
            return Convert.ChangeType(value, conversionType, CultureInfo.InvariantCulture);
        }

        public static string ToString(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static double ToDouble(this string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A boxed number, or its text, as a double read the same way on every machine.
        /// </summary>
        public static double ToDouble(object value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the number into <paramref name="result"/>; text that is not a number leaves it as
        /// it was and gives false.
        /// </summary>
        public static bool ToDoubleTry(string value, ref double result)
        {
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed))
            {
                result = parsed;
                return true;
            }
            return false;
        }
    }
}
