/*
 * Builds ability effects from config and ship ability levels, keeps the ones active on a battle
 * object, and folds them into multiplicative factors for speed, damage, resistance, cooldown and
 * health. Effect.Make picks the amount and duration for a level. Effects.Add merges a new effect
 * into any effect with the same id. Factor getters multiply the amounts of present effects whose
 * condition holds. Tick drops expired effects, and every add or removal is reported to the battle
 * listener. CooldownState is a separate small timer for shells.
 */
namespace TorriRex.Model.Battle {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using global::Common.Geometry;
  using global::Common.Nexus;
  using TorriRex.Model.Config;
  using TorriRex.Model.Boat;

  public static class BattleUtils {
    /// <summary>
    /// Uses the ship's level for this ability; Effect.Make decides what levels -1 and 0 produce.
    /// </summary>
    public static Effect? MakeEffect(this ShipAbilities abilities, AbilityInfo info, DateTime now) {
      return Effect.Make(info, abilities.Level(info.Id), now);
    }

    public static Effect? MakeEffect(this ShipAbilities abilities, AbilityId ability, DateTime now) {
      AbilityInfo info = AbilityConfig.Get(ability);
      return MakeEffect(abilities, info, now);
    }
  }

  /// <summary>
  /// Cooldown timing for a shell; Progress is 1 at Start, 0 at End and negative after End.
  /// </summary>
  public struct CooldownState {
    public DateTime Start;
    public TimeSpan Duration;
    public int ShellId;

    public CooldownState(DateTime start, TimeSpan duration, int shellId) {
      Start = start;
      Duration = duration;
      ShellId = shellId;
    }

    public DateTime End { get { return Start + Duration; } }

    public TimeSpan Left(DateTime now) { return End - now; }

    public float Progress(DateTime now) { return (float) Left(now).Ticks / (float) Duration.Ticks; }
  }

  /// <summary>
  /// A timed modifier; a Duration of TimeSpan.MaxValue marks an effect that never ends.
  /// </summary>
  public struct Effect {
    public EffectId         Id;
    public float            Amount;
    public DateTime         StartTime;
    public TimeSpan         Duration;
    /// <summary>
    /// Amount of the Slow effect that a Slower effect passes on.
    /// </summary>
    private const float     SlowerEffectAmount = .7f;

    public Effect(EffectId id, float amount, DateTime startTime, TimeSpan duration) {
      Id        = id;
      Amount    = amount;
      StartTime = startTime;
      Duration  = duration;
    }

    public DateTime EndTime {
      get {
        // Avoids adding MaxValue to StartTime, which would overflow DateTime and throw.
        return Duration == TimeSpan.MaxValue ? DateTime.MaxValue : StartTime + Duration;
      }
    }

    public TimeSpan Left(DateTime when) { return EndTime - when; }

    public float Progress(DateTime when) {
      // Runs from 1 at the start down to 0 at the end for timed effects, while never-ending
      // effects stay at 1.
      return Duration == TimeSpan.MaxValue ? 1 : (float) MathUtils.Div(Left(when), Duration);
    }

    public static Effect? Make(AbilityInfo info, int level, DateTime now) {
      return Make(info.EffectId, info, level, now);
    }

    public static Effect? Make(EffectId effectId, AbilityInfo info, int level, DateTime now) {
      // Level -1 gives a zero-amount effect with the level-1 duration. It is checked before
      // EffectId.None, so it can return an effect whose id is None.
      if(level == -1) return new Effect(effectId, 0, now, info.Duration(1));
      if(effectId == EffectId.None) return null;
      // Otherwise, None or level 0 give null, and any other level takes its amount and duration
      // from the config for that level.
      if(level == 0) return null;
      var duration = info.Duration(level);
      return new Effect(effectId, info.Pow(level), now, duration);
    }

    public Effect SettableEffect(DateTime now) {
      // A Slower effect is not passed on as it is: it becomes a Slow of amount 0.7 that starts now
      // and keeps the same duration.
      if(Id == EffectId.Slower) return new Effect(EffectId.Slow, SlowerEffectAmount, now, Duration);
      return this;
    }

    public bool CheckCondition(BattleObject obj, TimeSpan atkSpeed) {
      switch(Id) {
      case EffectId.TowerDmg:
      // Tower effects count only while the object stands still, and Hardnut ones only at low
      // health.
      case EffectId.TowerArmor:  return obj.IsStandStill;
      case EffectId.Hardnut:
      case EffectId.HardArmor:   return obj.IsLowHealth;
      case EffectId.Slower:
      case EffectId.Peace:
      case EffectId.Crit:
      case EffectId.Freeze:
      case EffectId.Phoenix:
      case EffectId.ImprMegaCannonball:
        // Chance effects roll on every call. For example, Amount 0.2 with a 0.5 s attack speed
        // gives 0.2 * 0.5 = 0.1, a 10 percent chance, so separate calls can disagree.
        return global::Common.Nexus.Random.NextDouble() < Amount * atkSpeed.TotalSeconds;
      }
      // Any other effect holds whenever it is present.
      return true;
    }

    public override string ToString() {
      return string.Format("{{Id: {0}, Amount: {1}, StartTime: {2}, Duration: {3}}}", Id, Amount, StartTime, Duration);
    }
  }

  /// <summary>
  /// Active effects of one battle object, keyed by id so each id appears at most once; adds and
  /// removals are reported to the battle listener.
  /// </summary>
  public class Effects : System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<Effect> {
    private const bool       _testMode = false;
    private readonly ILogger _log;
    private readonly Dictionary<EffectId, Effect> _effects = new Dictionary<EffectId, Effect>();
    private readonly BattleObject _object;

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

    public Effects(BattleObject obj, float critFactor) {
      _log = obj.Battle.Log;
      _object = obj;
    }

    /// <summary>
    /// Each group below is multiplied together by GetFactor, and an absent effect counts as 1.
    /// </summary>
    private static readonly EffectId[] DamageEffects = new EffectId[] {
      EffectId.DoubleDamage, EffectId.Hardnut, EffectId.Aiming, EffectId.TowerDmg, EffectId.StartNonDamage, EffectId.TutorialDoubleDamage,
    };

    private static readonly EffectId[] ResistanceEffects = new EffectId[] {
      EffectId.Shield, EffectId.Metal, EffectId.Armor, EffectId.HardArmor, EffectId.TowerArmor, EffectId.Invul, EffectId.StartInvul,
    };

    private static readonly EffectId[] CannonResistanceEffects = new EffectId[] {
      EffectId.MachinegunResistance, EffectId.ArmorCannon, EffectId.BotMachinegunResistance
    };

    private static readonly EffectId[] LaserResistanceEffects = new EffectId[] {
      EffectId.LaserResistance, EffectId.ArmorLaser
    };

    private static readonly EffectId[] GrenadeResistanceEffects = new EffectId[] {
      EffectId.FlameResistance, EffectId.ArmorGranades
    };

    private static readonly EffectId[] RocketResistanceEffects = new EffectId[] {
      EffectId.RocketResistance, EffectId.ArmorRocket
    };

    private static readonly EffectId[] SpeedEffects = new EffectId[] {
      EffectId.Speed, EffectId.ShadowFly, EffectId.Slow, EffectId.RocketSlower
    };
    
    /// <summary>
    /// Effects that may pass a debuff to a target on hit, rolled by GetRandomHitEffects.
    /// </summary>
    private static readonly EffectId[] ChanceableHitEffectIds = new EffectId[] {
      EffectId.Slower, EffectId.Peace, EffectId.Freeze
    };

    public Effect this[EffectId effectId] { get { return _effects[effectId]; } }

    public float SpeedFactor { get { return GetFactor(SpeedEffects); } }

    public float BoostFactor { get { return GetFactor(EffectId.Bursts); } }

    /// <summary>
    /// Per-tick heal: the Repair amount multiplied by the tick length, or 0 without Repair.
    /// </summary>
    public float HealAmount { get { return GetAmount(EffectId.Repair) * Battle.TickSeconds; } }

    public float CooldownFactor { get { return GetFactor(EffectId.Rage); } }

    public float MaxHpFactor { get { return GetFactor(EffectId.AddHealth); } }

    public void Add(Effect effect, bool notify = true) {
      // ImprShield is never stored; it removes the bad effects instead.
      if(effect.Id == EffectId.ImprShield) {
        ClearNegative();
        return;
      }
      Effect before;
      // Merging with an existing effect of the same id keeps the larger amount and the later end.
      // Example: a stored 1.5 ending in 10 s and a new 1.2 ending in 5 s give 1.5 with the old
      // start and duration, still ending in 10 s.
      if(_effects.TryGetValue(effect.Id, out before)) {
        effect.Amount = Math.Max(before.Amount, effect.Amount);
        if(before.EndTime > effect.EndTime) {
          effect.Duration = before.Duration;
          effect.StartTime = before.StartTime;
        }
      }
      _effects[effect.Id] = effect;
      _log.Info("Add effect {0} for obj {1}", effect, _object.Id);
      // With notify false the effect is stored and logged, but the listener is not told.
      if(notify)
        _object.Battle.Listener.EffectAdded(_object.Id, effect);
    }

    public void Remove(EffectId effectId) {
      // The listener hears only about effects that were actually present.
      if(_effects.Remove(effectId)) {
        _object.Battle.Listener.EffectRemoved(_object.Id, effectId);
      }
    }

    public bool IsActive(EffectId effectId) {
      // Uses a 1 s attack speed, so a chance effect is active with probability equal to its
      // Amount.
      return IsActive(effectId, TimeSpan.FromSeconds(1));
    }

    public bool IsActive(EffectId effectId, TimeSpan atkSpeed) {
      if(!_effects.ContainsKey(effectId)) return false;
      return _effects[effectId].CheckCondition(_object, atkSpeed);
    }

    /// <summary>
    /// GetAmount and GetFactor both go through IsActive, so conditional and chance effects count
    /// only when their check passes; otherwise they return 0 and 1.
    /// </summary>
    public float GetAmount(EffectId id) {
      return IsActive(id) ? _effects[id].Amount : 0;
    }

    public float GetFactor(EffectId effectId) {
      return IsActive(effectId) ? _effects[effectId].Amount : 1;
    }

    private void ClearNegative() {
      // Keys are copied with ToList first, because Remove changes the dictionary and would break
      // its enumeration.
      foreach(var effect in _effects.Keys.Where(IsBad).ToList())
        Remove(effect);
    }

    /// <summary>
    /// Example: Speed 1.5 and Slow 0.7 active, with ShadowFly and RocketSlower absent, give 1.5 *
    /// 0.7 = 1.05.
    /// </summary>
    private float GetFactor(EffectId[] ids) {
      float res = 1;
      for(int i = 0; i != ids.Length; ++i)
        res *= GetFactor(ids[i]);
      return res;
    }

    public float GetDamageFactor(DamageType damageType) {
      // The general damage effects are multiplied by the one boost for this damage type, and other
      // types keep only the general factor.
      var factor = GetFactor(DamageEffects);
      switch(damageType) {
      case DamageType.Cannon:   factor *= GetFactor(EffectId.Cannon2); break;
      case DamageType.Laser:    factor *= GetFactor(EffectId.Laser2); break;
      case DamageType.Grenade:  factor *= GetFactor(EffectId.Granade2); break;
      case DamageType.Rocket:   factor *= GetFactor(EffectId.Rocket2); break;
      }
      return factor;
    }

    public float GetDamageResistance(DamageType damageType) {
      var factor = GetFactor(ResistanceEffects);
      switch(damageType) {
      case DamageType.Cannon:             factor *= GetFactor(CannonResistanceEffects); break;
      case DamageType.Laser:              factor *= GetFactor(LaserResistanceEffects); break;
      case DamageType.Grenade:            factor *= GetFactor(GrenadeResistanceEffects); break;
      case DamageType.Rocket:             factor *= GetFactor(RocketResistanceEffects); break;
      case DamageType.DamageAbility:
      case DamageType.ArmorAbility:
      case DamageType.EnergyAbility:
      case DamageType.SpeedAbility:
      case DamageType.Effect:
      // All ability, effect and nature damage share AbilityResist.
      case DamageType.Nature:             factor *= GetFactor(EffectId.AbilityResist); break;
      // An unexpected type is logged and keeps only the general resistance.
      default: _log.Error("receive unexpected damage Type {0} to get damage resistance", damageType); break;
      }
      return factor;
    }

    public System.Collections.Generic.List<Effect> GetRandomHitEffects(DateTime now, TimeSpan atkSpeed) {
      var result = new System.Collections.Generic.List<Effect>();
      foreach(var eid in ChanceableHitEffectIds) {
        if(IsActive(eid, atkSpeed))
          result.Add(_effects[eid].SettableEffect(now));
      }
      return result;
    }

    private bool IsSlowEffect(EffectId effectId) {
      return effectId == EffectId.Slow || effectId == EffectId.RocketSlower;
    }

    private static bool IsBad(EffectId effectId) {
      return effectId == EffectId.Slow ||
             effectId == EffectId.BrokeWeapon ||
             effectId == EffectId.ReduceEnergy ||
             effectId == EffectId.Freezing ||
             effectId == EffectId.RocketSlower;
    }

    /// <summary>
    /// Shortens an incoming effect's duration by the NoSlow and NoBad amounts. Slow and
    /// RocketSlower count as both slow and bad, so both apply: a 10 s effect with NoSlow 0.5 and
    /// NoBad 0.8 becomes 4 s.
    /// </summary>
    public void Resist(ref Effect effect) {
      if((IsSlowEffect(effect.Id) && IsActive(EffectId.NoSlow))) {
        effect.Duration = MathUtils.Mul(effect.Duration, _effects[EffectId.NoSlow].Amount);
      }

      if((IsBad(effect.Id) && IsActive(EffectId.NoBad))) {
        effect.Duration = MathUtils.Mul(effect.Duration, _effects[EffectId.NoBad].Amount);
      }
    }

    internal void Tick(DateTime now) {
      System.Collections.Generic.List<EffectId> remove_in_battle = null;
      foreach(var eff in _effects.Values) {
        // Only effects strictly past their end are removed; never-ending ones end at
        // DateTime.MaxValue and stay.
        if(eff.EndTime < now) {
          remove_in_battle = remove_in_battle ?? new System.Collections.Generic.List<EffectId>();
          remove_in_battle.Add(eff.Id);
        }
      }
      // Ids are collected first and removed after the loop, because Remove changes the dictionary
      // being enumerated.
      if(remove_in_battle != null) {
        for(int i = 0; i != remove_in_battle.Count; ++i)
          Remove(remove_in_battle[i]);
      }
    }

    public void Clear() {
      foreach(Effect effect in _effects.Values) {
        _object.Battle.Listener.EffectRemoved(_object.Id, effect.Id);
      }
      _effects.Clear();
    }

    public System.Collections.Generic.IEnumerator<Effect> GetEnumerator() {
      return _effects.Values.GetEnumerator();
    }
  }
}
