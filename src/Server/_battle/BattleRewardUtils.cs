/*
 * Computes the money, experience and star rewards a ship earns from its battle stats.
 * GetMoneyReward and GetExpReward each add a kill term and a damage term, and experience also adds
 * a place bonus. The kill term weights kills per enemy tier by a tier-gap coefficient, then takes
 * a square root. The damage term takes the root of damage measured in average HP of the ship's own
 * tier. Premium additions for money and experience are half the base reward, and stars depend only
 * on place and only when the player killed something.
 */
namespace TorriRex.Model.Battle {
	using System;
	using System.Linq;
	using Config;

	public static class BattleRewardUtils {
		/// <summary>
		/// Indexed by the player's own tier in GetMoneyReward, so tier is expected to fall within
		/// 0..5.
		/// </summary>
		public static readonly float[] MoneyRewards = { 3, 5, 8, 12, 18, 18 };
		/// <summary>
		/// Both experience tier coefficients are zero, so GetExpRewardCoef returns 1 for any tier
		/// pair.
		/// </summary>
		public const float ExpUpCoef = 0;
		public const float ExpDownCoef = 0;
		public const float ExpReward = 20;

		private const float expKillCoef = 0.5f;
		private const float ExpPremiumKillCoef = 1f;
		private const float expDamageCoef = 0.5f;
		private const float ExpPremiumDamageCoef = 1f;

		/// <summary>
		/// Indexed by place from 0; places past the end earn nothing through GetRewardForPlace.
		/// </summary>
		public static readonly int[] ExpForPlaces = { 100, 60, 30, 25, 25, 20, 15, 15, 10 };
		public static readonly int[] StarsForPlaces = { 3, 2, 1 };
		public static readonly int[] StarsForPlacesPremium = { 4, 3, 2, 1, 1 };

		public const float MoneyUpCoef = 0.3f;
		public const float MoneyDownCoef = 0.2f;

		private const float MoneyKillCoef = 0.5f;
		private const float MoneyPremiumKillCoef = 0.8f;
		private const float MoneyDamageCoef = 0.5f;
		private const float MoneyPremiumDamageCoef = 0.8f;

		public static void MoneyCoefs(bool isPremium, out float killCoef, out float damageCoef) {
			killCoef = isPremium ? MoneyPremiumKillCoef : MoneyKillCoef;
			damageCoef = isPremium ? MoneyPremiumDamageCoef : MoneyDamageCoef;
		}

		public static float ExpKillCoef(bool isPremium) {
			return isPremium ? ExpPremiumKillCoef : expKillCoef;
		}

		public static float ExpDamageCoef(bool isPremium) {
			return isPremium ? ExpPremiumDamageCoef : expDamageCoef;
		}

		internal static void ExpCoefs(bool isPremium, out float killCoef, out float damageCoef) {
			killCoef = ExpKillCoef(isPremium);
			damageCoef = ExpDamageCoef(isPremium);
		}

		private const float AvgKills = 10; // avg kills for 1 normal player

		/// <summary>
		/// The coefficient changes linearly with the tier gap. With money coefficients, a tier 4
		/// ship killing tier 2 gets 1 - 0.2*2 = 0.6, while tier 2 killing tier 4 gets 1 + 0.3*2 =
		/// 1.6.
		/// </summary>
		public static float GetRewardCoef(float downCoef, float upCoef, int myTier, int enemyTier) {
			if (myTier > enemyTier) return 1 - downCoef * (myTier - enemyTier);
			else if (myTier == enemyTier) return 1;
			else return 1 + upCoef * (enemyTier - myTier);
		}

		/// <summary>
		/// Index i of KillsByTiers is passed as the enemy tier. For example, 3 money kills at the
		/// player's own tier give sum 3, and (int)sqrt(10*3) = 5; at tier 1 the reward value is 5
		/// and killCoef is 0.5, so 5*5*0.5 = 12.5 becomes 12.
		/// </summary>
		public static int GetRewardForKill(BattleStats stats, float rewardValue, float killCoef, Func<int, int, float> tierDifCoef) {
			int tier = ShipConfig.Tier(stats.ShipId);
			var rewards = stats.KillsByTiers();
			var rewardForKills = (float) rewards.Select((t, i) => t * tierDifCoef(tier, i)).Sum();
			rewardForKills = (int)Math.Sqrt(AvgKills * rewardForKills);
			var rewardForKillsNew = rewardForKills * rewardValue * killCoef;
			// A negative coefficient from a large downward tier gap can make the total negative,
			// which is rejected here.
			if (rewardForKillsNew < 0) throw new ArgumentException(string.Format("Calculated negative reward, stats: {0}", stats));
			return (int) rewardForKillsNew;
		}

		public static int GetRewardForPlace(int[] rewards, int place, int defaultValue) {
			if (place < 0 || place >= rewards.Length) return defaultValue;
			return rewards[place];
		}

		/// <summary>
		/// Damage equal to one average HP of the ship's tier gives sqrt(10) ≈ 3.16. With experience
		/// values, 20*0.5*3.16 = 31.6, which truncates to 31.
		/// </summary>
		public static int GetRewardForDamage(BattleStats stats, float rewardValue, float coef) {
			return (int)(rewardValue * coef * Math.Sqrt(AvgKills * stats.DamageDealt / ShipConfig.averageHPByTier[ShipConfig.Tier(stats.ShipId)]));
		}

		public static float GetMoneyRewardCoef(int myTier, int enemyTier) {
			return GetRewardCoef(MoneyDownCoef, MoneyUpCoef, myTier, enemyTier);
		}

		public static float GetExpRewardCoef(int myTier, int enemyTier) {
			return GetRewardCoef(ExpDownCoef, ExpUpCoef, myTier, enemyTier);
		}

		public static int GetExpForDamage(BattleStats stats, bool isPremium) {
			return GetRewardForDamage(stats, ExpReward, ExpDamageCoef(isPremium));
		}

		public static int GetExpForPlace(int killsCount, int place) {
			// Place bonus is granted only to players with at least one kill.
			if (killsCount <= 0) return 0;
			return GetRewardForPlace(ExpForPlaces, place, 0);
		}

		public static void GetMoneyReward(BattleStats stats, out int moneyReward, out int moneyPremiumAddition) {
			int myTier = ShipConfig.Tier(stats.ShipId);
			float moneyKillCoef, moneyDamageCoef;
			float rewardForKills = MoneyRewards[myTier];
			MoneyCoefs(false, out moneyKillCoef, out moneyDamageCoef);
			moneyReward = GetRewardForKill(stats, rewardForKills, moneyKillCoef, GetMoneyRewardCoef) +
				GetRewardForDamage(stats, rewardForKills, moneyDamageCoef);
			// Integer division rounds down, so a reward of 25 gives an addition of 12.
			moneyPremiumAddition = moneyReward / 2;
		}

		public static void GetExpReward(BattleStats stats, int place, out int expReward, out int expPremiumAddition) {
			float rewardValue = ExpReward;
			expReward = GetRewardForKill(stats, rewardValue, ExpKillCoef(false), GetExpRewardCoef) +
				GetExpForDamage(stats, false) + GetExpForPlace(stats.KillCount, place);
			expPremiumAddition = expReward / 2;
		}

		public static void GetStarsReward(BattleStats stats, int place, out int starsReward, out int starsPremiumAddition) {
			if (stats.KillCount <= 0) {
				starsReward = 0;
				starsPremiumAddition = 0;
				return;
			}
			starsReward = GetRewardForPlace(StarsForPlaces, place, 0);
			// Stars have no premium addition here.
			starsPremiumAddition = 0;
		}
	}
}
