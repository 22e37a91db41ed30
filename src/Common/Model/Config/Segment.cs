/*
 * Tests whether two line segments cross in the X–Z plane, ignoring Y, and can also return the
 * crossing point. The instance methods pass the stored endpoints A and B to the static versions,
 * which solve for the position along each segment with one shared determinant.
 */
using System;
using Common.Geometry;

namespace TorriRex.Model.Config {
    public struct Segment {
        public Vector3Net A;
        public Vector3Net B;

        public Segment(Vector3Net a, Vector3Net b) {
            A = a;
            B = b;
        }

        public bool Intersects(Vector3Net w1, Vector3Net w2) {
            return Intersects(A, B, w1, w2);
        }

        public bool Intersects(Vector3Net w1, Vector3Net w2, out Vector3Net p) {
            return Intersects(A, B, w1, w2, out p);
        }

        public static bool Intersects(Vector3Net v1, Vector3Net v2, Vector3Net w1, Vector3Net w2) {
            Vector3Net sv = v2 - v1;
            Vector3Net sw = w2 - w1;
            Vector3Net d = w1 - v1;
            // det is the 2D cross product of the two directions in X and Z; near zero means the
            // segments are parallel or one has no length in that plane.
            float det = sw.X * sv.Z - sv.X * sw.Z;

            if (Math.Abs(det) < 0.00001f) // parallels
                return false;

            // t is the position along v1→v2 and k the position along w1→w2. Both must lie in
            // [0,1], widened by 0.00001 so touching endpoints count. Example: v from (0,0,0) to
            // (2,0,0) and w from (1,0,-1) to (1,0,1) give det = -4 and t = k = 0.5.
            float t = (d.Z * sw.X - d.X * sw.Z) / det;
            if (t > (0.0f - 0.00001f) && t < (1.0f + 0.00001f)) {
                float k = (d.Z * sv.X - d.X * sv.Z) / det;
                return k > (0.0f - 0.00001f) && k < (1.0f + 0.00001f);
            }

            return false;
        }

        public static bool Intersects(Vector3Net v1, Vector3Net v2, Vector3Net w1, Vector3Net w2, out Vector3Net p) {
            Vector3Net sv = v2 - v1;
            Vector3Net sw = w2 - w1;
            Vector3Net d = w1 - v1;
            float det = sw.X * sv.Z - sv.X * sw.Z;

            if (Math.Abs(det) > 0.00001f) {
                float t = (d.Z * sw.X - d.X * sw.Z) / det;
                if (t > (0.0f - 0.00001f) && t < (1.0f + 0.00001f)) {
                    float k = (d.Z * sv.X - d.X * sv.Z) / det;
                    if (k > (0.0f - 0.00001f) && k < (1.0f + 0.00001f)) {
                        // The point is taken on the first segment, so its Y follows v1→v2. The
                        // example above gives (1,0,0).
                        p = v1 + sv * t;
                        return true;
                    }
                }
            }

            // On a miss p is Zero, so callers must check the return value, not p.
            p = Vector3Net.Zero;
            return false;
        }
    }
}
