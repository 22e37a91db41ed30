/*
 * Defines byte-sized enums for damage sources and scenes, and the kinds of bots.
 */
namespace TorriRex.Model.Config
{
   using global::Common.Geometry;
   using global::Common.Nexus;

   /// <summary>
   /// Stored as a byte, so it can hold at most 256 members.
   /// </summary>
   public enum DamageType : byte {
      Cannon,
      Grenade,
      Laser,
      Rocket,
      DamageAbility,
      ArmorAbility,
      EnergyAbility,
      SpeedAbility,
      Effect,
      Nature
   }

   /// <summary>
   /// The numbers are explicit and leave gaps (1 and 7 are unused). Random is 0, so an unset scene
   /// reads as Random.
   /// </summary>
   public enum GameScene : byte {
      Random = 0,
      Volcano = 2,
      Lilies = 3,
      Village = 4,
      Factory = 5,
      Tutorial = 6,
      Garage = 8,
      LevelSelect = 9,
   }

   public enum BotType {
      HelicopterGunner,
      HelicopterRocket,
      HelicopterTest,
      AbilityTower,
      TutorialTarget,
      TutorialHelicopter,
      TutorialBoss
   }

}
