/*
 * Turns game measurements into coarse string values for analytics events and assembles them into
 * dictionaries keyed by FlurryParameterType. Most numbers pass through FlurryIntValue, which maps
 * a value onto fixed ascending boundaries so that many raw values share one label. The dictionary
 * builders stack on each other: LogarifmicTimeParams adds two account-age times, TimedParams adds
 * the duration, and the event-specific builders add their own keys on top. Dictionary.Add throws
 * on a key that is already present, so each layer may add only keys its base has not added.
 * SendLoadingProgressEvent is the only member here that sends an event, through
 * FlurryStatManager.LogEvent.
 */
using System;
using System.Collections.Generic;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;
using Random = System.Random;

namespace UnityClient.Network
{
	internal static class FlurryUtils
	{
		/// <summary>
		/// Takes the natural logarithm of whole seconds, scales it by 24 and truncates, so equal
		/// steps stand for equal ratios of time. For example, 100 s gives 24 × 4.605 = 110.5,
		/// reported as 110, and 1000 s gives 165.
		/// </summary>
		private static int TimeToLogarithmic(TimeSpan time)
		{
			return (int)(24*Mathf.Log((int)time.TotalSeconds));
		}

		private static string FlurryLogarithmicTimeValue(TimeSpan time)
		{
			return TimeToLogarithmic(time).ToString();
		}

		private static string FlurryFlagValue(bool flag)
		{
			return flag.ToString();
		}

		private static string FlurryCounterValue(int counter)
		{
			return counter.ToString();
		}

		private static string FlurryHealthValue(int value)
		{
            return value.ToString();
		}

		private static string FlurryEnergyValue(int value)
		{
            return value.ToString();
		}

        private static string FlurryAreaNumValue(int areaNum)
        {
            return areaNum.ToString();
        }

		private static string FlurryExpValue(int value)
		{
            return value.ToString();
        }

        private static string FlurryValue01(float value)
        {
            return value.ToString();
        }

		//keyValues - сами значения интервалов, не их индексы
		//попадает в первый подходящий интервал
		private static string FlurryIntValue(int value, int rounding, params int[] keyValues)
		{
			// With no boundaries, or a value below the first one, the exact number is the label,
			// so FlurryDistanceValue(7) returns "7". Negative values take this path for every
			// caller below, because each caller's first boundary is 0 or more.
			if (keyValues.Length == 0 || value < keyValues[0])
			{
				return value.ToString();
			}

			// Scans the boundaries in order and stops at the first one above the value, which
			// gives the right interval only when the boundaries ascend. A value equal to a
			// boundary opens the following interval, so FlurryDistanceValue(50) gives "50 - 100".
			for (int i = 1; i < keyValues.Length; ++i)
			{
				if (value < keyValues[i])
				{
					return string.Format("{0} - {1}", keyValues[i - 1], keyValues[i]);
				}
			}

			// At or above the last boundary, the value is snapped to the middle of its
			// rounding-sized bucket. FlurryDistanceValue(23000) gives 23000 − 3000 + 2500 =
			// "~22500", and FlurryKillsValue(14) gives 14 − 2 + 1 = "~13".
			return string.Format("~{0}", value - value%rounding + rounding/2);
		}

		public static string FlurryDistanceValue(float distance)
		{
			// The cast truncates, so a distance of 9.9 counts as 9 and gets the exact label "9".
			return FlurryIntValue((int) distance, 5000, 10, 50, 100, 300, 600, 1000, 1500, 2500, 4000, 6000, 8500, 11500, 15000, 20000);
		}

		public static string FlurrySilverValue(int value)
		{
			// Above the last boundary, silver is grouped into 5000-wide buckets, so 30000 becomes
			// 30000 + 2500 = "~32500".
			return FlurryIntValue(value,
				5000,
				10, 
				25,
				40,
				60,
				85,
				115,

				150, 200, 250, 300, 380, 400,

				550, 700, 850,

				1000, 1200, 1500, 2000,
				3000, 4000, 5000,
				7000,
				9000,
				12000,
				15000,
				18000,
				22000
			);
		}

        public static string FlurryStarsValue(int value)
		{
            // Above 1300, stars fall into 500-wide buckets labeled by their middle. For example,
            // 1400 gives 1400 − 400 + 250 = "~1250", the middle of the bucket from 1000 to 1500.
            return FlurryIntValue(value, 500, 5, 7, 10, 15,
											25,
											40,
											65,
											100,
											150,
											200,
											300,
											500,
											700,
											1000,
											1300);
		}

		public static string FlurryKillsValue(int value)
		{
			return FlurryIntValue(value, 3, 10);
		}

		public static string FlurryBattleNumValue(int value)
		{
            return FlurryIntValue(value, 25, 5, 7, 10, 15, 20, 25, 30, 40, 50, 70, 95, 130);
		}

		public static string FlurryDayValue(int days)
		{
			// Fewer than 10 days is reported exactly; 40 days gives 40 − 0 + 5 = "~45".
			return FlurryIntValue(days, 10, 10, 13, 16, 20, 25, 30, 35);
		}

		public static string FlurryTimeValue(TimeSpan dt)
		{
            // Uses the whole seconds of the duration. Beyond 220 s the label is the middle of a
            // 60-second bucket, so 250 s gives 240 + 30 = "~270".
            return FlurryIntValue((int)dt.TotalSeconds, 60, 10, 15, 20, 30, 45, 60, 80, 100, 120, 150, 180, 220);
		}

        public static string FlurryShotNumValue(int value)
		{
            return FlurryIntValue(value, 25, 3, 6, 10, 15, 20, 30, 50, 75, 100);
		}

		public static string FlurryFpsValue(int value)
		{
			// The single boundary 0 means every non-negative rate is bucketed by 3: 59 gives 57 +
			// 1 = "~58". Only negative values come back exact.
			return FlurryIntValue(value, 3, 0);
		}

		public static string FlurryPingValue(int value)
		{
			// Pings under 10 are exact, and 10 to 99 fall into 10-wide intervals such as "40 -
			// 50". From 100 up the bucket is also 10 wide, so 137 gives "~135".
			return FlurryIntValue(value, 10, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100);
		}

		internal static Dictionary<FlurryParameterType, string> LogarifmicTimeParams()
		{
            Dictionary<FlurryParameterType, string> data = new Dictionary<FlurryParameterType, string>();
            // Adds account age since registration and total online time, both on the logarithmic
            // scale. Every builder that goes through TimedParams starts from these two entries.
            data.Add(FlurryParameterType.LogarithmicCalendarTime, FlurryLogarithmicTimeValue(DateTime.UtcNow - Share.Client.User.Journal.Registration));
            data.Add(FlurryParameterType.LogarithmicGameTime, FlurryLogarithmicTimeValue(Share.Client.User.Journal.TotalOnline));
		    return data;
		}

		internal static Dictionary<FlurryParameterType, string> TimedParams(TimeSpan duration)
		{
            // Builds on the fresh dictionary from LogarifmicTimeParams, so the result holds three
            // keys: the two logarithmic times plus the bucketed Time.
            var timeParameters = LogarifmicTimeParams();
		    
            timeParameters.Add(FlurryParameterType.Time, FlurryTimeValue(duration));
		    return timeParameters;
		}

		internal static Dictionary<FlurryParameterType, string> DistancedParams(TimeSpan duration, float distance)
		{
            Dictionary<FlurryParameterType, string> durable = TimedParams(duration);
            durable.Add(FlurryParameterType.Distance, FlurryDistanceValue(distance));

		    return durable;
		}

		internal static Dictionary<FlurryParameterType, string> DurableParamsWithFlag(TimeSpan duration, bool flag)
		{
            Dictionary<FlurryParameterType, string> durableData = TimedParams(duration);
            durableData.Add(FlurryParameterType.Flag1, FlurryFlagValue(flag));
		    return durableData;
		}

		internal static Dictionary<FlurryParameterType, string> TramplinJumpParams(TimeSpan duration, bool accelerateUsed, int attempts)
		{
            // Builds on DurableParamsWithFlag, so the acceleration flag lands under Flag1 and the
            // attempt count under Counter.
            Dictionary<FlurryParameterType, string> jumpData = DurableParamsWithFlag(duration, accelerateUsed);
            jumpData.Add(FlurryParameterType.Counter, FlurryCounterValue(attempts));
		    return jumpData;
		}

		internal static Dictionary<FlurryParameterType, string> KillParams(TimeSpan duration, int shotCounter, float healthLeft)
		{
            Dictionary<FlurryParameterType, string> healthData = TimedParams(duration);
            healthData.Add(FlurryParameterType.Counter, FlurryCounterValue(shotCounter));
            // Health is truncated to an int before formatting, so 12.9 is reported as 12.
            healthData.Add(FlurryParameterType.HealthLeft, FlurryHealthValue((int)healthLeft));
		    return healthData;
		}

		internal static Dictionary<FlurryParameterType, string> TargetsCountParams(TimeSpan duration, int shotCounter, int targetsCount)
		{
            Dictionary<FlurryParameterType, string> healthData = TimedParams(duration);
            healthData.Add(FlurryParameterType.Counter, FlurryCounterValue(shotCounter));
            healthData.Add(FlurryParameterType.Kills, FlurryCounterValue(targetsCount));
            return healthData;
		}

		internal static Dictionary<FlurryParameterType, string> Kill3rdHelicopterParams(TimeSpan duration, int playersShotCounter, int rocketHitCounter, int evadeCounter, int qCount, int eCount, float healthLeft)
		{
            // Starts from KillParams, so Counter and HealthLeft are already present and must not
            // be added again here.
            Dictionary<FlurryParameterType, string> healthData = KillParams(duration, playersShotCounter, healthLeft);
            healthData.Add(FlurryParameterType.HitCounter, FlurryCounterValue(rocketHitCounter));
            healthData.Add(FlurryParameterType.EvadeCounter, FlurryCounterValue(evadeCounter));
            healthData.Add(FlurryParameterType.QCounter, FlurryCounterValue(qCount));
            healthData.Add(FlurryParameterType.ECounter, FlurryCounterValue(eCount));
            return healthData;
		}

		internal static Dictionary<FlurryParameterType, string> ShootPiranhaParams(TimeSpan duration, bool flag, StatManager.AbilityUseWay useWay)
		{
            Dictionary<FlurryParameterType, string> data = DurableParamsWithFlag(duration, flag);
            // The value is the enum member's name, not its number.
            data.Add(FlurryParameterType.UsingWay, useWay.ToString());
            return data;
		}

		internal static Dictionary<FlurryParameterType, string> KillPiranhaParams(TimeSpan duration, int playersShotCounter, int abilityCounter, float healthLeft, float energyLeft)
		{
            Dictionary<FlurryParameterType, string> data = KillParams(duration, playersShotCounter, healthLeft);
            data.Add(FlurryParameterType.AbilityCounter, FlurryCounterValue(abilityCounter));
            data.Add(FlurryParameterType.EnergyLeft, FlurryEnergyValue((int)energyLeft));
            return data;
		}

		internal static Dictionary<FlurryParameterType, string> AreaParams(TimeSpan duration, int areaNum)
		{
            Dictionary<FlurryParameterType, string> areaData = TimedParams(duration);
            areaData.Add(FlurryParameterType.Area, FlurryAreaNumValue(areaNum));
            return areaData;
		}

		internal static Dictionary<FlurryParameterType, string> SetNickParams(TimeSpan duration, int counter, int errorType)
		{
            Dictionary<FlurryParameterType, string> nickData = TimedParams(duration);
            // The counter and the error type are sent as raw numbers, without bucketing.
            nickData.Add(FlurryParameterType.Counter, counter.ToString());
            nickData.Add(FlurryParameterType.ErrorType, errorType.ToString());
		    return nickData;
		}

		internal static Dictionary<FlurryParameterType, string> TakeAchieveRewardParams(TimeSpan duration, int expBefore, int silverBefore, int starsBefore, int expAfter, int silverAfter, int starsAfter)
		{
            // Before and after amounts pass through the same helpers, so silver and stars are
            // bucketed while experience is sent exactly. A change within one bucket therefore
            // shows the same label twice: silver 160 before and 190 after both read "150 - 200".
            Dictionary<FlurryParameterType, string> data = TimedParams(duration);
            data.Add(FlurryParameterType.ExpBefore, FlurryExpValue(expBefore));
            data.Add(FlurryParameterType.ExpAfter, FlurryExpValue(expAfter));
            data.Add(FlurryParameterType.SilverBefore, FlurrySilverValue(silverBefore));
            data.Add(FlurryParameterType.SilverAfter, FlurrySilverValue(silverAfter));
            data.Add(FlurryParameterType.StarsBefore, FlurryStarsValue(starsBefore));
            data.Add(FlurryParameterType.StarsAfter, FlurryStarsValue(starsAfter));
		    return data;
		}
        internal static Dictionary<FlurryParameterType, string> FlagParams(bool flag)
		{
            // Unlike the timed builders, FlagParams and ValueParams each carry a single entry and
            // no time values.
            Dictionary<FlurryParameterType, string> flagParams = new Dictionary<FlurryParameterType, string>();
            flagParams.Add(FlurryParameterType.Flag1, FlurryFlagValue(flag));
            return flagParams;
		}

        internal static Dictionary<FlurryParameterType, string> ValueParams(float value)
        {
            Dictionary<FlurryParameterType, string> data = new Dictionary<FlurryParameterType, string>();
            data.Add(FlurryParameterType.Value01, FlurryValue01(value));
            return data;
        }

		internal static void SendLoadingProgressEvent(string loadedObjName)
		{
			// Every loaded object is reported under the same LoadingScreen event; only the Name
			// parameter tells them apart.
			FlurryEventName eventName = FlurryEventName.LoadingScreen;

            Dictionary<FlurryParameterType, string> objNameCounterParam = new Dictionary<FlurryParameterType, string>();
            objNameCounterParam.Add(FlurryParameterType.Name, loadedObjName);

            FlurryStatManager.LogEvent(eventName, objNameCounterParam);
		}

        /// <summary>
        /// Below 10 the number is kept exactly. Above that, it is replaced by the middle of a
        /// bucket whose width grows with the number: 5 wide up to 29 (13 gives "~12", 17 gives
        /// "~17"), 15 wide from 30 to 74 (30 and 44 both give "~37"), and 50 wide from 75 on.
        /// </summary>
        public static string NumericEventSuffix(int num)
        {

            if (num < 10) return num.ToString();
            if (num < 30)
            {
                num += 2 - num % 5;
            }
            else if (num < 75)
            {
                num += 7 - num % 15;
            }
            else
            {
                // Subtracting 25 first makes the buckets start at 75, 125 and 175, labeled 100,
                // 150 and 200; for example, 75 through 124 all give "~100".
                num += 25 - (num - 25) % 50;
            }

            return String.Format("~{0}", num);
        }

        public static string NumericEventName(FlurryEventName name, int num)
        {
            // Joins the enum name and the suffix with an underscore, so each bucket becomes its
            // own event name, such as "LoadingScreen_~37".
            return String.Format("{0}_{1}", name, NumericEventSuffix(num));
        }

	    internal static FlurryEventName PanelTypeEventName(StatManager.PanelType type, bool open)
	    {
	        // Each panel type maps to an opened/closed pair. ChatPanel uses the BattleMenuPanel
	        // pair, and FisherInfo maps to FisherlistInfoOpened and FisherInfoClosed. Any other
	        // type logs an error through GameManager.Instance and yields Unknown instead of
	        // throwing.
	        switch (type)
	        {
	            case StatManager.PanelType.ShopPanel:
	                return open ? FlurryEventName.ShopPanelOpened : FlurryEventName.ShopPanelClosed;
                case StatManager.PanelType.PremiumPanel:
                    return open ? FlurryEventName.PremiumPanelOpened : FlurryEventName.PremiumPanelClosed;
                case StatManager.PanelType.BuySlotPanel:
                    return open ? FlurryEventName.BuySlotPanelOpened : FlurryEventName.BuySlotPanelClosed;
                case StatManager.PanelType.ChatPanel:
                    return open ? FlurryEventName.BattleMenuPanelOpened : FlurryEventName.BattleMenuPanelClosed;
                case StatManager.PanelType.AchievementsPanel:
                    return open ? FlurryEventName.AchievementsPanelOpened : FlurryEventName.AchievementsPanelClosed;
                case StatManager.PanelType.ShipsTree:
	                return open ? FlurryEventName.ShipsTreePanelOpened : FlurryEventName.ShipsTreePanelClosed;
                case StatManager.PanelType.FisherInfo:
                    return open ? FlurryEventName.FisherlistInfoOpened : FlurryEventName.FisherInfoClosed;
                default:
	                MonoBehaviourUtils.LogError(GameManager.Instance, "unexpected panel type requires for flurry event name: {0}", type);
	                return FlurryEventName.Unknown;
	        }
	    }
    }
}
