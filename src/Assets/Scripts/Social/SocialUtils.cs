/*
 * Shared callback delegate types for social requests, plus extension helpers. The helpers convert
 * purchase lots to and from id strings, pair each paid-gold lot with its first-purchase variant,
 * and turn a numeric social id into a database login string. All mappings are explicit switch
 * tables, so a new SocialBuyLot member needs entries in the relevant switches; StringId throws for
 * any member it does not list.
 */
using System;
using TorriRex.Common.Net;

namespace UnityClient.Social
{
    public static class SocialUtils
    {
        /// <summary>
        /// SocialInfo delivers one profile; SocialUsers delivers an array that may hold null
        /// entries where an item could not be converted.
        /// </summary>
        public delegate void SocialInfo(SocialFriend user);
        public delegate void SocialUsers(SocialFriend[] friends);
    
        public static string StringId(this SocialBuyLot lot)
        {
            // None maps to null, and the seven gold lots return their own enum name, so gold3
            // gives "gold3", which Parse turns back into gold3. Each Android lot returns a fixed
            // store product id, and any other value throws ArgumentOutOfRangeException.
            switch (lot)
            {
                case SocialBuyLot.None:
                    return null;
                case SocialBuyLot.gold1:
                case SocialBuyLot.gold2:
                case SocialBuyLot.gold3:
                case SocialBuyLot.gold4:
                case SocialBuyLot.gold5:
                case SocialBuyLot.gold6:
                case SocialBuyLot.gold7:
                    return lot.ToString();
                case SocialBuyLot.AndroidGoldFirst1:
                    return "com.absolutist.skytoflyarena.firstpurchasegold150";
                case SocialBuyLot.AndroidGoldFirst2:
                    return "com.absolutist.skytoflyarena.firstpurchasegold320";
                case SocialBuyLot.AndroidGoldFirst3:
                    return "com.absolutist.skytoflyarena.firstpurchasegold680";
                case SocialBuyLot.AndroidGoldFirst4:
                    return "com.absolutist.skytoflyarena.firstpurchasegold1800";
                case SocialBuyLot.AndroidGoldFirst5:
                    return "com.absolutist.skytoflyarena.firstpurchasegold4000";
                case SocialBuyLot.AndroidGoldFirst6:
                    return "com.absolutist.skytoflyarena.firstpurchasegold10000";
                case SocialBuyLot.AndroidGoldFirst7:
                    return "com.absolutist.skytoflyarena.firstpurchasegold30000";
                case SocialBuyLot.AndroidGold1:
                    return "com.absolutist.skytoflyarena.gold75";
                case SocialBuyLot.AndroidGold2:
                    return "com.absolutist.skytoflyarena.gold160";
                case SocialBuyLot.AndroidGold3:
                    return "com.absolutist.skytoflyarena.gold340";
                case SocialBuyLot.AndroidGold4:
                    return "com.absolutist.skytoflyarena.gold900";
                case SocialBuyLot.AndroidGold5:
                    return "com.absolutist.skytoflyarena.gold2000";
                case SocialBuyLot.AndroidGold6:
                    return "com.absolutist.skytoflyarena.gold5000";
                case SocialBuyLot.AndroidGold7:
                    return "com.absolutist.skytoflyarena.gold15000";
                default:
                    throw new ArgumentOutOfRangeException("lot", lot, null);
            }
        }

        //special lots for first purchase

        public static SocialBuyLot FirstPurchaseLot(this SocialBuyLot lot)
        {
            // Maps an AndroidGoldN lot to AndroidGoldFirstN with the same N. Any other lot,
            // including the gold lots and lots already in first-purchase form, comes back
            // unchanged.
            switch (lot)
            {
                case SocialBuyLot.AndroidGold1:
                    return SocialBuyLot.AndroidGoldFirst1;
                case SocialBuyLot.AndroidGold2:
                    return SocialBuyLot.AndroidGoldFirst2;
                case SocialBuyLot.AndroidGold3:
                    return SocialBuyLot.AndroidGoldFirst3;
                case SocialBuyLot.AndroidGold4:
                    return SocialBuyLot.AndroidGoldFirst4;
                case SocialBuyLot.AndroidGold5:
                    return SocialBuyLot.AndroidGoldFirst5;
                case SocialBuyLot.AndroidGold6:
                    return SocialBuyLot.AndroidGoldFirst6;
                case SocialBuyLot.AndroidGold7:
                    return SocialBuyLot.AndroidGoldFirst7;
                default:
                    return lot;
            }
        }

        public static SocialBuyLot FurtherPurchaseLot(this SocialBuyLot lot)
        {
            // Reverses FirstPurchaseLot: AndroidGoldFirstN becomes AndroidGoldN and other lots are
            // returned as given, so FurtherPurchaseLot(FirstPurchaseLot(AndroidGold4)) is
            // AndroidGold4.
            switch (lot)
            {
                case SocialBuyLot.AndroidGoldFirst1:
                    return SocialBuyLot.AndroidGold1;
                case SocialBuyLot.AndroidGoldFirst2:
                    return SocialBuyLot.AndroidGold2;
                case SocialBuyLot.AndroidGoldFirst3:
                    return SocialBuyLot.AndroidGold3;
                case SocialBuyLot.AndroidGoldFirst4:
                    return SocialBuyLot.AndroidGold4;
                case SocialBuyLot.AndroidGoldFirst5:
                    return SocialBuyLot.AndroidGold5;
                case SocialBuyLot.AndroidGoldFirst6:
                    return SocialBuyLot.AndroidGold6;
                case SocialBuyLot.AndroidGoldFirst7:
                    return SocialBuyLot.AndroidGold7;
                default:
                    return lot;
            }
        }

        public static string SocialIdToDatabaseLogin(Platform socialType, int id)
        {
            // VK id 42 becomes "42" and MailRu id 42 becomes "mailru_42"; any other platform
            // throws ArgumentOutOfRangeException.
            switch (socialType)
            {
                case Platform.VK:
                    return id.ToString();
                case Platform.MailRu:
                    return "mailru_" + id;
                default:
                    throw new ArgumentOutOfRangeException("socialType", socialType, null);
            }
        }

        public static SocialBuyLot Parse(string s)
        {
            // Exact, case-sensitive match on gold1 to gold7 only; "Gold1", null or an Android id
            // string falls to the default and throws ArgumentException.
            switch (s)
            {
                case "gold1":
                    return SocialBuyLot.gold1;
                case "gold2":
                    return SocialBuyLot.gold2;
                case "gold3":
                    return SocialBuyLot.gold3;
                case "gold4":
                    return SocialBuyLot.gold4;
                case "gold5":
                    return SocialBuyLot.gold5;
                case "gold6":
                    return SocialBuyLot.gold6;
                case "gold7":
                    return SocialBuyLot.gold7;
                default:
                    throw new ArgumentException(string.Format("unexpected buy lot to parse: {0}", s));
            }
        }
    }
}
