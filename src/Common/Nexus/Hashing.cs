/*
 * Computes CRC-32 checksums byte by byte through a 256-entry lookup table, which the static
 * initializer builds once before the first call to Crc32.
 */
namespace Common.Nexus
{
    public static class Hashing
    {
        private static readonly uint[] Table = MakeTable();

        /// <summary>The CRC-32 (IEEE 802.3) of the bytes.</summary>
        public static uint Crc32(byte[] data)
        {
            // The register starts with all bits set and is inverted on return, so an empty array
            // gives 0.
            uint crc = 0xFFFFFFFF;
            for (int i = 0; i != data.Length; ++i)
                crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }

        private static uint[] MakeTable()
        {
            var table = new uint[256];
            for (uint n = 0; n != 256; ++n)
            {
                var c = n;
                for (int k = 0; k != 8; ++k)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
