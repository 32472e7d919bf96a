// Replacement for Framework.UI's string helpers (ExtensionMethods), written from their callers.
using System;
using System.IO;

namespace Framework.UI
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// The two texts are the same, compared by the invariant culture (022 matches display
        /// device names).
        /// </summary>
        public static bool InvariantEquals(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.InvariantCulture);
        }

        /// <summary>
        /// The file name's extension with its dot (".mov"); "" when it has none or is null.
        /// </summary>
        public static string GetFileExtension(this string path)
        {
            return string.IsNullOrEmpty(path) ? string.Empty : Path.GetExtension(path);
        }

        /// <summary>
        /// Whether the text can be a file's path: not empty, no character that paths may not hold.
        /// </summary>
        public static bool IsFilePathValid(this string path)
        {
            return !string.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }

        /// <summary>
        /// The text without the prefix when it starts with it ("media_type_video" less
        /// "media_type_" gives "video"); else the text as it is.
        /// </summary>
        public static string RemoveStrFromBeginning(this string value, string prefix)
        {
            if (value == null || string.IsNullOrEmpty(prefix) || !value.StartsWith(prefix, StringComparison.Ordinal))
            {
                return value;
            }
            return value.Substring(prefix.Length);
        }

        /// <summary>
        /// The text without the suffix at its end, however often it is repeated there
        /// ("C:\a\\" less "\" gives "C:\a").
        /// </summary>
        public static string TrimEnd(this string value, string suffix)
        {
            if (value == null || string.IsNullOrEmpty(suffix))
            {
                return value;
            }
            while (value.EndsWith(suffix, StringComparison.Ordinal))
            {
                value = value.Substring(0, value.Length - suffix.Length);
            }
            return value;
        }
    }
}
