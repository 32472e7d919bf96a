// Replacement for Framework.UI's culture helper (CultureUtil), written from its callers.
using System.Globalization;

namespace Framework.UI
{
    public static class CultureUtil
    {
        /// <summary>The culture of the user's regional settings (dates, times, numbers).</summary>
        public static CultureInfo GetSystemCulture()
        {
            return CultureInfo.CurrentCulture;
        }
    }
}
