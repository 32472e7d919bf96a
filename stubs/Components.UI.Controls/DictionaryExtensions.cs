// Replacement for Components.UI.Controls' dictionary helper (AddOrUpdate), written from its callers.
using System.Collections.Generic;

namespace Components.UI.Controls
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds the key, or replaces its value when it is already there.
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
