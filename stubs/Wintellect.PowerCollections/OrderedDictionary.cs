// Stand-in for Wintellect.PowerCollections.OrderedDictionary: a dictionary that keeps its keys sorted.
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    /// <summary>
    /// Keys are kept in ascending order, so enumeration, Keys and Values follow key order rather
    /// than insertion order.
    /// </summary>
    public class OrderedDictionary<TKey, TValue> : SortedDictionary<TKey, TValue>
    {
        public OrderedDictionary()
        {
        }
    }
}
