// Replacement for Components.UI.Controls' dictionary helper (AddOrUpdate), written from its callers.
using System.Collections.Generic;
using Components.UI.Controls.Utilities;

namespace Components.UI.Controls
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds the key, or replaces its value when it is already there; true when the key was new
        /// or its value changed.
        /// </summary>
        public static bool AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            bool changed = !dictionary.TryGetValue(key, out TValue old) || !EqualityComparer<TValue>.Default.Equals(old, value);
            dictionary[key] = value;
            return changed;
        }

        /// <summary>
        /// ValueWrapperExtensions.TryGetWrappedValue for callers that name this class (not an
        /// extension here, so the two never compete).
        /// </summary>
        public static bool TryGetWrappedValue<TKey, T>(IDictionary<TKey, IValueWrapper> dictionary, TKey key, out ValueWrapper<T> value)
        {
            return ValueWrapperExtensions.TryGetWrappedValue(dictionary, key, out value);
        }
    }
}
