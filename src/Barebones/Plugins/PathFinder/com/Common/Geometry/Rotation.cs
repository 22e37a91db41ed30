namespace Common.Geometry
{
    /// <summary>A quarter-turn rotation; the R90 bit tells whether width and height swap.</summary>
    public enum Rotation
    {
        R0 = 0,
        R90 = 1,
        R180 = 2,
        R270 = 3,
    }
}
