/*
 * Two-component FInt vector used as points and directions by FRect and the path code. Many members
 * work on raw values: the "256" variants return raw-scale squared sums or products in int and skip
 * the FInt operators. Length-based methods (Norm, Maxlen, MoveTo, ProjOnMe) all rescale with
 * MulDiv by a magnitude. FVectorIo covers binary I/O in X, Y order and a dictionary form keyed "x"
 * and "y" that holds raw values.
 */
using System;
using Common.Nexus;

namespace Common.Geometry
{
    public struct FVector : IComparable<FVector>
    {
        public FInt X;
        public FInt Y;

        public FVector(FInt x, FInt y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// raw selects whether x and y are FInt raw values or whole numbers to convert.
        /// </summary>
        public FVector(int x, int y, bool raw)
        {
            if (raw)
            {
                X = FInt.FromRaw(x);
                Y = FInt.FromRaw(y);
            }
            else
            {
                X = (FInt)x;
                Y = (FInt)y;
            }
        }

        public FVector(Vector v)
        {
            X = (FInt) v.X;
            Y = (FInt) v.Y;
        }

        public FVector(float x, float y) : this((FInt) x, (FInt) y) {}

        public int XInt { get { return X.IntValue; } }
        public int YInt { get { return Y.IntValue; } }

        public Vector Int { get { return new Vector(X.IntValue, Y.IntValue); } }

        public static FVector Zero { get { return new FVector((FInt) 0, (FInt) 0); } }
        public static FVector Half { get { return new FVector((FInt) 0.5f, (FInt) 0.5f); } }
        public static FVector One { get { return new FVector(FInt.FromRaw(256), (FInt) 0); } }

        public FInt SMagnitude {
            get {
                return X*X + Y*Y;
            }
        }
        /// <summary>
        /// Sum of squared raw components in int; squaring raw values means large vectors can exceed
        /// the int range.
        /// </summary>
        public int SMagnitude256 {
            get {
                return X.RawValue*X.RawValue + Y.RawValue*Y.RawValue;
            }
        }
        public FInt Magnitude {
            get {
                return FInt.Sqrt256(SMagnitude256);
            }
        }
        public int Ang { get { return AngMath.Atan2(Y, X); } }

        public FInt SDistanceTo(FVector dest)
        {
            FInt dx = X - dest.X, dy = Y - dest.Y;
            return dx*dx + dy*dy;
        }

        public int SDistanceTo256(FVector dest)
        {
            int dx = X.RawValue - dest.X.RawValue, dy = Y.RawValue - dest.Y.RawValue;
            return dx*dx + dy*dy;
        }

        /// <summary>
        /// Integer estimate of the raw length: it starts from max + min/2 and applies two Newton
        /// steps toward sqrt(sm). For raw (3,4), sm=25 and r starts at 5, and both steps keep 5. A
        /// zero vector returns 0 before the division by r.
        /// </summary>
        public int Magnitude256Bad()
        {
            int ax = X.RawValue;
            int ay = Y.RawValue;
            if (ax < 0) ax = -ax;
            if (ay < 0) ay = -ay;
            int sm = ax*ax + ay*ay;
            int r;
            if (ax < ay)
                r = ay + ax/2;
            else 
                r = ax + ay/2;
            if (r == 0)
                return 0;
            r = (r + sm/r)/2;
            return (r + sm/r)/2;
        }

        public int DistanceTo256Bad(FInt x, FInt y)
        {
            return (this - new FVector(x, y)).Magnitude256Bad();
        }

        public int SDistanceTo256(FInt x, FInt y)
        {
            int dx = X.RawValue - x.RawValue, dy = Y.RawValue - y.RawValue;
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// Squared raw distance from this point to the nearest point of the unit cell whose low
        /// corner is cell; it is 0 when the point lies in the cell.
        /// </summary>
        public int SDistanceToCell256(Vector cell)
        {
            return FRect.NearestPointTo(this, cell, 1).SDistanceTo256(this);
        }

        public FInt DistanceTo(FVector dest)
        {
            return FInt.Sqrt256(SDistanceTo256(dest));
        }

        public float DistanceToF(FVector dest)
        {
            float dx = (X - dest.X).ToFloat(), dy = (Y - dest.Y).ToFloat();
            return (float)Math.Sqrt(dx*dx + dy*dy);
        }

        public bool Equals(FVector other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is FVector && Equals((FVector)obj);
        }

        public static FVector FromSize(FSize size)
        {
            return new FVector(size.Width, size.Height);
        }

        public FVector MulDiv(int m, int d)
        {
            return new FVector(X.MulDiv(m, d), Y.MulDiv(m, d));
        }

        public FVector MulDiv(FInt m, FInt d)
        {
            return new FVector(X.MulDiv(m, d), Y.MulDiv(m, d));
        }

        public FVector MulDiv(FInt m, int d)
        {
            return new FVector(X.MulDiv(m, d), Y.MulDiv(m, d));
        }

        public int Product256(FVector v)
        {
            return X.RawValue*v.X.RawValue + Y.RawValue*v.Y.RawValue;
        }

        public override string ToString()
        {
            return string.Format("[FVector {0};{1}]", X.ToFloat(), Y.ToFloat());
        }

        public static FVector CellCenter(int x, int y)
        {
            return new FVector(new FInt(x*2 + 1)/2, new FInt(y*2 + 1)/2);
        }

        public override int GetHashCode()
        {
            // Equal vectors hash equally; 397 spreads X before it is mixed with Y.
            return (X.RawValue*397) ^ Y.RawValue;
        }

        public int CompareTo(FVector rhs)
        {
            int xd = X.RawValue - rhs.X.RawValue;
            return xd != 0 ? xd : Y.RawValue - rhs.Y.RawValue;
        }

        public FVector Round()
        {
            return new FVector(X.Round(), Y.Round());
        }

        public Vector ToVector()
        {
            return new Vector(X.IntValue, Y.IntValue);
        }

        public FVector Scale(FVector scale)
        {
            return new FVector(X * scale.X, Y * scale.Y);
        }

        public FVector Scale(Vector scale)
        {
            return new FVector(X * scale.X, Y * scale.Y);
        }

        /// <summary>
        /// Returns this direction at length len by scaling each axis by len/mag through MulDiv. A
        /// zero vector has no direction, so (len, 0) is returned.
        /// </summary>
        public FVector Norm(FInt len)
        {
            var mag = Magnitude;
            if (mag == 0)
                return new FVector(len, (FInt) 0);
            return new FVector(X.MulDiv(len, mag), Y.MulDiv(len, mag));
        }

        public FVector NormBad(FInt len)
        {
            var mag = FInt.FromRaw(Magnitude256Bad());
            if (mag == 0)
                return new FVector(len, (FInt) 0);
            return new FVector(X.MulDiv(len, mag), Y.MulDiv(len, mag));
        }

        /// <summary>
        /// Compares squared raw lengths first so vectors shorter than len skip the square root. A
        /// length equal to len is also rescaled, to the same length.
        /// </summary>
        public FVector Maxlen(FInt len)
        {
            var sqm = SMagnitude256;
            if (sqm >= len.RawValue * len.RawValue)
            {
                var mag = FInt.Sqrt256(sqm);
                return new FVector(X.MulDiv(len, mag), Y.MulDiv(len, mag));
            }
            return this;
        }

        public FInt Dot(FVector v)
        {
            return this.X*v.X + this.Y*v.Y;
        }

        /// <summary>
        /// Projection of v onto this vector: the length is dot/|this| in this vector's direction,
        /// and a negative dot flips it through Norm. A zero vector or a zero dot gives Zero.
        /// </summary>
        public FVector ProjOnMe(FVector v)
        {
            if (this == Zero) return Zero; // degenerate
            FInt dot = Dot(v);
            if (dot == 0) return Zero;
            FVector vv = this;
            vv = vv.Norm(dot / Magnitude);
            return vv;
        }
            
        public FVector Rand(FInt r, IRandom rand)
        {
            return new FVector(X.Rand(r, rand), Y.Rand(r, rand));
        }

        /// <summary>
        /// Clamps each coordinate into X1..X2 and Y1..Y2 inclusive, unlike FRect.Contains, which
        /// excludes X2 and Y2.
        /// </summary>
        public FVector Bound(FRect r)
        {
            var a = new FVector(X, Y);
            if (a.X < r.X1)
                a.X = r.X1;
            if (a.Y < r.Y1)
                a.Y = r.Y1;
            if (a.X > r.X2)
                a.X = r.X2;
            if (a.Y > r.Y2)
                a.Y = r.Y2;
            return a;
        }

        /// <summary>
        /// Steps toward targetPoint by at most speed. When the distance is within speed the target
        /// is returned exactly, which avoids overshooting and dividing by a zero distance.
        /// </summary>
        public FVector MoveTo(FVector targetPoint, float speed)
        {
            var dp = targetPoint - this;
            var m = dp.Magnitude;
            var s = (FInt) speed;
            if (m <= s) return targetPoint;
            return this + dp.MulDiv(s, m);            
        }

        public static FVector RandRound(FInt r, IRandom random)
        {
            var a = random.Next(0, 4095);
            // Picks an angle in AngMath units and places the point at radius r around the origin,
            // working in raw values.
            return new FVector((int)(r.RawValue * (float)AngMath.Cos(a)), (int)(r.RawValue * (float)AngMath.Sin(a)), true);
        }

        public void RotateBy(int angle)
        {
            var x = X.RawValue;
            var y = Y.RawValue;
            // Converts degrees to AngMath's 4096-per-turn units, e.g. 90 becomes 1024. The vector
            // is changed in place.
            angle = (int) (angle * (4096f / 360));
            var cos = (float) AngMath.Cos(angle);
            var sin = (float) AngMath.Sin(angle);
            X = FInt.FromRaw((int)(x * cos - y * sin));
            Y = FInt.FromRaw((int)(x * sin + y * cos));
        }

        public FVector Rotate(Rotation rotation)
        {
            switch (rotation)
            {
                case Rotation.R0: return this;
                case Rotation.R90: return new FVector(Y, X.Inverse);
                case Rotation.R180: return new FVector(X.Inverse, Y.Inverse);
                case Rotation.R270: return new FVector(Y.Inverse, X);
            }
            return this;
        }

        /// <summary>
        /// Returns the sign of the dot product between this vector rotated by R90 and v, which
        /// tells which side of this vector v lies on: 1, -1, or 0 when the product is zero.
        /// </summary>
        public int VectorOrientation(FVector v)
        {
            var r = Rotate(Rotation.R90);
            var a = r.Dot(v);
            return a > 0 ? 1 : (a < 0 ? -1 : 0);
        }
            
        public static FVector operator +(FVector a, FVector b)
        {
            return new FVector(a.X + b.X, a.Y + b.Y);
        }

        public static FVector operator -(FVector a, FVector b)
        {
            return new FVector(a.X - b.X, a.Y - b.Y);
        }

        public static FVector operator +(FVector a, FSize b)
        {
            return new FVector(a.X + b.Width, a.Y + b.Height);
        }

        public static FVector operator -(FVector a, FSize b)
        {
            return new FVector(a.X - b.Width, a.Y - b.Height);
        }

        public static bool operator ==(FVector lhs, FVector rhs)
        {
            return lhs.X == rhs.X && lhs.Y == rhs.Y;
        }

        public static bool operator !=(FVector lhs, FVector rhs)
        {
            return lhs.X != rhs.X || lhs.Y != rhs.Y;
        }

        public static FVector operator /(FVector lhs, int rhs)
        {
            return new FVector(lhs.X / rhs, lhs.Y / rhs);
        }
        
        public static FVector operator *(FVector lhs, int rhs)
        {
            return new FVector(lhs.X * rhs, lhs.Y * rhs);
        }

        public static FVector operator /(FVector lhs, FInt rhs)
        {
            return new FVector(lhs.X / rhs, lhs.Y / rhs);
        }

        public static FVector operator *(FVector lhs, FInt rhs)
        {
            return new FVector(lhs.X * rhs, lhs.Y * rhs);
        }
    }

    public static class FVectorIo
    {
        public static void WriteFVector(this ByteWriter writer, FVector value)
        {
            writer.WriteFInt(value.X);
            writer.WriteFInt(value.Y);
        }

        public static FVector ReadFVector(this ByteReader reader)
        {
            FInt x = reader.ReadFInt(), y = reader.ReadFInt();
            return new FVector(x, y);
        }

        public static object RenderFVector(this FVector vector)
        {
            var dict = new System.Collections.Generic.Dictionary<string, object>();
            dict["x"] = vector.X.RawValue;
            dict["y"] = vector.Y.RawValue;
            return dict;
        }

        /// <summary>
        /// Reverses RenderFVector. Convert.ToInt32 accepts the value whatever numeric type a
        /// deserializer stored it as.
        /// </summary>
        public static FVector ParseFVector(this object obj)
        {
            var dict = (System.Collections.Generic.IDictionary<string, object>) obj;
            var x = FInt.FromRaw(Convert.ToInt32(dict["x"]));
            var y = FInt.FromRaw(Convert.ToInt32(dict["y"]));
            return new FVector(x, y);
        }
    }
}
