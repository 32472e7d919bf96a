// Stand-in for Framework.UI.Localization's LocalizedString: the product's string tables are not here.
using System.Collections.Generic;

namespace Framework.UI.Localization
{
    public static class LocalizedString
    {
        /// <summary>
        /// The entries whose text the key itself gives; any other key comes back as it is.
        /// </summary>
        private static readonly Dictionary<string, string> Strings = new Dictionary<string, string>
        {
            { "Num1", "1" },
        };

        public static string GetStringResource(string key)
        {
            return Strings.TryGetValue(key, out string text) ? text : key;
        }
    }
}
