// Replacement for Components.UI.Controls' text, collection and file helpers (ControlsHelper), written from its callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;

namespace Components.UI.Controls
{
    public static partial class ControlsHelper
    {
        public static bool NotNullAndEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>A collection that is there and holds something.</summary>
        public static bool NotNullAndEmpty(this System.Collections.ICollection values)
        {
            return values != null && values.Count > 0;
        }

        /// <summary>
        /// Anything else: there (a string or collection as the overloads above, so called through
        /// an object it still looks inside them).
        /// </summary>
        public static bool NotNullAndEmpty(this object value)
        {
            if (value is string text)
                return NotNullAndEmpty(text);
            if (value is System.Collections.ICollection values)
                return NotNullAndEmpty(values);
            return value != null;
        }

        /// <summary>FastEquals by the given comparer (null compares by ordinal).</summary>
        public static bool FastEquals(this string source, string other, IEqualityComparer<string> comparer)
        {
            return (comparer ?? EqualityComparer<string>.Default).Equals(source, other);
        }

        public static bool NotEquals(this string source, string other, IEqualityComparer<string> comparer)
        {
            return !FastEquals(source, other, comparer);
        }

        /// <summary>
        /// The text without every trailing <paramref name="end"/> ("a|b||" gives "a|b" for "|");
        /// a null text stays null, an empty end changes nothing.
        /// </summary>
        public static string TrimEnd(string value, string end)
        {
            if (value == null || string.IsNullOrEmpty(end))
                return value;
            while (value.EndsWith(end, StringComparison.Ordinal))
                value = value.Substring(0, value.Length - end.Length);
            return value;
        }

        /// <summary>Removes the key; true when it was there.</summary>
        public static bool Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary != null && dictionary.TryRemove(key, out _);
        }

        /// <summary>
        /// Adds the values to the end of the key's list, creating it; with
        /// <paramref name="addOnlyIfAbsent"/> a value the list holds already is not added again.
        /// </summary>
        public static void AddOrUpdateList<TKey, TValue>(this IDictionary<TKey, List<TValue>> dictionary, TKey key, IEnumerable<TValue> values, bool addOnlyIfAbsent = false)
        {
            if (!dictionary.TryGetValue(key, out List<TValue> list) || list == null)
            {
                list = new List<TValue>();
                dictionary[key] = list;
            }
            foreach (TValue value in values ?? Enumerable.Empty<TValue>())
            {
                if (!addOnlyIfAbsent || !list.Contains(value))
                    list.Add(value);
            }
        }

        /// <summary>
        /// The list cut, in order, into lists of <paramref name="size"/> items, the last one
        /// shorter when the items run out (72 items by 24 give three lists).
        /// </summary>
        public static IEnumerable<List<T>> BuildChunks<T>(this List<T> source, int size)
        {
            for (int i = 0; i < source.Count; i += size)
                yield return source.GetRange(i, Math.Min(size, source.Count - i));
        }

        /// <summary>
        /// FastEquals for a call that names no string to extend (through "using static").
        /// </summary>
        public static bool FastEquals(string source, string other)
        {
            return string.Equals(source, other, StringComparison.Ordinal);
        }

        public static bool FastNotEquals(this string source, string other, bool ignoreCase = false)
        {
            return !string.Equals(source, other, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public static bool NotEquals(this string source, string other)
        {
            return !FastEquals(source, other);
        }

        /// <summary>
        /// The text without <paramref name="end"/> when it ends with it ("C:\Media\" gives
        /// "C:\Media" for "\"); a null text stays null.
        /// </summary>
        public static string TrimIfEndsWith(this string value, string end)
        {
            if (value == null || string.IsNullOrEmpty(end) || !value.EndsWith(end, StringComparison.Ordinal))
            {
                return value;
            }
            return value.Substring(0, value.Length - end.Length);
        }

        /// <summary>
        /// The text, or <paramref name="fallback"/> when it is null or empty.
        /// </summary>
        public static string OrDefault(this string value, string fallback)
        {
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public static void ForEach<T>(IEnumerable<T> source, Action<T> action)
        {
            EnumerableExtensions.ForEach(source, action);
        }

        public static void AddOrUpdate<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            DictionaryExtensions.AddOrUpdate(dictionary, key, value);
        }

        /// <summary>
        /// Adds the value to the key's collection, creating it; with
        /// <paramref name="addOnlyIfAbsent"/> false a value already there is added again.
        /// </summary>
        public static void AddOrUpdateList<TKey, TCollection, TValue>(this IDictionary<TKey, TCollection> dictionary, TKey key, TValue value, bool addOnlyIfAbsent = true)
            where TCollection : ICollection<TValue>, new()
        {
            if (!dictionary.TryGetValue(key, out TCollection values))
            {
                values = new TCollection();
                dictionary[key] = values;
            }
            if (!addOnlyIfAbsent || !values.Contains(value))
            {
                values.Add(value);
            }
        }

        /// <summary>
        /// Gives the key an empty collection unless it has one.
        /// </summary>
        public static void Init<TKey, TCollection>(this ConcurrentDictionary<TKey, TCollection> dictionary, TKey key)
            where TCollection : new()
        {
            dictionary.TryAdd(key, new TCollection());
        }

        /// <summary>
        /// The items that <paramref name="order"/> names first, in its order, then the others in
        /// their own order.
        /// </summary>
        public static List<T> OrderByUsingIndexOf<T>(this List<T> list, List<T> order)
        {
            return list.Where(order.Contains).OrderBy(order.IndexOf).Concat(list.Where(item => !order.Contains(item))).ToList();
        }

        /// <summary>
        /// Runs a file or folder enumeration; false when the file system refused it (a folder
        /// that is gone, denied or unreadable). A cancellation goes on to the caller.
        /// </summary>
        public static bool HandleEnumerateFilesDirectoriesTryCatch(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (SecurityException)
            {
            }
            catch (ArgumentException)
            {
            }
            return false;
        }

        /// <summary>
        /// The value rounded to the nearest multiple of <paramref name="step"/>.
        /// </summary>
        public static double roundValue(double value, double step)
        {
            return Math.Round(value / step) * step;
        }
    }
}
