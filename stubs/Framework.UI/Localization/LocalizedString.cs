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

        /// <summary>Whether the string tables hold the key.</summary>
        public static bool DoesStringResourceExist(string key)
        {
            return key != null && Strings.ContainsKey(key);
        }

        /// <summary>
        /// Text written as "{Key}" is the string resource of Key; any other text (or null) comes
        /// back as it is.
        /// </summary>
        public static string GetStringResourceIfInsideCurlies(string text)
        {
            if (text != null && text.Length > 2 && text.StartsWith("{") && text.EndsWith("}"))
            {
                return GetStringResource(text.Substring(1, text.Length - 2));
            }
            return text;
        }
    }
}
