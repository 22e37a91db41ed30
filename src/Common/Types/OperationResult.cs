/*
 * The result of a purchase or upgrade. Ok is 0 and every other member names a reason for failure.
 */
namespace TorriRex.Model.Types
{
   public enum OperationResult {
      Ok,
      NoShip,
      AlreadyHas,
      CostNotDefined,
      NoMoney,
      SmallShipLevel,
      NoDependency,
      NoSlot,
   }
}
