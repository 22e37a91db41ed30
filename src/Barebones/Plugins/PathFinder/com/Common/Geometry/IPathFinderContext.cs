namespace Common.Geometry
{
    /// <summary>The grid a <see cref="PathFinder"/> walks: its size and which cells are free.</summary>
    public interface IPathFinderContext
    {
        int Cols { get; }
        int Rows { get; }
        /// <summary>
        /// Whether a path may step onto the cell at v.
        /// </summary>
        bool Walkable(Vector v);
    }
}
