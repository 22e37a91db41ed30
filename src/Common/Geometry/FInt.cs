namespace Common.Geometry
{
    using Nexus;

    public static class FIntIo
    {
        public static void WriteFInt(this ByteWriter writer, FInt value)
        {
            writer.Write7BitEncodedInt(value.RawValue);
        }

        public static FInt ReadFInt(this ByteReader reader)
        {
            return FInt.FromRaw(reader.Read7BitEncodedInt());
        }
    }
}
