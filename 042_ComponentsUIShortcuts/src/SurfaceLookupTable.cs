using System.Collections.Concurrent;
using System;

namespace Components.UI.Shortcuts
{
    /// <summary>
    /// The names shown to the operator for control surfaces that report themselves under another
    /// name, for example "Shatner" shown as its product name. Names are matched ignoring case; a
    /// surface with no entry is shown under its own name.
    /// </summary>
    public static class SurfaceLookupTable
    {
        private static readonly ConcurrentDictionary<string, string> ms_humanReadable = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void SetHumanReadable(string surfaceName, string humanReadable)
        {
            ms_humanReadable[surfaceName] = humanReadable;
        }

        public static string GetHumanReadable(string surfaceName)
        {
            if (surfaceName != null && ms_humanReadable.TryGetValue(surfaceName, out string humanReadable))
            {
                return humanReadable;
            }
            return surfaceName;
        }
    }
}
