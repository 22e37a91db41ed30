/*
 * Reads little-endian integers, 7-bit length-prefixed values, UTF-8 strings and collections from a
 * byte array window bounded by a read position and an end index. Reads check the bytes left before
 * touching the array and throw EndOfStreamException if too few remain. Several length-prefixed
 * reads return the position to the prefix on failure, so nothing is consumed. The reader can also
 * act as a receive buffer: PrepareRead exposes free space after End, Extend makes newly filled
 * bytes readable, and Consume shifts unread bytes to the front. ByteReaderUtils adds extension
 * methods that build values, arrays, lists and dictionaries from these primitives.
 */
namespace Common.Nexus
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Mutable cursor over a shared byte array; readable bytes are those from _position up to, but
    /// not including, _end.
    /// </summary>
    public class ByteReader : IByteView
    {
        private byte[] _data;
        private int _position;
        private int _end;

        public ByteReader()
        {
            this.Rebind(null, 0, 0);
        }

        /// <summary>
        /// Allocates a buffer of the given size but with an empty readable range, so data must be
        /// added through Extend before anything can be read.
        /// </summary>
        public ByteReader(int size)
            : this(new byte[size], 0, 0)
        { }

        public ByteReader(byte[] data)
        {
            this.Rebind(data);
        }

        public ByteReader(byte[] data, int start, int count)
        {
            this.Rebind(data, start, count);
        }

        public ByteReader(IByteView view)
        {
            this.Rebind(view);
        }

        public byte[] Data { get { return _data; } }
        public int Position { get { return _position; } }
        public int End { get { return _end; } }

        /// <summary>
        /// Count and Offset satisfy IByteView, so the view they describe is the unread part only
        /// and shrinks as reads advance.
        /// </summary>
        public int Count { get { return this.Left; } }
        public int Left { get { return _end - _position; } }
        public int Offset { get { return _position; } }
        /// <summary>
        /// Full array length, which can be larger than End when spare room has been allocated.
        /// </summary>
        public int Capacity { get { return _data != null ? _data.Length : 0; } }

        public ByteReader Rebind(byte[] data) { return this.Rebind(data, 0, data.Length); }
        /// <summary>
        /// Replaces the buffer and window without copying; the reader then shares the caller's
        /// array, and count 0 gives an empty window.
        /// </summary>
        public ByteReader Rebind(byte[] data, int start, int count)
        {
            _data = data;
            _position = start;
            _end = start + count;
            return this;
        }

        public ByteReader Rebind(IByteView view)
        {
            return this.Rebind(view.Data, view.Offset, view.Count);
        }

        /// <summary>
        /// Moves the cursor without bounds checking; used to return to a saved Position after a
        /// failed read.
        /// </summary>
        public void Rewind(int position)
        {
            _position = position;
        }

        public void Skip(int steps)
        {
            CheckLeft(steps);
            _position += steps;
        }

        public sbyte ReadInt8()
        {
            CheckLeft(1);
            return (sbyte)_data[_position++];
        }

        /// <summary>
        /// Widens each byte to an int in output, filling output[offset] through output[offset +
        /// count - 1].
        /// </summary>
        public void ReadUInt8S(int[] output, int offset, int count)
        {
            CheckLeft(count);
            count += offset;
            for (; offset < count; ++offset)
                output[offset] = _data[_position++];
        }

        public byte ReadUInt8()
        {
            CheckLeft(1);
            return _data[_position++];
        }

        /// <summary>
        /// Little-endian: bytes 0xFE, 0xFF give 0xFFFE, and the cast to short turns that into -2.
        /// </summary>
        public short ReadInt16()
        {
            CheckLeft(2);
            int r = _data[_position++];
            r |= (_data[_position++] << 8);
            return (short)r;
        }

        public ushort ReadUInt16()
        {
            CheckLeft(2);
            int r = _data[_position++];
            r |= (_data[_position++] << 8);
            return (ushort)r;
        }

        /// <summary>
        /// Static form with no bounds check and no cursor; reads four little-endian bytes starting
        /// at position.
        /// </summary>
        public static Int32 ReadInt32(byte[] data, int position)
        {
            int result = data[position];
            result |= (data[position += 1] << 8);
            result |= (data[position += 1] << 16);
            result |= (data[position += 1] << 24);
            return result;
        }

        public Int32 ReadInt32()
        {
            CheckLeft(4);
            int result = _data[_position++];
            result |= (_data[_position++] << 8);
            result |= (_data[_position++] << 16);
            result |= (_data[_position++] << 24);
            return result;
        }

        /// <summary>
        /// Checks room for all 4 * count bytes up front, so a short buffer throws before any
        /// element is written or the cursor moves.
        /// </summary>
        public UInt32[] ReadUInt32S(UInt32[] output, int offset, int count)
        {
            CheckLeft(4 * count);
            count += offset;
            for (; offset < count; ++offset)
            {
                output[offset] = ReadUInt32(_data, _position);
                _position += 4;
            }
            return output;
        }

        public Int32[] ReadInt32S(Int32[] output, int offset, int count)
        {
            CheckLeft(4 * count);
            count += offset;
            for (; offset < count; ++offset)
            {
                output[offset] = ReadInt32(_data, _position);
                _position += 4;
            }
            return output;
        }

        public static UInt32 ReadUInt32(byte[] data, int position)
        {
            int result = data[position];
            result |= (data[position += 1] << 8);
            result |= (data[position += 1] << 16);
            result |= (data[position += 1] << 24);
            return (uint)result;
        }


        public UInt32 ReadUInt32()
        {
            CheckLeft(4);
            int result = _data[_position++];
            result |= (_data[_position++] << 8);
            result |= (_data[_position++] << 16);
            result |= (_data[_position++] << 24);

            return (uint)result;
        }

        /// <summary>
        /// Each half is built as an int; the low half is cast to uint so its sign bit is not
        /// extended across the upper 32 bits before the OR.
        /// </summary>
        public Int64 ReadInt64()
        {
            CheckLeft(8);

            int l = _data[_position++];
            l |= (_data[_position++] << 8);
            l |= (_data[_position++] << 16);
            l |= (_data[_position++] << 24);

            int h = _data[_position++];
            h |= (_data[_position++] << 8);
            h |= (_data[_position++] << 16);
            h |= (_data[_position++] << 24);
            return (uint)l | ((Int64)h << 32);
        }

        public static Int64 ReadInt64(byte[] data, int position)
        {
            int l = data[position++];
            l |= (data[position++] << 8);
            l |= (data[position++] << 16);
            l |= (data[position++] << 24);
            int h = data[position++];
            h |= (data[position++] << 8);
            h |= (data[position++] << 16);
            h |= (data[position] << 24);
            return (uint)l | ((Int64)h << 32);
        }

        public UInt64 ReadUInt64()
        {
            CheckLeft(8);

            int l = _data[_position++];
            l |= (_data[_position++] << 8);
            l |= (_data[_position++] << 16);
            l |= (_data[_position++] << 24);
            int h = _data[_position++];
            h |= (_data[_position++] << 8);
            h |= (_data[_position++] << 16);
            h |= (_data[_position++] << 24);
            return (uint)l | ((UInt64)h << 32);
        }

        public void ReadBytes(byte[] buffer, int offset, int count)
        {
            CheckLeft(count);
            Buffer.BlockCopy(_data, _position, buffer, offset, count);
            _position += count;
        }

        /// <summary>
        /// Moves past a length-prefixed string without decoding it; if the length runs past End,
        /// the cursor goes back to the prefix before throwing.
        /// </summary>
        public void SkipString()
        {
            var start = _position;
            var len = Read7BitEncodedInt();
            if (len < 0 || len > _end - _position)
            {
                _position = start;
                throw new EndOfStreamException();
            }
            this._position += len;
        }

        /// <summary>
        /// Format is a 7-bit encoded byte length followed by that many UTF-8 bytes; a negative
        /// length yields null.
        /// </summary>
        public String ReadString()
        {
            var start = _position;
            var len = Read7BitEncodedInt();

            if (len < 0) return null;

            if (len < 0 || len > _end - _position)
            {
                _position = start;
                throw new EndOfStreamException();
            }

            var result = UTF8Encoding.UTF8.GetString(_data, _position, len);
            this._position += len;
            return result;
        }

        /// <summary>
        /// Unlike Read7BitEncodedInt, this never throws on short input: it returns -1 and leaves
        /// the cursor where it was if the data ends mid-value. It reads at most five bytes (shifts
        /// 0 to 28). Example: bytes 0xAC 0x02 give 0x2C | (0x02 &lt;&lt; 7) = 300.
        /// </summary>
        public int TryRead7BitEncodedUInt()
        {
            Int32 result = 0;
            var pos = _position;
            // Read out an Int32 7 bits at a time.  The high bit
            // of the byte when on means to continue reading more bytes.
            for (int shift = 0; shift != 35; shift += 7)
            {
                if (pos >= _end)
                    return -1;

                var b = _data[pos++];
                result |= (((int)b) & 0x7F) << (shift & 31);
                // MSB reset
                if ((b & 0x80) == 0)
                    break;
            }
            _position = pos;
            return result;
        }

        /// <summary>
        /// Each byte adds its low 7 bits at 7 * shift, and a clear high bit ends the value. The
        /// cursor is only updated after the last byte, so a throw leaves it unchanged. Five bytes
        /// 0xFF 0xFF 0xFF 0xFF 0x0F decode to -1, the value the collection readers treat as null.
        /// </summary>
        public Int32 Read7BitEncodedInt()
        {
            Int32 result = 0;
            var pos = _position;
            // Read out an Int32 7 bits at a time.  The high bit
            // of the byte when on means to continue reading more bytes.
            for (int shift = 0; ; shift++)
            {
                if (pos >= _end)
                    throw new EndOfStreamException();
                var b = _data[pos++];
                result |= (((int)b) & 0x7F) << (7 * shift);
                if ((b & 0x80) == 0)
                    break;
            }
            _position = pos;
            return result;
        }

        /// <summary>
        /// Decodes the same way as Read7BitEncodedInt but never moves the cursor, so the value can
        /// be inspected and then read again.
        /// </summary>
        public int Check7BitEncodedInt()
        {
            Int32 result = 0;
            var begin = _position;
            var pos = begin;
            // Read out an Int32 7 bits at a time.  The high bit
            // of the byte when on means to continue reading more bytes.
            for (int shift = 0; ; shift++)
            {
                if (pos >= _end)
                    throw new EndOfStreamException();
                var b = _data[pos++];
                result |= (((int)b) & 0x7F) << (7 * shift);
                if ((b & 0x80) == 0)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Same encoding widened to Int64, so values can use more than five bytes.
        /// </summary>
        public Int64 Read7BitEncodedLong()
        {
            Int64 result = 0;
            var pos = _position;
            // Read out an Int64 7 bits at a time.  The high bit
            // of the byte when on means to continue reading more bytes.
            for (int shift = 0; ; shift++)
            {
                if (pos >= _end)
                    throw new EndOfStreamException();
                var b = _data[pos++];
                result |= (((long)b) & 0x7F) << (7 * shift);
                if ((b & 0x80) == 0)
                    break;
            }
            _position = pos;
            return result;
        }

        /// <summary>
        /// Reads a 7-bit count and count values, keeping only those that fit in data. Any remaining
        /// slots are zeroed. Example: count 5 into a 3-slot array reads five values and drops the
        /// last two; count 2 into a 4-slot array sets data[2] and data[3] to 0.
        /// </summary>
        public void ReadIntsWithLenToArray(int[] data)
        {
            var count = this.Read7BitEncodedInt();
            for (int i = 0; i < count; i++)
            {
                var item = this.Read7BitEncodedInt();
                if (i < data.Length)
                    data[i] = item;
            }
            for (int i = count; i < data.Length; i++)
                data[i] = 0;
        }

        public void ReadFloatsWithLenToArray(float[] data)
        {
            var count = this.Read7BitEncodedInt();
            for (int i = 0; i < count; i++)
            {
                var item = ByteReaderUtils.ReadFloat(this);
                if (i < data.Length)
                    data[i] = item;
            }
            for (int i = count; i < data.Length; i++)
                data[i] = 0f;
        }

        /// <summary>
        /// Makes len more bytes past End readable, typically after they were written into the view
        /// from PrepareRead. It throws if the new end passes the array length or overflows below
        /// zero.
        /// </summary>
        public void Extend(int len)
        {
            var end = this._end + len;
            if (end > this._data.Length || end < 0)
                throw new EndOfStreamException(String.Format("Overflow: {0} of {1}, by {2}", end, _data.Length, len));

            this._end = end;
        }

        /// <summary>
        /// Compacts the buffer: with position 3 and end 10, the 7 unread bytes move to index 0, end
        /// becomes 7 and position 0.
        /// </summary>
        public void Consume()
        {
            Buffer.BlockCopy(this._data, _position, this._data, 0, this._end - _position);
            this._end -= _position;
            this._position = 0;
        }

        /// <summary>
        /// Enlarges the array by size bytes and copies the whole old array, so Position, End and
        /// any unread data keep their indexes.
        /// </summary>
        public void Grow(int size)
        {
            if (size < 0) throw new ArgumentOutOfRangeException("size", "Grow size cannot be negative");

            var buffer = new byte[this.Capacity + size];
            if (this._data != null)
                Buffer.BlockCopy(this._data, 0, buffer, 0, this._data.Length);
            this._data = buffer;
        }

        public override String ToString()
        {
            var count = _end - _position;
            return String.Format("[{0}, {1}]", count, Output.Bytes(_data, _position, count));
        }

        /// <summary>
        /// Compares against the bytes left, not the array length, so reads cannot cross End.
        /// </summary>
        private void CheckLeft(int left)
        {
            if (left > _end - _position)
                throw new EndOfStreamException();
        }
    }

    /// <summary>
    /// Extension readers built on ByteReader; the delegate-based ones call the supplied function
    /// once per element, in stream order.
    /// </summary>
    public static class ByteReaderUtils
    {
        public static sbyte ReadSByte(this ByteReader reader) { return reader.ReadInt8(); }
        /// <summary>
        /// Returns 0 instead of throwing when no bytes remain.
        /// </summary>
        public static byte ReadUInt8Optional(this ByteReader reader) { return reader.Left >= 1 ? reader.ReadUInt8() : (byte)0; }
        public static void ReadUInt8S(this ByteReader reader, int[] output) { reader.ReadUInt8S(output, 0, output.Length); }

        /// <summary>
        /// Allocates an array from a 7-bit count and fills it with fixed 4-byte values.
        /// </summary>
        public static UInt32[] ReadUInt32SWithLen(this ByteReader reader)
        {
            var count = reader.Read7BitEncodedInt();
            return ReadUInt32S(reader, new uint[count]);
        }

        public static UInt32[] ReadUInt32S(this ByteReader reader, UInt32[] output) { return reader.ReadUInt32S(output, 0, output.Length); }

        public static Int32[] ReadInt32S(this ByteReader reader, Int32[] output) { return reader.ReadInt32S(output, 0, output.Length); }

        public static Boolean ReadBool(this ByteReader reader) { return reader.ReadUInt8() != 0; }
        public static DateTime ReadDateTime(this ByteReader reader) { return DateTime.FromBinary(reader.ReadInt64()); }
        public static Int64 ReadInt64Optional(this ByteReader reader) { return reader.Left >= 8 ? reader.ReadInt64() : 0; }

        public static void ReadBytes(this ByteReader reader, byte[] buffer) { reader.ReadBytes(buffer, 0, buffer.Length); }

        /// <summary>
        /// The count here is a fixed 4-byte Int32, unlike ReadArray and ReadList, which use a 7-bit
        /// count; -1 means null.
        /// </summary>
        public static TValue[] ReadEnumerable<TValue>(this ByteReader reader, Func<ByteReader, TValue> read)
        {
            var count = reader.ReadInt32();
            if (count == -1) return null;
            var arr = new TValue[count];
            for (int i = 0; i != count; ++i)
                arr[i] = read(reader);
            return arr;
        }

        /// <summary>
        /// Clears col first, so a -1 count leaves it empty.
        /// </summary>
        public static void ReadEnumerable<TValue>(this ByteReader reader, ICollection<TValue> col, Func<ByteReader, TValue> read)
        {
            col.Clear();
            var count = reader.ReadInt32();
            if (count == -1) return;
            for (int i = 0; i != count; ++i)
                col.Add(read(reader));
        }

        /// <summary>
        /// Uses Dictionary.Add, so a repeated key in the stream throws ArgumentException.
        /// </summary>
        public static IDictionary<TKey, TValue> ReadDictionary<TKey, TValue>(this ByteReader reader, Func<ByteReader, TKey> readKey, Func<ByteReader, TValue> readValue)
        {
            var count = reader.Read7BitEncodedInt();
            if (count == -1) return null;
            var dict = new Dictionary<TKey, TValue>(count);
            for (int i = 0; i != count; ++i)
            {
                var key = readKey(reader);
                var value = readValue(reader);
                dict.Add(key, value);
            }
            return dict;
        }

        public static void ReadDictionary<TKey, TValue>(this ByteReader reader,
            IDictionary<TKey, TValue> result,
            Func<ByteReader, TKey> readKey,
            Func<ByteReader, TValue> readValue)
        {
            result.Clear();
            var count = reader.Read7BitEncodedInt();
            if (count == -1) return;
            for (int i = 0; i != count; ++i)
            {
                var key = readKey(reader);
                var value = readValue(reader);
                result.Add(key, value);
            }
        }

        /// <summary>
        /// One boolean byte precedes the value; zero means null and nothing else is read.
        /// </summary>
        public static TValue? ReadNullable<TValue>(this ByteReader reader, Func<ByteReader, TValue> read)
            where TValue : struct
        {
            if (reader.ReadBool())
                return read(reader);
            return null;
        }

        public static IList<TValue> ReadList<TValue>(this ByteReader reader, Func<ByteReader, TValue> read)
        {
            var count = reader.Read7BitEncodedInt();
            if (count == -1) return null;
            var arr = new List<TValue>(count);
            for (int i = 0; i != count; ++i)
                arr.Add(read(reader));
            return arr;
        }

        public static void ReadList<TValue>(this ByteReader reader, ICollection<TValue> list, Func<ByteReader, TValue> read)
        {
            list.Clear();
            var count = reader.Read7BitEncodedInt();
            if (count == -1) return;
            for (int i = 0; i != count; ++i)
                list.Add(read(reader));
        }

        public static TValue[] ReadArray<TValue>(this ByteReader reader, Func<ByteReader, TValue> read)
        {
            var count = reader.Read7BitEncodedInt();
            if (count == -1) return null;
            var arr = new TValue[count];
            for (int i = 0; i != count; ++i)
                arr[i] = read(reader);
            return arr;
        }

        /// <summary>
        /// Clears the collection and adds count items read with the given function.
        /// </summary>
        public static void ReadCollection<TValue>(this ByteReader reader, ICollection<TValue> collection, Func<ByteReader, TValue> read)
        {
            var count = reader.Read7BitEncodedInt();
            collection.Clear();
            for (int i = 0; i != count; ++i)
                collection.Add(read(reader));
        }

        public static KeyValuePair<Int32, Int32> ReadIntInt(this ByteReader reader)
        {
            var first = reader.Read7BitEncodedInt();
            var second = reader.Read7BitEncodedInt();
            return new KeyValuePair<Int32, Int32>(first, second);
        }

        public static String[] ReadStringsWithLen(this ByteReader reader)
        {
            var count = reader.Read7BitEncodedInt();
            var arr = new String[count];
            for (int i = 0; i != count; ++i)
                arr[i] = reader.ReadString();
            return arr;
        }

        public static TimeSpan ReadTimeSpan(this ByteReader reader)
        {
            return TimeSpan.FromTicks(reader.ReadInt64());
        }

        /// <summary>
        /// Checks the declared length against Left before allocating, so an oversize prefix rewinds
        /// and throws without creating a large array.
        /// </summary>
        public static byte[] ReadBytesWithLen(this ByteReader reader)
        {
            var start = reader.Position;
            var len = reader.Read7BitEncodedInt();

            if (len < 0)
                return null;

            if (len > reader.Left)
            {
                reader.Rewind(start);
                throw new EndOfStreamException();
            }

            var data = new byte[len];
            reader.ReadBytes(data);
            return data;
        }

        /// <summary>
        /// Any exception, including one from the element reads, returns the cursor to the length
        /// prefix before rethrowing, so the whole array is treated as unread.
        /// </summary>
        public static Int32[] ReadInt32SWithLen(this ByteReader reader)
        {
            var start = reader.Position;
            try
            {
                var len = reader.Read7BitEncodedInt();
                if (len == -1)
                    return null;

                var array = new Int32[len];
                for (int i = 0; i != len; ++i)
                    array[i] = reader.Read7BitEncodedInt();

                return array;
            }
            catch (Exception)
            {
                reader.Rewind(start);
                throw;
            }
        }

        public static Int64[] ReadInt64SWithLen(this ByteReader reader)
        {
            var start = reader.Position;
            try
            {
                var len = reader.Read7BitEncodedLong();
                if (len == -1)
                    return null;

                var array = new Int64[len];
                for (int i = 0; i != len; ++i)
                    array[i] = reader.Read7BitEncodedLong();

                return array;
            }
            catch (Exception )
            {
                reader.Rewind(start);
                throw;
            }
        }

        /// <summary>
        /// Appends to list without clearing it; on failure the cursor is rewound to the prefix.
        /// </summary>
        public static void ReadInt64SWithLen(this ByteReader reader, IList<Int64> list)
        {
            var start = reader.Position;
            try
            {
                var len = reader.Read7BitEncodedInt();
                if (len == -1)
                    return;

                for (int i = 0; i != len; ++i)
                    list.Add(reader.Read7BitEncodedLong());
            }
            catch (Exception )
            {
                reader.Rewind(start);
                throw;
            }
        }

        public static void ReadInt32SWithLen(this ByteReader reader, IList<Int32> output)
        {
            var start = reader.Position;
            try
            {
                output.Clear();
                var len = reader.Read7BitEncodedInt();
                if (len == -1)
                    return;

                for (int i = 0; i != len; ++i)
                    output.Add(reader.Read7BitEncodedInt());
            }
            catch (Exception )
            {
                reader.Rewind(start);
                throw;
            }
        }

        /// <summary>
        /// Copies len * 4 raw bytes directly into the float array, then advances past them; on any
        /// exception the cursor returns to the prefix.
        /// </summary>
        public static float[] ReadFloatsWithLen(this ByteReader reader)
        {
            var start = reader.Position;
            try
            {
                var len = reader.Read7BitEncodedInt();

                var output = new Single[len];
                Buffer.BlockCopy(reader.Data, reader.Position, output, 0, len * 4);
                reader.Skip(len * 4);
                return output;
            }
            catch (Exception )
            {
                reader.Rewind(start);
                throw;
            }
        }

        /// <summary>
        /// dest shares this reader's array and covers len bytes from the current position; the
        /// source cursor is not advanced.
        /// </summary>
        public static ByteReader InitSubReader(this ByteReader reader, ByteReader dest, int len)
        {
            return dest.Rebind(reader.Data, reader.Position, len);
        }

        /// <summary>
        /// Reinterprets the 64 bits of the little-endian Int64 as a double.
        /// </summary>
        public static double ReadDouble(this ByteReader reader)
        {
            return BitConverter.Int64BitsToDouble(reader.ReadInt64());
        }

        public static float ReadFloat(this ByteReader reader)
        {
            return IntFloatConverter.ToSingle(reader.ReadInt32());
        }

        /// <summary>
        /// Returns writable space after End, at least min bytes long, growing the array when
        /// needed. Example: capacity 16, End 12, min 10: only 4 bytes are free, so cap becomes 32,
        /// Grow adds 16, and the view covers 20 bytes from index 12. Capacity 0 starts cap at 1 and
        /// doubles it until it fits.
        /// </summary>
        public static ByteView PrepareRead(this ByteReader reader, int min)
        {
            var e = reader.End;
            var left = reader.Capacity - e;
            if (left < min)
            {
                var cap = Math.Max(reader.Capacity * 2, 1);
                while ((cap - e) < min) cap <<= 1;
                reader.Grow(cap - reader.Capacity);
                left = reader.Capacity - e;
            }
            return new ByteView(reader.Data, e, left);
        }

        /// <summary>
        /// The key is read before the value, matching their order in the stream.
        /// </summary>
        public static KeyValuePair<TKey, TValue> ReadKeyValuePair<TKey, TValue>(this ByteReader reader, Func<ByteReader, TKey> readKey, Func<ByteReader, TValue> readValue)
        {
            var key = readKey(reader);
            return new KeyValuePair<TKey, TValue>(key, readValue(reader));
        }


        public static Int32 Read7BitEncodedInt(ByteReader reader) { return reader.Read7BitEncodedInt(); }

        public static UInt32 ReadUInt32(ByteReader reader) { return reader.ReadUInt32(); }
    }
}
