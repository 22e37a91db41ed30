/*
 * Fixed gold prices and durations for premium offers, looked up by PremiumOffer through two
 * parallel switches. Longer offers cost less per day: one day costs 75 gold, while 30 days at 757
 * gold come to about 25 gold a day. A new offer needs a case in both GetPremiumCost and
 * GetPremiumTimeSpan, because an offer missing from either one throws ArgumentException.
 */
using System;
using TorriRex.Model.Types;

namespace TorriRex.Model.Config
{
    public class PaymentsConfig
    {
        //=============== PREMIUM COST ====================

        private static readonly Cost _1_DayPremiumCost = new Cost(Currency.Gold, 75);
        private static readonly Cost _3_DayPremiumCost = new Cost(Currency.Gold, 196);
        private static readonly Cost _7_DayPremiumCost = new Cost(Currency.Gold, 378);
        private static readonly Cost _14_DayPremiumCost = new Cost(Currency.Gold, 545);
        private static readonly Cost _30_DayPremiumCost = new Cost(Currency.Gold, 757);
        private static readonly Cost _90_DayPremiumCost = new Cost(Currency.Gold, 2272);
        private static readonly Cost _180_DayPremiumCost = new Cost(Currency.Gold, 4090);
        private static readonly Cost _360_DayPremiumCost = new Cost(Currency.Gold, 7272);

        /// <summary>
        /// Returns the shared static Cost for the given offer.
        /// </summary>
        public static Cost GetPremiumCost(PremiumOffer offer)
        {
            switch (offer)
            {
                case PremiumOffer._1_Day: return _1_DayPremiumCost;
                case PremiumOffer._3_Days: return _3_DayPremiumCost;
                case PremiumOffer._7_Days: return _7_DayPremiumCost;
                case PremiumOffer._14_Days: return _14_DayPremiumCost;
                case PremiumOffer._30_Days: return _30_DayPremiumCost;
                case PremiumOffer._90_Days: return _90_DayPremiumCost;
                case PremiumOffer._180_Days: return _180_DayPremiumCost;
                case PremiumOffer._360_Days: return _360_DayPremiumCost;
                default: throw new ArgumentException();
            }
        }

        /// <summary>
        /// Durations are whole days, so _360_Days gives 360 days, not a calendar year.
        /// </summary>
        public static TimeSpan GetPremiumTimeSpan(PremiumOffer offer)
        {
            switch (offer)
            {
                case PremiumOffer._1_Day: return new TimeSpan(1, 0, 0, 0);
                case PremiumOffer._3_Days: return new TimeSpan(3, 0, 0, 0);
                case PremiumOffer._7_Days: return new TimeSpan(7, 0, 0, 0);
                case PremiumOffer._14_Days: return new TimeSpan(14, 0, 0, 0);
                case PremiumOffer._30_Days: return new TimeSpan(30, 0, 0, 0);
                case PremiumOffer._90_Days: return new TimeSpan(90, 0, 0, 0);
                case PremiumOffer._180_Days: return new TimeSpan(180, 0, 0, 0);
                case PremiumOffer._360_Days: return new TimeSpan(360, 0, 0, 0);
                default: throw new ArgumentException();
            }
        }
    }
}
