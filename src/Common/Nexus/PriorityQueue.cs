/*
 * Keeps the heap in a List, where the children of index i sit at 2i+1 and 2i+2. Keys are ordered
 * with the default comparer. Add sifts a new pair up and Pop sifts the moved last pair down, so
 * index 0 holds a smallest key after each call.
 */
using System.Collections.Generic;

namespace Common.Nexus
{
    /// <summary>A binary min-heap of key/value pairs: Top is the pair with the smallest key.</summary>
    public class PriorityQueue<TKey, TValue>
    {
        private readonly List<KeyValuePair<TKey, TValue>> _heap = new List<KeyValuePair<TKey, TValue>>();
        private readonly IComparer<TKey> _comparer = Comparer<TKey>.Default;

        public int Count { get { return _heap.Count; } }

        /// <summary>
        /// Top and Pop need a non-empty queue, because on an empty one _heap[0] throws.
        /// </summary>
        public KeyValuePair<TKey, TValue> Top { get { return _heap[0]; } }

        public void Add(TKey key, TValue value)
        {
            _heap.Add(new KeyValuePair<TKey, TValue>(key, value));
            // Sift up: the new pair swaps with its parent at (i-1)/2 while its key is strictly
            // smaller, so an equal key stops the climb. Adding key 1 to heap [2,5] puts it at
            // index 2, then swaps it with index 0, giving [1,5,2].
            for (int i = _heap.Count - 1; i > 0;)
            {
                int parent = (i - 1) / 2;
                if (!Less(i, parent)) break;
                Swap(i, parent);
                i = parent;
            }
        }

        public KeyValuePair<TKey, TValue> Pop()
        {
            var top = _heap[0];
            int last = _heap.Count - 1;
            // The last pair fills the root before sifting down. With a single pair, it overwrites
            // itself and is then removed, leaving an empty heap.
            _heap[0] = _heap[last];
            _heap.RemoveAt(last);
            for (int i = 0; ;)
            {
                // Sift down moves the pair toward its smaller child until neither child has a
                // smaller key.
                int smallest = i, left = 2 * i + 1, right = left + 1;
                if (left < _heap.Count && Less(left, smallest)) smallest = left;
                if (right < _heap.Count && Less(right, smallest)) smallest = right;
                if (smallest == i) break;
                Swap(i, smallest);
                i = smallest;
            }
            return top;
        }

        private bool Less(int a, int b)
        {
            return _comparer.Compare(_heap[a].Key, _heap[b].Key) < 0;
        }

        private void Swap(int a, int b)
        {
            var t = _heap[a];
            _heap[a] = _heap[b];
            _heap[b] = t;
        }
    }
}
