/*
 * Accumulates one player's battle record (kills and deaths per ship id, damage dealt and taken,
 * healing, energy and bonus counts) and turns battle events into achievement events and a Changed
 * notification. Battle code calls OnKill, OnDie, OnGetDamage, OnDealDamage and OnRespawn as things
 * happen. OnKill also reads the victim's own BattleStats to see how much this killer had hurt it.
 * Achievement events come in two kinds: Add carries an increment and is dropped when not positive,
 * while Max carries a running total. MakeShort and MakeReward read the totals through
 * BattleRewardUtils.
 */
namespace TorriRex.Model.Battle {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using TorriRex.Model.Config;
  using TorriRex.Model.Types;
  using global::Common.Nexus;
  using global::Common.Nexus.DebugLog;
  using TorriRex.Model.Boat;

  public class BattleStats : IBattleStats {
    private const int TimeForComboKill = 15; // 15 seconds
    public event Action Changed;
    public event Action<AchieveId, int> OnBattleAchieveAdd;
    public event Action<AchieveId, int> OnBattleAchieveMax;

    /// <summary>
    /// Shared instance with no user and no ship, in the garage scene.
    /// </summary>
    public static readonly BattleStats Zero = new BattleStats(ObjectId.None, ShipId.None, false, GameScene.Garage);
    public readonly ObjectId    UserId;
    public readonly ShipId      ShipId;
    public readonly bool        IsPremium;
    public readonly GameScene   Scene;
    
    private int                               _comboKills;
    private readonly List<ObjectId>           _victims = new List<ObjectId>();
    /// <summary>
    /// Kill and death counts indexed by ship id cast to int, with ShipConfig.MaxCount slots each;
    /// KillCount and DeathCount are their sums.
    /// </summary>
    private readonly int[]                    _killDetails = new int[ShipConfig.MaxCount];
    private readonly int[]                    _deathDetails = new int[ShipConfig.MaxCount];
    /// <summary>
    /// Kills since the last OnRespawn, reported as the FragsInARow maximum.
    /// </summary>
    private int                               _killsWithoutDie;
    private float                             _damageDealt;
    private float                             _damageTaken;
    private float                             _healed;
    /// <summary>
    /// Per attacker, a damage weight built by OnGetDamage; the killer's OnKill reads it from this
    /// victim's stats to award StealFrag.
    /// </summary>
    private readonly Dictionary<ObjectId, float> _damagers = new Dictionary<ObjectId, float>();
    /// <summary>
    /// Time of each attacker's latest hit, used to drop weights older than 40 seconds.
    /// </summary>
    private readonly Dictionary<ObjectId, DateTime> _lastDamageFrom = new Dictionary<ObjectId, DateTime>();
    private Reward                            _reward;
    private int                               _energyInBattle;
    private int                               _bonuses;
    private DateTime                          _lastTimeKill;
    private WeaponType                        _lastTimeKillWeaponType;
    /// <summary>
    /// Per-weapon window, indexed by the weapon's enum value, within which a second kill with the
    /// same weapon counts as one shot killing two ships.
    /// </summary>
    private static readonly float[]           SingleShotSeconds = {.1f, .1f, .2f, .5f, 2f};

    public BattleStats(ObjectId id, ShipId ship, bool premium, GameScene scene) {
      UserId    = id;
      ShipId    = ship;
      Scene     = scene;
      IsPremium = premium;
      _comboKills = 0;
      _lastTimeKill = DateTime.MinValue;
    }

    public float DamageDealt { get { return _damageDealt; } }

    public int KillCount {
      get {
        return _killDetails.Sum();
      }
    }

    public int DeathCount {
      get {
        return _deathDetails.Sum();
      }
    }

    public void Clear() {
      _comboKills = 0;
      ArrayUtils.Fill(_killDetails, 0);
      ArrayUtils.Fill(_deathDetails, 0);
      _victims.Clear();
      _damagers.Clear();
      _lastDamageFrom.Clear();
      _damageDealt = 0;
      _damageTaken = 0;
      _energyInBattle = 0;
      _bonuses = 0;
      _healed = 0;
      _reward = default(Reward);
    }

    /// <summary>
    /// Repair time is the tier's per-death time multiplied by DeathCount, and tier 0 needs none.
    /// Example: a per-death entry of 2 minutes and 3 deaths give 6 minutes.
    /// </summary>
    public TimeSpan GetRepairTime() {
      int tier = ShipConfig.Tier(ShipId);
      if(tier == 0) return TimeSpan.Zero;
      long deathRepairTicks = ShipConfig.repairForDeath[tier].Ticks * DeathCount;
      return TimeSpan.FromTicks(deathRepairTicks);
    }

    public void OnKill(ObjectId victimId, ShipId victimShipId, BattleStats victimStats, WeaponType weapon) {
      // combo kills: several kills for a limited time
      if(_comboKills >= 1 && (DateTime.UtcNow - _lastTimeKill).TotalSeconds <= TimeForComboKill) {
        _comboKills++;
      } else {
        _comboKills = 1;
      }

      _killsWithoutDie++;
      // Checked before _lastTimeKill is updated, so it compares against the previous kill: same
      // weapon, and less than that weapon's window since then.
      if(_lastTimeKillWeaponType == weapon && DateTime.UtcNow - _lastTimeKill < TimeSpan.FromSeconds(SingleShotSeconds[(int) weapon])) {
        BattleAchieveAdd(AchieveId.KillTwoShipsWithOneShot, 1);
      }
      _lastTimeKill = DateTime.UtcNow;
      _lastTimeKillWeaponType = weapon;
      // Per-ship tallies and ship-type achievements only apply when the victim has a real ship id.
      if(victimShipId > ShipId.None) {
        _killDetails[(int) victimShipId]++;
        _victims.Add(victimId);
        // Reports, as a maximum, the value Count(victimId) gives over the victim list, which now
        // includes this kill.
        BattleAchieveMax(AchieveId.KillOneGuySeveralTimesInOneBattle, _victims.Count(victimId));
        switch (ShipConfig.GetShipType(victimShipId)) {
          case ShipType.DDD:     BattleAchieveAdd(AchieveId.KillArt, 1);     break;
          case ShipType.Tank:    BattleAchieveAdd(AchieveId.KillBronik, 1);  break;
          case ShipType.Technic: BattleAchieveAdd(AchieveId.KillTechnik, 1); break;
          case ShipType.DDC:     BattleAchieveAdd(AchieveId.KillShturm, 1);  break;
        }
      }

      // StealFrag: this killer had hit the victim, but its weight in the victim's damager table is
      // at most 1. For example, a single hit from a weapon with a cooldown of 0.6 s or more adds
      // exactly 1.
      if(victimStats != null && victimStats._damagers.ContainsKey(UserId) && victimStats._damagers[UserId] <= 1) {
        BattleAchieveAdd(AchieveId.StealFrag, 1);
      }

      BattleAchieveMax(AchieveId.FragsInARow, _killsWithoutDie);
      // KillCount already includes this kill when the victim had a ship id, because _killDetails
      // was incremented above.
      BattleAchieveMax(AchieveId.FragsInOneBattle, KillCount);
      BattleAchieveAdd(AchieveId.Frags, 1);

      switch (weapon) {
        case WeaponType.Cannon:   BattleAchieveAdd(AchieveId.CannonKill, 1);  break;
        case WeaponType.Grenade:  BattleAchieveAdd(AchieveId.GrenadeKill, 1); break;
        case WeaponType.Laser:    BattleAchieveAdd(AchieveId.LaserKill, 1);   break;
        case WeaponType.Rocket:   BattleAchieveAdd(AchieveId.RocketKill, 1);  break;
      }
      NotifyChanged();
    }

    /// <summary>
    /// Resets the streak and forgets who damaged this player, so a later StealFrag check sees only
    /// damage from the new life.
    /// </summary>
    public void OnRespawn() {
      _killsWithoutDie = 0;
      _lastDamageFrom.Clear();
      _damagers.Clear();
    }

    public void OnDie(ShipId killerShipId) {
      // Ids below None are ignored, and an id past the array end is logged instead of thrown.
      if(killerShipId >= ShipId.None) {
        try {
          _deathDetails[(int) killerShipId]++;
        } catch(IndexOutOfRangeException e) {
          DebugLog.Log.Error("victim ship with wrong id: {0}, ships count: {1}, stack: {2}", killerShipId, ShipConfig.MaxCount, e.StackTrace);
        }
      }
      NotifyChanged();
    }

    public void OnGetDamage(ObjectId id, WeaponType weapon, float amount) {
      DateTime dt;
      // An attacker whose last hit was more than 40 seconds ago starts a fresh weight.
      if(_lastDamageFrom.TryGetValue(id, out dt) && DateTime.UtcNow - dt > TimeSpan.FromSeconds(40))
        _damagers.Remove(id);
      var cooldown = (float) WeaponConfig.Get(weapon).Cooldown.TotalSeconds;
      _lastDamageFrom[id] = DateTime.UtcNow;
      // The weight per hit is the weapon cooldown in seconds when under 0.6, otherwise 1. For
      // example, a weapon with a 0.2 s cooldown adds 0.2, so five hits reach 1.
      _damagers.Increase(id, cooldown < .6f ? cooldown : 1);
      _damageTaken += amount;
    }

    public void OnDealDamage(float amount) {
      // Only whole units crossed are reported. With 10.7 dealt and 0.5 more, (int)11.2 - (int)10.7
      // = 1. With 10.2 dealt and 0.5 more the difference is 0, and BattleAchieveAdd drops it.
      BattleAchieveAdd(AchieveId.DealDamage, (int) (amount + _damageDealt) - (int) _damageDealt);
      _damageDealt += amount;
    }

    public int[] KillsByTiers() {
      var tiers = new int[ShipConfig.MaxTier];
      // Slot 0 is skipped; every other ship's kills go into the bucket for its tier, which must be
      // below MaxTier.
      for(var i = 1; i < _killDetails.Length; i++)
        tiers[ShipConfig.Tier((ShipId) i)] += _killDetails[i];
      return tiers;
    }

    public BattleStatsShort MakeShort(string nick, int place) {
      int money;
      int stars;
      int _;
      // Only the first output of each reward call is used here.
      BattleRewardUtils.GetMoneyReward(this, out money, out _);
      BattleRewardUtils.GetStarsReward(this, place, out stars, out _);
      // CanChangeRoom is true only when GetRepairTime is not positive, for example on tier 0 or
      // with no deaths.
      return new BattleStatsShort {
        Id               = UserId,
        Ship             = ShipId,
        Nick             = nick,
        KillCount        = KillCount,
        DeathCount       = DeathCount,
        DamageDealt      = _damageDealt,
        MoneyEarned      = money,
        StarsEarned      = stars,
        CanChangeRoom    = GetRepairTime() <= TimeSpan.Zero,
      };
    }

    public Reward MakeReward(int place) {
      int money;
      int _;
      BattleRewardUtils.GetMoneyReward(this, out money, out _);
      int xp;
      int __;
      BattleRewardUtils.GetExpReward(this, place, out xp, out __);
      int stars;
      int ___;
      BattleRewardUtils.GetStarsReward(this, place, out stars, out ___);
      // The second output of each reward call, held in the underscore-named locals, is also passed
      // into the Reward.
      return new Reward(ShipId, money, _, xp, __, stars, ___);
    }

    /// <summary>
    /// Non-positive increments are dropped, so a zero damage step raises no event.
    /// </summary>
    private void BattleAchieveAdd(AchieveId id, int value) {
      if(OnBattleAchieveAdd != null && value > 0)
        OnBattleAchieveAdd(id, value);
    }

    /// <summary>
    /// Unlike BattleAchieveAdd, the value is raised even when it is zero.
    /// </summary>
    private void BattleAchieveMax(AchieveId id, int value) {
      if(OnBattleAchieveMax != null)
        OnBattleAchieveMax(id, value);
    }

    public override string ToString() {
      return string.Format("{{Id: {0}, Kills: {1}, Deaths: {2}, Damage: {3} vs {4}, _reward: {5}}}", 
        UserId, Output.Enumerable(_killDetails), Output.Enumerable(_deathDetails), _damageDealt, _damageTaken, _reward);
    }

    public void UseManaOnAbility(int mana) {
      _energyInBattle += mana;
      BattleAchieveMax(AchieveId.UseEnergyInOneBattle, _energyInBattle);
    }

    public void Bonus(BonusType type) {
      _bonuses++;
      BattleAchieveMax(AchieveId.CollectBonusInOneBattle, _bonuses);
    }

    public void Heal(float hp) {
      _healed += hp;
      // Healing is truncated to a whole number for the achievement.
      BattleAchieveMax(AchieveId.HealInOneBattle, (int) _healed);
    }

    private void NotifyChanged() {
      if(Changed != null) Changed();
    }
  }
}
