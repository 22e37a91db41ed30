/*
 * Pairs a bonus kind with a position in the world.
 */
namespace TorriRex.Model.Config
{
   using global::Common.Geometry;

   public enum BonusType {
      Health,
      Damage,
      Energy
   }

   /// <summary>
   /// A bonus entry: which bar it restores or boosts, and where it lies.
   /// </summary>
   public struct BonusItem {
      public BonusType BonusType;
      public Vector3Net Position;
   }
}
