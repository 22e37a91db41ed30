using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace UnityClient.Utility
{
    /// <summary>
    /// Helper methods for vectors.
    /// </summary>
    public static class VectorUtils
    {
        #region Default Vector

        #region Property

        /// <summary>
        /// Enum num for 'Default Vector'.
        /// Careful modifying order, bacause need same value to get default vector.
        /// </summary>
        public enum DefaultVector
        {
            /// <summary>
            /// Unity stores enum fields by number, so reordering or inserting members changes what
            /// serialized fields read back; GetDefaultVector matches by name.
            /// </summary>
            up, down, right, left, forward, back, one, zero
        };

        #endregion

        #region Method

        /// <summary>
        /// Gets the default vector by enum.
        /// </summary>
        /// <param name="v">The Default vector enum.</param>
        /// <returns>The vector matching the enum value.</returns>
        /// <exception cref="System.ArgumentException"></exception>
        public static Vector3 GetDefaultVector(DefaultVector v)
        {
            switch (v)
            {
                case DefaultVector.up:
                    return Vector3.up;
                case DefaultVector.down:
                    return Vector3.down;
                case DefaultVector.right:
                    return Vector3.right;
                case DefaultVector.left:
                    return Vector3.left;
                case DefaultVector.forward:
                    return Vector3.forward;
                case DefaultVector.back:
                    return Vector3.back;
                case DefaultVector.one:
                    return Vector3.one;
                case DefaultVector.zero:
                    return Vector3.zero;
                default:
                    throw new ArgumentException();
            }
        }

        #endregion

        #endregion

        #region Rotatation

        /// <summary>
        /// Find the angle between 2 vectors3.
        /// </summary>
        /// <param name="a">The first vector.</param>
        /// <param name="b">The bast vector.</param>
        /// <returns>Angle between 2 vectors</returns>
        public static float AngleBetweenVectors(Vector3 a, Vector3 b)
        {
            // Signed angle in degrees. The size is the full 3D angle and the sign comes from the y
            // part of the cross product: a = (1,0,0), b = (0,0,1) gives -90. Clamp keeps rounding
            // from pushing Acos past ±1; a zero-length input gives NaN.
            return Mathf.Acos(Mathf.Clamp(Vector3.Dot(a, b) / Mathf.Sqrt(a.sqrMagnitude * b.sqrMagnitude), -1f, 1f)) * (a.z * b.x - a.x * b.z < 0 ? -57.29578f : 57.29578f);
        }

        /// <summary>
        /// Find the angle between 2 vectors.
        /// </summary>
        /// <param name="a">The first vector.</param>
        /// <param name="b">The bast vector.</param>
        /// <returns>Angle between 2 vectors.</returns>
        public static float AngleBetweenVectors(Vector2 a, Vector2 b)
        {
            // Same in 2D: a = (1,0), b = (0,1) gives -90, so a counter-clockwise turn from a to b
            // is negative.
            return Mathf.Acos(Mathf.Clamp(Vector3.Dot(a, b) / Mathf.Sqrt(a.sqrMagnitude * b.sqrMagnitude), -1f, 1f)) * (a.y * b.x - a.x * b.y < 0 ? -57.29578f : 57.29578f);
        }

        /// <summary>
        /// Rotates the specified vector 90° no using matrix.
        /// </summary>
        /// <param name="v">The vector.</param>
        public static void Rotate90(ref Vector3 v)
        {
            // (x, y, z) becomes (-z, y, x), so (1,0,0) turns into (0,0,1).
            float cache = v.x;
            v.x = -v.z;
            v.z = cache;
        }

        /// <summary>
        /// Rotates the specified vector negate 90° no using matrix.
        /// </summary>
        /// <param name="v">The vector.</param>
        public static void Rotate90Negate(ref Vector3 v)
        {
            // (x, y, z) becomes (z, y, -x), so (1,0,0) turns into (0,0,-1).
            float cache = v.x;
            v.x = v.z;
            v.z = -cache;
        }

        /// <summary>
        /// Rotates a vector no using matrix.
        /// </summary>
        /// <param name="v">The vector to rotate.</param>
        /// <param name="angle">The angle to rotate vector.</param>
        /// <returns>The rotation vector specified.</returns>
        public static Vector2 Rotate(Vector2 v, float angle)
        {
            // Turns counter-clockwise by angle degrees: (1,0) at 90 gives about (0,1), up to float
            // rounding.
            float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
            float cos = Mathf.Cos(angle * Mathf.Deg2Rad);

            float x = v.x;
            float y = v.y;

            v.x = (cos * x) - (sin * y);
            v.y = (sin * x) + (cos * y);

            return v;
        }

        #endregion

        /// <summary>
        /// Sum of absolute components: (3,-4) gives 7.
        /// </summary>
        public static float SumLength(this Vector2 v)
        {
            return Mathf.Abs(v.x) + Mathf.Abs(v.y);
        }

        public static float SumLength(this Vector3 v)
        {
            return Mathf.Abs(v.x) + Mathf.Abs(v.y) + Mathf.Abs(v.z);
        }

        public static Vector3 MakeVector3(this Vector2 v, float z = 0)
        {
            return new Vector3(v.x, v.y, z);
        }

        public enum VectorAxis
        {
            X,
            Y,
            Z
        }

        /// <summary>
        /// v is a copy, and the changed value is returned. The defaults set z to 0.
        /// </summary>
        public static Vector3 SetAxis(this Vector3 v, VectorAxis axis = VectorAxis.Z, float value = 0)
        {
            switch (axis)
            {
                case VectorAxis.X:
                    v.x = value;
                    return v;
                case VectorAxis.Y:
                    v.y = value;
                    return v;
                case VectorAxis.Z:
                    v.z = value;
                    return v;
                default:
                    throw new ArgumentOutOfRangeException("axis", axis, null);
            }
        }
    }
}
