/*
 * Fans every IBattleEvents call out to two receivers, calling the first and then the second with
 * identical arguments, so one event stream can feed two consumers at once. Longer chains come from
 * nesting: Tee(a, Tee(b, c)) delivers each event to a, then b, then c. The two pipes are the only
 * state. Events are neither filtered nor copied, so both receivers get the same argument objects.
 */
using System;

namespace TorriRex.Model.Battle.RPC
{
	using global::Common.Nexus;
	using global::Common.Geometry;
	using Types;
	using Config;

	public sealed class BattleEventsTee: IBattleEvents, IBattleListener
	{
		/// <summary>
		/// Neither pipe is checked for null. With a null pipe, every forwarded call throws
		/// NullReferenceException, and if pipe1 is null, pipe2 never receives the event.
		/// </summary>
		public BattleEventsTee(IBattleEvents pipe1, IBattleEvents pipe2)
		{
			_pipe1 = pipe1;
			_pipe2 = pipe2;
		}

		public static BattleEventsTee Instantiate(IBattleEvents pipe1, IBattleEvents pipe2)
		{
			return new BattleEventsTee(pipe1, pipe2);
		}

		public void PlayerRespawned(PlayerInfo info, Int32 where, Single hp, Single mp, Single ox, Single oy)
		{
			// The order is fixed: pipe1 finishes before pipe2 starts. If pipe1 throws, the
			// exception propagates and pipe2 misses this event. Every method below follows the
			// same pattern.
			_pipe1.PlayerRespawned(info, where, hp, mp, ox, oy);
			_pipe2.PlayerRespawned(info, where, hp, mp, ox, oy);
		}

		public void PlayerState(PlayerInfo info, ObjectState state)
		{
			_pipe1.PlayerState(info, state);
			_pipe2.PlayerState(info, state);
		}

		public void BotCreated(MobInfo info)
		{
			_pipe1.BotCreated(info);
			_pipe2.BotCreated(info);
		}

		public void BotState(MobInfo info, ObjectState state)
		{
			_pipe1.BotState(info, state);
			_pipe2.BotState(info, state);
		}

		public void Removed(ObjectId id)
		{
			_pipe1.Removed(id);
			_pipe2.Removed(id);
		}

		public void Shot(ShotInfo info)
		{
			_pipe1.Shot(info);
			_pipe2.Shot(info);
		}

		public void DamageApplied(HitInfo hit)
		{
			_pipe1.DamageApplied(hit);
			_pipe2.DamageApplied(hit);
		}

		public void BonusPicked(ObjectId actor, int index, Bonus bonus)
		{
			_pipe1.BonusPicked(actor, index, bonus);
			_pipe2.BonusPicked(actor, index, bonus);
		}

		public void BonusRecovered(int index)
		{
			_pipe1.BonusRecovered(index);
			_pipe2.BonusRecovered(index);
		}

		public void EffectAdded(ObjectId obj, Effect effect)
		{
			_pipe1.EffectAdded(obj, effect);
			_pipe2.EffectAdded(obj, effect);
		}

		public void EffectRemoved(ObjectId obj, EffectId effect)
		{
			_pipe1.EffectRemoved(obj, effect);
			_pipe2.EffectRemoved(obj, effect);
		}

		public void AbilityUsed(ObjectId obj, ShotInfo info)
		{
			_pipe1.AbilityUsed(obj, info);
			_pipe2.AbilityUsed(obj, info);
		}

		public void UseAbilityFailed(ObjectId obj, AbilityId ability, Int32 shellId)
		{
			_pipe1.UseAbilityFailed(obj, ability, shellId);
			_pipe2.UseAbilityFailed(obj, ability, shellId);
		}

		public void BarsChanged(ObjectId obj, Single hp, Single mp, BarsChangeReason reason)
		{
			_pipe1.BarsChanged(obj, hp, mp, reason);
			_pipe2.BarsChanged(obj, hp, mp, reason);
		}

		public void Moved(ObjectId battleShip, MoveType type)
		{
			_pipe1.Moved(battleShip, type);
			_pipe2.Moved(battleShip, type);
		}

		public void Positioned(ObjectPosition position)
		{
			_pipe1.Positioned(position);
			_pipe2.Positioned(position);
		}

		public void Died(ObjectId victim, ObjectId actor, DateTime respawnTime, Cost forceRespawnCost)
		{
			_pipe1.Died(victim, actor, respawnTime, forceRespawnCost);
			_pipe2.Died(victim, actor, respawnTime, forceRespawnCost);
		}

		public void Collision(ObjectId id1, ObjectId id2, Single force)
		{
			_pipe1.Collision(id1, id2, force);
			_pipe2.Collision(id1, id2, force);
		}

		public void Explosion(ObjectId playerId, Int32 rocketId, ObjectId victim, DateTime time, System.Collections.Generic.IList<HitInfo> hits)
		{
			// hits is a reference, so both pipes get the same list; if pipe1 adds or removes
			// items, pipe2 sees the changed list.
			_pipe1.Explosion(playerId, rocketId, victim, time, hits);
			_pipe2.Explosion(playerId, rocketId, victim, time, hits);
		}

		public void ShellExplosion(ObjectId playerId, Int32 shellId, Vector3Net pos)
		{
			_pipe1.ShellExplosion(playerId, shellId, pos);
			_pipe2.ShellExplosion(playerId, shellId, pos);
		}

		public void BotStateChanged(ObjectId id, TowerState state)
		{
			_pipe1.BotStateChanged(id, state);
			_pipe2.BotStateChanged(id, state);
		}

		public void Finished()
		{
			_pipe1.Finished();
			_pipe2.Finished();
		}

		public void WeaponTypeChanged(ObjectId id, WeaponType weaponType)
		{
			_pipe1.WeaponTypeChanged(id, weaponType);
			_pipe2.WeaponTypeChanged(id, weaponType);
		}

		public void InitialState(byte[] unavailableBonuses)
		{
			// The same array instance goes to both pipes, so any element pipe1 overwrites reaches
			// pipe2 already changed.
			_pipe1.InitialState(unavailableBonuses);
			_pipe2.InitialState(unavailableBonuses);
		}

		public void BattlePing(DateTime when, DateTime serverTime)
		{
			_pipe1.BattlePing(when, serverTime);
			_pipe2.BattlePing(when, serverTime);
		}

		/// <summary>
		/// Set once in the constructor. Either pipe can be any IBattleEvents, including another
		/// BattleEventsTee.
		/// </summary>
		private IBattleEvents _pipe1;
		private IBattleEvents _pipe2;
	} // class BattleEventsTee
} // namespace TorriRex.Model.Battle.RPC
