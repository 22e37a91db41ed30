using System;
using System.Globalization;

namespace Common.Nexus
{
    /// <summary>
    /// Values to and from the plain objects of MiniJSON (see Json): ints and dates become
    /// numbers (a date as DateTime.ToBinary, as the binary writers store it), strings stay strings.
    /// </summary>
    public static class JsonUtils
    {
        public static object Render7BitEncodedInt(int value) { return (long)value; }
        public static object RenderString(string value) { return value; }
        public static object RenderDateTime(DateTime value) { return value.ToBinary(); }

        public static int Parse7BitEncodedInt(this object obj) { return Convert.ToInt32(obj, CultureInfo.InvariantCulture); }
        public static string ParseString(this object obj) { return (string)obj; }
        public static DateTime ParseDateTime(this object obj) { return DateTime.FromBinary(Convert.ToInt64(obj, CultureInfo.InvariantCulture)); }
    }
}
