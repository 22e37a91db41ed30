using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Nexus
{
    public static class EnumUtils
    {
        public static IEnumerable<T> Values<T>() where T : struct
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>The number of the enum's values.</summary>
        public static int Length<T>() where T : struct
        {
            return Enum.GetValues(typeof(T)).Length;
        }

        /// <summary>The size of an array indexed by the enum's values: the largest value plus one.</summary>
        public static int MapSize<T>() where T : struct
        {
            var size = 0;
            foreach (var value in Enum.GetValues(typeof(T)))
                size = Math.Max(size, Convert.ToInt32(value) + 1);
            return size;
        }
    }
}
