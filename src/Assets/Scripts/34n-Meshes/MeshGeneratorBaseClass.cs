/*
 * Holds one Mesh and keeps it editable. The Mesh getter and setter replace a missing mesh with a
 * new empty one and swap an unreadable one for an Instantiate copy, and MeshIsNew records whether
 * the stored mesh was made here. The protected CreateMesh overloads then refill that stored mesh
 * in place from vertex, index and color arrays, using white colors when none are given. Static
 * helpers build constant or paired UV arrays for subclasses.
 */
using System;
using WELVALIO;
using WELVALIO.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace MeshGenerate
{
	[Serializable]
	public class MeshGeneratorBaseClass
	{
		/// <summary>
		/// True when the stored mesh was created or copied here rather than taken as passed in;
		/// subclasses read it and may reset it.
		/// </summary>
		[HideInInspector, SerializeField] protected Boolean MeshIsNew;
		[SerializeField, HideInInspector] Mesh _mesh;
		[HideInInspector, SerializeField] public String DefaultMeshName = "mesh";

		public Boolean IsNewMeshCreated { get { return MeshIsNew; } }
		public virtual Mesh Mesh
		{
			get
			{
				// Unity's bool conversion on a Mesh is false both for null and for a destroyed
				// object, so either case gets a fresh mesh.
				if (!_mesh)   {
					_mesh = NewMesh();
					MeshIsNew = true;
				}
				else
					if (!_mesh.isReadable)  {
						// A non-readable mesh is swapped for a copy and flagged as new, so the
						// caller gets a different object than the one first stored.
						_mesh = GameObject.Instantiate(_mesh);
						MeshIsNew = true;
					}
				return _mesh;
			}
			set { SetMeshValue(value); }
		}
		public static Mesh NewMesh(String name)
		{
			return new Mesh() { name = name };
		}
		public Mesh NewMesh()
		{
			return NewMesh(DefaultMeshName);
		}
		void SetMeshValue(Mesh newValue)
		{
			if (!newValue)
			{
				_mesh = NewMesh();
				MeshIsNew = true;
			}
			else
				if (!newValue.isReadable)
				{
					_mesh = UnityEngine.Object.Instantiate(newValue);
					MeshIsNew = true;
				}
				else
				{
					_mesh = newValue;
					// A readable mesh is kept by reference, so later edits through CreateMesh
					// change it for every other user of that same mesh.
					MeshIsNew = false;
				}
		}
		public virtual MeshGeneratorBaseClass SetMesh(Mesh newValue)
		{
			SetMeshValue(newValue);
			return this;
		}
		// Data Creattion, Setting (and Copying) {
		protected Mesh CreateMesh(Vector3[] vertexPositions, Int32[] triangleIndices, Color[] colors, Action<Mesh> setPropertiesAction)
		{
			// Goes through the virtual Mesh property, so a subclass override picks which mesh is
			// refilled and the missing or unreadable cases are handled first.
			Mesh m = Mesh;
			// Clearing first drops the old indices, so a shorter vertex array is not checked
			// against triangles that pointed past its end.
			m.Clear();
			m.ClearBlendShapes();
			m.vertices = vertexPositions;
			m.colors = colors;
			// Runs after vertices are set so arrays it assigns, such as UVs, can match the new
			// vertex count, and before the index buffer is built.
			setPropertiesAction(m);
			// Indices go last because Unity checks them against the vertex count; everything is
			// written to submesh 0 as one triangle list.
			m.SetIndices(triangleIndices, MeshTopology.Triangles, 0);
			m.RecalculateBounds();
			return m;
		}


		protected Mesh CreateMesh(Vector3[] vertexPositions, Int32[] triangleIndices, Color[] colors)
		{
			Mesh m = Mesh;
			m.Clear();
			m.ClearBlendShapes();
			m.vertices = vertexPositions;
			m.colors = colors;
			m.SetIndices(triangleIndices, MeshTopology.Triangles, 0);
			m.RecalculateBounds();
			return m;
		}

		protected Mesh CreateMesh(Vector3[] vertexPositions, Int32[] triangleIndices, Action<Mesh> setPropertiesAction)
		{
			return CreateMesh(vertexPositions, triangleIndices, ColorsArrayWhite(vertexPositions.Length), setPropertiesAction);
		}

		protected Mesh CreateMesh(Vector3[] vertexPositions, Int32[] triangleIndices)
		{
			return CreateMesh(vertexPositions, triangleIndices, ColorsArrayWhite(vertexPositions.Length));
		}

		/// <summary>
		/// Pairs u[i] with v[i]; throws when the two arrays differ in length.
		/// </summary>
		protected static Vector2[] ValuesToUVs(Single[] u, Single[] v)
		{
			var numItems = u.Length;
			if (numItems != v.Length)
				throw new ArgumentException("Both arrays need to be of a same size", "v");
			var original = new Vector2[numItems];
			for (Int32 i = 0; i < numItems; i++)
				original[i] = new Vector2(u[i], v[i]);
			return original;
		}

		protected static Vector2[] ValuesToUVs(Single u, Single v, Int32 numItems)
		{
			return ArrayExtension.ArrayOfCopies(new Vector2(u, v), numItems);
		}

		protected static Color[] ColorsArrayWhite(Int32 numVerts)
		{
			return ArrayExtension.ArrayOfCopies(Color.white, numVerts);
		}
		//       }
	}
}
