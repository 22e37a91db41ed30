/*
 * Models a player's ship in a battle: it validates and applies ability use, damage, boosts,
 * respawns and cooldowns, and reports each change to Battle.Listener and BattleStats. Commands
 * arrive through the explicit IBattleActions members. Shots, hits and position updates are routed
 * through Actor, so a ship can act for itself or for a mob it owns. Damage flows GetDamage →
 * Amplify → AmplifyAbility → the victim's Resist → DealDamage. Per-ability cooldowns live in a
 * dictionary that is cleared on respawn and by CooldownReset. Tick drives an automatic respawn
 * once RespawnTime has passed after Died.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Common.Nexus;
using Common.Geometry;
using TorriRex.Model.Types;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using Random = Common.Nexus.Random;

namespace TorriRex.Model.Battle
{
  public class BattleShip : BattleObject, IBattleActions
  {
    private const float MaxDamageCoef = 1.15f;
    private const float MinDamageCoef = 0.9f;
    private const float DistForMaxDamage = 5;
    private const float DistForMinDamage = 50;
    /// <summary>
    /// Laser damage scales linearly with distance: the slope is (0.9 − 1.15) / (50 − 5) ≈ −0.00556
    /// per unit, and the intercept is about 1.1778. So distance 5 gives 1.15, 20 gives about 1.067,
    /// and 50 gives 0.9; GetDamage clamps the result outside that range.
    /// </summary>
    private const float KDamageCoef = (MinDamageCoef - MaxDamageCoef) / (DistForMinDamage - DistForMaxDamage);
    private const float BDamageCoef = MaxDamageCoef - KDamageCoef * DistForMaxDamage;

    /// <summary>
    /// Abilities that CreateShot turns into a BattleRocket.
    /// </summary>
    public static readonly HashSet<AbilityId> RocketAbilities = new HashSet<AbilityId>() {
      AbilityId.Fireball, AbilityId.MegaFireball,
    };
    /// <summary>
    /// Abilities that CreateShot turns into a BattleAoe.
    /// </summary>
    private static readonly HashSet<AbilityId> AoeAbilities = new HashSet<AbilityId>() {
      AbilityId.Cannonball, AbilityId.MegaCannonball, AbilityId.Firestorm, AbilityId.Lightning
    };

    public readonly PlayerInfo Info;
    private readonly IBugReporter _bugReporter;
    /// <summary>
    /// Active cooldown per ability, overwritten on each use and removed by UseAbilityFailed,
    /// CooldownReset or respawn.
    /// </summary>
    private readonly Dictionary<AbilityId, CooldownState> _abilityCooldownStates = new Dictionary<AbilityId, CooldownState>();
    public DateTime RespawnTime;
    /// <summary>
    /// Last spawn point passed to Respawn, reused when a later call gives none.
    /// </summary>
    private int? _respawnPoint;

    public bool ForceBlocked;
    public bool ForceBoostBlocked;

    public BattleShip(Battle battle, PlayerInfo info, IBugReporter bugReporter)
      : base(battle, info.Id)
    {
      Info = info;
      _bugReporter = bugReporter;
      Stats = new BattleStats(info.Id, info.Ship.Id, info.Premium, Battle.Scene);
      // Bonuses this ship picks up are recorded in its stats.
      BonusPicked += Stats.Bonus;
    }

    #region IBattleActions
    /// <summary>
    /// Applies a hit from one of this ship's abilities, after checking that the ability is learned.
    /// A missing or dead victim is ignored silently. RocketSlower may also deal damage, and in
    /// every case it adds its slow effect.
    /// </summary>
    void IBattleActions.AbilityHit(HitInfo info)
    {
      var level = Ship.Abilities.Level(info.AbilityId);
      if (level == 0) throw new InvalidOperationException($"Tried to hit with not learned ability {this}: {info}");

      var victim = Battle.FindObject(info.Victim);

      if (victim == null || !victim.Alive)
      {
        return;
      }

      var abilityInfo = AbilityConfig.Get(info.AbilityId);

      // Only damage abilities and RocketSlower are allowed to deal damage here; any other ability
      // is logged and deals nothing.
      if (!abilityInfo.IsDamage && info.AbilityId != AbilityId.RocketSlower)
      {
        Battle.Log.Error("Unexpected ability: {0}", info);
      }
      else
      {
        info.Actor = Id;
        info.Damage = GetDamage(info);
        Amplify(ref info.Damage, info.ShootId);
        AmplifyAbility(ref info.Damage, info.AbilityId);
        var now = DateTime.UtcNow;
        victim.Resist(this, ref info, now);
        DealDamage(victim, info, now, true);
      }
      
      if (info.AbilityId == AbilityId.RocketSlower)
      {
        var now = DateTime.UtcNow;
        var levELL = Effect.Make(abilityInfo, level, now);
        if (levELL != null) victim.Effects.Add(levELL.Value);

        // The silence bonus depends on this ship having the ImprRocketSlower effect active; the
        // victim's own effects play no part.
        if (Effects.IsActive(EffectId.ImprRocketSlower))
        {
          var silenceLevel = Ship.Abilities.Level(AbilityId.ImprRocketSlower);
          var silenceEf = Effect.Make(EffectId.Silence, AbilityConfig.Get(AbilityId.ImprRocketSlower), silenceLevel, now);
          if (silenceEf != null) victim.Effects.Add(silenceEf.Value);
        }
      }
    }

    /// <summary>
    /// Carries out an ability this ship uses. A Dead state fails quietly after notifying the
    /// listener, and any other non-Ready state throws. On success it charges mana, resolves hits or
    /// effects, sets the cooldown, and then applies the bar changes in a single AddBars call.
    /// </summary>
    void IBattleActions.UseAbility(ShotInfo info)
    {
      var state = AbilityState(info.AbilityId, info.Time);
      if (state != Model.Battle.AbilityState.Ready)
      {
        Battle.Listener.UseAbilityFailed(Id, info.AbilityId, info.ShellId);
        if (state == Model.Battle.AbilityState.Dead) return;
        throw new Exception(string.Format("Invalid ability state: {0}, {1}, mana={2},manacost={3}", info, state, Mp,
          AbilityConfig.Get(info.AbilityId).Mana(Ship.Abilities.Level(info.AbilityId))));
      }

      var lev = Ship.Abilities.Level(info.AbilityId);
      info.Level = lev;
      var abilityInfo = AbilityConfig.Get(info.AbilityId);
      var mana = abilityInfo.Mana(lev);

      var dMp = 0.0f;
      var dHp = 0.0f;

      if (mana > 0)
      {
        dMp -= mana;
        Stats.UseManaOnAbility(mana);
      }

      if (abilityInfo.IsDamage)
      {
        // Without precomputed hits the damage is prepared for later resolution under the shell id;
        // with them, each hit is stamped with this ship and shell and resolved at once.
        if (info.Hits == null) PrepareDamage(info.ShellId);
        else
        {
          for (var i = 0; i != info.Hits.Length; ++i)
          {
            var hit = info.Hits[i];
            hit.Actor = Id;
            hit.ShootId = info.ShellId;
            hit.Damage = new Damage {Type = DamageType.Effect};
            DoHit(ref hit, false);
            info.Hits[i] = hit;
          }
        }
      }

      if (info.AbilityId.IsEffect())
      {
        // MaxHp is read before the effect is added, so dHp is the rise in MaxHp. For example,
        // going from 1000 to 1200 also raises current Hp by 200.
        var oldHp = MaxHp;
        var eff = BattleUtils.MakeEffect(Ship.Abilities, info.AbilityId, DateTime.UtcNow);
        if (eff == null) throw new InvalidOperationException($"Effect for ability not found: {info}");
        Effects.Add(eff.Value);
        var effect = eff.Value;
         
        if (effect.Id == EffectId.AddHealth)
        {
          dHp += MaxHp - oldHp;
        }
      }
      else if (info.AbilityId == AbilityId.CooldownReset)
      {
        // The CooldownReset ability's own cooldown is written after this clear, at the end of the
        // method, so it is the only cooldown left.
        _abilityCooldownStates.Clear();
      }
      else if (info.AbilityId == AbilityId.Tower)
      {
        if (info.TargetPos == null) throw new Exception($"Tower w/o position: {info}");
        // Tower hit points come from the ability's DamageParam, and its cannon damage from Damage,
        // both at the ship's tier.
        var mi =
          new MobInfo
          {
            Id = Battle.GenerateBotId(),
            MasterId = Id,
            Type = BotType.AbilityTower,
            CreationPos = info.TargetPos.Value,
            State = TowerState.Initializing,
            MaxHp = (int) abilityInfo.DamageParam(lev, ShipConfig.Tier(Ship.Id)),
            Damage = new Damage(abilityInfo.Damage(lev, ShipConfig.Tier(Ship.Id)), DamageType.Cannon)
          };
        var t = new BattleMob(Battle, mi);
        Battle.RegisterObject(t);
        Battle.Listener.BotCreated(mi);
      }
      else
      {
        CreateShot(info);
      }

      _abilityCooldownStates[info.AbilityId] = new CooldownState(info.Time, abilityInfo.Cooldown(lev), info.ShellId);
      AddBars(dHp, dMp, BarsChangeReason.Ability);
      Battle.Listener.AbilityUsed(Id, info);
    }

    /// <summary>
    /// A boost costs the template's BoostOxlad, multiplied by the ImprBursts effect amount while
    /// that effect is active.
    /// </summary>
    void IBattleActions.Move(MoveType type)
    {
      if (type == MoveType.Boost)
      {
        var boostCoef = Effects.IsActive(EffectId.ImprBursts) ? Effects[EffectId.ImprBursts].Amount : 1f;
        AddBars(0, -Ship.Template.BoostOxlad * boostCoef, BarsChangeReason.Boost);
      }

      Battle.Listener.Moved(Id, type);
    }

    /// <summary>
    /// Hits, shots and positions are accepted only for this ship or a mob it controls; anything
    /// else goes to the bug reporter.
    /// </summary>
    void IBattleActions.Hit(HitInfo info)
    {
      Battle.Log.Debug("Hit {0}", info);
      var actor = Actor(info.Actor);
      if (actor != null)
      {
        actor.DoHit(ref info, true);
      }
      else
      {
        _bugReporter.BugReport("Hit is not allowed for {1}: {0}", info, Id);
      }
    }

    void IBattleActions.Shot(ShotInfo info)
    {
      Battle.Log.Debug("Shot {0}", info);
      var actor = Actor(info.ActorId);
      if (actor != null)
      {
        actor.Fire(info);
      }
      else
      {
        _bugReporter.BugReport("Shot is not allowed: {0}", info);
      }
    }

    void IBattleActions.Position(ObjectPosition pos)
    {
      var actor = Actor(pos.Id);
      if (actor != null)
      {
        actor.ChangePosition(pos);
      }
      else
      {
        _bugReporter.BugReport("Position is not allowed: {0}", pos);
      }
    }

    /// <summary>
    /// A weapon type that the template cannot set is ignored without notifying anyone.
    /// </summary>
    void IBattleActions.ChangeWeaponType(WeaponType weaponType)
    {
      if (Ship.Template.SettableWeapons.CanSetWeapon(weaponType))
      {
        Ship.WeaponType = weaponType;
        Battle.Listener.WeaponTypeChanged(Id, weaponType);
      }
    }

    void IBattleActions.BotChangeState(ObjectId id, TowerState state)
    {
      var mob = Actor(id) as BattleMob;
      if (mob != null)
      {
        mob.ChangeState(state);
      }
      else
      {
        _bugReporter.BugReport("BotChangeState is not allowed: {0}, {1}", id, state);
      }
    }

    void IBattleActions.Collision(ObjectId other, float force)
    {
      // The listener is told only when Battle.AddCollision accepts the pair.
      if (Battle.AddCollision(Id, other))
      {
        Battle.Listener.Collision(Id, other, force);
      }
    }

    void IBattleActions.ShellExplosion(int shellId, Vector3Net pos)
    {
      Battle.Listener.ShellExplosion(Id, shellId, pos);
    }

    void IBattleActions.ConsumeMp(float amount, BarsChangeReason reason)
    {
      // Amounts up to 1e-5, including negative ones, change nothing.
      if (amount > 1e-5)
      {
        AddBars(0, -amount, reason);
      }
    }
    #endregion

    public static float AverageLaserDps { get { return WeaponConfig.Get(WeaponType.Laser).Dps() * 0.95555556f; } }
    public Ship Ship { get { return Info.Ship; } }
    public BattleStats Stats { get; private set; }
    public float MotorForce { get { return Ship.MotorForce * Effects.SpeedFactor; } }
    public float BoostPower { get { return Ship.BoostPower * Effects.BoostFactor; } }
    public bool Blocked { get { return !Alive || ForceBlocked; } }
    public bool MovementBlocked { get { return Blocked || Effects.IsActive(EffectId.Freezing); } }
    public bool BoostBlocked { get { return Blocked || ForceBoostBlocked; } }
    public Cost ForceRespawnCost { get { return new Cost(Currency.Gold, 2); } }

    public override ObjectId MasterId { get { return Id; } }
    protected override float BaseMaxHp { get { return Ship.MaxHp; } }
    protected override float BaseMaxMp { get { return Ship.MaxMp; } }

    public override float Size { get { return Ship.Template.Size; } }
    public override Vector3Net GunOffset { get { return Ship.Template.GunPosition; } }

    /// <summary>
    /// Returns the stored cooldown only while it is still running at now; a cooldown that has ended
    /// counts as none.
    /// </summary>
    public CooldownState? AbilityCooldownState(AbilityId id, DateTime now)
    {
      CooldownState state;
      if (_abilityCooldownStates.TryGetValue(id, out state) && state.End > now) return state;
      return null;
    }

    /// <summary>
    /// Records the cooldown of an ability used elsewhere, without charging mana or creating
    /// effects; it clears every cooldown first for CooldownReset.
    /// </summary>
    public void AbilityUsed(ShotInfo info)
    {
      var abilityInfo = AbilityConfig.Get(info.AbilityId);
      var lev = Ship.Abilities.Level(info.AbilityId);
      if (info.AbilityId == AbilityId.CooldownReset)
      {
        _abilityCooldownStates.Clear();
      }

      _abilityCooldownStates[info.AbilityId] = new CooldownState(info.Time, abilityInfo.Cooldown(lev), info.Id);
    }

    /// <summary>
    /// Removes the cooldown only when it belongs to the failed shell, so a failure report for an
    /// older shell cannot cancel a newer use.
    /// </summary>
    public void UseAbilityFailed(AbilityId ability, int shellId)
    {
      CooldownState state;
      if (_abilityCooldownStates.TryGetValue(ability, out state))
      {
        if (state.ShellId == shellId) _abilityCooldownStates.Remove(ability);
      }
    }

    public bool CanShot(WeaponType wt, DateTime now)
    {
      return !Blocked && !WeaponCooldownState(wt, now).HasValue;
    }

    /// <summary>
    /// Checks run in a fixed order and the first match wins. An active AddHealth effect is reported
    /// even when the ship is dead, and a dead ship reports Dead before any cooldown, mana or
    /// silence check.
    /// </summary>
    public AbilityState AbilityState(AbilityId id, DateTime now)
    {
      if (id == AbilityId.AddHealth && Effects.IsActive(EffectId.AddHealth)) return Model.Battle.AbilityState.AlreadyInEffect;
      if (!Alive) return Model.Battle.AbilityState.Dead;
      if (AbilityCooldownState(id, now) != null) return Model.Battle.AbilityState.Cooldown;
      if (AbilityConfig.Get(id).Mana(Ship.Abilities.Level(id)) > Mp) return Model.Battle.AbilityState.NoMana;
      if (Effects.IsActive(EffectId.Silence)) return Model.Battle.AbilityState.Silence;

      return Model.Battle.AbilityState.Ready;
    }

    public Damage GetDamage(WeaponType wt, float dist)
    {
      var baseDamage = WeaponConfig.Get(wt).Damage * Ship.GetParam(wt.ToShipParameterType());
      // The distance falloff applies whenever the ship's current weapon is a laser.
      if (Ship.WeaponType == WeaponType.Laser) baseDamage.Amount *= MathUtils.Clamp(BDamageCoef + dist * KDamageCoef, MinDamageCoef, MaxDamageCoef);

      return baseDamage;
    }

    protected override int GetWeaponGrade(WeaponType weaponType)
    {
      return Ship.GetWeaponGrade(weaponType);
    }

    /// <summary>
    /// A plain weapon hit uses weapon damage by distance. RocketSlower takes its amount from
    /// DamageParam, and every other ability from Damage, all typed as Effect damage.
    /// </summary>
    public override Damage GetDamage(HitInfo info)
    {
      if (info.AbilityId == AbilityId.None)
        return GetDamage(info.Damage.Type.ToWeaponType(), info.Distance);

      var baseDamage =
        (info.AbilityId == AbilityId.RocketSlower)
          ? AbilityConfig.Get(info.AbilityId).DamageParam(Ship.Abilities.Level(info.AbilityId), ShipConfig.Tier(Ship.Id))
          : AbilityConfig.Get(info.AbilityId).Damage(Ship.Abilities.Level(info.AbilityId), ShipConfig.Tier(Ship.Id));
      return new Damage(baseDamage, DamageType.Effect);
    }

    public BattleShot CreateShot(ShotInfo info)
    {
      info.Level = Ship.Abilities.Level(info.AbilityId);
      BattleShot shot = null;

      // A rocket is created only when info.Param is above 1e-5, and abilities outside both sets
      // create no shot.
      if (RocketAbilities.Contains(info.AbilityId))
      {
        if (info.Param > 1e-5) shot = new BattleRocket(this, info);
      }
      else if (AoeAbilities.Contains(info.AbilityId))
      {
        shot = new BattleAoe(this, info);
      }

      if (shot != null) Shots[info.Id] = shot;
      return null;
    }

    protected override void NotifyState(ObjectState state)
    {
      Battle.Listener.PlayerState(Info, state);
    }

    public override Damage GetDamageForTarget(WeaponType wt, float distance, BattleObject victim)
    {
      var base_damage = GetDamage(wt, distance);
      var damageType = wt.ToDamageType();

      // This ship's damage factor and the victim's resistance for the damage type both multiply
      // the base damage.
      return base_damage*Effects.GetDamageFactor(damageType)*victim.Effects.GetDamageResistance(damageType);
    }

    protected override void AmplifyAbility(ref Damage damage, AbilityId abilityId)
    {
      // MegaCannonball damage is scaled by the ImprMegaCannonball Param only while that effect is
      // active.
      if (abilityId == AbilityId.MegaCannonball)
        if (Effects.IsActive(EffectId.ImprMegaCannonball))
        {
          var ability = AbilityConfig.Get(AbilityId.ImprMegaCannonball);
          damage = damage*ability.Param(Ship.Abilities.Level(AbilityId.ImprMegaCannonball));
        }
    }

    /// <summary>
    /// Stores a given spawn point, or else falls back to the stored one. A living ship does
    /// nothing. A forced respawn restores full MP; otherwise the ship gets 30% of MaxMp (30 of
    /// 100), plus a chance, equal to the EnergyResurrect Param, of adding its Pow.
    /// </summary>
    public void Respawn(bool forced, int? point = null)
    {
      if (point == null)
        point = _respawnPoint;
      else
        _respawnPoint = point;

      if (!Alive)
      {
        var mp = 0f;
        if (forced)
          mp = MaxMp;
        else
        {
          mp = MaxMp * 0.3f;
          var lvl = Ship.Abilities.Level(AbilityId.EnergyResurrect);
          if (lvl > 0)
          {
            var ability = AbilityConfig.Get(AbilityId.EnergyResurrect);
            var probability = ability.Param(lvl);
            if (Random.NextDouble() < probability)
            {
              mp += ability.Pow(lvl);
            }
          }
        }

        // With no known point, a random spawn point is chosen from the battle's spawn points.
        Respawned(point ?? Random.Next(Battle.Info.SpawnPoints), MaxHp, mp, (float) Random.NextDouble(), (float) Random.NextDouble());
      }
    }

    /// <summary>
    /// Restores HP and MP, clears all cooldowns and notifies stats and the listener; the offsets ox
    /// and oz are passed on unchanged.
    /// </summary>
    public void Respawned(int where, float hp, float mp, float ox, float oz)
    {
      LastRespawn = DateTime.UtcNow;
      RespawnHp(hp);
      Mp = mp;
      _abilityCooldownStates.Clear();

      Stats.OnRespawn();

      Battle.Listener.PlayerRespawned(Info, where, hp, mp, ox, oz);
    }

    public override string ToString()
    {
      return string.Format(@"{{Info: {0}, Hp: {1}, Mp: {2}}}", Info, Hp, Mp);
    }

    public virtual void BattlePing(DateTime dateTime)
    {
    }

    protected override void Died(BattleObject actor, DamageType damageType)
    {
      // The respawn delay is fixed at 15 seconds; Tick respawns the ship once this time is
      // reached.
      RespawnTime = DateTime.UtcNow + TimeSpan.FromSeconds(15);
      var ship = actor as BattleShip;
      Stats.OnDie(ship == null ? ShipId.None : ship.Ship.Id);
      base.Died(actor, damageType);
    }

    protected override void NotifyDied(ObjectId actorId)
    {
      Battle.Listener.Died(Id, actorId, RespawnTime, ForceRespawnCost);
    }

    protected override void Killed(BattleObject victim, DamageType damageType)
    {
      base.Killed(victim, damageType);
      var victimShip = victim as BattleShip;
      Stats.OnKill(victim.Id, victimShip == null ? ShipId.None : victimShip.Ship.Id,
        victimShip == null ? null : victimShip.Stats,
        damageType.ToWeaponType());

      // Only ship victims produce a battle kill event; mob kills update stats alone.
      if (victimShip != null) Battle.KillEvent(this, victimShip, damageType.ToWeaponType());
    }

    /// <summary>
    /// After base resistance, weapon-typed damage is scaled by the template's resistance for that
    /// weapon. ImprMetal then has a Param-level chance to scale the remaining amount by its Pow.
    /// </summary>
    internal protected override void Resist(BattleObject actor, ref HitInfo hit, DateTime now)
    {
      base.Resist(actor, ref hit, now);

      var wt = hit.Damage.Type.ToWeaponTypeOpt();
      if (wt != null) hit.Damage.Amount *= Ship.Template.WeaponResistance[(int) wt.Value];

      var lvl = Ship.Abilities.Level(AbilityId.ImprMetal);
      if (lvl > 0)
      {
        var a = AbilityConfig.Get(AbilityId.ImprMetal);
        if (Random.NextDouble() < a.Param(lvl)) hit.Damage.Amount *= a.Pow(lvl);
      }
    }

    protected override void DamageReceived(bool wasAlive, BattleObject actor, HitInfo hit, bool notify)
    {
      var actorShip = actor as BattleShip;
      // An attacker that is not a ship is recorded as a cannon source.
      Stats.OnGetDamage(actor.MasterId, actorShip == null ? WeaponType.Cannon : actorShip.Ship.WeaponType, hit.Damage.Amount);

      base.DamageReceived(wasAlive, actor, hit, notify);
    }

    internal protected override void DealDamage(BattleObject victim, HitInfo hit, DateTime now, bool notify)
    {
      base.DealDamage(victim, hit, now, notify);
      Stats.OnDealDamage(hit.Damage.Amount);
    }

    protected override float HpRegenRate { get { return 5; } }
    /// <summary>
    /// Regeneration scales with MaxMp: for example, EnergyRegen 6 and MaxMp 100 give 10.
    /// </summary>
    protected override float MpRegenRate { get { return ShipConfig.Get(Ship.Id).EnergyRegen * MaxMp / 60; } }

    protected override void BarsChanged(float deltaHp, float deltaMp, BarsChangeReason reason)
    {
      base.BarsChanged(deltaHp, deltaMp, reason);

      // HP gains count as healing in the stats unless they come from regeneration.
      if (reason != BarsChangeReason.Regeneration)
        if (deltaHp > 0)
          Stats.Heal(deltaHp);
    }

    internal override void Tick(bool model, DateTime now)
    {
      base.Tick(model, now);
      // Automatic respawn happens only on model ticks.
      if (model && !Alive && now >= RespawnTime)
      {
        Respawn(false);
      }
    }

    /// <summary>
    /// Resolves an object this ship may act for: itself, or a mob whose master is this ship or
    /// empty; anything else yields null.
    /// </summary>
    private BattleObject Actor(ObjectId id)
    {
      if (id == Id) return this;
      var mob = Battle.FindObject(id) as BattleMob;
      return (mob != null && (mob.Info.MasterId == Id || mob.Info.MasterId.Empty)) ? mob : null;
    }

  }
}
