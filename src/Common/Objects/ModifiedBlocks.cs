namespace Common.Objects
{
    /// <summary>The modified blocks of one object, with the serialization that writes them.</summary>
    public class ModifiedBlocks<T> : ModifiedBlocksBase
    {
        public readonly T Target;
        public readonly IBlockSerialization<T> Serialization;

        public ModifiedBlocks(T target, IBlockSerialization<T> serialization)
        {
            Target = target;
            Serialization = serialization;
        }
    }
}
