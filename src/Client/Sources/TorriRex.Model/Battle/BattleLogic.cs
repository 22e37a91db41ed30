/*
 * Models the objects that fight in a battle: BattleObject holds hit and energy points, effects,
 * shots and the damage pipeline, BattleMob adds a bot's life cycle and BattleAoe an area shot. A
 * fired shot with ready hits is resolved at once through DoHit, PrepareHit (base damage, attacker
 * factors and crits, victim resistance) and DealDamage, which ends in ReceiveDamage and, on the
 * killing blow, Died on the victim and Killed on the attacker's master. Explosions instead queue
 * their hits on the Battle for a later Battle.Tick. An object's tick runs effects and, while
 * alive, regeneration on the model side, then ticks its shots.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using Common.Geometry;
using Common.Nexus;

namespace TorriRex.Model.Battle
{
	public class BattleAoe : BattleShot
	{
		readonly DateTime _boomStart;
		readonly DateTime _boomFinish;
		Vector3Net _center;

		public BattleAoe(BattleObject master, ShotInfo info) : base(master, info)
		{
			// Param is the fuse in seconds: a shot fired at T with Param 1.5 starts damaging at
			// T+1.5 s and stops after the ability's duration for the shot's level.
			_boomStart = info.Time + TimeSpan.FromSeconds(info.Param);
			var abilityInfo = AbilityConfig.Get(info.AbilityId);
			_boomFinish = _boomStart + abilityInfo.Duration(info.Level);
			BoomRadius = abilityInfo.Radius(info.Level);

			BattleObject target = Battle.FindObject(Target);
			// The center is fixed here, on the target's position if it exists, otherwise on
			// TargetPos, which must then have a value; later target movement does not shift it.
			_center = target != null ? target.Pos.Position : info.TargetPos.Value;
		}

		bool _finished;

		static readonly TimeSpan DamageInterval = TimeSpan.FromSeconds(0.1f);

		static TimeSpan PredictTime = TimeSpan.FromMilliseconds(100);

		protected override TimeSpan PredictionTime { get { return PredictTime; } }

		protected override void DoTick(bool model)
		{
			// Damage runs only on the model side; the tick that reaches _boomFinish still booms
			// once, flagged as final, and no later tick does.
			if (model && LastTime >= _boomStart && !_finished)
			{
				_finished = LastTime >= _boomFinish;
				Boom(null, _finished);
			}
		}

		protected override bool Hits(BattleObject obj, float radius)
		{
			// Squared distances avoid a root: with radius 5 and object size 1, an object is in
			// range when its squared distance is below 36.
			if (_center.SDistance(obj.Pos.Position) < MathUtils.Sqr(radius + obj.Size))
			{
				DateTime lastDamaged;
				// Each object is hit at most once per 0.1 s of shot time; the time is stored here,
				// so returning true already counts as a hit.
				if (!_lastDamaged.TryGetValue(obj.Id, out lastDamaged) || lastDamaged + DamageInterval <= LastTime)
				{
					_lastDamaged[obj.Id] = LastTime;
					return true;
				}
			}
			return false;
		}

		public static bool IsInstantlyExploded(float distance, float velocity)
		{
			// Distance covered within the 100 ms prediction time: at velocity 50, anything closer
			// than 5 explodes at once.
			return distance < velocity*PredictTime.TotalSeconds;
		}

		readonly IDictionary<ObjectId, DateTime> _lastDamaged = new Dictionary<ObjectId, DateTime>();
	}

	public class BattleMob : BattleObject
	{
		DateTime _lifeEnd;
		MobInfo _info;

		public BattleMob(Battle battle, MobInfo info) : base(battle, info.Id, info.CreationPos)
		{
			_info = info;
			_params = BotsConfig.BotParams[info.Type];
			RespawnHp(MaxHp);
			// A zero LifeTime means the bot never expires on its own.
			_lifeEnd = _params.LifeTime == TimeSpan.Zero ? DateTime.MaxValue : DateTime.UtcNow + _params.LifeTime;
		}

		public MobInfo Info { get { return _info; } }

		public Damage Damage
		{
			get
			{
				MobInfo info = Info;
				// Values from MobInfo override the BotsConfig defaults only when positive;
				// BaseMaxHp below follows the same rule.
				return info.Damage.Amount > 0 ? Info.Damage : _params.Damage;
			}
		}
		/// <summary>
		/// A mob without a valid master counts as its own master, so kills it makes are credited to
		/// itself.
		/// </summary>
		public override ObjectId MasterId { get { return _info.MasterId.Valid ? _info.MasterId : Id; } }
		protected override float BaseMaxHp { get { return Info.MaxHp > 0 ? Info.MaxHp : _params.MaxHealth; } }
		protected override float BaseMaxMp { get { return 0; } }
		public override float Size { get { return 1; } }
		public override Vector3Net GunOffset { get { return Vector3Net.Zero; } }

		readonly BotParams _params;
		DateTime _removeTime = DateTime.MaxValue;

		public void ChangeState(TowerState state)
		{
			// Repeated states are ignored, and once a removal time is set no state can change
			// again, so Death after Disappear, or the reverse, is dropped.
			if (state != _info.State && _removeTime == DateTime.MaxValue)
			{
				_info.State = state;
				if (state == TowerState.Disappear || state == TowerState.Death)
				{
					// Zeroing Hp marks the mob dead; the lifetime is cleared so it cannot trigger
					// Disappear, and removal follows 10 s later.
					Hp = 0;
					_lifeEnd = DateTime.MaxValue;
					Battle.Log.Info("state changed {0} {1} {2}", state, Id, Info.Type);
					_removeTime = DateTime.UtcNow + TimeSpan.FromSeconds(10);
				}
				Battle.Listener.BotStateChanged(Id, state);
			}
		}

		protected override void Died(BattleObject actor, TorriRex.Model.Config.DamageType damageType)
		{
			base.Died(actor, damageType);
			ChangeState(TowerState.Death);
		}

		internal override void Tick(bool model, DateTime now)
		{
			base.Tick(model, now);

			if (model)
			{
				// Removal wins over lifetime; Battle.Remove only queues the id, so calling it
				// while Battle.Tick enumerates objects is allowed.
				if (now >= _removeTime)
				{
					Battle.Remove(Id);
				}
				else if (now >= _lifeEnd)
				{
					ChangeState(TowerState.Disappear);
				}
			}
		}

		protected override int GetWeaponGrade(Types.WeaponType weaponType)
		{
			return 1;
		}

		public override Damage GetDamage(HitInfo info)
		{
			return Damage;
		}

		protected override void NotifyState(ObjectState state)
		{
			Battle.Listener.BotState(Info, state);
		}

		public override Damage GetDamageForTarget(WeaponType wt, float distance, BattleObject victim)
		{
			DamageType type = DamageTypeUtils.ToDamageType(wt);
			// Distance is not used: base damage 10 with own factor 1.5 and victim resistance 0.8
			// gives 12.
			return Damage * Effects.GetDamageFactor(type) * victim.Effects.GetDamageResistance(type);
		}
	}

	public abstract class BattleObject
	{
		protected internal readonly Battle Battle;
		public readonly ObjectId Id;

		/// <summary>
		/// One list per thread, shared by all objects; it is created or emptied at each object's
		/// Tick and collects rocket ids exploded while that object's shots tick, so Shots is not
		/// changed during enumeration. Explosion adds to it, so it needs a Tick to have run on that
		/// thread.
		/// </summary>
		[ThreadStatic] static List<int> _removedRockets;
		public readonly Effects Effects;

		float _hp;
		float _mp;
		DateTime _lastTimeDamaged = DateTime.MinValue;
		DateTime _lastTimeMove;
		DateTime _lastTimeShot;
		DateTime _lastTimeEnergyReduce = DateTime.MinValue;
		DateTime _lastHpRegen; // Время крайнего расчета реген hp,
		DateTime _lastMpRegen; // Время крайнего расчета реген mp,

		protected BattleObject(Battle battle, ObjectId id, Vector3Net? pos = null)
		{
			Battle = battle;
			Id = id;
			_hp = 0;
			_mp = 0;
			Effects = new Effects(this, 2.0f);
			if (pos.HasValue)
			{
				_pos.Position = pos.Value;
			}
		}

		public abstract ObjectId MasterId { get; }

		static readonly TimeSpan HpRegenDelayReceiveShoot = TimeSpan.FromSeconds(4);
		static readonly TimeSpan HpRegenDelayMovement = TimeSpan.FromSeconds(2);
		static readonly TimeSpan HpRegenDelayShoot = TimeSpan.FromSeconds(3);
		static readonly TimeSpan HpRegenInterval = TimeSpan.FromSeconds(1);
		static readonly TimeSpan EnergyRegenDelay = TimeSpan.FromSeconds(5);
		static readonly TimeSpan EnergyRegenInterval = TimeSpan.FromSeconds(1);

		public bool Alive { get { return _hp > 0; } }

		public float Hp
		{
			get { return _hp; }
			// Writes are ignored once dead, so damage and healing cannot move Hp from zero; only
			// RespawnHp can. Values are clamped to [0, MaxHp].
			internal set{ if (Alive) _hp = MathUtils.Clamp(value, 0, MaxHp);}
		}
		public float Mp {
			get { return _mp; }
			internal set
			{
				// Any drop in energy restarts the 5 s wait before energy regenerates.
				if (value < _mp)
				{
					_lastTimeEnergyReduce = DateTime.UtcNow;
				}
				_mp = MathUtils.Clamp(value, 0, MaxMp);
			} }
		public float MaxHp { get { return BaseMaxHp*Effects.MaxHpFactor; } }
		public float MaxMp { get { return BaseMaxMp; } }
		public BattleShip MasterShip { get { return Battle.FindShip(MasterId); } }
		public BattleObject Master { get { return Battle.FindObject(MasterId); } }
		public abstract float Size { get; }
		public abstract Vector3Net GunOffset { get; }

		public Vector3Net GunPosition
		{
			get { return Pos.Position + Pos.Rotation*GunOffset; }
		}

		/// <summary>
		/// Below 20% of MaxHp: 19 of 100 is low, 20 is not.
		/// </summary>
		public bool IsLowHealth { get { return _hp*5 < MaxHp; } }

		public bool IsStandStill { get { return _lastTimeMove + TimeSpan.FromMilliseconds(100) < DateTime.UtcNow; } }

		public event Action<BonusType> BonusPicked;

		ObjectPosition _pos;
		List<KeyValuePair<int, float>> _crits;

		public ObjectPosition Pos { get { return _pos; } }

		public DateTime LastRespawn { get; protected set; }

		protected abstract float BaseMaxHp { get; }
		protected abstract float BaseMaxMp { get; }

		CooldownState _weaponCooldownsState;

		public readonly IDictionary<int, BattleShot> Shots = new Dictionary<int, BattleShot>();

		public void Start()
		{
			_lastHpRegen = DateTime.UtcNow;
			_lastMpRegen = _lastHpRegen;
		}

		public void Init(ObjectState state)
		{
			LastRespawn = DateTime.UtcNow;
			_pos = state.Position;
			// Hit points are set directly because the Hp setter ignores writes while the object
			// still has zero Hp and counts as dead.
			RespawnHp(state.Hp);
			Mp = state.Mp;
			NotifyState(state);
			foreach (Effect effect in state.Effects)
			{
				Effects.Add(effect, true);
			}
		}

		public ObjectState MakeState()
		{
			return new ObjectState
			{
				Position = _pos,
				Hp = Hp,
				Mp = Mp,
				Effects = Effects
			};
		}

		public void UpdateBars(float hp, float mp, BarsChangeReason reason)
		{
			// Target values are turned into deltas so AddBars clamps them and reports the real
			// change.
			AddBars(hp - Hp, mp - Mp, reason);
		}

		protected void RespawnHp(float hp)
		{
			_hp = hp;
		}

		TimeSpan WeaponDelay(WeaponType wt)
		{
			var config = WeaponConfig.Get(wt);
			return MathUtils.Mul(config.Cooldown, this.Effects.CooldownFactor);
		}

		public CooldownState? WeaponCooldownState(WeaponType wt, DateTime now)
		{
			// One cooldown is stored for all weapon types; it is returned only while its end lies
			// after now.
			CooldownState state = _weaponCooldownsState;
			if (state.End > now)
			{
				return state;
			}
			return null;
		}

		public void SetWeaponCooldownState(WeaponType wt, DateTime now)
		{
			if (wt != WeaponType.Laser)
			{
				_weaponCooldownsState = new CooldownState(now, WeaponDelay(wt), 0);
			}
		}

		public void ReceiveDamage(HitInfo hit, BattleObject actor, DateTime now, bool notify)
		{
			bool wasAlive = Alive;
			Hp -= hit.Damage.Amount;
			Battle.Log.Info("time {0}, dmg: {1}, hit {2}", DateTime.UtcNow, hit.Damage.Amount, hit);
			_lastTimeDamaged = now;
			DamageReceived(wasAlive, actor, hit, notify);
		}

		public BattleRocket CreateRocket(ShotInfo info)
		{
			// Only rockets with a positive Param become tracked shots; a shot already stored under
			// the same id is replaced.
			if (info.WeaponType == WeaponType.Rocket && info.Param > 0.00001f)
			{
				var rocket = new BattleRocket(this, info);
				Shots[info.Id] = rocket;
				return rocket;
			}
			return null;
		}

		public void RemoveShot(int id)
		{
			Shots.Remove(id);
		}

		internal void Explosion(int id, ObjectId victim, DateTime time, IList<DelayedHit> hits)
		{
			if (id != 0)
			{
				_removedRockets.Add(id);
			}
			// The hits are dealt by Battle.Tick once their time falls within half a tick; the
			// listener is told now.
			Battle.DelayedHits(time, hits);
			Battle.Listener.Explosion(Id, id, victim, time,
				hits == null ? null : hits.Select(hit => hit.Hit).ToList());
		}

		public void Fire(ShotInfo info)
		{
			info.Level = GetWeaponGrade(info.WeaponType);
			_lastTimeShot = info.Time;
			SetWeaponCooldownState(info.WeaponType, info.Time);
			if (info.Hits == null)
			{
				// Without hits, only a pending crit is bound to the shot id, so a later hit
				// carrying that id can use it.
				PrepareDamage(info.Id);
			}
			else
			{
				for (int index = 0; index != info.Hits.Length; ++index)
				{
					HitInfo hit = info.Hits[index];
					// Each hit is resolved at once without notify and written back, so the array
					// sent to Listener.Shot carries the final damage and effects.
					hit.Actor = Id;
					hit.ShootId = info.Id;
					// Only the type is set here; PrepareHit replaces the damage with GetDamage.
					hit.Damage = new Damage {Type = DamageTypeUtils.ToDamageType(info.WeaponType)};
					DoHit(ref hit, false);
					info.Hits[index] = hit;
				}
			}
			CreateRocket(info);
			Battle.Listener.Shot(info);
		}

		protected abstract int GetWeaponGrade(WeaponType weaponType);
		public abstract Damage GetDamage(HitInfo info);
		protected abstract void NotifyState(ObjectState state);

		public virtual float GetWeaponResistance(WeaponType wt)
		{
			return 1;
		}

		public abstract Damage GetDamageForTarget(WeaponType wt, float distance, BattleObject victim);

		public void ChangePosition(ObjectPosition position, bool local = false)
		{
			// Dead objects and insignificant moves are ignored; only non-local moves pick up
			// bonuses, applied before the new position is stored.
			if (Alive && position.SignificantDifference(_pos))
			{
				if (!local)
				{
					int index = Battle.Bonuses.TryPickup(position.Position, Size);
					if (index >= 0)
					{
						ApplyBonus(index);
					}
				}
				_pos = position;
				_lastTimeMove = DateTime.UtcNow;
				Battle.Listener.Positioned(position);
			}
		}

		internal void DoHit(ref HitInfo info, bool notify)
		{
			var now = DateTime.UtcNow;
			BattleObject victim = this.Battle.FindObject(info.Victim);
			if (PrepareHit(ref info, now, victim))
			{
				DealDamage(victim, info, now, notify);
			}
		}

		internal bool PrepareHit(ref HitInfo info, DateTime now, BattleObject victim)
		{
			// A hit fails if the victim is missing or dead, if this object is dead and the damage
			// type cannot act after death, or if almost no damage is left.
			if (victim == null || !victim.Alive)
			{
				Battle.Log.Debug("Hit failed, no victim: {0}", victim);
				return false;
			}
			info.Damage = GetDamage(info);
			if (!Alive && !info.Damage.Type.CanDamageAfterDeath())
			{
				Battle.Log.Debug("Hit failed, dead: {0}", this);
				return false;
			}
			// Order matters: attacker factors and crit, then the ability bonus, then the victim's
			// resistance and hit effects.
			Amplify(ref info.Damage, info.ShootId);
			AmplifyAbility(ref info.Damage, info.AbilityId);
			victim.Resist(this, ref info, now);
			if (info.Damage.Amount <= 0.0001f)
			{
				Battle.Log.Debug("Hit failed, no damage: {0}", info);
				return false;
			}
			return true;
		}

		protected virtual void Died(BattleObject actor, DamageType damageType)
		{
			NotifyDied(actor.Id);
		}

		protected virtual void NotifyDied(ObjectId actorId)
		{
			this.Battle.Listener.Died(Id, actorId, DateTime.MinValue, Cost.Zero);
		}

		protected virtual void Killed(BattleObject victim, DamageType damageType)
		{
		}

		protected internal virtual void DealDamage(BattleObject victim, HitInfo hit, DateTime now, bool notify)
		{
			victim.ReceiveDamage(hit, this, now, notify);
		}

		protected virtual void DamageReceived(bool wasAlive, BattleObject actor, HitInfo hit, bool notify)
		{
			if (notify)
			{
				Battle.Listener.DamageApplied(hit);
			}
			if (wasAlive && !Alive)
			{
				// Death is credited to the actor's master; for a mob with a master that is the
				// master's object, not the mob.
				BattleObject battleActor = actor.Master;
				Died(battleActor, hit.Damage.Type);
				battleActor.Killed(this, hit.Damage.Type);
			}
		}

		protected virtual void Amplify(ref Damage damage, int shootId)
		{
			// Example: 20 damage with factor 1.5 gives 30; a stored crit of 2 for this shot id
			// makes it 60 and is used up.
			damage.Amount *= Effects.GetDamageFactor(damage.Type);

			if (_crits != null)
			{
				for (int index = 0; index != _crits.Count; ++index)
				{
					if (_crits[index].Key == shootId)
					{
						damage.IsCrit = true;
						damage.Amount *= _crits[index].Value;
						_crits.RemoveAt(index);
						break;
					}
				}
			}
		}

		protected virtual void AmplifyAbility(ref Damage damage, AbilityId abilityId)
		{
		}

		protected internal virtual void Resist(BattleObject actor, ref HitInfo hit, DateTime now)
		{
			hit.Damage.Amount *= Effects.GetDamageResistance(hit.Damage.Type);

			WeaponType wt = hit.Damage.Type.ToWeaponType();
			// Reset so a hit without effects carries null; ability damage never brings effects.
			hit.Effects = null;
			if (wt != WeaponType.Ability)
			{
				// Effects are drawn from the attacker, each weakened by this object's resistance
				// before it is applied and recorded on the hit.
				List<Effect> hitEffects = actor.Effects.GetRandomHitEffects(now, actor.WeaponDelay(wt));
				if (hitEffects != null)
				{
					for (int index = 0; index != hitEffects.Count; ++index)
					{
						Effect effect = hitEffects[index];
						Effects.Resist(ref effect);
						Effects.Add(effect, false);
						if (hit.Effects == null)
						{
							hit.Effects = new List<Effect>();
						}
						hit.Effects.Add(effect);
					}
				}
			}
		}

		protected virtual float HpRegenRate { get { return 0; } }
		protected virtual float MpRegenRate { get { return 0; } }

		internal virtual void Tick(bool model, DateTime now)
		{
			if (model)
			{
				Effects.Tick(now);
				if (Alive)
				{
					Regenerate(now);
				}
			}
			if (_removedRockets == null)
			{
				_removedRockets = new List<int>();
			} else
			{
				_removedRockets.Clear();
			}
			foreach (var shot in this.Shots.Values)
			{
				shot.Tick(model, now);
			}
			for (int index = 0; index != _removedRockets.Count; ++index)
			{
				Shots.Remove(_removedRockets[index]);
			}
		}

		public void AddBars(float hp, float mp, BarsChangeReason reason)
		{
			// Tiny changes are ignored; deltas are measured again after clamping, so at 90 of 100
			// hp a +30 reports +10, and a dead object reports no hp change.
			if (Math.Abs(hp) > 0.00001f || Math.Abs(mp) > 0.00001f)
			{
				float beginHp = Hp;
				float beginMp = Mp;
				Hp += hp;
				Mp += mp;
				hp = Hp - beginHp;
				mp = Mp - beginMp;
				if (Math.Abs(hp) > 0.00001f || Math.Abs(mp) > 0.00001f)
				{
					BarsChanged(hp, mp, reason);
				}
			}
		}

		internal void PrepareDamage(int id)
		{
			// NextCrit is consumed by the first shot with a nonzero id, storing its factor under
			// that id for Amplify.
			if (id != 0 && Effects.IsActive(EffectId.NextCrit))
			{
				Utils.CreateAndAdd(ref _crits, new KeyValuePair<int, float>(id, Effects.GetFactor(EffectId.NextCrit)));
				Effects.Remove(EffectId.NextCrit);
			}
		}

		void ApplyBonus(int index)
		{
			Bonus bonus = Battle.Bonuses[index];
			DateTime now = DateTime.UtcNow;
			var isTutorial = Battle.Info.Scene == GameScene.Tutorial;
			switch (bonus.Type)
			{
				case BonusType.Damage:
					var id = isTutorial ? EffectId.TutorialDoubleDamage : EffectId.DoubleDamage;
					Effects.Add(EffectsConfig.Make(id, now), true);
					break;
				case BonusType.Health:
					// In the tutorial a health bonus adds the whole MaxHp and a damage bonus uses
					// its own effect; otherwise Amount is a fraction of the maximum.
					float hp = isTutorial ? MaxHp : MaxHp * bonus.Amount;
					AddBars(hp, 0, BarsChangeReason.Bonus);
					break;
				case BonusType.Energy:
					AddBars(0, MaxMp* bonus.Amount, BarsChangeReason.Bonus);
					break;
			}
			if (BonusPicked != null) BonusPicked(bonus.Type);
			Battle.Listener.BonusPicked(Id, index, bonus);
		}

		void Regenerate(DateTime now)
		{
			float hp = 0;
			float mp = 0;
			if (Mp < MaxMp)
			{
				mp += MpRegenRate*RegenSeconds(ref _lastMpRegen, EnergyRegenInterval, MpRegenStart(), now);
			}
			if (Hp < MaxHp)
			{
				// HealAmount applies at once, while rate-based regeneration waits for
				// HpRegenStart.
				hp = Effects.HealAmount;
				hp += HpRegenRate*RegenSeconds(ref _lastHpRegen, HpRegenInterval, HpRegenStart(), now);
			}
			AddBars(hp, mp, BarsChangeReason.Regeneration);
		}

		static float RegenSeconds(ref DateTime last, TimeSpan interval, DateTime start, DateTime now)
		{
			// Pays out the seconds since last: with start 10.0, last 8.0 and now 10.3, last jumps
			// to start and 0.3 is returned; then nothing until a full interval passes, so at 11.3
			// it returns 1.0.
			if (start < now)
			{
				bool forward = false;
				if (last < start)
				{
					last = start;
					forward = true;
				}
				if (forward || last + interval <= now)
				{
					float result = (float)(now - last).TotalSeconds;
					last = now;
					return result;
				}
			}
			return 0;
		}

		DateTime HpRegenStart()
		{
			// Latest of three delays: damaged at 0 s, moved at 3 s and shot at 1 s give a start of
			// max(4, 5, 4) = 5 s.
			DateTime result = _lastTimeDamaged + HpRegenDelayReceiveShoot;
			result = MathUtils.Max(result, _lastTimeMove + HpRegenDelayMovement);
			result = MathUtils.Max(result, _lastTimeShot + HpRegenDelayShoot);
			return result;
		}

		DateTime MpRegenStart()
		{
			return _lastTimeEnergyReduce + EnergyRegenDelay;
		}

		protected virtual void BarsChanged(float deltaHp, float deltaMp, BarsChangeReason reason)
		{
			Battle.Listener.BarsChanged(Id, deltaHp, deltaMp, reason);
		}
	}

	public static class BattleObjectUtils
	{
		public static bool CanDealDamage(this BattleObject obj)
		{
			// StartNonDamage is added when a player joins, so this stays false until that effect
			// ends.
			return !obj.Effects.IsActive(EffectId.StartNonDamage);
		}
	}
}
