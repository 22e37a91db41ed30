/*
 * Holds a reward as an array of typed amounts, optionally tied to a ship. Lookups scan for the
 * first element of a type, so an absent type reads as 0 and later duplicates are ignored. The
 * premium-aware getters add the premium element to the base one only for a premium player. Reward
 * is a struct with an array field, so copies share one array, and AddRewardToExistingTypes or
 * ZeroCounts on one copy changes every copy.
 */
using System;
using System.Linq;
using System.Text;
using Common.Localization;

namespace TorriRex.Model.Config {
    public struct Reward {
        public ShipId ShipId;
        public RewardElement[] Rewards;

        /// <summary>
        /// Always builds six elements in this fixed order, zeros included, so Has is true for each
        /// of these types even when its count is 0.
        /// </summary>
        public Reward(ShipId shipId, int money, int premMoney, int exp, int premExp, int stars, int premStars) {
            this.ShipId = shipId;
            this.Rewards = new RewardElement[6];
            this.Rewards[0] = new RewardElement(RewardElementType.Money, money);
            this.Rewards[1] = new RewardElement(RewardElementType.PremiumMoney, premMoney);
            this.Rewards[2] = new RewardElement(RewardElementType.Exp, exp);
            this.Rewards[3] = new RewardElement(RewardElementType.PremiumExp, premExp);
            this.Rewards[4] = new RewardElement(RewardElementType.Star, stars);
            this.Rewards[5] = new RewardElement(RewardElementType.PremiumStar, premStars);
        }

        /// <summary>
        /// The shorter constructors set ShipId.None and keep only the given elements. A type passed
        /// twice is stored twice, but reads see only the first.
        /// </summary>
        public Reward(RewardElementType e1, int count1) {
            this.ShipId = ShipId.None;
            this.Rewards = new RewardElement[] {
                new RewardElement(e1, count1)
            };
        }

        public Reward(RewardElementType e1, int count1, RewardElementType e2, int count2) {
            this.ShipId = ShipId.None;
            this.Rewards = new RewardElement[] {
                new RewardElement(e1, count1),
                new RewardElement(e2, count2)
            };
        }

        public Reward(RewardElementType e1, int count1, RewardElementType e2, int count2, RewardElementType e3, int count3) {
            this.ShipId = ShipId.None;
            this.Rewards = new RewardElement[] {
                new RewardElement(e1, count1),
                new RewardElement(e2, count2),
                new RewardElement(e3, count3)
            };
        }

        public int this[RewardElementType type] {
            get {
                int index = Index(type);
                // A missing type reads as 0 instead of throwing.
                return index < 0 ? 0 : Rewards[index].Count;
            }
        }

        /// <summary>
        /// Tests presence, not amount: an element with Count 0 still counts.
        /// </summary>
        public bool Has(RewardElementType type) {
            return Index(type) >= 0;
        }

        public bool HasExp() {
            return Has(RewardElementType.Exp) || Has(RewardElementType.PremiumExp);
        }

        public bool HasWalletElements() {
            for (int i = 0; i < this.Rewards.Length; ++i) {
                if (Rewards[i].Type.IsWallet()) return true;
            }
            return false;
        }

        /// <summary>
        /// True when no element has a positive count, so a reward made only of zeros or negative
        /// amounts is empty.
        /// </summary>
        public bool IsEmpty() {
            for (int i = 0; i < this.Rewards.Length; ++i) {
                if (Rewards[i].Count > 0) return false;
            }
            return true;
        }

        /// <summary>
        /// Example: Money 15 and PremiumMoney 10 give 25 for a premium player and 15 otherwise.
        /// </summary>
        public int Money(bool isPremium) {
            int res = this[RewardElementType.Money];
            if (isPremium) res += this[RewardElementType.PremiumMoney];
            return res;
        }

        public int Exp(bool isPremium) {
            int res = this[RewardElementType.Exp];
            if (isPremium) res += this[RewardElementType.PremiumExp];
            return res;
        }

        public int Stars(bool isPremium) {
            int res = this[RewardElementType.Star];
            if (isPremium) res += this[RewardElementType.PremiumStar];
            return res;
        }

        public TimeSpan Premium {
            // The Premium element's count is read as hours, so 24 becomes one day.
            get { return TimeSpan.FromHours(this[RewardElementType.Premium]); }
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append("[Reward: ship=").Append(this.ShipId);
            for (int i = 0; i < this.Rewards.Length; ++i) {
                // Zero and negative amounts are left out of the text.
                if (this.Rewards[i].Count > 0) {
                    sb.Append(" ").Append(this.Rewards[i]);
                }
            }
            sb.Append("]");
            return sb.ToString();
        }

        private int Index(RewardElementType type) {
            for (int i = 0; i < this.Rewards.Length; ++i) {
                if (this.Rewards[i].Type == type) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Adds only amounts whose type this reward already has, into its first element of that
        /// type, and drops the rest. Example: this holds Money 10 and the argument holds Money 5
        /// and Gold 3; the result is Money 15 with no Gold.
        /// </summary>
        public void AddRewardToExistingTypes(Reward reward) {
            for (int i = 0; i < reward.Rewards.Length; ++i) {
                int index = Index(reward.Rewards[i].Type);
                if (index >= 0) Rewards[index].Count += reward.Rewards[i].Count;
            }
        }

        public void ZeroCounts() {
            for (int i = 0; i < Rewards.Length; ++i) {
                Rewards[i].Count = 0;
            }
        }
    }
}
