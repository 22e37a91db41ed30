/*
 * Defines battle-state enums, minimal interfaces for battle objects and their stats, and small
 * records for journal stats and stored collisions.
 */
namespace TorriRex.Model.Battle
{
   using System;
   using global::Common.Nexus;

   /// <summary>
   /// Idle through Playing are 0 to 2, and Summary and Finished jump to 10 and 11.
   /// </summary>
   public enum CombatState {
      Idle = 0,
      Loading = 1,
      Playing = 2,
      Summary = 10,
      Finished = 11,
   }

   /// <summary>
   /// The reasons an ability can or cannot be used now. Only Ready allows it.
   /// </summary>
   public enum AbilityState {
      Ready,
      AlreadyInEffect,
      Dead,
      Cooldown,
      NoMana,
      Silence,
   }

   public enum BarsChangeReason {
      Bonus,
      Regeneration,
      Ability,
      Boost,
      Acceleration,
      Damage,
   }

   /// <summary>
   /// A byte. Start and Stop come in pairs for moving, rotating and accelerating, and Boost has no
   /// pair.
   /// </summary>
   public enum MoveType : byte {
      StartMove,
      StopMove,
      StartRot,
      StopRot,
      StartAccelerate,
      StopAccelerate,
      Boost,
   }

   public interface IBattleObjectInfo {
      ObjectId Id { get; }
   }

   public interface IBattleStats {
      int KillCount { get; }
      int DeathCount { get; }
      float DamageDealt { get; }
   }

   public struct PlayerJournalStats {
      public int BattlesStarted;
      public int BattlesFinished;
   }

   /// <summary>
   /// A collision between two objects at a given time.
   /// </summary>
   internal struct StoredCollision {
      public DateTime Time;
      public ObjectId Id1;
      public ObjectId Id2;
   }
}
