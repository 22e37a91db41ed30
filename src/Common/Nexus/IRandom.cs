namespace Common.Nexus
{
    /// <summary>A source of random numbers (the geometry's random spread takes one).</summary>
    public interface IRandom
    {
        /// <summary>A number in [min, max).</summary>
        int Next(int min, int max);
    }
}
