/*
 * Maps keys to values through two parallel serialized lists. Add appends a key and its value at
 * the same index, and the indexer finds a key's index by a linear search and reads the value
 * there, so an absent key throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RotaryHeart.Lib.SerializableDictionary
{
    /// <summary>
    /// A dictionary whose keys and values are kept in serialized lists, so it is filled on a prefab
    /// and copied with it.
    /// </summary>
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : DrawableDictionary
    {
        [SerializeField]
        List<TKey> keys = new List<TKey>();
        /// <summary>
        /// Must stay as long as keys, since entry i of each list forms one pair.
        /// </summary>
        [SerializeField]
        List<TValue> values = new List<TValue>();

        public TValue this[TKey key]
        {
            get
            {
                int index = keys.IndexOf(key);
                if (index < 0)
                    throw new KeyNotFoundException("The key " + key + " is not in the dictionary.");
                return values[index];
            }
        }

        public int Count { get { return keys.Count; } }

        public IEnumerable<TKey> Keys { get { return keys; } }

        public bool ContainsKey(TKey key)
        {
            return keys.Contains(key);
        }

        public void Add(TKey key, TValue value)
        {
            // Refusing duplicates keeps each key to one index for the indexer's search.
            if (ContainsKey(key))
                throw new ArgumentException("The key " + key + " is already in the dictionary.");
            keys.Add(key);
            values.Add(value);
        }
    }
}
