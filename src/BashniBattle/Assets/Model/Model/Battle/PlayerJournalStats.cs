/*
 * Extension methods that write PlayerJournalStats as two 7-bit-encoded integers, battles started
 * then battles finished, and read them back in that order.
 */
using Common.Nexus;

namespace TorriRex.Model.Battle
{
    public static class PlayerJournalStatsIo
    {
        public static void WritePlayerJournalStats(this ByteWriter writer, PlayerJournalStats value)
        {
            writer.Write7BitEncodedInt(value.BattlesStarted);
            writer.Write7BitEncodedInt(value.BattlesFinished);
        }

        public static PlayerJournalStats ReadPlayerJournalStats(this ByteReader reader)
        {
            // Initializer entries are evaluated top to bottom, matching the write order.
            return new PlayerJournalStats
            {
                BattlesStarted = reader.Read7BitEncodedInt(),
                BattlesFinished = reader.Read7BitEncodedInt(),
            };
        }
    }
}
