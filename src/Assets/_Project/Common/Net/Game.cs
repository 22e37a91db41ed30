/*
 * Describes the two directions of battle traffic. IBattleActions carries what a player does:
 * shots, hits, abilities, movement, collisions and weapon changes. IBattleListener carries what
 * the battle reports back about players, bots, bonuses, effects, bars and deaths. IBattleEvents
 * adds the initial state and pings on top of the listener.
 */
namespace TorriRex.Model.Battle
{
using System;
using System.Collections.Generic;
using global::Common.Geometry;
using global::Common.Nexus;
using Config;
using Types;

   /// <summary>
   /// Actions that one player sends into the battle. Each has a matching report on IBattleListener,
   /// for example Shot to Shot, Move to Moved and ChangeWeaponType to WeaponTypeChanged.
   /// </summary>
   public interface IBattleActions {
      void Shot(ShotInfo info);
      void Hit(HitInfo hitInfo);
      void UseAbility(ShotInfo info);
      void AbilityHit(HitInfo info);
      void Position(ObjectPosition position);
      void Move(MoveType type);
      void Collision(ObjectId anotherPlayerId, float force);
      void ShellExplosion(int shellId, Vector3Net pos);
      void ConsumeMp(float mp, BarsChangeReason reason);
      void BotChangeState(ObjectId id, TowerState state);
      void ChangeWeaponType(WeaponType weaponType);
   }

   /// <summary>
   /// Battle reports sent to listeners. Died carries the time of respawn and the cost of respawning
   /// early. Explosion carries every hit that one rocket caused.
   /// </summary>
   public interface IBattleListener {
      void PlayerRespawned(PlayerInfo info, int @where, float hp, float mp, float ox, float oy);
      void PlayerState(PlayerInfo info, ObjectState state);
      void BotCreated(MobInfo info);
      void BotState(MobInfo info, ObjectState state);
      void Removed(ObjectId id);
      void Shot(ShotInfo info);
      void DamageApplied(HitInfo hit);
      void BonusPicked(ObjectId actor, int index, Bonus bonus);
      void BonusRecovered(int index);
      void EffectAdded(ObjectId obj, Effect effect);
      void EffectRemoved(ObjectId obj, EffectId effect);
      void AbilityUsed(ObjectId obj, ShotInfo info);
      void UseAbilityFailed(ObjectId obj, AbilityId ability, int shellId);
      void BarsChanged(ObjectId obj, float hp, float mp, BarsChangeReason reason);
      void Moved(ObjectId battleShip, MoveType type);
      void Positioned(ObjectPosition position);
      void Died(ObjectId victim, ObjectId actor, DateTime respawnTime, Cost forceRespawnCost);
      void Collision(ObjectId id1, ObjectId id2, float force);
      void Explosion(ObjectId playerId, int rocketId, ObjectId victim, DateTime time, IList<HitInfo> hits);
      void ShellExplosion(ObjectId playerId, int shellId, Vector3Net pos);
      void BotStateChanged(ObjectId id, TowerState state);
      void Finished();
      void WeaponTypeChanged(ObjectId id, WeaponType weaponType);
   }

   /// <summary>
   /// Extends the listener with the list of bonuses that are unavailable when the battle begins,
   /// and with ping messages that carry the server time.
   /// </summary>
   public interface IBattleEvents : IBattleListener {
      void InitialState(byte[] unavailableBonuses);
      void BattlePing(DateTime when, DateTime serverTime);
   }
}
