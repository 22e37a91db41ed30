/*
 * Static template data for sprite meshes, covering quads and octagons. Vertex positions are all
 * zero, so the shape is carried only by per-vertex offsets from the center, stored alongside the
 * UVs. Octagon offsets are placed on a circle enlarged so the octagon's flat sides touch the unit
 * square, and UVs are the offsets shifted by half. Bounds are a fixed box that holds the shape at
 * any rotation.
 */
using System;
using WELVALIO.Extensions;
using UnityEngine;

namespace MeshGenerate.Sprite
{
	[Serializable]
	public class DefaultMeshData : ObjectMeshGenerator
	{
		protected static readonly Single Sqrt2 = Mathf.Sqrt(2);
		protected static readonly Single SqrtHalf = 1f / Sqrt2;
		static readonly Vector2 V2_05 = new Vector2(0.5f, 0.5f);

		protected static readonly Vector3[] Vertices4 = Vector3.zero.ArrayOfCopies(4);
		protected static readonly Vector3[] Vertices8 = Vector3.zero.ArrayOfCopies(8);

		protected static readonly Color[] ColorsWhite4 = ColorsArrayWhite(4);
		protected static readonly Color[] ColorsWhite8 = ColorsArrayWhite(8);

		/// <summary>
		/// Corners in the order bottom-left, top-left, bottom-right, top-right; Triangles4 splits
		/// them into (0,1,3) and (0,3,2).
		/// </summary>
		protected static readonly Vector2[] UVs4 = new Vector2[4]  { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 0), new Vector2(1, 1) };
		protected static readonly Vector2[] Offsets4 = UVsToOffsets(UVs4);

		protected static readonly Int32[] Triangles4 = new Int32[6] { 0, 1, 3, 0, 3, 2 };

		/// <summary>
		/// For 8 sides this is 1/cos(22.5°) ≈ 1.082, so offsets land at radius ≈ 0.541.
		/// </summary>
		protected static readonly Single InToOut8 = InToOutCircleMultiplier(8);
		protected static readonly Single OutToIn8 = 1f / InToOut8;
		/// <summary>
		/// Starting at 202.5° and stepping 45° clockwise, vertex 0 is at about (-0.5, -0.207) and
		/// vertex 4 at about (0.5, 0.207). The octagon's extreme x and y are therefore ±0.5, and
		/// UVs8 spans exactly 0 to 1.
		/// </summary>
		protected static readonly Vector2[] Offsets8 = OffsetsGenerate(8, 202.5f, InToOut8);

		protected static readonly Vector2[] UVs8 = OffsetsToUVs(Offsets8);
		/// <summary>
		/// Triangles for the octagon's 8 ring vertices, built with no center vertex.
		/// </summary>
		protected static readonly Int32[] Triangles8 = new Int32[18] { 0, 1, 2, 0, 2, 7, 7, 2, 3, 7, 3, 6, 6, 3, 4, 6, 4, 5 };

		/// <summary>
		/// A √2 cube holds the unit quad at any rotation, since its corners lie √0.5 ≈ 0.707 from
		/// the center.
		/// </summary>
		protected static Bounds DefaultBounds = new Bounds(Vector3.zero, new Vector3(Sqrt2, Sqrt2, Sqrt2));

		protected static Vector2[] UVsToOffsets(Vector2[] uv)
		{
			return uv.Modified(x => x - V2_05);
		}
		protected static Vector2[] UVsToOffsets(Vector2[] uv, Single spriteSize)
		{
			return uv.Modified(x => (x - V2_05) * spriteSize);
		}

		protected static Vector2[] OffsetsToUVs(Vector2[] uv)
		{
			return uv.Modified(x => x + V2_05);
		}

		protected static Vector2[] OffsetsToUVs(Vector2[] uv, Single spriteSize)
		{
			return uv.Modified(x => x / spriteSize + V2_05);
		}

		public static Bounds SizeToBounds(float size)
		{
			// Exact float comparison: only size 1 reuses DefaultBounds; size 2, for example, gives
			// a box of edge ≈ 2.83.
			return size.Equals(1f) ? DefaultBounds : new Bounds(Vector3.zero, new Vector3(Sqrt2, Sqrt2, Sqrt2) * size);
		}

		static Vector2 UnitCircleCoord(Single angleRad)
		{
			return new Vector2(Mathf.Cos(angleRad), Mathf.Sin(angleRad));
		}
		static Vector2[] CircleCoordinatesGenerate(Int32 sides, Single startAngleDeg, Func<Single, Vector2> radianAngleToCoordFunc)
		{
			// Turn to rad. Step clockwise by 2Pi/sides
			Single angleRad = startAngleDeg * Mathf.Deg2Rad;
			// A negative step walks clockwise; 8 sides gives -45° per vertex.
			Single angleStepRad = -Mathf.PI * 2f / sides;
			var vertices = new Vector2[sides]; 

			for (Int32 i = 0; i < sides; i++)
			{
				// Vertex
				vertices[i] = radianAngleToCoordFunc(angleRad);

				// Next angle
				angleRad += angleStepRad;
			}
			return vertices;
		}

		protected static Vector2[] OffsetsGenerate(Int32 sides, Single startAngleDeg)
		{
			return CircleCoordinatesGenerate(sides, startAngleDeg, a => UnitCircleCoord(a) * 0.5f);
		}
		protected static Vector2[] OffsetsGenerate(Int32 sides, Single startAngleDeg, Single spriteSize)
		{
			return CircleCoordinatesGenerate(sides, startAngleDeg, a => (UnitCircleCoord(a) * 0.5f) * spriteSize);
		}


		protected static float InToOutCircleMultiplier(int sides)
		{
			float sideAngle = Mathf.PI / sides;
			// tan/sin reduces to 1/cos(π/sides), the ratio of circumradius to inradius of a
			// regular polygon.
			return Mathf.Tan(sideAngle) / Mathf.Sin(sideAngle);
		}
		protected static float OutToInCircleMultiplier(int sides)
		{
			float sideAngle = Mathf.PI / sides;
			// The inverse, cos(π/sides): for 8 sides about 0.924.
			return Mathf.Sin(sideAngle) / Mathf.Tan(sideAngle);
		}
	}
}
