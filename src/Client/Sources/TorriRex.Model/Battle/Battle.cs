/*
 * Keeps every object of a battle in a dictionary keyed by id and advances them each tick. On the
 * model side a tick first runs bonuses and deals delayed hits that have fallen due, then ticks
 * each object, then drops the ids queued by Remove. Removal is deferred because objects call
 * Remove from inside their own Tick, while the dictionary is being enumerated. Collision reports
 * are kept briefly in a time-ordered deque, so a pair reported from both sides counts once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorriRex.Model.Config;
using Common.Geometry;
using Common.Nexus;

namespace TorriRex.Model.Battle
{
	public class Battle
	{
		/// <summary>
		/// Entries are appended with the current time, so the oldest sit at the front and expire
		/// from there.
		/// </summary>
		readonly Deque<StoredCollision> _collisions = new Deque<StoredCollision>();

		readonly Dictionary<ObjectId, BattleObject> _objects = new Dictionary<ObjectId, BattleObject>();
		readonly List<ObjectId> _toRemove = new List<ObjectId>();
		/// <summary>
		/// Keyed by hit time; each entry is the batch of hits queued by one explosion.
		/// </summary>
		readonly global::Common.Nexus.PriorityQueue<DateTime, IList<DelayedHit>> _delayedHits = new global::Common.Nexus.PriorityQueue<DateTime, IList<DelayedHit>>();

		public readonly BattleInfo Info;
		public readonly Bonuses Bonuses;
		public IBattleListener Listener = NullBattleListener.Instance;

		public static readonly TimeSpan TickLen = TimeSpan.FromMilliseconds(100);
		public static readonly float TickSeconds = (float)TickLen.TotalSeconds;

		internal readonly ILogger Log;

		public Battle(LogMaker.Factory logFactory, BattleInfo info)
		{
			Log = LogMaker.GetCurrentClassLogger(logFactory);
			Info = info;
			Bonuses = new Bonuses(this, info.Bonuses);
			// Bot serials start here, so the first generated id carries 11.
			_botSerial = 10;
		}

		public IEnumerable<BattleObject> Objects { get { return _objects.Values; } }
		protected IEnumerable<BattleMob> Bots { get { return _objects.Values.OfType<BattleMob>(); } }
		protected IEnumerable<BattleShip> Users { get { return _objects.Values.OfType<BattleShip>(); } }
		public GameScene Scene { get { return Info.Scene; } }

		public bool IsPlayer(ObjectId id)
		{
			BattleObject obj;
			return _objects.TryGetValue(id, out obj) && obj is BattleShip;
		}

		int _botSerial;

		public ObjectId GenerateBotId()
		{
			return new ObjectId(666, ++_botSerial);
		}

		public string GetNick(ObjectId id)
		{
			BattleObject obj;
			if (_objects.TryGetValue(id, out obj))
			{
				var ship = obj as BattleShip;
				if (ship != null)
				{
					return ship.Info.Nick;
				}
			}

			return id.ToString();
		}

		public void Tick(bool model, DateTime now)
		{
			if (model)
			{
				Bonuses.Tick(now);
				// Hits due up to half a tick ahead are dealt now: with TickLen 100 ms, a hit at
				// now+40 ms is applied this tick and one at now+60 ms waits for the next.
				var bound = now + MathUtils.Div(TickLen, 2);
				while (_delayedHits.Count > 0 && _delayedHits.Top.Key <= bound)
				{
					var pair = _delayedHits.Pop();
					IList<DelayedHit> hits = pair.Value;
					for (int index = 0; index != hits.Count; ++index)
					{
						DelayedHit hit = hits[index];
						// Passing false skips Listener.DamageApplied for these hits.
						hit.Actor.DealDamage(hit.Victim, hit.Hit, pair.Key, false);
					}
				}
			}

			foreach (BattleObject obj in _objects.Values)
			{
				obj.Tick(model, now);
			}
			// Ids queued by Remove during the loop above are removed only here, after the
			// enumeration has ended.
			foreach (ObjectId id in _toRemove)
			{
				_objects.Remove(id);
			}
			_toRemove.Clear();
		}

		public void Remove(ObjectId id)
		{
			// Only queued: the object stays in Objects until the end of the current or next Tick,
			// although the listener hears of it at once.
			_toRemove.Add(id);
			// Live bots whose master is this id go to Disappear, which schedules their own
			// removal.
			foreach (BattleMob bot in GetPlayerBots(id))
			{
				if (bot.Alive)
				{
					bot.ChangeState(TowerState.Disappear);
				}
			}

			Listener.Removed(id);
		}

		protected void AddPassiveEffects(BattleShip ship, DateTime now)
		{
			foreach (AbilityInfo info in ship.Ship.Abilities.Passive)
			{
				Effect? effect = BattleUtils.MakeEffect(ship.Ship.Abilities, info, now);
				if (effect != null)
				{
					ship.Effects.Add(effect.Value, true);
				}
			}

			foreach (AbilityInfo info in ship.Ship.Abilities.Improve)
			{
				Effect? effect = BattleUtils.MakeEffect(ship.Ship.Abilities, info, now);
				if (effect != null)
				{
					ship.Effects.Add(effect.Value, true);
				}
			}
		}

		public BattleShip AddPlayer(BattleShip ship)
		{
			// Registering also runs Start; an object already stored under the same id is replaced.
			RegisterObject(ship);
			DateTime now = DateTime.UtcNow;
			ship.Effects.Add(EffectsConfig.Make(EffectId.StartInvul, now), true);
			ship.Effects.Add(EffectsConfig.Make(EffectId.StartNonDamage, now), true);
			AddPassiveEffects(ship, now);
			return ship;
		}

		public BattleShip FindShip(ObjectId id)
		{
			return _objects.FindOrDefault(id) as BattleShip;
		}

		public BattleObject FindObject(ObjectId id)
		{
			return _objects.FindOrDefault(id);
		}

		/// <summary>
		/// Unlike Remove, this deletes at once, so it must not run while Tick enumerates the
		/// objects.
		/// </summary>
		public bool RemoveObject(ObjectId id)
		{
			return _objects.Remove(id);
		}

		internal void DelayedHits(DateTime time, IList<DelayedHit> hits)
		{
			_delayedHits.Add(time, hits);
		}

		protected internal void RegisterObject(BattleObject obj)
		{
			_objects[obj.Id] = obj;
			obj.Start();
		}

		internal bool AddCollision(ObjectId id1, ObjectId id2)
		{
			DateTime now = DateTime.UtcNow;
			DateTime bound = now - TimeSpan.FromMilliseconds(200);
			while (_collisions.Count > 0 && _collisions[0].Time < bound)
			{
				_collisions.RemoveFromFront();
			}
			for (int index = 0; index != _collisions.Count; ++index)
			{
				// Only the swapped order matches: after A reports hitting B, a report of B hitting
				// A within 200 ms returns false and is not stored.
				if (_collisions[index].Id2 == id1 && _collisions[index].Id1 == id2)
				{
					return false;
				}
			}
			_collisions.AddToBack(new StoredCollision {Id1 = id1, Id2 = id2, Time = now});
			return true;
		}

		IEnumerable<BattleMob> GetPlayerBots(ObjectId master)
		{
			return Bots.Where(bot => bot.Info.MasterId == master);
		}

		public void Clear()
		{
			_objects.Clear();
		}

		public virtual void KillEvent(BattleShip killerShip, BattleShip victimShip, Types.WeaponType toWeaponType)
		{
		}
	}
}
