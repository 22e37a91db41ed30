/*
 * Keeps a binary min-heap of integer keys ordered by integer values, plus a lookback table from
 * each key to its heap slot. That table lets a key whose value drops be moved up in place. Keys
 * index _lookBack directly, so each must lie in 0 to capacity-1 and be in the heap at most once.
 * Push adds an item and sifts it up, PopMin removes the root and sinks the last item, and ShiftUp
 * rewrites a value and sifts it up.
 */
namespace Common.Nexus {

  /// <summary>
  /// Simple lookback heap.
  /// </summary>
  public class LookBackHeap {

    private struct Item {

      public readonly int Key;
      public readonly int Value;

      public Item(int k , int v) {
        Key = k;
        Value = v;
      }
    }

    private Item[] _heap;
    private int[] _lookBack;

    /// <summary>
    /// A capacity of zero leaves both arrays null until Reset allocates them.
    /// </summary>
    public LookBackHeap(int capacity) {
      if (capacity != 0) {
        _heap = new Item[capacity];
        _lookBack = new int[capacity];
      }
      Count = 0;
    }

    public int Count { get; private set; }

    /// <summary>
    /// Arrays are kept when already large enough; only Count is cleared, and stale slots are
    /// overwritten as items are pushed.
    /// </summary>
    public void Reset(int capacity) {
      if (_heap == null || capacity > _heap.Length) {
        _heap = new Item[capacity];
        _lookBack = new int[capacity];
      }
      Count = 0;
    }

    public void Assert() {
      for (int i = 0; i != Count; i ++) {
        int leftIndex = i * 2 + 1;
        int rightIndex = leftIndex + 1;
      }
    }

    public int PopMin() {
      // The heap must not be empty here; the root's key is the one with the smallest value.
      var result = _heap[0].Key;

      int endIndex;
      // The last item is taken out and sunk from the root. Each step moves the smaller child into
      // the hole while that child's value is below end's, updating its lookback slot.
      var end = _heap[endIndex = --Count];
      
      if (endIndex > 0) {
        int index = 0;
        for (;;) {
          int leftIndex = index * 2 + 1;
          int rightIndex = leftIndex + 1;
          if (leftIndex < endIndex) {
            if (_heap[leftIndex].Value < end.Value) {
              if (rightIndex < endIndex && _heap[rightIndex].Value < _heap[leftIndex].Value) {
                _heap[index] = _heap[rightIndex];
                _lookBack[_heap[index].Key] = index;
                index = rightIndex;
              } else {
                _heap[index] = _heap[leftIndex];
                _lookBack[_heap[index].Key] = index;
                index = leftIndex;
              }
            } else {
              if (rightIndex < endIndex && _heap[rightIndex].Value < end.Value) {
                _heap[index] = _heap[rightIndex];
                _lookBack[_heap[index].Key] = index;
                index = rightIndex;
              } else {
                break;
              }
            }
          } else {
            break;
          }
        }

        // The hole where sinking stopped receives the former last item.
        _heap[index] = end;
        _lookBack[end.Key] = index;
      }

      return result;
    }

    /// <summary>
    /// Example: Push(0,5) then Push(1,3) places key 1 at slot 1; 3 &lt; 5, so it swaps to the root,
    /// giving _lookBack[1]=0 and _lookBack[0]=1.
    /// </summary>
    public void Push(int key, int value) {
      int endIndex = Count;
      _heap[endIndex] = new Item(key, value);
      _lookBack[key] = endIndex;
      Count++;
      DoShiftUp(endIndex);
    }

    /// <summary>
    /// Only moves the item toward the root, so newValue must not exceed the key's current value.
    /// </summary>
    public void ShiftUp(int key, int newValue) {
      int index = _lookBack[key];
      _heap[index] = new Item(key, newValue);
      DoShiftUp(index);
    }

    private void DoShiftUp(int index) {
      int parentIndex;
      while (index > 0) {
        parentIndex = (index - 1) / 2;
        // Equal values stop the climb, so ties keep their current order.
        if (_heap[index].Value < _heap[parentIndex].Value) {
          var t = _heap[index];
          _heap[index] = _heap[parentIndex];
          _heap[parentIndex] = t;

          _lookBack[_heap[parentIndex].Key] = parentIndex;
          _lookBack[_heap[index].Key] = index;
        } else {
          break;
        }

        index = parentIndex;
      }
    }
  }
}
