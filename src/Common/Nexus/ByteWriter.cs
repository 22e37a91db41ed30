/*
 * Serializes values into a growable byte array, storing fixed-size numbers low byte first and most
 * length prefixes as variable-length 7-bit integers. A ByteWriter holds a buffer, a write position
 * and an optional size limit, and its instance writes reserve room through EnsureCapacity, which
 * reallocates and copies the written bytes when needed. Static overloads write into a caller's
 * array at a given index and return the next index, and the instance methods reuse them so both
 * paths give the same layout. Collection writers emit a count, or -1 for null, then call a
 * caller-supplied delegate per element. ByteWriterUtils adds extension and delegate-shaped helpers
 * for common types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Common.Nexus
{
    //============================================================//
    //= Byteizer                                                 =//
    //============================================================//
    public class ByteWriter:IByteView
    {
        //----------------------------------------------------------//
        //- public methods                                         -//
        //----------------------------------------------------------//
        public ByteWriter(byte[] data,int position)
        {
            Data=data;
            Position=position;
            // Limit becomes the given array's length, so this writer cannot grow past it; a null
            // array gives 0, which EnsureCapacity reads as no limit.
            Limit=data != null ? Data.Length : 0;
        }
        public ByteWriter(int initial,int limit)
        {
            // The buffer starts at initial bytes and grows on demand up to limit; a limit of 0 or
            // less makes growth unbounded.
            Data=new byte[initial];
            Position=0;
            Limit=limit;
        }

        /// <summary>
        /// The data buffer
        /// </summary>
        public byte[] Data{get;private set;}

        /// <summary>
        /// The current write position
        /// </summary>
        public int Position{get;private set;}

        /// <summary>
        /// The total data size limit
        /// </summary>
        public int Limit{get;private set;}

        /// <summary>
        /// The data buffer capacity
        /// </summary>
        public int Capacity{get{return Data.Length;}}
        /// <summary>
        /// Offset and Count expose the written bytes, index 0 up to Position, as a view, so another
        /// writer can copy them through WriteBytes(IByteView).
        /// </summary>
        public int Offset{get{return 0;}}
        public int Count{get{return Position;}}

        public void Rebind(byte[] data,int position)
        {
            // Limit is left as it was, so it still bounds growth of the new buffer.
            Data=data;
            Position=position;
        }

        /// <summary>
        /// Resets the writer
        /// </summary>
        public void Reset()
        {
            // Earlier bytes are not cleared; Count drops to 0 and later writes overwrite them.
            Position=0;
        }

        /// <summary>
        /// Resets the writer to the given position
        /// </summary>
        public void Reset(int value)
        {
            // The position is set without any check; bytes after it stay until overwritten.
            Position=value;
        }

        public void WriteInt64(long value)
        {
            // Bytes are stored low first, so 0x0102030405060708 becomes 08 07 06 05 04 03 02 01.
            EnsureCapacity(8);
            Data[Position++]=(byte)((value>> 0)&0xFF);
            Data[Position++]=(byte)((value>> 8)&0xFF);
            Data[Position++]=(byte)((value>>16)&0xFF);
            Data[Position++]=(byte)((value>>24)&0xFF);
            Data[Position++]=(byte)((value>>32)&0xFF);
            Data[Position++]=(byte)((value>>40)&0xFF);
            Data[Position++]=(byte)((value>>48)&0xFF);
            Data[Position++]=(byte)((value>>56)&0xFF);
        }

        public static void WriteInt64(byte[] data,int position,long value)
        {
            // Writes 8 bytes into the caller's array with no size check; unlike the Int32 overload
            // it returns nothing, so the caller advances by 8 itself.
            data[position++]=(byte)((value>> 0)&0xFF);
            data[position++]=(byte)((value>> 8)&0xFF);
            data[position++]=(byte)((value>>16)&0xFF);
            data[position++]=(byte)((value>>24)&0xFF);
            data[position++]=(byte)((value>>32)&0xFF);
            data[position++]=(byte)((value>>40)&0xFF);
            data[position++]=(byte)((value>>48)&0xFF);
            data[position  ]=(byte)((value>>56)&0xFF);
        }

        public void WriteUInt64(ulong value)
        {
            EnsureCapacity(8);
            Data[Position++]=(byte)((value>> 0)&0xFF);
            Data[Position++]=(byte)((value>> 8)&0xFF);
            Data[Position++]=(byte)((value>>16)&0xFF);
            Data[Position++]=(byte)((value>>24)&0xFF);
            Data[Position++]=(byte)((value>>32)&0xFF);
            Data[Position++]=(byte)((value>>40)&0xFF);
            Data[Position++]=(byte)((value>>48)&0xFF);
            Data[Position++]=(byte)((value>>56)&0xFF);
        }

        public static int WriteInt32(byte[] data,int position,int value)
        {
            data[position++]=(byte)((value>> 0)&0xFF);
            data[position++]=(byte)((value>> 8)&0xFF);
            data[position++]=(byte)((value>>16)&0xFF);
            data[position++]=(byte)((value>>24)&0xFF);
            // Returning the index past the 4 bytes lets WriteInt32S and WriteEnumerable chain or
            // patch writes.
            return position;
        }

        public void WriteInt32(int value)
        {
            EnsureCapacity(4);
            Data[Position++]=(byte)((value>> 0)&0xFF);
            Data[Position++]=(byte)((value>> 8)&0xFF);
            Data[Position++]=(byte)((value>>16)&0xFF);
            Data[Position++]=(byte)((value>>24)&0xFF);
        }

        public void WriteFloat(float value)
        {
            // The float's bit pattern from IntFloatConverter is stored as a little-endian int.
            WriteInt32(IntFloatConverter.ToInt(value));
        }

        public void WriteDouble(double value)
        {
            // DoubleToInt64Bits keeps the exact IEEE 754 bits, which WriteInt64 then stores low
            // byte first.
            WriteInt64(BitConverter.DoubleToInt64Bits(value));
        }

        public void WriteInt32S(int[] values,int offset,int count)
        {
            // Reserving count*4 bytes once lets the loop use the unchecked static writer; count
            // then becomes the end index, so offset 2 and count 3 write values[2] to values[4].
            EnsureCapacity(count*4);

            count+=offset;
            for(int i=offset;i<count;i++)
            {
                Position=WriteInt32(Data,Position,values[i]);
            }
        }

        public void WriteInt32S(int[] values)
        {
            WriteInt32S(values,0,values.Length);
        }

        public void WriteUInt32(uint value)
        {
            EnsureCapacity(4);
            Data[Position++]=(byte)((value>> 0)&0xFF);
            Data[Position++]=(byte)((value>> 8)&0xFF);
            Data[Position++]=(byte)((value>>16)&0xFF);
            Data[Position++]=(byte)((value>>24)&0xFF);
        }

        public static int WriteUInt32(byte[] data,int position,uint value)
        {
            data[position++]=(byte)((value>> 0)&0xFF);
            data[position++]=(byte)((value>> 8)&0xFF);
            data[position++]=(byte)((value>>16)&0xFF);
            data[position++]=(byte)((value>>24)&0xFF);
            return position;
        }

        public void WriteUInt32S(uint[] values,int offset,int count)
        {
            EnsureCapacity(count*4);

            count+=offset;
            for(int i=offset;i<count;i++)
            {
                Position=WriteUInt32(Data,Position,values[i]);
            }
        }

        public void WriteUInt32S(uint[] values)
        {
            WriteUInt32S(values,0,values.Length);
        }

        public void WriteUInt32SWithLen(uint[] values)
        {
            // The length is a 7-bit varint but every value is a fixed 4 bytes, unlike
            // WriteInt32SWithLen, which varint-encodes each value.
            Write7BitEncodedInt(values.Length);
            WriteUInt32S(values,0,values.Length);
        }

        public void WriteInt16(short value)
        {
            EnsureCapacity(2);
            Data[Position++]=(byte)((value>>0)&0xFF);
            Data[Position++]=(byte)((value>>8)&0xFF);
        }

        public void WriteUInt16(ushort value)
        {
            EnsureCapacity(2);
            Data[Position++]=(byte)((value>>0)&0xFF);
            Data[Position++]=(byte)((value>>8)&0xFF);
        }

        public void WriteSByte(sbyte value)
        {
            EnsureCapacity(1);
            Data[Position++]=(byte)value;
        }

        public void WriteInt8(sbyte value)
        {
            EnsureCapacity(1);
            Data[Position++]=(byte)value;
        }

        public void WriteUInt8(byte value)
        {
            EnsureCapacity(1);
            Data[Position++]=value;
        }

        public void WriteUInt8(int value)
        {
            EnsureCapacity(1);
            // Only the low 8 bits are kept, so 300 is stored as 44.
            Data[Position++]=(byte)value;
        }

        public void WriteUInt8S(byte[] values,int offset,int count)
        {
            EnsureCapacity(count);
            // Copies count bytes from values starting at offset to the current position, then
            // advances past them.
            Buffer.BlockCopy(values,offset,Data,Position,count);
            Position+=count;
        }

        public void WriteUInt8S(int[] values)
        {
            WriteUInt8S(values,0,values.Length);
        }

        public void WriteUInt8S(int[] values,int offset,int count)
        {
            EnsureCapacity(count);

            count+=offset;
            for(int i=offset;i<count;i++)
            {
                // Each int is cut to its low byte, as in WriteUInt8(int).
                Data[Position++]=(byte)values[i];
            }
        }

        public void WriteUInt8S(byte[] values)
        {
            WriteUInt8S(values,0,values.Length);
        }

        public void WriteBool(bool value)
        {
            WriteUInt8(value ? (byte)1 : (byte)0);
        }

        public void WriteString(string value)
        {
            if(value==null)
            {
                // A null string is marked by a -1 prefix, which as an unsigned varint takes 5
                // bytes; an empty string has prefix 0, so readers can tell the two apart.
                Write7BitEncodedInt(-1);
                return;
            }

            int nlen=System.Text.Encoding.UTF8.GetByteCount(value);
            int possLen=0;
            // Counts the 7-bit groups of the byte length, the same figure SizeOf7BitEncodedInt
            // gives, so 200 bytes give 2; an empty string gives 0 groups but its prefix still
            // takes one byte, hence the fix-up.
            for(int len=nlen;len>0;len>>=7){possLen++;}
            if(possLen==0)
                possLen=1;

            // Reserving prefix and payload together lets the unchecked Impl write the length and
            // GetBytes encode straight into Data.
            EnsureCapacity(possLen+nlen);
            Write7BitEncodedIntImpl(nlen);
            // GetBytes returns the number of bytes it wrote, which equals nlen.
            Position+=System.Text.Encoding.UTF8.GetBytes(value,0,value.Length,Data,Position);
        }

        public static int SizeOf7BitEncodedInt(int svalue)
        {
            // One byte per started 7-bit group of the value read as unsigned: 127 takes 1, 128
            // takes 2, and any negative value takes 5.
            int sizeofByte=1;
            for(uint value=(uint)svalue;value>=0x80;value>>=7)
            {
                sizeofByte++;
            }
            return sizeofByte;
        }

        void Write7BitEncodedIntImpl(int value)
        {
            // No capacity check here; callers must have reserved up to 5 bytes first.
            Position=Write7BitEncodedInt(Data,Position,value);
        }

        public void Write7BitEncodedInt(int value)
        {
            EnsureCapacity(SizeOf7BitEncodedInt(value));

            Write7BitEncodedIntImpl(value);
        }

        public static int PreWrite7BitEncodedInt(byte[] buffer,int position,int value)
        {
            // Places the varint so it ends exactly at position and returns its size, letting a
            // caller leave room before a body and fill in its length afterwards; position must be
            // at least that size.
            int sizeofByte=SizeOf7BitEncodedInt(value);
            Write7BitEncodedInt(buffer,position-sizeofByte,value);
            return sizeofByte;
        }

        public static int Write7BitEncodedInt(byte[] buffer,int position,int svalue)
        {
            // Emits 7 bits per byte, lowest group first, with the high bit set on every byte but
            // the last, so 300 becomes AC 02; returns the index after the last byte.
            uint value=(uint)svalue;
            while(value>=0x80)
            {
                buffer[position++]=unchecked((byte)(value|0x80));
                value>>=7;
            }
            buffer[position++]=unchecked((byte)value);

            return position;
        }

        public static int SizeOf7BitEncodedLong(long value)
        {
            // The 64-bit version of the same count; negative values take 10 bytes.
            int sizeofByte=1;
            for(ulong uvalue=unchecked((ulong)value);uvalue>=0x80;uvalue>>=7)
            {
                sizeofByte++;
            }
            return sizeofByte;
        }

        public void Write7BitEncodedLong(long value)
        {
            EnsureCapacity(SizeOf7BitEncodedLong(value));
            Write7BitEncodedLongImpl(value);
        }

        public static int Write7BitEncodedLong(byte[] buffer,int position,long value)
        {
            // Same 7-bit encoding as the int version, over 64 bits.
            ulong uvalue=unchecked((ulong)value);
            while(uvalue>=0x80)
            {
                buffer[position++]=unchecked((byte)(uvalue|0x80));
                uvalue>>=7;
            }
            buffer[position++]=unchecked((byte)uvalue);

            return position;
        }

        void Write7BitEncodedLongImpl(long value)
        {
            // No capacity check here; callers must have reserved up to 10 bytes first.
            Position=Write7BitEncodedLong(Data,Position,value);
        }

        public bool ContentMatches(byte[] data,int offset,int count)
        {
            // Compares the given range against the bytes written so far, index 0 up to Position,
            // through ArrayUtils.Equals.
            return ArrayUtils.Equals(data,offset,count,Data,0,Position);
        }

        public bool ContentMatches(byte[] data)
        {
            return ContentMatches(data,0,data.Length);
        }

        //----------------------------------------------------------//

        void EnsureCapacity(int size)
        {
            // Growth happens only when size more bytes would not fit after Position.
            if(Data.Length<size+Position)
            {
                int newSize=size+Position;
                // A positive Limit caps the total written size, so with Limit 20, Position 14 and
                // size 8 the need of 22 throws; Limit 0 means no cap.
                if(Limit>0 && Limit<newSize)
                    throw new Exception(String.Format("ByteWriter overflow, required {0}, but limit is {1}.",newSize,Limit));

                // Doubles the current length until it covers the need, starting from 1 for an
                // empty buffer: length 16 and need 22 give 32, and with Limit 24 this is clipped
                // to 24, which still fits because the check above passed.
                int step=Math.Max(1,Data.Length*2);
                while(step<newSize)
                {
                    step=step*2;
                }
                if(Limit>0 && step>Limit)
                    step=Limit;

                var ndata=new byte[step];
                // Only the bytes before Position are copied to the new buffer; anything after it
                // is dropped.
                Buffer.BlockCopy(Data,0,ndata,0,Position);
                Data=ndata;
            }
        }

        /// <summary>
        /// Static counterpart for callers that manage their own buffer: a positive limit leaving
        /// fewer than size bytes after position throws OverflowException, otherwise the same array
        /// or a larger copy is returned, so the caller must keep the result; length 8, position 6,
        /// size 10 gives a 16-byte array.
        /// </summary>
        public static byte[] EnsureCapacity(byte[] buffer,int position,int limit,int size)
        {
            if(limit>0 && (limit-position)<size)
                throw new System.OverflowException();

            if((buffer.Length-position)<size)
            {
                int step=Math.Max(1,buffer.Length*2);
                while(step-position<size)
                {
                    step*=2;
                }
                if(limit>0 && step>limit)
                    step=limit;

                byte[] nbuffer=new byte[step];
                Buffer.BlockCopy(buffer,0,nbuffer,0,position);
                buffer=nbuffer;
            }

            return buffer;
        }

        //----------------------------------------------------------//
        public void WriteBytes(IByteView view)
        {
            // Copies only the view's Offset..Offset+Count range, not its whole Data array.
            WriteBytes(view.Data,view.Offset,view.Count);
        }

        public void WriteBytes(byte[] data,int offset,int count)
        {
            EnsureCapacity(count);
            Buffer.BlockCopy(data,offset,Data,Position,count);
            Position+=count;
        }

        public void WriteBytes(byte[] data)
        {
            WriteBytes(data,0,data.Length);
        }

        public void WriteBytesWithLen(byte[] data,int offset,int count)
        {
            // 5 bytes cover the longest int varint, so the prefix can use the unchecked Impl;
            // WriteBytes checks capacity again and finds it already there.
            EnsureCapacity(5+count);
            Write7BitEncodedIntImpl(count);
            WriteBytes(data,offset,count);
        }

        public void WriteBytesWithLen(byte[] data)
        {
            if(data==null)
            {
                Write7BitEncodedInt(-1);
            }
            else
            {
                WriteBytesWithLen(data,0,data.Length);
            }
        }

        //----------------------------------------------------------//

        public void WriteBytesWithLen(IByteView view)
        {
            if(view==null)
            {
                Write7BitEncodedInt(-1);
            }
            else
            {
                WriteBytesWithLen(view.Data,view.Offset,view.Count);
            }
        }

        public void WriteEnumerable<TValue>(IEnumerable<TValue> arr,Action<ByteWriter,TValue> writer)
        {
            if(arr==null)
            {
                WriteInt32(-1);
            }
            else
            {
                // The count is known only after enumeration, so a fixed 4-byte 0 is written as a
                // placeholder and overwritten at posLen; that index stays valid when callbacks
                // grow Data because growth copies the written prefix. This prefix, like the 4-byte
                // -1 for null, differs from the varint prefix of the other collection writers.
                int posLen=Position;
                WriteInt32(0);
                int len=0;
                foreach(var i in arr)
                {
                    writer(this,i);
                    len++;
                }

                WriteInt32(Data,posLen,len);
            }
        }

        public void WriteList<TValue>(IList<TValue> arr,Action<ByteWriter,TValue> writer)
        {
            if(arr==null)
            {
                Write7BitEncodedInt(-1);
            }
            else
            {
                // The count is read once and used for both the prefix and the loop, so the two
                // agree.
                int rem=arr.Count;
                Write7BitEncodedInt(rem);
                for(int i=0;i!=rem;i++)
                {
                    writer(this,arr[i]);
                }
            }
        }

        public void WriteList<TValue>(ICollection<TValue> arr,Action<ByteWriter,TValue> writer)
        {
            if(arr==null)
            {
                Write7BitEncodedInt(-1);
            }
            else
            {
                int rem=arr.Count;
                // The prefix is Count taken before enumeration, and the foreach writes each
                // element the collection then yields.
                Write7BitEncodedInt(rem);
                foreach(var i in arr)
                {
                    writer(this,i);
                }
            }
        }

        public void WriteArray<TValue>(IList<TValue> arr,Action<ByteWriter,TValue> writer)
        {
            WriteList(arr,writer);
        }

        /// <summary>
        /// This callback receives only the element, not the writer, so it has to reach the writer
        /// on its own.
        /// </summary>
        public void WriteArray<TValue>(TValue[] arr,Action<TValue> writer)
        {
            if(arr==null)
            {
                Write7BitEncodedInt(-1);
            }
            else
            {
                Write7BitEncodedInt(arr.Length);
                for(int i=0;i!=arr.Length;i++)
                {
                    writer(arr[i]);
                }
            }
        }

        public void WriteCollection<TValue>(ICollection<TValue> collection,Action<ByteWriter,TValue> writer)
        {
            if(collection==null)
            {
                Write7BitEncodedInt(-1);
            }
            else
            {
                Write7BitEncodedInt(collection.Count);
                foreach(var s in collection)
                {
                    writer(this,s);
                }
            }
        }

        /// <summary>
        /// As the overload above, but the callback receives only the element.
        /// </summary>
        public void WriteCollection<TValue>(ICollection<TValue> collection,Action<TValue> writer)
        {
            if(collection==null)
            {
                Write7BitEncodedInt(-1);
            }
            else
            {
                Write7BitEncodedInt(collection.Count);
                foreach(var s in collection)
                {
                    writer(s);
                }
            }
        }

        public void WriteDictionary<TKey,TValue>(IDictionary<TKey,TValue> dictionary,Action<ByteWriter,TKey> keyWriter,Action<ByteWriter,TValue> valueWriter)
        {
            if(dictionary==null)
            {
                Write7BitEncodedInt(-1);
            }
            else
            {
                // After the count, each entry's key and value are written in turn, in the
                // dictionary's enumeration order.
                Write7BitEncodedInt(dictionary.Count);
                foreach(var kv in dictionary)
                {
                    keyWriter(this,kv.Key);
                    valueWriter(this,kv.Value);
                }
            }
        }

        public void WriteInt32SWithLen(int[] input)
        {
            if(input==null)
                Write7BitEncodedInt(-1);
            else
            {
                // Reserves 5 bytes for the count and 5 for each value, the longest int varint, so
                // every write can skip checks; 3 values reserve 20 bytes. Negative values take the
                // full 5 bytes.
                EnsureCapacity(5*(input.Length+1));
                Write7BitEncodedIntImpl(input.Length);
                for(int i=0;i!=input.Length;i++)
                {
                    var bi=input[i];
                    Write7BitEncodedIntImpl(bi);
                }
            }
        }

        public void WriteInt32SWithLen(IList<int> input)
        {
            if(input==null)
                Write7BitEncodedInt(-1);
            else
            {
                var rem=input.Count;
                // Same reservation as the array overload: 5 bytes for the count plus 5 per value.
                EnsureCapacity(5*(rem+1));
                Write7BitEncodedIntImpl(rem);
                for(int i=0;i!=rem;i++)
                {
                    var bi=input[i];
                    Write7BitEncodedIntImpl(bi);
                }
            }
        }

        public void WriteFloatsWithLen(float[] input)
        {
            int bytes=input.Length*4;
            EnsureCapacity(5+bytes);
            Write7BitEncodedInt(input.Length);
            // Buffer.BlockCopy copies the floats' in-memory bytes, so their byte order is the
            // machine's, whereas WriteFloat always stores the low byte first.
            Buffer.BlockCopy(input,0,Data,Position,bytes);
            Position+=bytes;
        }

        public void WriteStringsWithLen(IList<string> input)
        {
            int rem=input.Count;

            Write7BitEncodedInt(rem);
            for(int i=0;i!=rem;i++)
            {
                // Each string carries its own length prefix, so null entries come out as -1.
                WriteString(input[i]);
            }
        }

        public void WriteInt64SWithLen(long[] input)
        {
            // Reserves 5 bytes for the count plus 10 per value, the longest long varint.
            EnsureCapacity(5+10*input.Length);
            Write7BitEncodedIntImpl(input.Length);
            for(int i=0;i!=input.Length;i++)
            {
                var bi=input[i];
                Write7BitEncodedLongImpl(bi);
            }
        }

        public void WriteInt64SWithLen(IList<long> input)
        {
            EnsureCapacity(5+10*input.Count);
            Write7BitEncodedIntImpl(input.Count);
            for(int i=0;i!=input.Count;i++)
            {
                Write7BitEncodedLongImpl(input[i]);
            }
        }

        public override string ToString()
        {
            // Shows position, buffer length and the written bytes as formatted by Output.Bytes.
            return String.Format("{{{0}-{1} {2}}}",Position,Data.Length,Output.Bytes(Data,0,Position));
        }

        public byte[] MakeData(int skip)
        {
            // Copies bytes from skip up to Position into a new array and leaves the writer
            // unchanged; Position 10 and skip 2 give 8 bytes.
            var size=Position-skip;
            var data=new byte[size];
            Buffer.BlockCopy(Data,skip,data,0,size);
            return data;
        }

        public byte[] MakeData()
        {
            return MakeData(0);
        }
    }

    //============================================================//
    //= ByteWriterUtils                                          =//
    //============================================================//
    public static class ByteWriterUtils
    {
        //----------------------------------------------------------//
        public static void Write7BitEncodedInt(ByteWriter writer,int value)
        {
            // These plain static wrappers take (writer, value), so they fit Action<ByteWriter,T>
            // and can be passed as method groups to WriteList, WriteDictionary and similar
            // writers.
            writer.Write7BitEncodedInt(value);
        }

        public static void WriteIntInt(this ByteWriter writer,KeyValuePair<int,int> value)
        {
            // Key and value are written as two varints, key first.
            writer.Write7BitEncodedInt(value.Key);
            writer.Write7BitEncodedInt(value.Value);
        }

        public static void WriteKeyValuePair<TKey,TValue>(this ByteWriter writer,KeyValuePair<TKey,TValue> value,Action<ByteWriter,TKey> writeKey,Action<ByteWriter,TValue> writeValue)
        {
            writeKey(writer,value.Key);
            writeValue(writer,value.Value);
        }

        //----------------------------------------------------------//
        public static void WriteNullable<TValue>(this ByteWriter writer,Nullable<TValue> value,Action<ByteWriter,TValue> write) where TValue:struct
        {
            // A bool flag precedes the value; for null only the false byte is written.
            if(value.HasValue)
            {
                writer.WriteBool(true);
                write(writer,value.Value);
            }
            else
            {
                writer.WriteBool(false);
            }
        }

        public static void WriteDateTime(this ByteWriter writer,DateTime value)
        {
            // ToBinary packs the ticks together with the DateTime's Kind into one 64-bit value, so
            // the Kind is kept.
            writer.WriteInt64(value.ToBinary());
        }

        public static void WriteTimeSpan(this ByteWriter writer,TimeSpan value)
        {
            // The tick count is stored as a fixed 8 bytes.
            writer.WriteInt64(value.Ticks);
        }
        //----------------------------------------------------------//
        public static void WriteUInt32(ByteWriter writer,uint value)
        {
            writer.WriteUInt32(value);
        }
    }

}
