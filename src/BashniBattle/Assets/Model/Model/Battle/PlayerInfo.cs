/*
 * Identifies a player in battle by id, nick, ship and premium flag, with extension methods that
 * write it to a ByteWriter and read it back from a ByteReader.
 */
using Common.Nexus;
using TorriRex.Model.Boat;

namespace TorriRex.Model.Battle
{
    public struct PlayerInfo
    {
        public ObjectId Id;
        public string Nick;
        public Ship Ship;
        public bool Premium;

        public override string ToString()
        {
            return string.Format("{{Id: {0}, Nick: {1}, Ship: {2}, Premium: {3}}}", Id, Nick, Ship, Premium);
        }
    }

    public static class PlayerInfoIo
    {
        public static void WritePlayerInfo(this ByteWriter writer, PlayerInfo value)
        {
            // Fields go out in the order Id, Nick, Ship, Premium, and ReadPlayerInfo must consume
            // them in this same order.
            writer.WriteObjectId(value.Id);
            writer.WriteString(value.Nick);
            writer.WriteShip(value.Ship);
            writer.WriteBool(value.Premium);
        }

        public static PlayerInfo ReadPlayerInfo(this ByteReader reader)
        {
            // Object-initializer expressions run in the order written, which keeps these reads
            // aligned with the writes.
            return new PlayerInfo
            {
                Id = reader.ReadObjectId(),
                Nick = reader.ReadString(),
                Ship = reader.ReadShip(),
                Premium = reader.ReadBool(),
            };
        }
    }
}
