/*
 * A fixed-capacity first-in, first-out queue over an array: Push stores at _head, Pop takes from
 * _tail, and both indices wrap through Next. _size tells full from empty, since _head equals _tail
 * in both states.
 */
using System.Collections;
using System.Collections.Generic;

namespace Common.Nexus
{
    public class CircularBuffer<TValue>:IEnumerable,IEnumerable<TValue>
    {
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        readonly TValue[] _values;

        int _head;
        int _tail;
        int _size;

        public CircularBuffer(int capacity)
        {
            _values=new TValue[capacity];
        }

        public bool Push(TValue value)
        {
            // When full, the value is refused and nothing is overwritten; a capacity of 0 never
            // accepts anything.
            if(_size==_values.Length)
            {
                return false;
            }

            _size++;
            _values[_head]=value;
            _head=Next(_head);

            return true;
        }

        public bool Empty()
        {
            return _size==0;
        }

        public int Size()
        {
            return _size;
        }

        public TValue Peek()
        {
            // Neither Peek nor Pop checks _size, so callers test Empty first.
            return _values[_tail];
        }

        public TValue Pop()
        {
            var ret=_values[_tail];
            // Clearing the slot stops the buffer from holding on to a popped reference.
            _values[_tail]=default(TValue);
            _tail=Next(_tail);
            _size--;
            return ret;
        }

        int Next(int i)
        {
            var n=i+1;
            if(n>=_values.Length)
                n=0;

            return n;
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            // Yields from the oldest element to the newest without removing any.
            var i=_tail;
            for(int left=_size;left-->0;)
            {
                yield return _values[i];
                i=Next(i);
            }
        }
    }
}
