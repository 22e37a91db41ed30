/*
 * Reinterprets the bits of a float as an int and back through overlapping fields, and offers an
 * atomic bitwise OR on a shared int built from a compare-and-swap retry loop.
 */
using System.Runtime.InteropServices;
using System.Threading;

namespace Common.Nexus {

  /// <summary>
  /// Both fields start at byte 0, so writing one and reading the other reinterprets the same four
  /// bytes.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  internal struct IntFloatConverter {

    [FieldOffset(0)]
    public float FloatValue;
    
    [FieldOffset(0)]
    public int IntValue;

    public static float ToSingle(int value) {
      var converter = new IntFloatConverter();
      converter.IntValue = value;
      return converter.FloatValue;
    }

    public static int ToInt(float value) {
      var converter = new IntFloatConverter();
      converter.FloatValue = value;
      return converter.IntValue;
    }
  }

  public static class InterlockedUtils {

    public static int Or(ref int lhs, int rhs) {
      // Exchanging 0 for 0 reads lhs atomically and leaves it unchanged.
      int value = Interlocked.CompareExchange(ref lhs, 0, 0);
      for (;;) {
        int orValue = value | rhs;
        int lastValue = Interlocked.CompareExchange(ref lhs, orValue, value);
        // A mismatch means another thread wrote lhs, so retry with the value it left; the result
        // is the new value, not the old one.
        if (lastValue == value) {
          return orValue;
        }
        value = lastValue;
      }
    }
  }
}
