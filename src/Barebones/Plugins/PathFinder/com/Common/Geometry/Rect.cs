namespace Common.Geometry
{
    /// <summary>An integer rectangle given by its corners (X1, Y1) and (X2, Y2).</summary>
    public struct Rect
    {
        public int X1;
        public int Y1;
        public int X2;
        public int Y2;

        public static Rect FromCorners(int x1, int y1, int x2, int y2)
        {
            return new Rect { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2 };
        }

        public override string ToString() { return string.Format("{{{0};{1}-{2};{3}}}", X1, Y1, X2, Y2); }
    }
}
