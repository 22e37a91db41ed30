/*
 * Formats byte arrays as lowercase hex and any collection as a bracketed, comma-separated list for
 * log lines. A null input prints as the word null.
 */
using System.Collections;
using System.Text;

namespace Common.Nexus
{
    /// <summary>Renders bytes and collections for log lines.</summary>
    public static class Output
    {
        public static string Bytes(byte[] data)
        {
            return data == null ? "null" : Bytes(data, 0, data.Length);
        }

        public static string Bytes(byte[] data, int offset, int count)
        {
            if (data == null) return "null";
            var sb = new StringBuilder(count * 2);
            // Each byte becomes two hex digits, so bytes 0x0A and 0xFF print as 0aff, and the
            // builder is sized for that.
            for (int i = offset; i != offset + count; ++i)
                sb.Append(data[i].ToString("x2"));
            return sb.ToString();
        }

        public static string Enumerable(this IEnumerable items)
        {
            if (items == null) return "null";
            var sb = new StringBuilder("[");
            var first = true;
            // Items go through StringBuilder.Append(object), so a null item adds nothing, and an
            // empty collection gives [].
            foreach (var item in items)
            {
                if (!first) sb.Append(", ");
                sb.Append(item);
                first = false;
            }
            return sb.Append(']').ToString();
        }
    }
}
