/*
 * Defines a message header (type, sender, text) and its byte layout: a one-byte type, an object
 * id, a string, and a trailing 7-bit-encoded integer that is written as 0 and discarded on read.
 * Writing, reading and skipping must all keep the same field order, since StoredMessage.Type takes
 * the first byte as the type.
 */
using Common.Nexus;

namespace Model.Messages
{
    public struct MessageHeader
    {
        public int Type;
        public ObjectId From;
        public string Text;

        public override string ToString()
        {
            return $"{{Type: {Type}, From: {From}, Text: {Text}}}";
        }
    }

    public static class MessageHeaderUtils
    {
        public static void WriteMessageHeader(this ByteWriter writer, int type, ObjectId from, string message)
        {
            // The type takes a single byte, so values above 255 cannot round-trip.
            writer.WriteUInt8(type);
            writer.WriteObjectId(from);
            writer.WriteString(message);
            // Readers and skippers consume this value too, so they stay aligned with what follows
            // the header.
            writer.Write7BitEncodedInt(0); // На будущее
        }

        public static void WriteMessageHeader(this ByteWriter writer, MessageHeader header)
        {
            WriteMessageHeader(writer, header.Type, header.From, header.Text);
        }

        public static MessageHeader ReadMessageHeader(this ByteReader reader)
        {
            MessageHeader result;
            result.Type = reader.ReadUInt8();
            result.From = reader.ReadObjectId();
            result.Text = reader.ReadString();
            reader.Read7BitEncodedInt(); // На будущее
            return result;
        }

        public static void SkipMessageHeader(this ByteReader reader)
        {
            // The one-byte type is skipped without decoding, and the object id is read and thrown
            // away.
            reader.Skip(1);
            reader.ReadObjectId();
            reader.SkipString();
            reader.Read7BitEncodedInt(); // На будущее
        }
    }
}
