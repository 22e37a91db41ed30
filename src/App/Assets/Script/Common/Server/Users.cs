/*
 * Numbers the blocks of a user record. Ship blocks take a range of their own.
 */
namespace TorriRex.Model
{
   public enum UserBlock {
      Info = 0,
      GamePlay = 1,
      Wallet = 2,
      Chat = 3,
      Achieves = 4,
      /// <summary>
      /// ShipFirst is 32 and ShipLast is 63, which leaves 32 numbers for ships. The numbers 5
      /// through 31 have no name here.
      /// </summary>
      ShipFirst = 4 * 8,
      ShipLast = 8 * 8 - 1
   }

   public enum UserJournalCounter {
      BattlesStarted,
      BattlesFinished,
      DailyBonuses,
      PurchasesMade,
      Logins,
   }
}
