/*
 * A persisted message record: an id, a timestamp and the raw bytes of the encoded header and body.
 * The constructors take Data either from a byte view through MakeData or as an array used as
 * given. StoredMessageIo writes and reads a record as an Int64 id, a DateTime and length-prefixed
 * bytes, in that order, and MessageFactory later decodes the bytes into a Message.
 */
using System;
using Common.Nexus;

namespace Model.Messages
{
    public struct StoredMessage
    {
        public long Id;
        public DateTime Time;
        public byte[] Data;

        public StoredMessage(IByteView view)
        {
            // A record built only from a view gets Id 0 and the current UTC time.
            Id = 0;
            Time = DateTime.UtcNow;
            Data = view.MakeData();
        }

        public StoredMessage(long id, DateTime time, byte[] data)
        {
            Id = id;
            Time = time;
            Data = data;
        }

        public StoredMessage(long id, DateTime time, IByteView data)
        {
            Id = id;
            Time = time;
            Data = data.MakeData();
        }

        /// <summary>
        /// The type is the first byte of Data, where the header format puts it; empty Data throws
        /// here.
        /// </summary>
        public int Type => Data[0];

        public MessageHeader MakeHeader()
        {
            // Decodes only the header, using the thread's reader.
            return ThisThread.Reader(Data).ReadMessageHeader();
        }
    }

    public static class StoredMessageIo
    {
        public static void WriteStoredMessage(this ByteWriter writer, StoredMessage message)
        {
            writer.WriteInt64(message.Id);
            writer.WriteDateTime(message.Time);
            writer.WriteBytesWithLen(message.Data);
        }

        public static StoredMessage ReadStoredMessage(this ByteReader reader)
        {
            // The initializer runs in source order, matching the id, time, data order used by
            // WriteStoredMessage.
            return new StoredMessage
            {
                Id = reader.ReadInt64(),
                Time = reader.ReadDateTime(),
                Data = reader.ReadBytesWithLen(),
            };
        }

        public static object RenderStoredMessage(this StoredMessage message)
        {
            throw new NotSupportedException();
        }

        public static StoredMessage ParseStoredMessage(this object obj)
        {
            throw new NotSupportedException();
        }
    }
}
