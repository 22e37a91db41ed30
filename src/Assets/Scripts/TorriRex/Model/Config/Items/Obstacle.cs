/*
 * Polygon given by its vertices; Blocks reports whether a segment crosses any of its edges.
 */
using Common.Geometry;

namespace TorriRex.Model.Config
{
    public struct Obstacle
    {
        public Vector3Net[] Verticies;

        public bool Blocks(Vector3Net v1, Vector3Net v2)
        {
            // a starts at the last vertex so the closing edge back to the first vertex is tested;
            // an empty array never blocks.
            var a = Verticies.Length - 1;
            for (var b = 0; b != Verticies.Length; ++b)
            {
                if (Segment.Intersects(v1, v2, Verticies[a], Verticies[b]))
                    return true;
                a = b;
            }
            return false;
        }
    }
}
