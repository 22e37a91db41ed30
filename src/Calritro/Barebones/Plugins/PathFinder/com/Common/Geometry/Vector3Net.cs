using System;

namespace Common.Geometry
{
	/// <summary>A 3D point/direction of the wire and the model (Unity's axes: Y up, Z forward).</summary>
	public struct Vector3Net
	{
		public float X;
		public float Y;
		public float Z;

		public static readonly Vector3Net Zero = new Vector3Net(0f, 0f, 0f);
		public static readonly Vector3Net Forward = new Vector3Net(0f, 0f, 1f);

		public Vector3Net(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>Squared length.</summary>
		public float SLength { get { return X * X + Y * Y + Z * Z; } }
		public float Length { get { return (float)Math.Sqrt(SLength); } }

		public Vector3Net Normal
		{
			get { return this / Length; }
		}

		/// <summary>Turned by 90 degrees around the Y axis (from X towards Z).</summary>
		public Vector3Net Rotate90
		{
			get { return new Vector3Net(-Z, Y, X); }
		}

		public float Dot(Vector3Net v)
		{
			return X * v.X + Y * v.Y + Z * v.Z;
		}

		public Vector3Net Cross(Vector3Net v)
		{
			return Cross(this, v);
		}

		public static Vector3Net Cross(Vector3Net a, Vector3Net b)
		{
			return new Vector3Net(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		/// <summary>Squared distance to v.</summary>
		public float SDistance(Vector3Net v)
		{
			return (this - v).SLength;
		}

		/// <summary>Whether v is farther than QuaternionNet.Eps from this (summed over the axes).</summary>
		public bool SignificantDifference(Vector3Net v)
		{
			return Math.Abs(X - v.X) + Math.Abs(Y - v.Y) + Math.Abs(Z - v.Z) > QuaternionNet.Eps;
		}

		public static float Distance(Vector3Net a, Vector3Net b)
		{
			return (a - b).Length;
		}

		public override string ToString()
		{
			return string.Format("({0}, {1}, {2})", X, Y, Z);
		}

		public static Vector3Net operator +(Vector3Net a, Vector3Net b) { return new Vector3Net(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
		public static Vector3Net operator -(Vector3Net a, Vector3Net b) { return new Vector3Net(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
		public static Vector3Net operator -(Vector3Net a) { return new Vector3Net(-a.X, -a.Y, -a.Z); }
		public static Vector3Net operator *(Vector3Net a, float k) { return new Vector3Net(a.X * k, a.Y * k, a.Z * k); }
		public static Vector3Net operator /(Vector3Net a, float k) { return new Vector3Net(a.X / k, a.Y / k, a.Z / k); }
	}
}
