/*
 * The team sides, plus a value for enemies of everyone and one for unknown.
 */
namespace TorriRex.Model.Battle
{
   using UnityEngine;

   public enum TeamNum {
      Team1,
      Team2,
      EnemysForAll,
      Unknown
   }
}
