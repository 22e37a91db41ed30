/*
 * Keeps the achievement table. AchievesGenerated.InitAchievesConfig, called from AchieveConfig's
 * static constructor, builds one AchieveInfo per achievement and hands it to Add. Add stores each
 * entry in a list at the position equal to its AchieveId and tracks the largest id in MaxId. Get
 * reads that position directly, while Enumerate and Count walk the whole list, skip null positions
 * and filter by group. Each AchieveInfo pairs a rising list of thresholds with one reward per
 * threshold, and in every entry built here the two arrays have the same length.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Nexus;
using TorriRex.Model.Types;

namespace TorriRex.Model.Config {
    /// <summary>
    /// All state is static, and the first use of any member runs the static constructor and with it
    /// the whole registration below.
    /// </summary>
    public static class AchieveConfig {
        private static readonly List<AchieveInfo> Infos;
        public static int MaxId { get; private set; }
        static AchieveConfig() {
            // This sets capacity, not count: the list starts empty, and Add places entries through
            // GrowAndSet.
            Infos = new List<AchieveInfo>(150);
            AchievesGenerated.InitAchievesConfig();
        }

        /// <summary>
        /// Internal, so only this assembly registers achievements; there is no duplicate check
        /// here, unlike AbilityConfig.Add.
        /// </summary>
        internal static void Add(AchieveInfo achieve) {
            if ((int)achieve.Id > MaxId) {
                MaxId = (int)achieve.Id;
            }

            Infos.GrowAndSet((int)achieve.Id, achieve);
        }

        public static AchieveInfo Get(AchieveId id) {
            // There is no bounds or null check: an id at or past Infos.Count throws
            // ArgumentOutOfRangeException, and an unregistered id in range returns whatever its
            // slot holds.
            return Infos[(int)id];
        }

        /// <summary>
        /// Lazy iterator: filtering happens as the caller enumerates, so entries added afterwards
        /// still appear. A group value of 0 matches every entry.
        /// </summary>
        public static IEnumerable<AchieveInfo> Enumerate(AchieveGroup group) {
            for (int i = 0; i < Infos.Count; i++) {
                var info = Infos[i];
                if (info == null) {
                    continue;
                }
                if (info.Group == @group ||  group == 0) {
                    yield return info;
                }
            }
        }

        public static int Count(AchieveGroup group) {
            // Counts the same non-null entries, but here AchieveGroup.All is the catch-all, where
            // Enumerate tests for 0.
            return Infos.Count((info) => info != null && (info.Group == group || group == AchieveGroup.All));
        }
    }

    /// <summary>
    /// Every field is readonly, but LevelValue and Reward are arrays whose elements callers can
    /// still change.
    /// </summary>
    public class AchieveInfo {
        public readonly AchieveId Id;
        public readonly AchieveGroup Group;
        public readonly string Sid;
        public readonly AchieveType Type;
        /// <summary>
        /// Progress thresholds, one per level; they rise in every entry below.
        /// </summary>
        public readonly int[] LevelValue;

        /// <summary>
        /// Reward[i] sits at the same index as threshold LevelValue[i].
        /// </summary>
        public readonly Reward[] Reward;

        /// <summary>
        /// The parameter order is sid, type, group, while the fields declare group first; the calls
        /// below follow the parameter order.
        /// </summary>
        public AchieveInfo(AchieveId id, string sid, AchieveType type, AchieveGroup group, int[] levelValue, Reward[] reward) {
            Id = id;
            Sid = sid;
            Type = type;
            Group = group;
            LevelValue = levelValue;
            Reward = reward;
        }

        public override string ToString() { return string.Format("id: {0}, sid: {1}, group: {2}", Id, Sid, Group); }
    }

    /// <summary>
    /// One Add per achievement, grouped General, then Pvp, then Development; each entry's place in
    /// the list depends only on its Id, not on call order.
    /// </summary>
    public static class AchievesGenerated {
        public static void InitAchievesConfig() {
            // Single-level entry: one threshold of 1 and one reward of 50 Money.
            AchieveConfig.Add(new AchieveInfo(AchieveId.FinishTutorial, "FinishTutorial", AchieveType.Maximize, AchieveGroup.General, new int[] { 1, }, new []{new Reward(RewardElementType.Money, 50), }));
            // Three levels at 1000, 10000 and 1000000; the last level pays a Slot rather than a
            // currency.
            AchieveConfig.Add(new AchieveInfo(AchieveId.EarnMoney, "EarnMoney", AchieveType.Accumulate, AchieveGroup.General, new int[] { 1000, 10000, 1000000, }, new []{new Reward(RewardElementType.Gold, 10), new Reward(RewardElementType.Gold, 30), new Reward(RewardElementType.Slot, 1), }));
            // Thresholds 300, 600 and 2000 pay Money that grows with the level: 30, 300, 1000.
            AchieveConfig.Add(new AchieveInfo(AchieveId.UseEnergyInOneBattle, "UseEnergyInOneBattle", AchieveType.Maximize, AchieveGroup.General, new int[] { 300, 600, 2000, }, new []{new Reward(RewardElementType.Money, 30), new Reward(RewardElementType.Money, 300), new Reward(RewardElementType.Money, 1000), }));
            // Rewards change element type across levels: Exp, then Money, then Gold.
            AchieveConfig.Add(new AchieveInfo(AchieveId.CollectBonusInOneBattle, "CollectBonusInOneBattle", AchieveType.Maximize, AchieveGroup.General, new int[] { 10, 15, 25, }, new []{new Reward(RewardElementType.Exp, 1000), new Reward(RewardElementType.Money, 100), new Reward(RewardElementType.Gold, 50), }));
            // Same thresholds as UseEnergyInOneBattle above, with Money rewards of 50, 200 and
            // 300.
            AchieveConfig.Add(new AchieveInfo(AchieveId.HealInOneBattle, "HealInOneBattle", AchieveType.Maximize, AchieveGroup.General, new int[] { 300, 600, 2000, }, new []{new Reward(RewardElementType.Money, 50), new Reward(RewardElementType.Money, 200), new Reward(RewardElementType.Money, 300), }));
            // Levels at 3, 7 and 15 pay Money, Star and Gold in turn.
            AchieveConfig.Add(new AchieveInfo(AchieveId.PlayEveryDay, "PlayEveryDay", AchieveType.Maximize, AchieveGroup.General, new int[] { 3, 7, 15, }, new []{new Reward(RewardElementType.Money, 100), new Reward(RewardElementType.Star, 5), new Reward(RewardElementType.Gold, 30), }));
            // From here to EarnStars every General entry uses Accumulate; of the six entries
            // above, all but EarnMoney use Maximize.
            AchieveConfig.Add(new AchieveInfo(AchieveId.TotalBattles, "TotalBattles", AchieveType.Accumulate, AchieveGroup.General, new int[] { 5, 50, 1000, }, new []{new Reward(RewardElementType.Money, 30), new Reward(RewardElementType.Gold, 30), new Reward(RewardElementType.Gold, 150), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.PlayNuboship, "PlayNuboship", AchieveType.Accumulate, AchieveGroup.General, new int[] { 20, 50, 100, }, new []{new Reward(RewardElementType.Star, 1), new Reward(RewardElementType.Star, 5), new Reward(RewardElementType.Gold, 30), }));
            // Money rewards step by 50: 50, 100, 150.
            AchieveConfig.Add(new AchieveInfo(AchieveId.InviteFriends, "InviteFriends", AchieveType.Accumulate, AchieveGroup.General, new int[] { 3, 5, 10, }, new []{new Reward(RewardElementType.Money, 50), new Reward(RewardElementType.Money, 100), new Reward(RewardElementType.Money, 150), }));
            // Pays Gold at every level: 20, 100 and 300 against thresholds 200, 1000 and 5000.
            AchieveConfig.Add(new AchieveInfo(AchieveId.SpendGold, "SpendGold", AchieveType.Accumulate, AchieveGroup.General, new int[] { 200, 1000, 5000, }, new []{new Reward(RewardElementType.Gold, 20), new Reward(RewardElementType.Gold, 100), new Reward(RewardElementType.Gold, 300), }));
            // Single level: reaching 1 pays 1000 Money.
            AchieveConfig.Add(new AchieveInfo(AchieveId.BuyPremium, "BuyPremium", AchieveType.Accumulate, AchieveGroup.General, new int[] { 1, }, new []{new Reward(RewardElementType.Money, 1000), }));
            // PlayShturm, PlayTechnik, PlayBronik and PlayArt share the thresholds 10, 50, 300 and
            // the Star rewards 3, 5, 15.
            AchieveConfig.Add(new AchieveInfo(AchieveId.PlayShturm, "PlayShturm", AchieveType.Accumulate, AchieveGroup.General, new int[] { 10, 50, 300, }, new []{new Reward(RewardElementType.Star, 3), new Reward(RewardElementType.Star, 5), new Reward(RewardElementType.Star, 15), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.PlayTechnik, "PlayTechnik", AchieveType.Accumulate, AchieveGroup.General, new int[] { 10, 50, 300, }, new []{new Reward(RewardElementType.Star, 3), new Reward(RewardElementType.Star, 5), new Reward(RewardElementType.Star, 15), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.PlayBronik, "PlayBronik", AchieveType.Accumulate, AchieveGroup.General, new int[] { 10, 50, 300, }, new []{new Reward(RewardElementType.Star, 3), new Reward(RewardElementType.Star, 5), new Reward(RewardElementType.Star, 15), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.PlayArt, "PlayArt", AchieveType.Accumulate, AchieveGroup.General, new int[] { 10, 50, 300, }, new []{new Reward(RewardElementType.Star, 3), new Reward(RewardElementType.Star, 5), new Reward(RewardElementType.Star, 15), }));
            // Each tier entry has its own thresholds; Money rewards grow from tier 2 to tier 4.
            AchieveConfig.Add(new AchieveInfo(AchieveId.PlayTier2, "PlayTier2", AchieveType.Accumulate, AchieveGroup.General, new int[] { 30, 150, 400, }, new []{new Reward(RewardElementType.Money, 200), new Reward(RewardElementType.Money, 400), new Reward(RewardElementType.Money, 1000), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.PlayTier3, "PlayTier3", AchieveType.Accumulate, AchieveGroup.General, new int[] { 60, 300, 900, }, new []{new Reward(RewardElementType.Money, 2000), new Reward(RewardElementType.Money, 6000), new Reward(RewardElementType.Money, 10000), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.PlayTier4, "PlayTier4", AchieveType.Accumulate, AchieveGroup.General, new int[] { 100, 500, 1100, }, new []{new Reward(RewardElementType.Money, 20000), new Reward(RewardElementType.Money, 60000), new Reward(RewardElementType.Money, 100000), }));
            // Tier 5 thresholds of 200, 700 and 2000 pay Gold 50, 100 and 150 instead of Money.
            AchieveConfig.Add(new AchieveInfo(AchieveId.PlayTier5, "PlayTier5", AchieveType.Accumulate, AchieveGroup.General, new int[] { 200, 700, 2000, }, new []{new Reward(RewardElementType.Gold, 50), new Reward(RewardElementType.Gold, 100), new Reward(RewardElementType.Gold, 150), }));
            // Widest threshold spread in the table, 5000 to 1000000, paying 1, 10 and 30 Star.
            AchieveConfig.Add(new AchieveInfo(AchieveId.EarnExp, "EarnExp", AchieveType.Accumulate, AchieveGroup.General, new int[] { 5000, 50000, 1000000, }, new []{new Reward(RewardElementType.Star, 1), new Reward(RewardElementType.Star, 10), new Reward(RewardElementType.Star, 30), }));
            // Star rewards 5, 15 and 50 at thresholds 50, 150 and 500.
            AchieveConfig.Add(new AchieveInfo(AchieveId.EarnStars, "EarnStars", AchieveType.Accumulate, AchieveGroup.General, new int[] { 50, 150, 500, }, new []{new Reward(RewardElementType.Star, 5), new Reward(RewardElementType.Star, 15), new Reward(RewardElementType.Star, 50), }));
            // First Pvp entry; every registration from here to RocketKill uses AchieveGroup.Pvp.
            AchieveConfig.Add(new AchieveInfo(AchieveId.DealDamage, "DealDamage", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 5000, 50000, 250000, }, new []{new Reward(RewardElementType.Star, 3), new Reward(RewardElementType.Star, 5), new Reward(RewardElementType.Star, 10), }));
            // The reward element type changes at each level: Money, Star, Gold.
            AchieveConfig.Add(new AchieveInfo(AchieveId.StealFrag, "StealFrag", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 50, 150, 300, }, new []{new Reward(RewardElementType.Money, 500), new Reward(RewardElementType.Star, 5), new Reward(RewardElementType.Gold, 10), }));
            // Money rewards rise evenly, 500 per level, with thresholds 100, 200 and 300.
            AchieveConfig.Add(new AchieveInfo(AchieveId.CannonKill, "CannonKill", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 100, 200, 300, }, new []{new Reward(RewardElementType.Money, 500), new Reward(RewardElementType.Money, 1000), new Reward(RewardElementType.Money, 1500), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.DMTop3, "DMTop3", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 30, 90, 200, }, new []{new Reward(RewardElementType.Gold, 10), new Reward(RewardElementType.Gold, 30), new Reward(RewardElementType.Gold, 50), }));
            // In this group only DMTop3InARow, DMBestInARow, FragsInOneBattle, FragsInARow and
            // KillOneGuySeveralTimesInOneBattle use Maximize; the rest use Accumulate.
            AchieveConfig.Add(new AchieveInfo(AchieveId.DMTop3InARow, "DMTop3InARow", AchieveType.Maximize, AchieveGroup.Pvp, new int[] { 3, 10, 20, }, new []{new Reward(RewardElementType.Gold, 30), new Reward(RewardElementType.Gold, 100), new Reward(RewardElementType.Gold, 150), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.DMBest, "DMBest", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 20, 50, 150, }, new []{new Reward(RewardElementType.Star, 5), new Reward(RewardElementType.Star, 20), new Reward(RewardElementType.Star, 30), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.DMBestInARow, "DMBestInARow", AchieveType.Maximize, AchieveGroup.Pvp, new int[] { 3, 7, 15, }, new []{new Reward(RewardElementType.Gold, 30), new Reward(RewardElementType.Gold, 100), new Reward(RewardElementType.Gold, 150), }));
            // The first two levels pay Money and the last pays 100 Gold.
            AchieveConfig.Add(new AchieveInfo(AchieveId.Frags, "Frags", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 100, 600, 2000, }, new []{new Reward(RewardElementType.Money, 300), new Reward(RewardElementType.Money, 1000), new Reward(RewardElementType.Gold, 100), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.FragsInOneBattle, "FragsInOneBattle", AchieveType.Maximize, AchieveGroup.Pvp, new int[] { 10, 15, 30, }, new []{new Reward(RewardElementType.Money, 300), new Reward(RewardElementType.Star, 10), new Reward(RewardElementType.Gold, 50), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.FragsInARow, "FragsInARow", AchieveType.Maximize, AchieveGroup.Pvp, new int[] { 5, 10, 30, }, new []{new Reward(RewardElementType.Star, 5), new Reward(RewardElementType.Star, 15), new Reward(RewardElementType.Gold, 100), }));
            // Money rewards of 1000, 2000 and 3000 for thresholds 4, 6 and 8.
            AchieveConfig.Add(new AchieveInfo(AchieveId.KillOneGuySeveralTimesInOneBattle, "KillOneGuySeveralTimesInOneBattle", AchieveType.Maximize, AchieveGroup.Pvp, new int[] { 4, 6, 8, }, new []{new Reward(RewardElementType.Money, 1000), new Reward(RewardElementType.Money, 2000), new Reward(RewardElementType.Money, 3000), }));
            // The four Kill entries repeat one pattern: thresholds 50, 200, 600 paying 10 Gold, 10
            // Star, 10000 Money.
            AchieveConfig.Add(new AchieveInfo(AchieveId.KillShturm, "KillShturm", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 50, 200, 600, }, new []{new Reward(RewardElementType.Gold, 10), new Reward(RewardElementType.Star, 10), new Reward(RewardElementType.Money, 10000), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.KillTechnik, "KillTechnik", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 50, 200, 600, }, new []{new Reward(RewardElementType.Gold, 10), new Reward(RewardElementType.Star, 10), new Reward(RewardElementType.Money, 10000), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.KillBronik, "KillBronik", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 50, 200, 600, }, new []{new Reward(RewardElementType.Gold, 10), new Reward(RewardElementType.Star, 10), new Reward(RewardElementType.Money, 10000), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.KillArt, "KillArt", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 50, 200, 600, }, new []{new Reward(RewardElementType.Gold, 10), new Reward(RewardElementType.Star, 10), new Reward(RewardElementType.Money, 10000), }));
            // Low thresholds of 1, 3 and 10, with the largest Gold reward in the group, 300, at
            // the last level.
            AchieveConfig.Add(new AchieveInfo(AchieveId.DMFlawless, "DMFlawless", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 1, 3, 10, }, new []{new Reward(RewardElementType.Money, 300), new Reward(RewardElementType.Gold, 50), new Reward(RewardElementType.Gold, 300), }));
            // The threshold jumps from 1 to 30, with Star, Gold and Money rewards in that order.
            AchieveConfig.Add(new AchieveInfo(AchieveId.KillTwoShipsWithOneShot, "KillTwoShipsWithOneShot", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 1, 30, 100, }, new []{new Reward(RewardElementType.Star, 3), new Reward(RewardElementType.Gold, 50), new Reward(RewardElementType.Money, 10000), }));
            // GrenadeKill, LaserKill and RocketKill share thresholds 70, 200, 500 and rewards of
            // 500 Money, 1000 Money and 20 Star.
            AchieveConfig.Add(new AchieveInfo(AchieveId.GrenadeKill, "GrenadeKill", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 70, 200, 500, }, new []{new Reward(RewardElementType.Money, 500), new Reward(RewardElementType.Money, 1000), new Reward(RewardElementType.Star, 20), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.LaserKill, "LaserKill", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 70, 200, 500, }, new []{new Reward(RewardElementType.Money, 500), new Reward(RewardElementType.Money, 1000), new Reward(RewardElementType.Star, 20), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.RocketKill, "RocketKill", AchieveType.Accumulate, AchieveGroup.Pvp, new int[] { 70, 200, 500, }, new []{new Reward(RewardElementType.Money, 500), new Reward(RewardElementType.Money, 1000), new Reward(RewardElementType.Star, 20), }));
            // The Development group starts here and runs to the end, and every entry in it uses
            // Accumulate.
            AchieveConfig.Add(new AchieveInfo(AchieveId.LevelUpShip, "LevelUpShip", AchieveType.Accumulate, AchieveGroup.Development, new int[] { 5, 10, 30, }, new []{new Reward(RewardElementType.Money, 20), new Reward(RewardElementType.Money, 100), new Reward(RewardElementType.Money, 1000), }));
            AchieveConfig.Add(new AchieveInfo(AchieveId.UpgradeShip, "UpgradeShip", AchieveType.Accumulate, AchieveGroup.Development, new int[] { 15, 60, 300, }, new []{new Reward(RewardElementType.Money, 100), new Reward(RewardElementType.Money, 600), new Reward(RewardElementType.Money, 1000), }));
            // Single level paying 50 Exp.
            AchieveConfig.Add(new AchieveInfo(AchieveId.GetFirstAbility, "GetFirstAbility", AchieveType.Accumulate, AchieveGroup.Development, new int[] { 1, }, new []{new Reward(RewardElementType.Exp, 50), }));
            // The last level pays 48 of the Premium element type, the only Premium reward in the
            // table.
            AchieveConfig.Add(new AchieveInfo(AchieveId.ShipMaxLevel, "ShipMaxLevel", AchieveType.Accumulate, AchieveGroup.Development, new int[] { 1, 3, 10, }, new []{new Reward(RewardElementType.Gold, 3), new Reward(RewardElementType.Gold, 30), new Reward(RewardElementType.Premium, 48), }));
            // The first two levels pay the same 100 Money.
            AchieveConfig.Add(new AchieveInfo(AchieveId.BuyShip, "BuyShip", AchieveType.Accumulate, AchieveGroup.Development, new int[] { 1, 3, 10, }, new []{new Reward(RewardElementType.Money, 100), new Reward(RewardElementType.Money, 100), new Reward(RewardElementType.Gold, 150), }));
            // Single level paying 50 Gold.
            AchieveConfig.Add(new AchieveInfo(AchieveId.BuyAll4ClassShips, "BuyAll4ClassShips", AchieveType.Accumulate, AchieveGroup.Development, new int[] { 1, }, new []{new Reward(RewardElementType.Gold, 50), }));
            // Levels 2 and 3 both pay 50 Gold.
            AchieveConfig.Add(new AchieveInfo(AchieveId.BuySlot, "BuySlot", AchieveType.Accumulate, AchieveGroup.Development, new int[] { 1, 3, 5, }, new []{new Reward(RewardElementType.Gold, 30), new Reward(RewardElementType.Gold, 50), new Reward(RewardElementType.Gold, 50), }));
            // Money rewards of 250, 1000 and 10000 for thresholds 1, 3 and 5.
            AchieveConfig.Add(new AchieveInfo(AchieveId.ShipMaxEverything, "ShipMaxEverything", AchieveType.Accumulate, AchieveGroup.Development, new int[] { 1, 3, 5, }, new []{new Reward(RewardElementType.Money, 250), new Reward(RewardElementType.Money, 1000), new Reward(RewardElementType.Money, 10000), }));
            // BuyAllShips and MaxEverything are single-level entries with the same 250 Money
            // reward.
            AchieveConfig.Add(new AchieveInfo(AchieveId.BuyAllShips, "BuyAllShips", AchieveType.Accumulate, AchieveGroup.Development, new int[] { 1, }, new []{new Reward(RewardElementType.Money, 250), }));
            // Last registration; afterwards MaxId holds the largest AchieveId among all the calls
            // above.
            AchieveConfig.Add(new AchieveInfo(AchieveId.MaxEverything, "MaxEverything", AchieveType.Accumulate, AchieveGroup.Development, new int[] { 1, }, new []{new Reward(RewardElementType.Money, 250), }));
        }
    }
}
