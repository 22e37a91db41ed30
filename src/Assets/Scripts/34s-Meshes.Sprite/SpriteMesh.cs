/*
 * Builds and edits quad or octagon sprite meshes on the bound object's MeshFilter. The Create
 * methods fill the mesh from the DefaultMeshData templates and fix its bounds. The Update methods
 * change either the offsets in uv2 (size and rotation) or the vertex colors, and return this for
 * chaining. When MeshIsNew shows the mesh was just created or copied, they first rebuild it from
 * the template. Mode decides which shape the UpdateMesh overloads use.
 */
using System;
using WELVALIO.Extensions;
using UnityEngine;

namespace MeshGenerate.Sprite
{
	[Serializable]
	public class SpriteMesh : DefaultMeshData
	{
		public enum SpriteMode { Quad4 = 1, Octagon8 = 2}


		public SpriteMode Mode = SpriteMode.Quad4;
		public SpriteMesh() { }

		public Boolean IsQuad { get { return Mode == SpriteMode.Quad4; } }
		public Boolean IsOctagon { get { return Mode == SpriteMode.Octagon8; } }

		static void SetDefaultQuadArrays(Mesh mesh)
		{
			mesh.uv = UVs4;
			mesh.uv2 = Offsets4;
		}

		static void SetDefaultOctagonArrays(Mesh mesh)
		{
			mesh.uv = UVs8;
			mesh.uv2 = Offsets8;
		}
		public void CreateQuadMesh()
		{
			// CreateMesh returns the filter's own mesh, so assigning it back hits the same-mesh
			// early return. MeshIsNew is left as it was and is cleared by UpdateMeshValues.
			Mesh = CreateMesh(
			  Vertices4,
			  Triangles4,
			  ColorsWhite4, SetDefaultQuadArrays);
			// All positions are zero, so the recalculated bounds would be a point; the fixed box
			// replaces them so the sprite is not culled.
			Mesh.bounds = DefaultBounds;
		}

		public void CreateOctagonMesh()
		{
			Mesh = CreateMesh(
				Vertices8,
				Triangles8,
				ColorsWhite8, SetDefaultOctagonArrays);
			Mesh.bounds = DefaultBounds;
		}

		public void CreateSpriteMesh()
		{
			// Any Mode other than Octagon8 builds a quad.
			if (Mode == SpriteMode.Octagon8)
				CreateOctagonMesh();
			else
				CreateQuadMesh();
		}

		void UpdateMeshValues(Action createDefaultMeshAction, Action<Mesh> setValuesAction)
		{
			var m = Mesh;
			// A newly created or copied mesh holds no sprite data yet, so the template is built
			// first and the mesh is read again before the values are set.
			if(MeshIsNew)
			{
				createDefaultMeshAction();
				m = Mesh;
				MeshIsNew = false;
			}
			setValuesAction(m);
		}

		SpriteMesh UpdateMeshOffsets(Vector2[] defaultArray, Action createDefaultMeshAction, Single size = 1, Single rotation = 0)
		{
			Vector2[] offsets;
			// Exact comparisons pick the cheapest path: with defaults the shared static array is
			// assigned directly, and size 2 with rotation 0 turns corner (-0.5, -0.5) into (-1,
			// -1).
			var ss = !size.Equals(1f);
			var rr = !rotation.Equals(0);
			if (!ss && !rr)
				offsets = defaultArray;
			else if (ss && rr)
				offsets = defaultArray.Modified(x => x.Rotate(rotation) * size);
			else if (rr)
				offsets = defaultArray.Modified(x => x.Rotate(rotation));
			else
				offsets = defaultArray.Modified(x => x * size);
			UpdateMeshValues(createDefaultMeshAction, m => { m.uv2 = offsets; });
			// Bounds depend only on size, because the √2 box already covers any rotation.
			Mesh.bounds=SizeToBounds(size);
			return this;
		}
		public SpriteMesh UpdateQuad(Single size = 1, Single rotation = 0)
		{
			return UpdateMeshOffsets(Offsets4, CreateQuadMesh, size, rotation);
		}
		public SpriteMesh UpdateQuad(Color[] colors)
		{
			UpdateMeshValues(CreateQuadMesh, m => { m.colors = colors; });
			return this;
		}
		public SpriteMesh UpdateQuad(Color color)
		{
			// White reuses the shared static array; any other color gets a new array of four
			// copies.
			return UpdateQuad(color == Color.white ? ColorsWhite4 : color.ArrayOfCopies(4));
		}

		public SpriteMesh UpdateOctagon(Single size = 1, Single rotation = 0)
		{
			return UpdateMeshOffsets(Offsets8, CreateOctagonMesh, size, rotation);
		}
		public SpriteMesh UpdateOctagon(Color[] colors)
		{
			UpdateMeshValues(CreateOctagonMesh, m => { m.colors = colors; });
			return this;
		}
		public SpriteMesh UpdateOctagon(Color color)
		{
			return UpdateOctagon(color == Color.white ? ColorsWhite8 : color.ArrayOfCopies(8));
		}

		public SpriteMesh UpdateMesh(Single size = 1, Single rotation = 0)
		{
			// Any Mode other than Quad4 is treated as an octagon.
			return IsQuad ? UpdateQuad(size, rotation) : UpdateOctagon(size, rotation);
		}
		public SpriteMesh UpdateMesh(Color[] colors)
		{
			return IsQuad ? UpdateQuad(colors) : UpdateOctagon(colors);
		}
		public SpriteMesh UpdateMesh(Color color)
		{
			return IsQuad ? UpdateQuad(color) : UpdateOctagon(color);
		}

	}
}
