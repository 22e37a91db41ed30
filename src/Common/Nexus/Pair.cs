/*
 * Adds two helpers to Utils: a plain struct that holds two values in public, mutable fields, and
 * Swap, which exchanges two variables through ref parameters by way of a temporary.
 */
namespace Common.Nexus
{
    public static partial class Utils
    {
        /// <summary>Two values kept together.</summary>
        public struct Pair<TFirst, TSecond>
        {
            public TFirst first;
            public TSecond second;

            public Pair(TFirst first, TSecond second)
            {
                this.first = first;
                this.second = second;
            }
        }

        /// <summary>Exchanges the two values.</summary>
        public static void Swap<T>(ref T a, ref T b)
        {
            var t = a;
            a = b;
            b = t;
        }
    }
}
