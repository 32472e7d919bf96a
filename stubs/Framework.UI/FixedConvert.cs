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
        public static object ChangeType(object value, Type conversionType)
        {
            return Convert.ChangeType(value, conversionType, CultureInfo.InvariantCulture);
        }
    }
}
