/*
 * Fixed-point arithmetic with eight fraction bits, plus serialization of the raw value as a 7-bit
 * varint. Mixed int operands are shifted into raw units first, except int multiply and divide,
 * which scale the raw value directly. Products and quotients of two FInts widen to long, then
 * truncate back to int.
 */
namespace Common.Geometry
{
    using Nexus;

    public static class FIntIo
    {
        public static void WriteFInt(this ByteWriter writer, FInt value)
        {
            // Round-trips exactly with ReadFInt, since the raw integer is written unscaled.
            writer.Write7BitEncodedInt(value.RawValue);
        }

        public static FInt ReadFInt(this ByteReader reader)
        {
            return FInt.FromRaw(reader.Read7BitEncodedInt());
        }
    }
}

namespace Common.Geometry
{
    using System;
    using Nexus;

    /// <summary>
    /// Fixed-point number: RawValue holds the value times 256 (8 fraction bits),
    /// so FInt.FromRaw(256) is one and Sqrt256 takes a sum of raw squares.
    /// </summary>
    public struct FInt : IComparable<FInt>, IEquatable<FInt>
    {
        public const int Shift = 8;
        public const int OneRaw = 1 << Shift;

        public int RawValue;

        public FInt(int value)
        {
            RawValue = value << Shift;
        }

        public static FInt FromRaw(int raw)
        {
            FInt result;
            result.RawValue = raw;
            return result;
        }

        /// <summary>
        /// The arithmetic shift floors toward negative infinity: raw -128 (-0.5) gives -1, not 0.
        /// </summary>
        public int IntValue { get { return RawValue >> Shift; } }
        public FInt Inverse { get { return FromRaw(-RawValue); } }

        public float ToFloat() { return RawValue / (float)OneRaw; }
        public double ToDouble() { return RawValue / (double)OneRaw; }

        /// <summary>
        /// Adds one half and clears the fraction bits, so halves round up: 2.5 (raw 640) becomes
        /// 768 = 3, and -2.5 (raw -640) becomes -512 = -2.
        /// </summary>
        public FInt Round() { return FromRaw((RawValue + OneRaw / 2) & ~(OneRaw - 1)); }

        /// <summary>
        /// Multiplies in long before dividing to keep precision; the division truncates toward
        /// zero, and the result is cast back to int.
        /// </summary>
        public FInt MulDiv(int m, int d) { return FromRaw((int)((long)RawValue * m / d)); }
        public FInt MulDiv(FInt m, FInt d) { return FromRaw((int)((long)RawValue * m.RawValue / d.RawValue)); }
        /// <summary>
        /// The divisor is shifted into raw units so m/d stays a ratio: 2.MulDiv(1.5, 3) gives
        /// 512*384/768 = 256, which is 1.
        /// </summary>
        public FInt MulDiv(FInt m, int d) { return FromRaw((int)((long)RawValue * m.RawValue / ((long)d << Shift))); }

        /// <summary>This value moved by a random amount within [-r, r].</summary>
        public FInt Rand(FInt r, IRandom rand)
        {
            return FromRaw(RawValue + rand.Next(-r.RawValue, r.RawValue + 1));
        }

        /// <summary>The point of [center - half, center + half] closest to p.</summary>
        public static FInt GetClosest(FInt p, FInt center, FInt half)
        {
            // For example, p = 5, center = 2, half = 1 gives 3; a p inside [1, 3] is returned
            // unchanged.
            if (p < center - half) return center - half;
            if (p > center + half) return center + half;
            return p;
        }

        public static FInt Max(FInt a, FInt b) { return a.RawValue >= b.RawValue ? a : b; }

        /// <summary>Square root of a value given in raw*raw units (e.g. a sum of squared raw values).</summary>
        public static FInt Sqrt256(int square256)
        {
            // Zero and negative inputs give 0 instead of reaching Math.Sqrt.
            if (square256 <= 0) return FromRaw(0);
            // The loops settle r on the exact floor square root whatever the double rounding. A
            // raw square has 16 fraction bits, so its root has 8: 589824 gives 768, which is 3.
            int r = (int)Math.Sqrt(square256);
            while ((long)r * r > square256) --r;
            while ((long)(r + 1) * (r + 1) <= square256) ++r;
            return FromRaw(r);
        }

        public static explicit operator FInt(int value) { return new FInt(value); }
        /// <summary>
        /// Rounds to the nearest raw step: 0.1f becomes raw 26, about 0.1016.
        /// </summary>
        public static explicit operator FInt(float value) { return FromRaw((int)Math.Round(value * OneRaw)); }

        public static FInt operator +(FInt a, FInt b) { return FromRaw(a.RawValue + b.RawValue); }
        public static FInt operator -(FInt a, FInt b) { return FromRaw(a.RawValue - b.RawValue); }
        /// <summary>
        /// The product has 16 fraction bits, and the shift by 8 restores the scale: 1.5*2 is
        /// 384*512 = 196608, and 196608 &gt;&gt; 8 = 768 = 3.
        /// </summary>
        public static FInt operator *(FInt a, FInt b) { return FromRaw((int)(((long)a.RawValue * b.RawValue) >> Shift)); }
        /// <summary>
        /// The dividend is shifted in long so the quotient keeps 8 fraction bits; a zero b throws
        /// DivideByZeroException.
        /// </summary>
        public static FInt operator /(FInt a, FInt b) { return FromRaw((int)(((long)a.RawValue << Shift) / b.RawValue)); }

        public static FInt operator +(FInt a, int b) { return FromRaw(a.RawValue + (b << Shift)); }
        public static FInt operator -(FInt a, int b) { return FromRaw(a.RawValue - (b << Shift)); }
        /// <summary>
        /// An int factor scales the raw value directly with no shift, and unlike the FInt overload
        /// this product is computed in int.
        /// </summary>
        public static FInt operator *(FInt a, int b) { return FromRaw(a.RawValue * b); }
        public static FInt operator /(FInt a, int b) { return FromRaw(a.RawValue / b); }
        public static FInt operator +(int a, FInt b) { return b + a; }

        public static bool operator ==(FInt a, FInt b) { return a.RawValue == b.RawValue; }
        public static bool operator !=(FInt a, FInt b) { return a.RawValue != b.RawValue; }
        public static bool operator <(FInt a, FInt b) { return a.RawValue < b.RawValue; }
        public static bool operator >(FInt a, FInt b) { return a.RawValue > b.RawValue; }
        public static bool operator <=(FInt a, FInt b) { return a.RawValue <= b.RawValue; }
        public static bool operator >=(FInt a, FInt b) { return a.RawValue >= b.RawValue; }

        /// <summary>
        /// Comparisons with int shift b into raw units, which is exact only for |b| below 2^23.
        /// </summary>
        public static bool operator ==(FInt a, int b) { return a.RawValue == b << Shift; }
        public static bool operator !=(FInt a, int b) { return a.RawValue != b << Shift; }
        public static bool operator <(FInt a, int b) { return a.RawValue < b << Shift; }
        public static bool operator >(FInt a, int b) { return a.RawValue > b << Shift; }
        public static bool operator <=(FInt a, int b) { return a.RawValue <= b << Shift; }
        public static bool operator >=(FInt a, int b) { return a.RawValue >= b << Shift; }

        public int CompareTo(FInt other) { return RawValue.CompareTo(other.RawValue); }
        public bool Equals(FInt other) { return RawValue == other.RawValue; }
        public override bool Equals(object obj) { return obj is FInt && Equals((FInt)obj); }
        public override int GetHashCode() { return RawValue; }
        /// <summary>
        /// The invariant culture keeps the decimal point the same in every locale: raw 640 prints
        /// "2.5".
        /// </summary>
        public override string ToString() { return ToDouble().ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }
}
