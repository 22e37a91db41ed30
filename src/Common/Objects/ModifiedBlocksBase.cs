namespace Common.Objects
{
    /// <summary>
    /// Where the model marks the serialization blocks of an object that changed, for the real server to store or
    /// send them; nothing in the client reads the marks, so none are kept.
    /// </summary>
    public class ModifiedBlocksBase
    {
        public void Set(int block)
        {
        }
    }
}
