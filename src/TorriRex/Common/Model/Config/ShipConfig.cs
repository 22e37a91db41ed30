/*
 * Keeps the registry of ship templates, plus tables of level experience and repair times.
 * Templates are registered through Add, which updates MaxTier, MaxCount and CountAvailable and
 * groups templates by tier for RandomShip. The static constructor first runs
 * ShipsGenerated.InitShipConfig and then computes the average armor per tier from whatever is
 * registered by then. Tier and GetShipType are extension methods on ShipId that go through Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorriRex.Model.Types;
using Common.Nexus;
using Random = Common.Nexus.Random;

namespace TorriRex.Model.Config {
    public static class ShipConfig {
        #region const
        public const float energyOnStart = 0.3f;
        public const float sellShipCoef = 0.5f;
        public const float premiumRepairCoef = 1f;
        #endregion

        #region properties
        /// <summary>
        /// Experience needed per level step, one row per tier index; RewardConfig reads row 0.
        /// </summary>
        public static readonly int[][] expForLvl = new int[][] {
            new int[] { 283, 425, 637, 955, 1433 }, 
            new int[] { 302, 438, 635, 920, 1472, 2356, 3769 }, 
            new int[] { 755, 1011, 1355, 1816, 2433, 3260, 4369, 5854, 7845 }, 
            new int[] { 2453, 2821, 3244, 3730, 4290, 4933, 5673, 6524, 7503, 8628, 9922, 11411, 13122, 15091 }, 
            new int[] { 5660, 6226, 6849, 7533, 8287, 9115, 10027, 11030, 12133, 13346, 14681, 16149, 17764, 19540, 21494, 23643, 26008, 28608, 31469 }
        };

        public static readonly int[] averageHPByTier;

        public static int MaxTier { get; private set; }
        public static int MaxCount { get; private set; }
        public static int CountAvailable { get; private set; }
        #endregion

        public static readonly TimeSpan[] repairForDeath = {
            TimeSpan.FromMinutes(0),
            TimeSpan.FromMinutes(0.5),
            TimeSpan.FromMinutes(1),
            TimeSpan.FromMinutes(2),
            TimeSpan.FromMinutes(4),
        };

        #region constructors
        static ShipConfig() {
            InitShipConfig();
            // Must run after registration, because it sizes its arrays by MaxTier.
            averageHPByTier = CalcAverageHPByTiers();
        }

        public static int RepairCost(int tier, TimeSpan left) {
            // Rounds the remaining time up to 30-second units; tier is not used. Example: 45
            // seconds gives (45 + 29.9) / 30 = 2.49, cast to 2.
            return (int)Math.Max(0, (left.TotalSeconds + 29.9) / 30);
        }

        /// <summary>
        /// The outer index is the tier; each inner list holds the templates of that tier.
        /// </summary>
        private static readonly List<List<ShipTemplate>> _tierShips = new List<List<ShipTemplate>>();

        private static int[] CalcAverageHPByTiers() {
            var byTier = new List<int>[MaxTier];
            for (int i = 0; i < byTier.Length; i++) {
                byTier[i] = new List<int>();
            }
            foreach (var s in ships.Values) {
                byTier[s.Tier].Add((int)s.GetParam(ShipParameterType.Armor).basicValue);
            }

            // Takes the integer mean of the base armor values. A tier with no ship would throw
            // DivideByZeroException.
            return byTier.Select(arr => arr.Sum() / arr.Count).ToArray();
        }
        #endregion

        #region public methods
        public static void Add(ShipTemplate ship) {
            // Dictionary.Add throws ArgumentException on a duplicate Id before any counter
            // changes.
            ships.Add(ship.Id, ship);
            if (ship.Tier >= MaxTier) {
                MaxTier = ship.Tier + 1;
            }
            // MaxCount is one past the highest Id value, not the number of ships; CountAvailable
            // holds the number of ships.
            if ((int)ship.Id >= MaxCount) {
                MaxCount = (int)ship.Id + 1;
            }
            CountAvailable++;
            _tierShips.EnsureIndex(ship.Tier);
            if (_tierShips[ship.Tier] == null) {
                _tierShips[ship.Tier] = new List<ShipTemplate>();
            }
            _tierShips[ship.Tier].Add(ship);
        }

        public static ShipTemplate Get(ShipId id) {
            ShipTemplate template;
            if (ships.TryGetValue(id, out template)) return template;
            // An unknown id gives null. Tier and GetShipType below dereference this result, so
            // they throw NullReferenceException for an unknown id.
            return null;
        }

        public static IEnumerable<ShipTemplate> GetValues() {
            return ships.Values.AsEnumerable();
        }

        /// <summary>
        /// Returns the highest level that any template's Depends list requires of shipId. The
        /// result is 0 when no template depends on it, because misses return -1.
        /// </summary>
        public static int GetMaxRequiredLevel(ShipId shipId) {
            int maxRequiredLevel = 0;
            foreach (ShipTemplate i in GetValues()) {
                int levelForShip = GetRequiredLevel(i.Depends, shipId);
                if (levelForShip > maxRequiredLevel) {
                    maxRequiredLevel = levelForShip;
                }
            }
            return maxRequiredLevel;
        }
        #endregion

        private static System.Collections.Generic.Dictionary<ShipId, ShipTemplate> ships = new System.Collections.Generic.Dictionary<ShipId, ShipTemplate>();

        private static void InitShipConfig() {
            ShipsGenerated.InitShipConfig();
        }

        public static int Tier(this ShipId shipId) {
            return ShipConfig.Get(shipId).Tier;
        }

        public static ShipType GetShipType(this ShipId shipId) {
            return ShipConfig.Get(shipId).Type;
        }

        private static int GetRequiredLevel(ShipDependency[] dependencies, ShipId shipId) {
            for (int i = 0; i < dependencies.Length; ++i) {
                if (dependencies[i].Ship == shipId) {
                    // Returns the level of the first matching entry, or -1 when shipId is not
                    // listed.
                    return dependencies[i].Level;
                }
            }
            return -1;
        }

        public static ShipTemplate RandomShip(int tier) {
            // An out-of-range tier is clamped to the first or last tier. With no tiers registered
            // the clamp gives 0 and indexing throws.
            tier = Math.Max(0, Math.Min(_tierShips.Count - 1, tier));
            var ships = _tierShips[tier];
            return ships[Random.Next(ships.Count)];
        }
    }
}
