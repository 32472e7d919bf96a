// Replacement for Components.UI.Controls' flag-enum helpers (ControlsHelper), written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.Controls
{
    public static partial class ControlsHelper
    {
        /// <summary>The single-bit flags set in the value, lowest first; none for an empty value.</summary>
        public static List<T> DeconstructFlags<T>(this T flags) where T : struct, Enum
        {
            var bits = Convert.ToUInt64(flags);
            var result = new List<T>();
            for (var bit = 1UL; bit != 0 && bit <= bits; bit <<= 1)
            {
                if ((bits & bit) != 0)
                {
                    result.Add((T)Enum.ToObject(typeof(T), bit));
                }
            }
            return result;
        }

        /// <summary>As DeconstructFlags: the flags set, lowest first.</summary>
        public static List<T> DeconstructFlagsV<T>(this T flags) where T : struct, Enum => DeconstructFlags(flags);

        /// <summary>As DeconstructFlags: the single flags set, lowest first.</summary>
        public static List<T> GetIndividualFlags<T>(this T flags) where T : struct, Enum => DeconstructFlags(flags);

        /// <summary>True when every bit set in the value is a single flag that T defines.</summary>
        public static bool AreFlagsValid<T>(this long value) where T : struct, Enum
        {
            var defined = Enum.GetValues(typeof(T)).Cast<object>().Select(Convert.ToUInt64).Aggregate(0UL, (all, flag) => all | flag);
            return ((ulong)value & ~defined) == 0;
        }

        /// <summary>The values of T that the names give (case ignored); names T lacks are left out.</summary>
        public static List<T> ConvertToEnumList<T>(IEnumerable<string> names) where T : struct, Enum
        {
            var result = new List<T>();
            foreach (var name in names ?? Enumerable.Empty<string>())
            {
                if (Enum.TryParse(name, true, out T value))
                {
                    result.Add(value);
                }
            }
            return result;
        }

        /// <summary>The names of the flags set, lowest first.</summary>
        public static List<string> DeconstructFlagsIII<T>(this T flags) where T : struct, Enum => DeconstructFlags(flags).Select(flag => flag.ToString()).ToList();

        /// <summary>True when the value shares at least one bit with the flags.</summary>
        public static bool HasAnyFlag<T>(this T value, T flags) where T : struct, Enum => (Convert.ToUInt64(value) & Convert.ToUInt64(flags)) != 0;
    }
}
