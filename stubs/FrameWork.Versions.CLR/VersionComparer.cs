// Replacement for the product's version comparison (Framework.Versions.VersionComparer), written from its callers.
using System;

namespace Framework.Versions
{
    public static class VersionComparer
    {
        /// <summary>
        /// Compares two dotted versions field by field: negative when the first is older, 0 when
        /// they are the same, positive when it is newer. Missing fields count as 0 ("1.5" is
        /// "1.5.0.0"); text that is no version counts as 0.0.0.0.
        /// </summary>
        public static int CompareVersion(string first, string second)
        {
            return Parse(first).CompareTo(Parse(second));
        }

        private static Version Parse(string text)
        {
            Version version;
            if (string.IsNullOrWhiteSpace(text) || !Version.TryParse(text.Contains(".") ? text.Trim() : text.Trim() + ".0", out version))
            {
                return new Version(0, 0, 0, 0);
            }
            return new Version(version.Major, version.Minor, Math.Max(0, version.Build), Math.Max(0, version.Revision));
        }
    }
}
