/*
 * Width and height pair in FInt, used as the extent of FRect and as an offset in FVector
 * arithmetic. Comparisons work on raw values, ordering by width first and then height. FSizeIo
 * writes width then height, and ReadFSize reads them back in that order.
 */
using System;
using Common.Nexus;

namespace Common.Geometry
{
    public struct FSize : IComparable<FSize>
    {
        public FInt Width;
        public FInt Height;

        public FSize(FInt w, FInt h)
        {
            Width = w;
            Height = h;
        }

        /// <summary>
        /// raw selects whether w and h are FInt raw values or whole numbers to convert.
        /// </summary>
        public FSize(int w, int h, bool raw)
        {
            if (raw)
            {
                Width = FInt.FromRaw(w);
                Height = FInt.FromRaw(h);
            }
            else
            {
                Width = (FInt)w;
                Height = (FInt)h;
            }
        }

        public FSize(float w, float h) : this((FInt) w, (FInt) h) {}

        public int WidthInt { get { return Width.IntValue; } }
        public int HeightInt { get { return Height.IntValue; } }

        public FInt Max() { return FInt.Max(Width, Height); }

        public Size ToSize()
        {
            return new Size(Width.IntValue, Height.IntValue);
        }

        public int CompareTo(FSize rhs)
        {
            // Lexicographic: height decides only when the widths are equal. The result is a raw
            // difference, so only its sign has meaning.
            int wd = Width.RawValue - rhs.Width.RawValue;
            return wd != 0 ? wd : Height.RawValue - rhs.Height.RawValue;
        }

        public override string ToString()
        {
            return string.Format("{{{0};{1}}}", Width.IntValue, Height.IntValue);
        }

        public FSize Expand(int size)
        {
            return new FSize(Width + size, Height + size);
        }

        /// <summary>
        /// Half-open box from the origin: 0 is inside, Width and Height are not.
        /// </summary>
        public bool Contains(FVector p)
        {
            return p.X >= 0 && p.Y >= 0 && p.X < Width && p.Y < Height;
        }

        public FSize Rotate(Rotation rotation)
        {
            // Swaps the axes when the rotation has the R90 bit set; all other rotations keep the
            // size as it is.
            return (rotation & Rotation.R90) == 0 ? this : new FSize(Height, Width);
        }

        public static FSize operator /(FSize size, int d)
        {
            return new FSize(size.Width / d, size.Height / d);
        }
    }

    public static class FSizeIo
    {
        public static void WriteFSize(this ByteWriter writer, FSize value)
        {
            writer.WriteFInt(value.Width);
            writer.WriteFInt(value.Height);
        }

        public static FSize ReadFSize(this ByteReader reader)
        {
            // Object initializers assign in textual order, so Width is read before Height, which
            // matches WriteFSize.
            return new FSize() { Width = reader.ReadFInt(), Height = reader.ReadFInt() };
        }
    }
}
