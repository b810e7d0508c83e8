/*
 * Dictionary extension helpers. The three lookup helpers return the stored value when the key
 * exists, and otherwise insert and return a new one; they differ only in where that value comes
 * from.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OpenRoadsQuadri.Utilities
{
    internal static class CollectionUtilities
    {
        public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
            where TValue : new()
        {
            if (!dict.TryGetValue(key, out var value))
            {
                value = new TValue();
                dict.Add(key, value);
            }

            return value;
        }

        /// <summary>
        /// The constructor delegate runs only on a miss, unlike GetOrAdd, whose value argument the
        /// caller builds either way.
        /// </summary>
        public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> constructor)
        {
            if (!dict.TryGetValue(key, out var value))
            {
                value = constructor();
                dict.Add(key, value);
            }

            return value;
        }

        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue value)
        {
            if (!dict.TryGetValue(key, out var existing))
            {
                dict.Add(key, value);
                return value;
            }

            return existing;
        }

        /// <summary>
        /// Returns a new dictionary and leaves both inputs untouched; a key present in both makes
        /// ToDictionary throw ArgumentException.
        /// </summary>
        public static Dictionary<TKey, TValue> Merge<TKey, TValue>(this IDictionary<TKey, TValue> dict, IDictionary<TKey, TValue> other)
        {
            return dict.Concat(other).ToDictionary(key => key.Key, value => value.Value);
        }
    }
}
