/*
 * Defines numbered ship identifiers, the byte-sized parameters that can be upgraded, and ship
 * types.
 */
namespace TorriRex.Model.Config
{
   using global::Common.Errors;
   using global::Common.Geometry;
   using global::Common.Nexus;

   /// <summary>
   /// None is 0, so an unset ShipId means no ship. The other numbers are fixed and keep their
   /// meaning.
   /// </summary>
   public enum ShipId : int {
      None = 0,
      Fisher = 1,
      TankT2 = 2,
      TechnikT2 = 3,
      TankT3 = 4,
      FighterT3 = 5,
      TechnikT3 = 6,
      TankT4 = 7,
      FighterT4 = 8,
      ArtilleryT4 = 9,
      TechnikT4 = 10,
      TankT5 = 11,
      FighterT5 = 12,
      ArtilleryT5 = 13,
      TechnikT5 = 14,
   }

   /// <summary>
   /// A byte that names the parameter passed to IUser.UpgradeShip.
   /// </summary>
   public enum ShipParameterType : byte {
      Damage,
      Armor,
      Energy,
      Speed,
      GunDamage,
      LauncherDamage,
      RocketDamage,
      LaserDamage,
   }

   public enum ShipType {
      NonTyped,
      DDC,
      Technic,
      Tank,
      DDD,
   }
}
