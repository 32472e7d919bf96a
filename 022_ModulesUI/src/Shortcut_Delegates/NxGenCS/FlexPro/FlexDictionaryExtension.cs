/*
 * Stores values under two to five keys as chains of nested dictionaries, and filters dictionaries
 * into new ones by testing keys or values. Each Add for three or more keys looks up the first key.
 * If it is found, the Add passes the remaining keys to the next-smaller overload on the inner
 * dictionary. Otherwise it builds a new inner dictionary, fills it the same way and stores it. The
 * two-key Add ends the recursion. The filters leave their input unchanged and return a newly built
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Components.UI.Controls;
using static Components.UI.Controls.ControlsHelper;

#nullable enable

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    public static class FlexDictionaryExtension
    {
        /// <summary>
        /// The two-parameter NestedDictionary is a plain Dictionary subtype and the base of the
        /// chain; each class below wraps one more key level around it.
        /// </summary>
        public class NestedDictionary<TKey, TValue> : Dictionary<TKey, TValue> { }
        public class NestedDictionary<TKey1, TKey2, TValue> : NestedDictionary<TKey1, NestedDictionary<TKey2, TValue>> { }
        public class NAryDictionary<TKey1, TKey2, TKey3, TValue> : NestedDictionary<TKey1, NestedDictionary<TKey2, TKey3, TValue>> { }
        public class NAryDictionary<TKey1, TKey2, TKey3, TKey4, TValue> : NestedDictionary<TKey1, NestedDictionary<TKey2, NestedDictionary<TKey3, TKey4, TValue>>> { }
        public class NAryDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue> : NestedDictionary<TKey1, NestedDictionary<TKey2, NestedDictionary<TKey3, NestedDictionary<TKey4, TKey5, TValue>>>> { }


        /// <summary>
        /// Base case of the recursion. Example: adding ("a", 1, x) to an empty dictionary creates
        /// the inner dictionary {1: x} and stores it under "a". A later ("a", 2, y) finds that
        /// inner dictionary and goes through AddOrUpdate.
        /// </summary>
        public static void Add<TKey1, TKey2, TValue>(this NestedDictionary<TKey1, NestedDictionary<TKey2, TValue>> dictionary, TKey1 key1, TKey2 key2, TValue value)
        {
            if (dictionary.TryGetValue(key1, out var subDict))
                subDict.AddOrUpdate(key2, value);
            else
            {
                // TryGetValue failed, so subDict is null here and a new inner dictionary is always
                // created.
                subDict ??= new NestedDictionary<TKey2, TValue>();
                subDict.Add(key2, value);
                // The inner dictionary is stored only after it is filled, and only in the branch
                // where key1 was absent, so this Add cannot hit a duplicate key1.
                dictionary.Add(key1, subDict);
            }
        }

        /// <summary>
        /// Takes off key1 and hands key2, key3 and value to the two-key overload on the inner
        /// dictionary.
        /// </summary>
        public static void Add<TKey1, TKey2, TKey3, TValue>(this NestedDictionary<TKey1, NestedDictionary<TKey2, NestedDictionary<TKey3, TValue>>> dictionary, TKey1 key1, TKey2 key2, TKey3 key3, TValue value)
        {
            if (dictionary.TryGetValue(key1, out var subDict))
                subDict.Add(key2, key3, value);
            else
            {
                subDict ??= new NestedDictionary<TKey2, NestedDictionary<TKey3, TValue>>();
                subDict.Add(key2, key3, value);
                dictionary.Add(key1, subDict);
            }
        }

        /// <summary>
        /// Hands the last three keys to the three-key overload in the same way.
        /// </summary>
        public static void Add<TKey1, TKey2, TKey3, TKey4, TValue>(this NestedDictionary<TKey1, NestedDictionary<TKey2, NestedDictionary<TKey3, NestedDictionary<TKey4, TValue>>>> dictionary, TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TValue value)
        {
            if (dictionary.TryGetValue(key1, out var subDict))
                subDict.Add(key2, key3, key4, value);
            else
            {
                subDict ??= new NestedDictionary<TKey2, NestedDictionary<TKey3, NestedDictionary<TKey4, TValue>>>();
                subDict.Add(key2, key3, key4, value);
                dictionary.Add(key1, subDict);
            }
        }

        /// <summary>
        /// Deepest level: one lookup per key before the final store.
        /// </summary>
        public static void Add<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>(this NestedDictionary<TKey1, NestedDictionary<TKey2, NestedDictionary<TKey3, NestedDictionary<TKey4, NestedDictionary<TKey5, TValue>>>>> dictionary, TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5, TValue value)
        {
            if (dictionary.TryGetValue(key1, out var subDict))
                subDict.Add(key2, key3, key4, key5, value);
            else
            {
                subDict ??= new NestedDictionary<TKey2, NestedDictionary<TKey3, NestedDictionary<TKey4, NestedDictionary<TKey5, TValue>>>>();
                subDict.Add(key2, key3, key4, key5, value);

                dictionary.Add(key1, subDict);
            }
        }

        /// <summary>
        /// Keeps only the pairs whose key passes the predicate, in the source's enumeration order.
        /// An empty source or no matches gives an empty result. Aggregate fills one seed instance
        /// and passes it along.
        /// </summary>
        public static NestedDictionary<keyType, valType> KeepWhenKeyContains<keyType, valType>(this NestedDictionary<keyType, valType> dict, Predicate<keyType> predicate)
            => dict.Aggregate(new NestedDictionary<keyType, valType>(), (result, keyValPair) => {
                var (key, value) = keyValPair;

                if (predicate(key))
                    result.Add(key, value);

                return result;
            });

        /// <summary>
        /// Tests each value instead of each key, calling the predicate once per entry.
        /// </summary>
        public static NestedDictionary<keyType, valType> KeepWhenValueContains<keyType, valType>(this NestedDictionary<keyType, valType> dict, Predicate<valType> predicate)
            => dict.Aggregate(new NestedDictionary<keyType, valType>(), (result, keyValPair) => {
                var (key, value) = keyValPair;

                if (predicate(value))
                    result.Add(key, value);

                return result;
            });

        /// <summary>
        /// Works for any dictionary type with a parameterless constructor. keyType and valType
        /// appear only in the constraint, so C# cannot infer them and callers must give all three
        /// type arguments.
        /// </summary>
        public static T KeepWhenKeyContains<T, keyType, valType>(this T dict, Predicate<keyType> predicate)
            where T : IDictionary<keyType, valType>, new()
            => dict.Aggregate(new T(), (result, keyValPair) => {
                var (key, value) = keyValPair;

                if (predicate(key))
                    result.Add(key, value);

                return result;
            });

        /// <summary>
        /// Value-testing counterpart, with the same explicit type arguments and a new T as its
        /// result.
        /// </summary>
        public static T KeepWhenValueContains<T, keyType, valType>(this T dict, Predicate<valType> predicate)
            where T : IDictionary<keyType, valType>, new()
            => dict.Aggregate(new T(), (result, keyValPair) => {
                var (key, value) = keyValPair;

                if (predicate(value))
                    result.Add(key, value);

                return result;
            });

    }
}
