namespace Common.Objects
{
    /// <summary>
    /// Marks which serialization blocks (0..63) of an object changed since they were last stored or sent.
    /// </summary>
    public class ModifiedBlocksBase
    {
        private ulong _blocks;

        public void Set(int block)
        {
            _blocks |= 1UL << block;
        }

        public bool IsSet(int block)
        {
            return (_blocks & (1UL << block)) != 0;
        }

        public bool Any { get { return _blocks != 0; } }

        public void Clear()
        {
            _blocks = 0;
        }
    }
}
