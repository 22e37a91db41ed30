/*
 * Returns the altitude onto side a of a triangle with sides a, b and c, computed as twice the
 * Heron area divided by a; for sides 3, 4 and 5 it gives 4.
 */
using UnityEngine;

namespace Unity.Utils
{
    public static class GeometryUtils
    {
        public static float TriangleHeightA(float a, float b, float c)
        {
            var s = 0.5f*(a + b + c);
            return (2*Mathf.Sqrt(s*(s - a)*(s - b)*(s - c)))/a;
        }
    }
}
