/*
 * Keeps static reward tables filled once by the static constructor. One table holds fixed rewards
 * keyed by reason; the other holds lists picked by an index, such as the daily bonus. Get reads
 * the fixed table when param is negative and the indexed list otherwise, and Max gives the highest
 * valid index. Tutorial rewards take their experience from ShipConfig.expForLvl, so that class's
 * static data is read during initialisation. The file also defines RewardElement and helpers that
 * class element types as wallet types or currencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Nexus;
using Common.Localization;

namespace TorriRex.Model.Config {
    public static class RewardConfig {
        /// <summary>
        /// IsOneTime reports true only for the reasons in this list.
        /// </summary>
        private static readonly List<RewardReason> OneTime = new List<RewardReason> {
            RewardReason.CompleteTutorialScene1,
            RewardReason.CompleteTutorialScene2,
            RewardReason.TutorialPresentPremium
        };
        private static readonly Dictionary<RewardReason, Reward> Data = new Dictionary<RewardReason, Reward>();
        private static readonly Dictionary<RewardReason, List<Reward?>> DataWithParam = new Dictionary<RewardReason, List<Reward?>>();

        /// <summary>
        /// Money amounts for the friends bonus, indexed by the friends argument of
        /// GetDaylyForFriends through GetOrLast.
        /// </summary>
        private static readonly int[] BonusForFriends = {
                0,
                10,
                20,
                30,
                40,
                100,
                100,
                100,
                100,
                200,
                1000,
                1000,
                1000,
                1000,
                1000,
                1500,
            };

        static RewardConfig() {
            InitTutorialConfig();
            InitDaylyBonusReward();
        }

        /// <summary>
        /// A reason with no entry throws KeyNotFoundException from the dictionary. A param above
        /// Max throws ArgumentOutOfRangeException from the list.
        /// </summary>
        public static Reward? Get(RewardReason reason, int param = -1) {
            return param < 0
                ? Data[reason]
                : DataWithParam[reason][param];
        }

        /// <summary>
        /// With the fifteen daily bonus entries this returns 14.
        /// </summary>
        public static int Max(RewardReason reason) {
            return DataWithParam[reason].Count - 1;
        }

        public static Reward GetDaylyForFriends(int friends) {
            return new Reward(RewardElementType.Money, BonusForFriends.GetOrLast(friends));
        }

        public static bool IsOneTime(this RewardReason r) {
            return OneTime.Contains(r);
        }

        private static void InitTutorialConfig() {
            // Scene 1 gives half of the first tier-0 level step: 283 / 2 = 141 with integer
            // division.
            int scene1ForLevelUp = ShipConfig.expForLvl[0][0] / 2;

            Data.Add(RewardReason.CompleteTutorialScene1, new Reward(ShipId.Fisher, money: 15, premMoney: 0, exp: scene1ForLevelUp, premExp: 0, stars: 3, premStars: 0));

            // Scene 2 gives half of the second step, 425 / 2 = 212. It also gives premium
            // experience of half the first step, 141.
            int scene2ForLevelUp = ShipConfig.expForLvl[0][1] / 2;
            int lvl2ForNextShip = ShipConfig.expForLvl[0][0] / 2;
            Data.Add(RewardReason.CompleteTutorialScene2, new Reward(ShipId.Fisher, money: 20, premMoney: 10, exp: scene2ForLevelUp, premExp: lvl2ForNextShip, stars: 5, premStars: 0));
            // Reward.Premium reads 24 as hours, which is one day of premium.
            Data.Add(RewardReason.TutorialPresentPremium, new Reward(RewardElementType.Premium, 24));
        }

        private static void InitDaylyBonusReward() {
            List<Reward?> data = new List<Reward?>(20);
            // The list is registered before it is filled. Its index is the param passed to Get,
            // from 0 to 14.
            DataWithParam[RewardReason.DaylyBonus] = data;
            data.Add(new Reward(RewardElementType.Money, 10));
            data.Add(new Reward(RewardElementType.Money, 50));
            data.Add(new Reward(RewardElementType.Money, 100));
            data.Add(new Reward(RewardElementType.Money, 150));
            data.Add(new Reward(RewardElementType.Star, 3));

            data.Add(new Reward(RewardElementType.Money, 250));
            data.Add(new Reward(RewardElementType.Gold, 10));
            data.Add(new Reward(RewardElementType.Money, 500));
            data.Add(new Reward(RewardElementType.Star, 5));
            data.Add(new Reward(RewardElementType.Gold, 40));

            data.Add(new Reward(RewardElementType.Money, 800));
            data.Add(new Reward(RewardElementType.Premium, 24));
            data.Add(new Reward(RewardElementType.Star, 10));
            data.Add(new Reward(RewardElementType.Gold, 80));
            data.Add(new Reward(RewardElementType.Money, 999));
        }
    }

    public struct RewardElement : ITranslatable {
        public RewardElementType Type;
        public int Count;

        public RewardElement(RewardElementType type, int count) {
            this.Type = type;
            this.Count = count;
        }

        string ITranslatable.Translate(Translator t, string lang) {
            // Builds the translation key from the type name and passes Count as the only render
            // argument.
            return TranslatorUtils.Render(t, lang, "[RewardElement." + Type + "]", new object [] { Count });
        }

        public override string ToString() {
            return string.Format("{0}={1}", this.Type, this.Count);
        }
    }

    public static class RewardsExtensions {
        /// <summary>
        /// PremiumMoney and PremiumStar count as wallet types, but only Gold, Money and Star map to
        /// a Currency below.
        /// </summary>
        public static bool IsWallet(this RewardElementType type) {
            return type == RewardElementType.Money ||
                type == RewardElementType.PremiumMoney ||
                type == RewardElementType.Star ||
                type == RewardElementType.PremiumStar ||
                type == RewardElementType.Gold;
        }

        public static TorriRex.Model.Types.Currency AsCurrency(this RewardElementType type) {
            switch(type) {
            case RewardElementType.Gold: return TorriRex.Model.Types.Currency.Gold;
            case RewardElementType.Money: return TorriRex.Model.Types.Currency.Money;
            case RewardElementType.Star: return TorriRex.Model.Types.Currency.Stars;
            default:
                // Any other type, including the premium variants, throws ArgumentException.
                throw new ArgumentException(string.Format("type {0} can't cast to currency", type));
            }
        }
    }
}
