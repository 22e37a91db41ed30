/*
 * Packs 2D positions into two bytes, one per axis, at half-unit precision.
 */
namespace Common.Geometry
{
    using Nexus;

    public static class CoordinateUtils
    {
        public static void WriteCoordinate(this ByteWriter writer, FInt value)
        {
            // Doubles, then truncates to a byte: 3.75 becomes 7 and reads back as 3.5; only 0 to
            // 127.5 round-trip.
            writer.WriteUInt8((byte)((value*2).IntValue));
        }

        public static void WritePosition(this ByteWriter writer, FVector vector)
        {
            WriteCoordinate(writer, vector.X);
            WriteCoordinate(writer, vector.Y);
        }

        public static FInt ReadCoordinate(this ByteReader reader)
        {
            // Byte 7 becomes new FInt(7), raw 1792, and dividing the raw value by 2 gives 896,
            // which is 3.5.
            return (FInt)(int)reader.ReadUInt8()/2;
        }

        public static FVector ReadPosition(this ByteReader reader)
        {
            var x = ReadCoordinate(reader);
            var y = ReadCoordinate(reader);
            return new FVector(x, y);
        }
    }
}
