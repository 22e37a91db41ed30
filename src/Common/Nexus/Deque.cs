/*
 * Keeps items in an array of 8 slots that doubles, so its length is always a power of two. The
 * item at index i sits in slot (_head + i) mod length, which lets a front removal move only the
 * head.
 */
using System;

namespace Common.Nexus
{
    /// <summary>A double-ended queue on a ring buffer; index 0 is the front.</summary>
    public class Deque<T>
    {
        private T[] _items = new T[8];
        private int _head;
        private int _count;

        public int Count { get { return _count; } }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= _count) throw new ArgumentOutOfRangeException("index");
                return _items[(_head + index) % _items.Length];
            }
            set
            {
                if (index < 0 || index >= _count) throw new ArgumentOutOfRangeException("index");
                _items[(_head + index) % _items.Length] = value;
            }
        }

        public void AddToBack(T item)
        {
            if (_count == _items.Length) Grow();
            // For example, with 8 slots, _head 6 and 3 items, the new item goes to slot (6+3)%8 =
            // 1.
            _items[(_head + _count) % _items.Length] = item;
            ++_count;
        }

        public T RemoveFromFront()
        {
            if (_count == 0) throw new InvalidOperationException("Deque is empty");
            var item = _items[_head];
            // The vacated slot is reset so the deque holds no reference to the removed item.
            _items[_head] = default(T);
            _head = (_head + 1) % _items.Length;
            --_count;
            return item;
        }

        public void Clear()
        {
            // Every slot is cleared to drop references, but the capacity stays as it has grown.
            Array.Clear(_items, 0, _items.Length);
            _head = 0;
            _count = 0;
        }

        private void Grow()
        {
            var items = new T[_items.Length * 2];
            // The copy unrolls the wrap so that the front lands in slot 0, which is why _head is
            // reset.
            for (int i = 0; i != _count; ++i)
                items[i] = _items[(_head + i) % _items.Length];
            _items = items;
            _head = 0;
        }
    }
}
