/*
 * A hit whose application is put off, with the object that dealt it and the object that took it.
 */
namespace TorriRex.Model.Battle
{
   internal struct DelayedHit {
      public BattleObject Actor;
      public BattleObject Victim;
      public HitInfo Hit;
   }
}
