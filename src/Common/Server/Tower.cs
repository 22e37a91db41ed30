/*
 * The stages a tower moves through, held as a byte, from initializing to disappearing.
 */
namespace TorriRex.Model.Battle
{
   public enum TowerState : byte {
      Initializing,
      Expanding,
      FindTargets,
      Attack,
      Reload,
      Death,
      Disappear,
   }
}
