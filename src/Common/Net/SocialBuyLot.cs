namespace UnityClient.Social
{
   /// <summary>A lot of gold sold for real money: the social networks' lots (gold1..gold7) and the Google Play ones.</summary>
   public enum SocialBuyLot {
      None,
      gold1,
      gold2,
      gold3,
      gold4,
      gold5,
      gold6,
      gold7,
      AndroidGold1,
      AndroidGold2,
      AndroidGold3,
      AndroidGold4,
      AndroidGold5,
      AndroidGold6,
      AndroidGold7,
      AndroidGoldFirst1,
      AndroidGoldFirst2,
      AndroidGoldFirst3,
      AndroidGoldFirst4,
      AndroidGoldFirst5,
      AndroidGoldFirst6,
      AndroidGoldFirst7,
   }
}
