namespace Common.Objects
{
    /// <summary>The modified blocks of one object, made with the object and the serialization that writes them.</summary>
    public class ModifiedBlocks<T> : ModifiedBlocksBase
    {
        public ModifiedBlocks(T target, IBlockSerialization<T> serialization)
        {
        }
    }
}
