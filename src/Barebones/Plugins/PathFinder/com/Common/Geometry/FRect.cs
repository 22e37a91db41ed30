/*
 * Axis-aligned rectangle in FInt coordinates held as two corners; Size, Union and the containment
 * tests treat X1,Y1 as the low corner and X2,Y2 as the high one. Containment is half-open and
 * rectangle overlap needs a positive area. The segment tests multiply by the segment's extent
 * instead of dividing. Expand, Add, Rotate and the factories return new values, while Union
 * changes the rectangle in place. FRectIo writes and reads the corners in X1, Y1, X2, Y2 order, so
 * both sides must keep that order.
 */
using System;
using Common.Nexus;

namespace Common.Geometry
{
    public struct FRect
    {
        public FInt X1;
        public FInt Y1;
        public FInt X2;
        public FInt Y2;

        private FRect(FInt x1, FInt y1, FInt x2, FInt y2)
        {
            X1 = x1; Y1 = y1;
            X2 = x2; Y2 = y2;
        }

        public FVector Center { get { return new FVector((X1 + X2) / 2, (Y1 + Y2) / 2); } }
        public FSize Size { get { return new FSize(X2 - X1, Y2 - Y1); } }
        public Rect ToRect {
            get { return Rect.FromCorners(X1.IntValue, Y1.IntValue, X2.IntValue, Y2.IntValue); }
        }
        public Size IntSize {
            get { return new Size((X2 - X1).IntValue, (Y2 - Y1).IntValue); }
        }
        public FVector LeftBottomCorner { get { return new FVector(X1, Y1); } }

        /// <summary>
        /// Half-open test: the X1 and Y1 edges count as inside and the X2 and Y2 edges do not, so
        /// rectangles that share an edge never both claim a point on it.
        /// </summary>
        public bool Contains(FVector v) { return X1 <= v.X && Y1 <= v.Y && X2 > v.X && Y2 > v.Y; }
        /// <summary>
        /// Strict on all four edges, so a point lying on the border is outside.
        /// </summary>
        public bool InteriorContains(FVector v) { return X1 < v.X && Y1 < v.Y && X2 > v.X && Y2 > v.Y; }

        public static FRect FromCorners(FInt x1, FInt y1, FInt x2, FInt y2)
        {
            return new FRect(x1, y1, x2, y2);
        }

        public static FRect FromRect(Rect r)
        {
            return new FRect((FInt) r.X1, (FInt) r.Y1, (FInt) r.X2, (FInt) r.Y2);
        }

        /// <summary>
        /// The low corner is the center minus half the size, and the high corner adds the full size
        /// back, so the width stays exact when halving rounds.
        /// </summary>
        public static FRect FromCenterAndSize(FVector position, FSize size)
        {
            var x = position.X - (size.Width / 2);
            var y = position.Y - (size.Height / 2);
            return new FRect(x, y, x + size.Width, y + size.Height);
        }

        public static FRect FromOffsetAndSize(FVector offset, FSize size)
        {
            return new FRect(offset.X, offset.Y, offset.X + size.Width, offset.Y + size.Height);
        }

        /// <summary>
        /// Compares raw values of the overlap on each axis and rejects on X before computing Y;
        /// touching edges give no overlap, e.g. X ranges 0..2 and 2..4 give x1 = x2 = 2 and false.
        /// </summary>
        public bool Intersects(FRect rhs)
        {
            int x1 = Math.Max(X1.RawValue, rhs.X1.RawValue), x2 = Math.Min(X2.RawValue, rhs.X2.RawValue);
            if ( x1 >= x2 ) 
                return false; 
            int y1 = Math.Max(Y1.RawValue, rhs.Y1.RawValue), y2 = Math.Min(Y2.RawValue, rhs.Y2.RawValue);
            return y1 < y2;
        }

        /// <summary>
        /// True when the segment b–e passes through the strict interior: either endpoint is inside,
        /// or the segment crosses at least two sides. A zero-length segment outside the rectangle
        /// crosses nothing and returns false.
        /// </summary>
        public bool InteriorIntersects(FVector b, FVector e)
        {
            if (InteriorContains(b) || InteriorContains(e)) return true;

            var d = e - b;
            int intersectCount = 0;
            // Vertical sides x = X1 and x = X2 can only be crossed by a segment with some X
            // extent; a purely horizontal one uses the strict check, so a segment running along
            // the Y1 or Y2 edge does not count.
            if (d.X != 0)
            {
                if (d.Y != 0)
                {
                    if (CheckSide(b.X, b.Y, e.X, e.Y, X1, Y1, Y2)) ++intersectCount;
                    if (CheckSide(b.X, b.Y, e.X, e.Y, X2, Y1, Y2)) ++intersectCount;
                }
                else
                {
                    if (CheckSideInterior(b.X, b.Y, e.X, e.Y, X1, Y1, Y2)) ++intersectCount;
                    if (CheckSideInterior(b.X, b.Y, e.X, e.Y, X2, Y1, Y2)) ++intersectCount;
                }
            }
            // Horizontal sides are tested by swapping the roles of X and Y, and always with the
            // strict range.
            if (d.Y != 0)
            {
                if (CheckSideInterior(b.Y, b.X, e.Y, e.X, Y1, X1, X2)) ++intersectCount;
                if (CheckSideInterior(b.Y, b.X, e.Y, e.X, Y2, X1, X2)) ++intersectCount;
            }
            return intersectCount >= 2;
        }

        private static bool CheckSegment(FInt x1, FInt x2, FInt x)
        {
            return x1 < x2 ? x >= x1 && x <= x2 : x >= x2 && x <= x1;
        }

        private static bool CheckSegmentInterior(FInt x1, FInt x2, FInt x)
        {
            return x1 < x2 ? x > x1 && x < x2 : x > x2 && x < x1;
        }

        /// <summary>
        /// Tests whether the segment reaches the line u and crosses it within v1..v2. The crossing
        /// coordinate is kept multiplied by du instead of divided, e.g. b=(0,0), e=(4,2), u=2 gives
        /// du=4 and v=0*4+2*2=4, which lies in 0*4..4*4 for v1=0, v2=4. CheckSegment accepts bounds
        /// in either order, so a negative du still works.
        /// </summary>
        private static bool CheckSide(FInt bu, FInt bv, FInt eu, FInt ev, FInt u, FInt v1, FInt v2)
        {
            if (CheckSegment(bu, eu, u))
            {
                var du = eu - bu;
                var v = bv * du + (ev - bv) * (u - bu);
                return CheckSegment(v1 * du, v2 * du, v);
            }
            return false;
        }

        /// <summary>
        /// Same as CheckSide, except that the crossing must fall strictly between v1 and v2, so
        /// hitting a corner exactly does not count.
        /// </summary>
        private static bool CheckSideInterior(FInt bu, FInt bv, FInt eu, FInt ev, FInt u, FInt v1, FInt v2)
        {
            if (CheckSegment(bu, eu, u))
            {
                var du = eu - bu;
                var v = bv * du + (ev - bv) * (u - bu);
                return CheckSegmentInterior(v1 * du, v2 * du, v);
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format("{{{0};{1}-{2};{3}}}", X1.ToDouble(), Y1.ToDouble(), X2.ToDouble(), Y2.ToDouble());
        }

        public bool Equals(FRect other)
        {
            return X1 == other.X1 && Y1 == other.Y1 && X2 == other.X2 && Y2 == other.Y2;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is FRect && Equals((FRect)obj);
        }

        public override int GetHashCode()
        {
            // Mixes shifted raw corner values; equal rectangles hash equally, which is the only
            // property Equals needs.
            return (Y1.RawValue >> 8) ^ (Y1.RawValue << 24) ^ (Y2.RawValue << 16) ^ (X1.RawValue << 8) ^ (X2.RawValue);
        }

        /// <summary>
        /// Yields row-major indices, each an x + y*W, of the integer cells from the IntValue
        /// corners in a grid W wide. Rectangle (1,1)-(3,2) with W=10 starts at 11 and yields 11,
        /// 12. A zero or negative height or width yields nothing.
        /// </summary>
        public System.Collections.Generic.IEnumerable<int> IterateInner(int W)
        {
            var startLine = X1.IntValue + Y1.IntValue * W;
            var h = Y2.IntValue - Y1.IntValue;
            var w = X2.IntValue - X1.IntValue;
            while (h --> 0)
            {
                var i = startLine;
                var to = startLine + w;
                while (i < to)
                    yield return i++;
                startLine += W;
            }
        }

        public FRect Expand(int v)
        {
            // r is a copy of the struct, so the rectangle this is called on stays unchanged.
            var r = this;
            r.X1 -= v;
            r.Y1 -= v;
            r.X2 += v;
            r.Y2 += v;
            return r;
        }

        public FRect Expand(FInt v)
        {
            var r = this;
            r.X1 -= v;
            r.Y1 -= v;
            r.X2 += v;
            r.Y2 += v;
            return r;
        }

        /// <summary>
        /// Grows this rectangle in place to cover r. Calling it on a copy, such as a property
        /// result, changes only the copy.
        /// </summary>
        public void Union(FRect r)
        {
            if (r.X1 < X1) X1 = r.X1;
            if (r.Y1 < Y1) Y1 = r.Y1;
            if (r.X2 > X2) X2 = r.X2;
            if (r.Y2 > Y2) Y2 = r.Y2;
        }

        public FRect Add(FVector v)
        {
            var r = this;
            r.X1 += v.X;
            r.Y1 += v.Y;
            r.X2 += v.X;
            r.Y2 += v.Y;
            return r;
        }

        public FRect Rotate(Rotation rotation)
        {
            // Rotates the center and the size separately and rebuilds the rectangle around the
            // rotated center.
            return FRect.FromCenterAndSize(Center.Rotate(rotation), Size.Rotate(rotation));
        }

        /// <summary>
        /// Works per axis with FInt.GetClosest, using the center and half the extent.
        /// </summary>
        public FVector NearestPointTo(FVector p)
        {
            return new FVector(
                FInt.GetClosest(p.X, this.Center.X, this.Size.Width / 2),
                FInt.GetClosest(p.Y, this.Center.Y, this.Size.Height / 2));
        }

        public static FVector NearestPointTo(FVector p, FVector center, FInt size)
        {
            return new FVector(
                FInt.GetClosest(p.X, center.X, size / 2), FInt.GetClosest(p.Y, center.Y, size / 2));
        }

        /// <summary>
        /// Treats the square of side size whose low corner is corner; for size 1 at cell (3,5) the
        /// center is corner + 0.5 on each axis with half-extent 0.5.
        /// </summary>
        public static FVector NearestPointTo(FVector p, Vector corner, int size)
        {
            FInt halfSize = ((FInt)size) / 2;
            return new FVector(
                FInt.GetClosest(p.X, corner.X + halfSize, halfSize),
                FInt.GetClosest(p.Y, corner.Y + halfSize, halfSize));
        }

        /// <summary>
        /// Moves pos to dist beyond the nearest side and keeps the other coordinate. For sides
        /// 0..10 on both axes, pos (2,5) and dist 1, the gaps are 2, 8, 5, 5, so the result is
        /// (-1,5). Strict comparisons give ties to the later side, so equal left and right gaps
        /// push out to the right.
        /// </summary>
        public FVector PushOut(FVector pos, FInt dist)
        {
            int px = (pos.X - X1).RawValue;
            int py = (X2 - pos.X).RawValue;
            int qx = (pos.Y - Y1).RawValue;
            int qy = (Y2 - pos.Y).RawValue;
            if (px < py && px < qx && px < qy)
                return new FVector(X1 - dist, pos.Y);
            if (py < qx && py < qy)
                return new FVector(X2 + dist, pos.Y);
            if (qx < qy) 
                return new FVector(pos.X, Y1 - dist);
            return new FVector(pos.X, Y2 + dist);
        }

        /// <summary>
        /// Segment–segment crossing test: a and b must lie on opposite sides of line cd, and c and
        /// d on opposite sides of line ab, judged by the sign of cross products. A zero product
        /// counts as the non-negative side.
        /// </summary>
        private bool Intersects(int ax,int ay, int bx,int by, int cx,int cy,int dx,int dy)
        {
            var cdax = (dx - cx) * (ay - cy) - (dy - cy) * (ax - cx);
            var cdbx = (dx - cx) * (by - cy) - (dy - cy) * (bx - cx);
            var abcx = (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
            var abdx = (bx - ax) * (dy - ay) - (by - ay) * (dx - ax);
            return cdax >= 0 != cdbx >= 0 && (!(abcx >= 0 == abdx >= 0));
        }

        /// <summary>
        /// If the move from→to crosses a side, the endpoint is mirrored across that side. Sides are
        /// tried in the order Y1, Y2, X1, X2, and the first hit wins. Example: with Y1 at raw 0 and
        /// ty at raw -5, the result has ty - 2*(ty - 0) = 5. All of this uses raw values, so the
        /// result is built with the raw constructor.
        /// </summary>
        public FVector Rebound(FVector from, FVector to)
        {
            var fx = from.X.RawValue;
            var fy = from.Y.RawValue;
            var tx = to.X.RawValue;
            var ty = to.Y.RawValue;
            if (Intersects(fx, fy, tx, ty, X1.RawValue, Y1.RawValue, X2.RawValue, Y1.RawValue))
                return new FVector(tx, ty - 2*(ty - Y1.RawValue), true);
            if (Intersects(fx, fy, tx, ty, X1.RawValue, Y2.RawValue, X2.RawValue, Y2.RawValue))
                return new FVector(tx, ty + 2*(Y2.RawValue - ty), true);
            if (Intersects(fx, fy, tx, ty, X1.RawValue, Y1.RawValue, X1.RawValue, Y2.RawValue))
                return new FVector(tx - 2*(tx - X1.RawValue), ty, true);
            if (Intersects(fx, fy, tx, ty, X2.RawValue, Y1.RawValue, X2.RawValue, Y2.RawValue))
                return new FVector(tx + 2*(X2.RawValue - tx), ty, true);
            return to;
        }

        public static bool operator ==(FRect lhs, FRect rhs)
        {
            return lhs.X1 == rhs.X1 && lhs.X2 == rhs.X2 && lhs.Y1 == rhs.Y1 && lhs.Y2 == rhs.Y2;
        }

        public static bool operator !=(FRect lhs, FRect rhs)
        {
            return !(lhs == rhs);
        }
    }

    public static class FRectIo
    {
        public static void WriteFRect(this ByteWriter writer, FRect value)
        {
            writer.WriteFInt(value.X1);
            writer.WriteFInt(value.Y1);
            writer.WriteFInt(value.X2);
            writer.WriteFInt(value.Y2);
        }

        public static FRect ReadFRect(this ByteReader reader)
        {
            FInt x1 = reader.ReadFInt(), y1 = reader.ReadFInt();
            FInt x2 = reader.ReadFInt(), y2 = reader.ReadFInt();
            return FRect.FromCorners(x1, y1, x2, y2);
        }
    }
}
