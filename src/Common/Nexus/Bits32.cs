namespace Common.Nexus
{
    /// <summary>32 flags packed in one int (Data), read and set by index.</summary>
    public struct Bits32
    {
        public int Data;

        public Bits32(int data)
        {
            Data = data;
        }

        public bool this[int index]
        {
            get { return (Data & (1 << index)) != 0; }
            set
            {
                if (value) Data |= 1 << index;
                else Data &= ~(1 << index);
            }
        }

        /// <summary>How many flags are set.</summary>
        public int Count()
        {
            int count = 0;
            for (uint bits = (uint)Data; bits != 0; bits &= bits - 1)
                ++count;
            return count;
        }

        public override string ToString()
        {
            return System.Convert.ToString(Data, 2);
        }
    }
}
