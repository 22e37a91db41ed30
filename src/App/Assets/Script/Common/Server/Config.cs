/*
 * Holds the enums for config items, reward reasons and reward elements, premium offers, and the
 * read/write contract for config items.
 */
namespace TorriRex.Model.Config
{
   using global::Common.Geometry;
   using global::Common.Nexus;

   public enum ConfigItemId {
      RealGoods = 0,
      Maps = 1
   }

   /// <summary>
   /// Reads a config item from a ByteReader and writes it to a ByteWriter. An implementation must
   /// read fields in the same order it writes them, or the item decodes wrong.
   /// </summary>
   public interface IConfigSerialization {
      void Read(ByteReader reader, ConfigItem configItem);
      void Write(ByteWriter writer, ConfigItem configItem);
   }

   public enum RewardReason {
      Unknown,
      CompleteTutorialScene1,
      TutorialPresentPremium,
      CompleteTutorialScene2,
      DaylyBonus
   }

   public enum RewardElementType {
      Money,
      Gold,
      Star,
      Exp,
      Premium,
      Slot,
      PremiumMoney,
      PremiumExp,
      PremiumStar
   }

   /// <summary>
   /// Unknown is 0, so an unset offer reads as Unknown rather than as a real duration.
   /// </summary>
   public enum PremiumOffer {
      Unknown,
      _1_Day,
      _3_Days,
      _7_Days,
      _14_Days,
      _30_Days,
      _90_Days,
      _180_Days,
      _360_Days,
   }
}
