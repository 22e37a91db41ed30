using System;

namespace Common.Nexus
{
    public static class EnumExtensions
    {
        /// <summary>The next value of the enum in value order; the first one after the last.</summary>
        public static T NextLoop<T>(this T value) where T : struct, Enum
        {
            var values = (T[])Enum.GetValues(typeof(T));
            var i = Array.IndexOf(values, value);
            return values[(i + 1) % values.Length];
        }
    }
}
