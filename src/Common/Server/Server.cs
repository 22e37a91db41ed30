/*
 * Defines enums that name why money is spent and the kind of money operation.
 */
namespace TorriRex.Model
{
   using global::Common.Nexus;
   using TorriRex.Model.Boat;
   using TorriRex.Model.Config;
   using TorriRex.Model.Types;

   /// <summary>
   /// A byte. Unknown is 0, so an unset reason reads as Unknown.
   /// </summary>
   public enum SpendMoneyReason : byte {
      Unknown,
      BuyShip,
      UpgradeShip,
      ForceRespawn,
   }

   public enum MoneyOperation {
      BuyShip,
      UpgradeShip,
      UpgradeAbility,
      Respawn,
      ChangeMoney,
      BuySlot,
      ShipRepair,
      Premium,
      Admin
   }

}
