/*
 * Integer grid coordinate with value equality, which Map uses as a cell index.
 */
namespace TorriRex.Model.Config
{
    public struct IntVector
    {
        public int X;
        public int Y;

        public IntVector(int x, int y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(IntVector other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is IntVector && Equals((IntVector)obj);
        }

        /// <summary>
        /// Multiplication binds before XOR, so for (1, 2) the hash is 1 * 397 ^ 2 = 399.
        /// </summary>
        public override int GetHashCode()
        {
            return X * 397 ^ Y;
        }

        public override string ToString()
        {
            return $"({X}, {Y})";
        }
    }
}
