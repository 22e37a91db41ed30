/*
 * Holds the static ability registry and the per-ship ability trees built from it. AbilityConfig
 * keeps three lookups filled through Add: an array indexed by the ability's enum value, a
 * dictionary by string id, and a map from effect id to ability id. Its static constructor creates
 * these lookups and then runs AbilitiesGenerated.InitAbilityConfig. AbilityInfo stores per-level
 * stat arrays that are read with a 1-based level, and the extension methods read its flags through
 * the registry. AbilitySetTemplate2 resolves its entries through AbilityConfig.Get when it is
 * constructed, and that first Get triggers the static constructor, so registration runs before any
 * template reads the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Nexus;
using TorriRex.Model.Types;

namespace TorriRex.Model.Config {
    public static class AbilityConfig {
        public const float AOEDamageDealDelay = 0.1f;
        /// <summary>
        /// Slot i holds the ability whose AbilityId casts to i; slots for unregistered ids stay
        /// null.
        /// </summary>
        private static readonly AbilityInfo[] AbilityById;
        private static readonly Dictionary<string, AbilityInfo> AbilityBySId;
        /// <summary>
        /// Maps an EffectId to the AbilityId registered with it; Dictionary.Add rejects a second
        /// ability with the same effect.
        /// </summary>
        private static readonly Dictionary<EffectId, AbilityId> EffectByAbility;

        /// <summary>
        /// Largest enum value passed to Add so far; it starts at 0 and Remove does not lower it.
        /// </summary>
        public static int MaxId { get; private set; }

        static AbilityConfig() {
            // The array is indexed directly by (int)AbilityId, so the length from
            // EnumUtils.MapSize bounds the ids Add can accept; a larger id throws
            // IndexOutOfRangeException in Add.
            AbilityById = new AbilityInfo[EnumUtils.MapSize<AbilityId>()];
            AbilityBySId = new Dictionary<string, AbilityInfo>();
            EffectByAbility = new Dictionary<EffectId, AbilityId>();
            // Runs after all three tables exist, so any Add calls it makes find them ready.
            AbilitiesGenerated.InitAbilityConfig();
        }

        /// <summary>
        /// Both duplicate checks run before any write, so a repeated id or sid leaves the tables
        /// untouched; a repeated EffectId throws from Dictionary.Add after the id and sid entries
        /// are already stored.
        /// </summary>
        public static void Add(AbilityInfo ability) {
            var idx = (int)ability.Id;
            if (AbilityById[idx] != null) {
                throw new ArgumentException("dictionary already have key " + ability.Id);
            }
            if (AbilityBySId.ContainsKey(ability.Sid)) {
                throw new ArgumentException("dictionary already have string key " + ability.Sid);
            }
            MaxId = Math.Max(MaxId, idx);
            AbilityById[idx] = ability;
            AbilityBySId.Add(ability.Sid, ability);
            EffectByAbility.Add(ability.EffectId, ability.Id);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an effect that no registered ability carries.
        /// </summary>
        public static AbilityId Effect2Ability(EffectId effectId) {
            return EffectByAbility[effectId];
        }

        public static AbilityInfo Get(AbilityId id) {
            var idx = (int)id;
            // Negative values, values past the array and empty slots all yield null instead of
            // throwing.
            return idx >= 0 && idx < AbilityById.Length ? AbilityById[idx] : null;
        }

        public static AbilityInfo Get(string sid) {
            AbilityInfo info;
            // Unknown sids give null; a null sid makes TryGetValue throw ArgumentNullException.
            return AbilityBySId.TryGetValue(sid, out info) ? info : null;
        }

        public static Cost GetAbilityChangeCost() {
            // Every change costs one Stars unit, and a new Cost is built on each call.
            return new Cost(Currency.Stars, 1);
        }

        /// <summary>
        /// The id must be registered: for an empty slot, info is null and reading its Sid throws
        /// NullReferenceException.
        /// </summary>
        public static void Remove(AbilityId id) {
            var info = Get(id);
            AbilityById[(int)id] = null;
            AbilityBySId.Remove(info.Sid);
        }
    }

    /// <summary>
    /// Each helper reads one flag through AbilityConfig.Get, so calling it on an unregistered
    /// ability throws NullReferenceException.
    /// </summary>
    public static class AbilityExtensions {
        public static bool IsEffect(this AbilityId ability) {return AbilityConfig.Get(ability).IsEffect;}
        public static bool IsTarget(this AbilityId ability) {return AbilityConfig.Get(ability).IsTarget;}
        public static bool IsActive(this AbilityId ability) {return AbilityConfig.Get(ability).Active;}
        public static bool IsDamage(this AbilityId ability) {return AbilityConfig.Get(ability).IsDamage;}
    }

    /// <summary>
    /// Immutable description of one ability; each per-level array is kept as the reference passed
    /// in, not copied.
    /// </summary>
    public class AbilityInfo {
        public AbilityId Id { get; private set; }
        public string Sid { get; private set; }
        public string Icon { get; private set; }
        public bool Active { get; private set; }
        public EffectId EffectId { get; private set; }
        public readonly bool IsDamage;
        public readonly bool IsEffect;
        public readonly bool IsTarget;
        private readonly Cost[] _cost;
        private readonly TimeSpan[] _duration;
        private readonly int[] _mana;
        private readonly float[] _pow;
        private readonly TimeSpan[] _cooldown;
        private readonly float[] _diametr;
        private readonly float[] _param;

        /// <summary>
        /// Arguments rad and misc fill the diameter and param arrays; the length of cost alone
        /// fixes MaxLevel.
        /// </summary>
        public AbilityInfo(AbilityId id, string sid, string icon, Cost[] cost, bool active, bool damage, bool effect, bool target, EffectId effectId, TimeSpan[] duration, int[] mana, float[] pow, TimeSpan[] cooldown, float[] rad, float[] misc) {
            Id = id;
            Sid = sid;
            Icon = icon;
            _cost = cost;
            Active = active;
            EffectId = effectId;
            IsDamage = damage;
            IsEffect = effect;
            IsTarget = target;
            _duration = duration;
            _mana = mana;
            _pow = pow;
            _cooldown = cooldown;
            _diametr = rad;
            _param = misc;
        }

        public int MaxLevel() {
            return _cost.Length;
        }

        public Cost? Cost(int level) {
            // Level 1 reads the first entry; unlike the other per-level getters, the result is
            // nullable.
            return _cost.GetOrNullS(level - 1);
        }

        public int CostSum(int level) {
            // Sums the Stars amount of the first level entries: with costs of 1 and 3 stars,
            // CostSum(2) gives 4. Level 0 gives 0, and a level past MaxLevel sums all entries.
            return _cost.Take(level).Sum(c => c[Currency.Stars]);
        }

        //level 1 -> idx 0
        public TimeSpan Duration(int level) {
            return _duration.GetOrLast(level - 1);
        }

        public int Mana(int level) {
            return _mana.GetOrLast(level - 1);
        }

        public float Pow(int level) {
            return _pow.GetOrLast(level - 1);
        }

        public TimeSpan Cooldown(int level) {
            return _cooldown.GetOrLast(level - 1);
        }

        /// <summary>
        /// Radius is half the stored diameter: a diameter of 6 gives 3.
        /// </summary>
        public float Radius(int level) { return Diametr(level) * 0.5f; }

        public float Diametr(int level) { return _diametr.GetOrLast(level - 1); }

        public float Param(int level) {
            return _param.GetOrLast(level - 1);
        }

        public float Damage(int lvl, int shipTier) {
            // Pow is taken as a percentage of the tier's average hit points: Pow 20 with average
            // HP 500 gives 20 * 500 / 100 = 100. shipTier indexes averageHPByTier directly.
            return Pow(lvl) * ShipConfig.averageHPByTier[shipTier] / 100f;
        }

        public float DamageParam(int lvl, int shipTier) {
            // Same scaling as Damage, applied to Param instead of Pow.
            return Param(lvl) * ShipConfig.averageHPByTier[shipTier] / 100f;
        }

        public override string ToString() {
            return string.Format("id {0}, name {1}, active {2}, effectId {3}", Id, Sid, Active, EffectId);
        }
    }

    /// <summary>
    /// Ability tree for one ship. It holds the listed abilities and, for each one, the ship levels
    /// that unlock each ability level and the GUI row it sits in. Lookups are linear scans over the
    /// entries.
    /// </summary>
    public class AbilitySetTemplate2 {
        public AbilityInfo[] abilities { get; protected set; }
        private AbilityId[] prevIds;
        /// <summary>
        /// requiredLevels2[i][j] is the ship level needed for level j + 1 of abilities[i]; its
        /// length is that ability's max level in this set.
        /// </summary>
        private int[][] requiredLevels2;
        private int[] rowInGUI;

        public IEnumerable<AbilityInfo> Active { get { return abilities.Where(info => info.Active); } }
        public IEnumerable<AbilityInfo> Passive { get { return abilities.Where(info => !info.Active && !IsImproveAbility(info)); } }
        /// <summary>
        /// Passive excludes both active and improve entries, while an improve entry flagged Active
        /// appears in both Active and Improve.
        /// </summary>
        public IEnumerable<AbilityInfo> Improve { get { return abilities.Where(IsImproveAbility); } }

        /// <summary>
        /// data is read in groups of four: element 0 is the ability id as a boxed int, element 2
        /// the required-level array and element 3 the GUI row. Integer division means 10 elements
        /// give 2 entries and the trailing 2 are ignored. Every prevIds entry starts as
        /// AbilityId.None.
        /// </summary>
        internal AbilitySetTemplate2(params object[] data) {
            var count = data.Length / 4;
            abilities = new AbilityInfo[count];
            prevIds = new AbilityId[count];
            requiredLevels2 = new int[count][];
            rowInGUI = new int[count];

            for (var i = 0; i < count; i++) {
                // Resolved once through the global registry, so a later AbilityConfig.Remove does
                // not change this array.
                abilities[i] = AbilityConfig.Get((AbilityId)(int)data[i * 4]);
                prevIds[i] = AbilityId.None;
                requiredLevels2[i] = (int[])data[i * 4 + 2];
                rowInGUI[i] = (int)data[i * 4 + 3];
            }
        }

        /// <summary>
        /// Linear search that returns the first matching position, or -1 when the ability is not in
        /// this set.
        /// </summary>
        private int Index(AbilityId ability) {
            for (var i = 0; i < abilities.Length; i++) {
                if (abilities[i].Id == ability) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Each ability's starting level is the count of leading zero requirements: {0, 0, 5, 8}
        /// gives 2, while {3, 7} gives 0 and the ability is left out. A duplicate id in the set
        /// makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<AbilityId, int> StartAbilities() {
            var result = new Dictionary<AbilityId, int>();
            for (var i = 0; i < abilities.Length; i++) {
                var lvl = 0;
                for (var j = 0; j < requiredLevels2[i].Length; j++) {
                    if (requiredLevels2[i][j] == 0) {
                        lvl++;
                    } else {
                        break;
                    }
                }
                if (lvl > 0) {
                    result.Add(abilities[i].Id, lvl);
                }
            }
            return result;
        }

        /// <summary>
        /// Length of the requirement array, which need not equal AbilityInfo.MaxLevel.
        /// </summary>
        public int MaxAbilityLvl(AbilityId ability) {
            var idx = Index(ability);
            if (idx < 0) {
                throw new Exception("not found ability " + ability + " for get max lvl");
            }

            return requiredLevels2[idx].Length;
        }

        /// <summary>
        /// Counts the levels unlocked at this ship level; the scan stops at the first requirement
        /// above shiplevel. With {0, 3, 7}, ship level 5 gives 2, and ship level 7 or more gives 3.
        /// </summary>
        public int GetAvailableLevelForShipLevel(AbilityId ability, int shiplevel) {
            var idx = Index(ability);
            var len = requiredLevels2[idx].Length;
            for (var i = 0; i < len; i++) {
                if (requiredLevels2[idx][i] > shiplevel) {
                    return i;
                }
            }
            return len;
        }

        /// <summary>
        /// currentLvl is the level already owned, so it also indexes the requirement for the next
        /// level: with {0, 3, 7} and currentLvl 1, lvl is 3. At or past the max level lvl becomes
        /// int.MaxValue, which no ship level can meet.
        /// </summary>
        public void GetRequirement(AbilityId ability, int currentLvl, out AbilityId prevAbilId, out int lvl) {
            var idx = Index(ability);

            if (idx < 0) {
                throw new Exception("no ability " + ability + " here");
            }

            prevAbilId = prevIds[idx];

            if (requiredLevels2[idx].Length > currentLvl) {
                lvl = requiredLevels2[idx][currentLvl];
            } else {
                lvl = int.MaxValue;
            }
        }

        public int GetRowInGUI(AbilityId ability) {
            var idx = Index(ability);
            if (idx < 0) {
                throw new Exception("no ability " + ability + " here");
            }
            return rowInGUI[idx];
        }

        /// <summary>
        /// Fixed list of ids that Passive and Improve use to split the non-active abilities; a new
        /// improve ability needs its own case here.
        /// </summary>
        private static bool IsImproveAbility(AbilityInfo ability) {
            switch (ability.Id) {
                case AbilityId.ImprMegaFireball:
                case AbilityId.ImprMetal:
                case AbilityId.ImprShield:
                case AbilityId.ImprInvul:
                case AbilityId.ImprFirestorm:
                case AbilityId.ImprMegaCannonball:
                case AbilityId.ImprTower:
                case AbilityId.ImprChainLightning:
                case AbilityId.ImprBurstOut:
                case AbilityId.ImprBursts:
                case AbilityId.ImprRocketSlower:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// prevIds and rowInGUI hand out the internal arrays themselves, so a caller writing to
        /// them changes this template; only abilIds is a fresh array.
        /// </summary>
        public void GetGUIInformation(out AbilityId[] abilIds, out AbilityId[] prevIds, out int[] rowInGUI) {
            abilIds = abilities.Select(info => info.Id).ToArray();
            prevIds = this.prevIds;
            rowInGUI = this.rowInGUI;
        }

        public bool HaveAbility(AbilityId abilityId) {
            for (var i = 0; i < abilities.Length; i++) {
                if (abilities[i].Id == abilityId) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null, not an exception, when the ability is absent.
        /// </summary>
        public AbilityInfo GetAbility(AbilityId abilityId) {
            for (var i = 0; i < abilities.Length; i++) {
                if (abilities[i].Id == abilityId) {
                    return abilities[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Looks the ability up in the global AbilityConfig rather than in this set, so it also
        /// answers for abilities outside the template; an unregistered id leaves info null and the
        /// call throws.
        /// </summary>
        public Cost? Cost(AbilityId ability, int level) {
            var info = AbilityConfig.Get(ability);
            return info.Cost(level);
        }
    }
}
