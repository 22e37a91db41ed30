/*
 * Defines the enums that describe achievements: how a value is tracked (added up or kept as a
 * maximum), a numbered identifier for each achievement, and a group used for listing them.
 */
namespace TorriRex.Model.Config
{
   public enum AchieveType {
      Accumulate,
      Maximize
   }

   /// <summary>
   /// Each member has an explicit number that does not follow declaration order, so the number is
   /// what identifies it. A new member needs a number no other member uses, and renumbering one
   /// breaks values that are already stored or sent.
   /// </summary>
   public enum AchieveId {
      InviteFriends = 9,
      FinishTutorial = 1,
      SpendGold = 10,
      BuyPremium = 11,

      EarnMoney = 2,
      EarnStars = 22,
      UpgradeShip = 82,
      GetFirstAbility = 83,
      UseEnergyInOneBattle = 3,
      CollectBonusInOneBattle = 4,
      HealInOneBattle = 5,

      BuyShip = 85,
      BuyAll4ClassShips = 86,
      BuySlot = 87,
      ShipMaxEverything = 88,
      BuyAllShips = 89,
      MaxEverything = 90,

      DealDamage = 31,
      StealFrag = 32,
      CannonKill = 33,
      Frags = 38,
      FragsInOneBattle = 39,
      FragsInARow = 40,
      KillOneGuySeveralTimesInOneBattle = 41,
      GrenadeKill = 48,

      KillShturm = 42,
      KillTechnik = 43,
      KillBronik = 44,
      KillArt = 45,
      RocketKill = 50,
      KillTwoShipsWithOneShot = 47,
      LaserKill = 49,

      PlayEveryDay = 6,
      EarnExp = 21,
      LevelUpShip = 81,
      ShipMaxLevel = 84,

      TotalBattles = 7,
      PlayNuboship = 16,

      PlayShturm = 12,
      PlayTechnik = 13,
      PlayBronik = 14,
      PlayArt = 15,

      PlayTier2 = 17,
      PlayTier3 = 18,
      PlayTier4 = 19,
      PlayTier5 = 20,

      DMTop3 = 34,
      DMTop3InARow = 35,
      DMBest = 36,
      DMBestInARow = 37,
      DMFlawless = 46,
   }


   /// <summary>
   /// All is 0, so an unset field of this type reads as All.
   /// </summary>
   public enum AchieveGroup {
      All,
      General,
      Pvp,
      Development
   }
}
