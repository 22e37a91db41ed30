/*
 * Two array helpers that do no argument checks. An index past either array's end throws.
 */
namespace Common.Nexus
{
    public static class ArrayUtils
    {
        public static void Fill<T>(T[] array, T value)
        {
            for (int i = 0; i != array.Length; ++i)
                array[i] = value;
        }

        /// <summary>Whether the two byte ranges hold the same bytes.</summary>
        public static bool Equals(byte[] a, int aOffset, int aCount, byte[] b, int bOffset, int bCount)
        {
            // Ranges of different lengths are unequal at once, and two empty ranges are equal.
            if (aCount != bCount) return false;
            for (int i = 0; i != aCount; ++i)
                if (a[aOffset + i] != b[bOffset + i]) return false;
            return true;
        }
    }
}
