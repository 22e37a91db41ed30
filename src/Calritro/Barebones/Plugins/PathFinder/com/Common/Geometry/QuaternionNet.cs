using System;

namespace Common.Geometry
{
	/// <summary>
	/// Float quaternion holding a 3D rotation as X, Y, Z and W, with construction from an angle and
	/// axis or from a look direction, composition, vector rotation and a rough change test. The
	/// products are computed in double and stored as float. Vector rotation uses the
	/// rotation-matrix form, which describes a pure rotation only for unit quaternions.
	/// </summary>
	public struct QuaternionNet
	{
		public const float Eps = 0.005f;
		public float X;
		public float Y;
		public float Z;
		public float W;

		public static readonly QuaternionNet Identity = new QuaternionNet() { X = 0.0f, Y = 0.0f, Z = 0.0f, W = 1.0f };
		
		public Vector3Net Forward
		{
			// Rotates Vector3Net.Forward by this quaternion.
			get { return this * Vector3Net.Forward; }
		}

		public Vector3Net HorizontalForward
		{
			get
			{
				var f = this * Vector3Net.Forward;
				// Dropping the vertical part leaves the vector unnormalized, so it gets shorter as
				// the rotation tilts toward vertical.
				f.Y = 0;
				return f;
			}
		}

		public override string ToString()
		{
			return string.Format("{{X: {0}, Y: {1}, Z: {2}, W: {3}}}", X, Y, Z, W);
		}

		/// <summary>
		/// Sums the absolute component differences and compares the sum with Eps. A quaternion and
		/// its negation describe the same rotation but count as different here.
		/// </summary>
		public bool SignificantDifference(QuaternionNet rotation)
		{
			return 
				Math.Abs(X - rotation.X) + 
				Math.Abs(Y - rotation.Y) + 
				Math.Abs(Z - rotation.Z) + 
				Math.Abs(W - rotation.W) 
				>
				Eps;
		}
		
		/// <summary>
		/// angle is in radians, because Math.Sin and Math.Cos take radians, and the half angle is
		/// used as quaternions require. Turning by pi about (0,1,0) gives (0,1,0,0).
		/// </summary>
		public static QuaternionNet AngleAxis(float angle, Vector3Net axis)
		{
			axis = axis.Normal;
			angle *= 0.5f;
			var sinArg = Math.Sin(angle);
			var cosArg = Math.Cos(angle);
			return new QuaternionNet { X = (float)(axis.X * sinArg), Y = (float)(axis.Y * sinArg), Z = (float)(axis.Z * sinArg), W = (float)cosArg };
		}

		/// <summary>
		/// Builds an orthonormal basis with right = up × forward and up recomputed from forward ×
		/// right, then converts that matrix to a quaternion. With forward (0,0,1) and up (0,1,0)
		/// the trace is 3, so W = 1 and the other terms are 0, which is Identity.
		/// </summary>
		public static QuaternionNet LookRotation(Vector3Net forward, Vector3Net up)
		{
			forward = forward.Normal;
			var right = Vector3Net.Cross(up, forward).Normal;
			up = Vector3Net.Cross(forward, right);
			var m00 = right.X;
			var m01 = right.Y;
			var m02 = right.Z;
			var m10 = up.X;
			var m11 = up.Y;
			var m12 = up.Z;
			var m20 = forward.X;
			var m21 = forward.Y;
			var m22 = forward.Z;


			float num8 = (m00 + m11) + m22;
			var quaternion = new QuaternionNet();
			// The positive-trace case; otherwise the branch built around the largest diagonal term
			// keeps the square-root argument away from zero.
			if (num8 > 0f) {
				float num = (float)Math.Sqrt(num8 + 1f);
				quaternion.W = num * 0.5f;
				num = 0.5f / num;
				quaternion.X = (m12 - m21) * num;
				quaternion.Y = (m20 - m02) * num;
				quaternion.Z = (m01 - m10) * num;
				return quaternion;
			}
			if ((m00 >= m11) && (m00 >= m22)) {
				float num7 = (float)Math.Sqrt(((1f + m00) - m11) - m22);
				float num4 = 0.5f / num7;
				quaternion.X = 0.5f * num7;
				quaternion.Y = (m01 + m10) * num4;
				quaternion.Z = (m02 + m20) * num4;
				quaternion.W = (m12 - m21) * num4;
				return quaternion;
			}
			if (m11 > m22) {
				float num6 = (float)Math.Sqrt(((1f + m11) - m00) - m22);
				float num3 = 0.5f / num6;
				quaternion.X = (m10+ m01) * num3;
				quaternion.Y = 0.5f * num6;
				quaternion.Z = (m21 + m12) * num3;
				quaternion.W = (m20 - m02) * num3;
				return quaternion;
			}
			float num5 = (float)Math.Sqrt(((1.0f + m22) - m00) - m11);
			float num2 = 0.5f / num5;
			quaternion.X = (m20 + m02) * num2;
			quaternion.Y = (m21 + m12) * num2;
			quaternion.Z = 0.5f * num5;
			quaternion.W = (m01 - m10) * num2;
			return quaternion;
		}
		
		/// <summary>
		/// Hamilton product: rotating a vector by lhs*rhs applies rhs first and then lhs.
		/// </summary>
		public static QuaternionNet operator *(QuaternionNet lhs, QuaternionNet rhs)
		{
			return new QuaternionNet
			{
				X = (float)(((double)lhs.W * rhs.X) + ((double)lhs.X * rhs.W) + ((double)lhs.Y * rhs.Z) - ((double)lhs.Z * rhs.Y)),
				Y = (float)(((double)lhs.W * rhs.Y) + ((double)lhs.Y * rhs.W) + ((double)lhs.Z * rhs.X) - ((double)lhs.X * rhs.Z)),
				Z = (float)(((double)lhs.W * rhs.Z) + ((double)lhs.Z * rhs.W) + ((double)lhs.X * rhs.Y) - ((double)lhs.Y * rhs.X)),
				W = (float)(((double)lhs.W * rhs.W) - ((double)lhs.X * rhs.X) - ((double)lhs.Y * rhs.Y) - ((double)lhs.Z * rhs.Z))
			};
		}
		
		public static Vector3Net operator *(QuaternionNet rotation, Vector3Net point)
		{
			var x = rotation.X * 2.0f;
			var y = rotation.Y * 2.0f;
			var z = rotation.Z * 2.0f;
			var xx = rotation.X * x;
			var yy = rotation.Y * y;
			var zz = rotation.Z * z;
			var xy = rotation.X * y;
			var xz = rotation.X * z;
			var yz = rotation.Y * z;
			var wx = rotation.W * x;
			var wy = rotation.W * y;
			var wz = rotation.W * z;
			return new Vector3Net
			{
				X = (float)((1.0 - ((double)yy + zz)) * point.X + ((double)xy - wz) * point.Y + ((double)xz + wy) * point.Z),
				Y = (float)(((double)xy + wz) * point.X + (1.0 - ((double)xx + zz)) * point.Y + ((double)yz - wx) * point.Z),
				Z = (float)(((double)xz - wy) * point.X + ((double)yz + wx) * point.Y + (1.0 - ((double)xx + yy)) * point.Z)
			};
		}		
	}
}
