/*
 * Compares by value on both coordinates. Its arithmetic works coordinate by coordinate, and
 * ToString prints {x;y}.
 */
using System;

namespace Common.Geometry
{
    /// <summary>An integer 2D vector: a grid cell or a step between cells.</summary>
    public struct Vector : IEquatable<Vector>
    {
        public int X;
        public int Y;

        public Vector(int x, int y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(Vector other) { return X == other.X && Y == other.Y; }
        /// <summary>
        /// A boxed Vector compares by value, while null or any other object gives false.
        /// </summary>
        public override bool Equals(object obj) { return obj is Vector && Equals((Vector)obj); }
        /// <summary>
        /// Multiplying X by 397 before the XOR keeps swapped pairs apart. (1;2) hashes to
        /// 397^2=399, and (2;1) hashes to 794^1=795.
        /// </summary>
        public override int GetHashCode() { return (X * 397) ^ Y; }
        public override string ToString() { return string.Format("{{{0};{1}}}", X, Y); }

        public static Vector operator +(Vector a, Vector b) { return new Vector(a.X + b.X, a.Y + b.Y); }
        public static Vector operator -(Vector a, Vector b) { return new Vector(a.X - b.X, a.Y - b.Y); }
        public static bool operator ==(Vector a, Vector b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector a, Vector b) { return a.X != b.X || a.Y != b.Y; }
    }
}
