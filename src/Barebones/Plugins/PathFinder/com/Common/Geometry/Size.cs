/*
 * Holds a width and a height with no checks, so either may be zero or negative. ToString prints
 * them as {w;h}.
 */
namespace Common.Geometry
{
    /// <summary>An integer 2D size.</summary>
    public struct Size
    {
        public int Width;
        public int Height;

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public override string ToString() { return string.Format("{{{0};{1}}}", Width, Height); }
    }
}
