// Replacement for Components.UI.Controls' typed value holders (IValueWrapper, ValueWrapper<T>) and their dictionary helpers, written from their callers.
using System.Collections.Generic;

namespace Components.UI.Controls.Utilities
{
    /// <summary>A value of any type kept in a dictionary of changes.</summary>
    public interface IValueWrapper
    {
    }

    public class ValueWrapper<T> : IValueWrapper
    {
        public ValueWrapper(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }

    public static class ValueWrapperExtensions
    {
        /// <summary>Stores the value under the key, replacing what was there.</summary>
        public static void AddOrUpdate<TKey, T>(this IDictionary<TKey, IValueWrapper> dictionary, TKey key, T value)
        {
            dictionary[key] = new ValueWrapper<T>(value);
        }

        /// <summary>True when the key holds a value of type T; gives it wrapped.</summary>
        public static bool TryGetWrappedValue<TKey, T>(this IDictionary<TKey, IValueWrapper> dictionary, TKey key, out ValueWrapper<T> value)
        {
            if (dictionary != null && dictionary.TryGetValue(key, out IValueWrapper wrapper) && wrapper is ValueWrapper<T> typed)
            {
                value = typed;
                return true;
            }
            value = null;
            return false;
        }
    }
}
