/*
 * Small numeric helpers: clamping for int, float and double, TimeSpan scaling and ratios done on
 * ticks, min and max for DateTime and TimeSpan, a near-zero test and squaring.
 */
using System;

namespace Common.Nexus {

  public static class MathUtils {

    /// <summary>
    /// An absolute tolerance: IsZero treats values within 1e-5 of zero as zero.
    /// </summary>
    public const float Eps = 1e-5f;

    public static int Clamp(this int value, int min, int max) {
      // A value equal to min returns min; with min above max, any value above min gives max.
      return value > min ? (value < max ? value : max) : min;
    }

    public static float Clamp(this float value, float min, float max) {
      return value > min ? (value < max ? value : max) : min;
    }

    public static float Clamp01(this float value) {
      return value > 1.0f ? 1.0f : value < 0f ? 0f : value;
    }

    public static double Clamp01(this double value) {
      return value > 1.0d ? 1.0d : value < 0d ? 0d : value;
    }

    public static TimeSpan Mul(this TimeSpan input, float factor) {
      // Ticks are multiplied in float, so large spans lose precision, then truncated toward zero;
      // 10 ticks times 0.25f gives 2.
      return TimeSpan.FromTicks((long)(input.Ticks * factor));
    }

    public static TimeSpan Mul(this TimeSpan input, int factor) {
      return TimeSpan.FromTicks((long)input.Ticks * factor);
    }

    public static TimeSpan Div(this TimeSpan input, int factor) {
      // Integer division truncates toward zero, and a zero factor throws DivideByZeroException.
      return TimeSpan.FromTicks((long)input.Ticks / factor);
    }

    public static double Div(this TimeSpan lhs, TimeSpan rhs) {
      // A zero rhs gives infinity or NaN instead of throwing.
      return (double)lhs.Ticks / (double)rhs.Ticks;
    }

    public static DateTime Max(DateTime left, DateTime right) {
      // On a tie the left value is returned.
      return left >= right ? left : right;
    }

    public static DateTime Min(DateTime left, DateTime right) {
      return left <= right ? left : right;
    }

    public static TimeSpan Max(TimeSpan left, TimeSpan right) {
      return left >= right ? left : right;
    }

    public static TimeSpan Min(TimeSpan left, TimeSpan right) {
      return left <= right ? left : right;
    }

    public static bool IsZero(this float value) {
      // The comparison is strict, so a value of exactly Eps is not zero.
      return Math.Abs(value) < Eps;
    }

    public static float Sqr(this float a) {
      return a * a;
    }

    public static double Sqr(this double a) {
      return a * a;
    }
  }
}
