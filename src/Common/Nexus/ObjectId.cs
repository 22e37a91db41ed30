/*
 * Wraps a 64-bit value as an object id with value equality, ordering and hashing. The extension
 * methods read and write it on ByteReader and ByteWriter as a plain Int64, so its wire form is
 * exactly Value.
 */
using System;

namespace Common.Nexus
{
    /// <summary>
    /// Id of a server object (user, bot, battle...): one 64-bit value, the high half is the
    /// issuer (e.g. 666 for bots of a battle), the low half its serial.
    /// </summary>
    public struct ObjectId : IEquatable<ObjectId>, IComparable<ObjectId>
    {
        public static readonly ObjectId None = new ObjectId(0L);
        public static readonly ObjectId Bad = new ObjectId(-1L);

        public readonly long Value;

        public ObjectId(long value)
        {
            Value = value;
        }

        public ObjectId(int issuer, int serial)
        {
            // Casting serial to uint keeps a negative serial from sign-extending into the issuer
            // half. Issuer 666 with serial -1 gives 0x0000029A_FFFFFFFF, not -1.
            Value = ((long)issuer << 32) | (uint)serial;
        }

        public uint Lo { get { return (uint)Value; } }
        /// <summary>
        /// Only positive values count as valid, so None (0), Bad (-1) and any id with a negative
        /// issuer are all not valid.
        /// </summary>
        public bool Valid { get { return Value > 0; } }
        public bool Empty { get { return Value == 0; } }

        public bool Equals(ObjectId other) { return Value == other.Value; }
        public int CompareTo(ObjectId other) { return Value.CompareTo(other.Value); }
        public override bool Equals(object obj) { return obj is ObjectId && Equals((ObjectId)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }

        public static bool operator ==(ObjectId a, ObjectId b) { return a.Value == b.Value; }
        public static bool operator !=(ObjectId a, ObjectId b) { return a.Value != b.Value; }
    }

    public static class ObjectIdUtils
    {
        public static ObjectId ReadObjectId(this ByteReader reader)
        {
            return new ObjectId(reader.ReadInt64());
        }

        public static void WriteObjectId(this ByteWriter writer, ObjectId value)
        {
            writer.WriteInt64(value.Value);
        }
    }
}
