/*
 * The currencies, as a byte: Money 0, Gold 1, Stars 2.
 */
namespace TorriRex.Model.Types
{
   using global::Common.Nexus;

   public enum Currency : byte {
      Money = 0,
      Gold = 1,
      Stars = 2,
   }
}
