using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CollectionExtensions
{
    /// <summary>Helpers over lists, collections and enumerables.</summary>
    public static class CollectionExtensions
    {
        /// <summary>Index of the element whose ascending key is nearest value; the lower on a tie, -1 when empty.</summary>
        public static int IndexOfNearestElement<T>(this IList<T> list, double value, Func<T, double> key)
        {
            return IndexOfNearest(list, value, key, (a, b) => a - b);
        }

        /// <summary>Index of the element whose ascending key is nearest value; the lower on a tie, -1 when empty.</summary>
        public static int IndexOfNearestElement<T>(this IList<T> list, decimal value, Func<T, decimal> key)
        {
            return IndexOfNearest(list, value, key, (a, b) => a - b);
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        public static void RemoveWhere<T>(this ICollection<T> collection, Func<T, bool> predicate)
        {
            foreach (var item in collection.Where(predicate).ToList())
                collection.Remove(item);
        }

        public static object ElementAt(this IEnumerable source, int index)
        {
            foreach (var item in source)
            {
                if (index-- == 0)
                    return item;
            }
            throw new ArgumentOutOfRangeException("index");
        }

        private static int IndexOfNearest<T, TKey>(IList<T> list, TKey value, Func<T, TKey> key, Func<TKey, TKey, TKey> subtract)
            where TKey : IComparable<TKey>
        {
            if (list.Count == 0)
                return -1;

            // Binary search for the last key <= value (or the first element), then the one after it.
            int lo = 0, hi = list.Count - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (key(list[mid]).CompareTo(value) <= 0)
                    lo = mid;
                else
                    hi = mid;
            }

            return subtract(value, key(list[lo])).CompareTo(subtract(key(list[hi]), value)) <= 0 ? lo : hi;
        }
    }
}
