/*
 * Describes an immutable window of a byte array by offset and count without copying, and adds
 * helpers that narrow a view or move one through a writer or reader as length-prefixed bytes.
 */
namespace Common.Nexus
{
    using System;

    public struct ByteView : IByteView
    {
        private readonly byte[] _data;
        private readonly int _offset;
        private readonly int _count;

        public ByteView(byte[] data)
        {
            _data   = data;
            _offset = 0;
            _count  = data.Length;
        }

        public ByteView(byte[] data, int offset, int count)
        {
            _data   = data;
            _offset = offset;
            _count  = count;
        }

        public ByteView(IByteView source)
        {
            _data   = source.Data;
            _offset = source.Offset;
            _count  = source.Count;
        }

        public byte[] Data { get { return _data; } }
        public int Offset { get { return _offset; } }
        public int Count { get { return _count; } }

        public override String ToString()
        {
            return String.Format("{{{0}, {1}}}", _count, Output.Bytes(_data, _offset, _count));
        }
    }

    public static class ByteViewUtils
    {
        public static ByteView SubView(this IByteView view, int skip)
        {
            // Drops the first skip bytes; the result shares the same array.
            return new ByteView(view.Data, view.Offset + skip, view.Count - skip);
        }

        public static void WriteByteView(this ByteWriter writer, ByteView view)
        {
            writer.WriteBytesWithLen(view.Data, view.Offset, view.Count);
        }

        /// <summary>
        /// ReadBytesWithLen copies into a new array, so the returned view does not share the
        /// reader's buffer.
        /// </summary>
        public static ByteView ReadByteView(this ByteReader reader)
        {
            var data = reader.ReadBytesWithLen();
            return new ByteView(data);
        }

    }
}
