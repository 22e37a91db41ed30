/*
 * Serializes and deserializes a ShipAction as three 7-bit encoded ints plus one byte; the reader
 * must consume fields in the same order the writer emits them.
 */
using Common.Nexus;

namespace TorriRex.Model.Boat
{
    public static class ShipActionUtils
    {
        public static void WriteShipAction(this ByteWriter writer, ShipAction action)
        {
            writer.Write7BitEncodedInt(action.Id);
            writer.Write7BitEncodedInt(action.Level);
            writer.Write7BitEncodedInt(action.HotKey);
            writer.WriteUInt8(action.Order); //max 255
        }

        public static ShipAction ReadShipAction(this ByteReader reader)
        {
            return new ShipAction
                       {
                           Id = reader.Read7BitEncodedInt(),
                           Level = reader.Read7BitEncodedInt(),
                           HotKey = (short)reader.Read7BitEncodedInt(),
                           Order = reader.ReadUInt8()
                       };
        }
    }
}
