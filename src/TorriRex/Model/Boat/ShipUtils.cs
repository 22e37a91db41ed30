/*
 * Writes and reads a ship as a presence flag followed by its fields in a fixed order, ending with
 * the ability list. A null ship is written as flag 0 and read back as null. Reader and writer must
 * keep the same field order, since nothing marks where one field ends.
 */
using Common.Nexus;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Model.Boat
{
    public static class ShipUtils
    {
        public static void WriteShip(this ByteWriter writer, Ship ship)
        {
            if(ship == null)
            {
                writer.Write7BitEncodedInt(0);
                return;
            }

            writer.Write7BitEncodedInt(1);
            writer.Write7BitEncodedInt((int)ship.Id);
            writer.WriteString(ship.Name);
            writer.Write7BitEncodedInt(ship.ColorId);
            writer.Write7BitEncodedInt((int)ship.WeaponType);
            writer.WriteInt32SWithLen(ship.Grades);
            writer.Write7BitEncodedInt(ship.Exp);
            writer.WriteDateTime(ship.RepairTime);

            // AsList includes default entries for settable weapons, so they are written even when
            // none are stored.
            writer.WriteArray(ship.Abilities.AsList(), ShipActionUtils.WriteShipAction);
        }

        public static Ship ReadShip(this ByteReader reader)
        {
            int hasShip = reader.Read7BitEncodedInt();
            if(hasShip == 0)
                return null;

            var id = (ShipId)reader.Read7BitEncodedInt();
            var result = new Ship(id)
                             {
                                 Name = reader.ReadString(),
                                 ColorId = reader.Read7BitEncodedInt(),
                                 WeaponType = (WeaponType)reader.Read7BitEncodedInt(),
                                 Grades = reader.ReadInt32SWithLen(),
                                 Exp = reader.Read7BitEncodedInt(),
                                 RepairTime = reader.ReadDateTime()
                             };

            // Set clears the collection first, so whatever Abilities held after construction is
            // replaced by the loaded entries, each filtered and clamped by the template.
            result.Abilities.Set(reader.ReadArray(ShipActionUtils.ReadShipAction));

            return result;
        }
    }
}
