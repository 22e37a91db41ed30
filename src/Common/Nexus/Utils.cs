using System;
using System.Collections.Generic;

namespace Common.Nexus
{
    /// <summary>Small helpers for arrays, lists and dictionaries.</summary>
    public static partial class Utils
    {
        public static void Fill<T>(this T[] array, T value)
        {
            ArrayUtils.Fill(array, value);
        }

        public static void Fill(this byte[] array, byte value)
        {
            ArrayUtils.Fill(array, value);
        }

        public static T Back<T>(this IList<T> list)
        {
            return list[list.Count - 1];
        }

        /// <summary>array[index], or default when the index is out of the array.</summary>
        public static T GetOrDefault<T>(this T[] array, int index)
        {
            return index >= 0 && index < array.Length ? array[index] : default(T);
        }

        /// <summary>array[index], or null when the index is out of the array.</summary>
        public static T? GetOrNullS<T>(this T[] array, int index) where T : struct
        {
            return index >= 0 && index < array.Length ? array[index] : (T?)null;
        }

        /// <summary>array[index]; past the end, the last item (and the first below 0).</summary>
        public static T GetOrLast<T>(this T[] array, int index)
        {
            return array[Math.Max(0, Math.Min(index, array.Length - 1))];
        }

        /// <summary>Sets list[index], first growing the list with default items up to the index.</summary>
        public static void GrowAndSet<T>(this List<T> list, int index, T value)
        {
            list.EnsureIndex(index);
            list[index] = value;
        }

        /// <summary>Grows the list with default items until it has the index.</summary>
        public static void EnsureIndex<T>(this List<T> list, int index)
        {
            while (list.Count <= index)
                list.Add(default(T));
        }

        public static void AddIfNonNull<T>(this List<T> list, T? item) where T : struct
        {
            if (item.HasValue) list.Add(item.Value);
        }

        /// <summary>Drops the items equal to the one before them (all duplicates, when the list is sorted).</summary>
        public static void RemoveDuplicate<T>(this List<T> list)
        {
            var comparer = EqualityComparer<T>.Default;
            for (int i = list.Count - 1; i > 0; --i)
                if (comparer.Equals(list[i], list[i - 1]))
                    list.RemoveAt(i);
        }

        /// <summary>Adds the item, making the list first when there is none.</summary>
        public static void CreateAndAdd<T>(ref List<T> list, T item)
        {
            if (list == null) list = new List<T>();
            list.Add(item);
        }

        /// <summary>How many items equal the given one.</summary>
        public static int Count<T>(this IEnumerable<T> items, T item)
        {
            var comparer = EqualityComparer<T>.Default;
            int count = 0;
            foreach (var i in items)
                if (comparer.Equals(i, item)) ++count;
            return count;
        }

        /// <summary>Adds delta to the key's value (missing keys count as 0) and returns the new value.</summary>
        public static int Increase<TKey>(this IDictionary<TKey, int> dictionary, TKey key, int delta)
        {
            int value;
            dictionary.TryGetValue(key, out value);
            return dictionary[key] = value + delta;
        }

        public static float Increase<TKey>(this IDictionary<TKey, float> dictionary, TKey key, float delta)
        {
            float value;
            dictionary.TryGetValue(key, out value);
            return dictionary[key] = value + delta;
        }

        /// <summary>Puts the items in a random order.</summary>
        public static void Shuffle<T>(IList<T> items)
        {
            for (int i = items.Count - 1; i > 0; --i)
            {
                var j = Random.Next(i + 1);
                var t = items[i];
                items[i] = items[j];
                items[j] = t;
            }
        }
    }
}
