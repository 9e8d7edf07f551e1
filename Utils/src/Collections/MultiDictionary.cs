/*
 * Maps each key to a list of values, creating the list on first add and dropping the key once its
 * list becomes empty.
 */
using System;
using System.Collections.Generic;

namespace Utils.Collections
{
    public class MultiDictionary<T, K> : Dictionary<T, List<K>>
    {
        /// <summary>
        /// Replaces a missing or null entry with a new list, so the add methods never reach a null
        /// list.
        /// </summary>
        private void EnsureKey(T key)
        {
            if (!ContainsKey(key))
                this[key] = new List<K>(1);
            else
            {
                if (this[key] == null)
                    this[key] = new List<K>(1);
            }
        }

        public void AddValue(T key, K newItem)
        {
            EnsureKey(key);
            this[key].Add(newItem);

        }

        public void AddValues(T key, IEnumerable <K> newItems)
        {
            EnsureKey(key);
            this[key].AddRange(newItems);            
        }

        public bool RemoveValue(T key, K value)
        {
            if (!ContainsKey(key))
                return false;

            // Removes only the first equal value, and returns true whenever the key existed, even
            // if no value was removed.
            this[key].Remove(value);
            if (this[key].Count == 0)
                this.Remove(key);

            return true;
        }

        public bool RemoveAllValue(T key, Predicate<K> match)
        {
            if (!ContainsKey(key))
                return false;

            this[key].RemoveAll(match);
            if (this[key].Count == 0)
                this.Remove(key);

            return true;
        }

    }
}
