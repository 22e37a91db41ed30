/*
 * Logs one array of a mesh to the Unity console as a header line with the item count, followed by
 * one item per line. Each public method passes DebugAbstract a getter lambda and a label. The mesh
 * comes from MeshToDebug or, when that is unset, from the sharedMesh of this object's MeshFilter.
 */
using System;
using System.Linq;
using WELVALIO.Extensions;
using UnityEngine;

namespace MeshGenerate {
	/// <summary> This component writes different mesh components into the Console </summary>
	[AddComponentMenu("Mesh Generators/Debug Mesh")]
	public class DebugValues : MonoBehaviour {
		public Mesh	MeshToDebug;


		/// <summary>
		/// Returns MeshToDebug if it is assigned, otherwise the MeshFilter's sharedMesh, and null
		/// if neither exists.
		/// </summary>
		private Mesh GetMesh() {
			Mesh result = MeshToDebug;
			if(! result) {
				MeshFilter comp = this.gameObject.GetComponent<MeshFilter>();
				if(comp) {
					result = comp.sharedMesh;
				}
			}
			return result;
		}
		private void DebugAbstract<T>(Func<Mesh, T[]> getArrayFunc, string componentLable) {
			Mesh msh = GetMesh();
			T[] arr = getArrayFunc(msh);
			int cnt = arr.Length;
			// For a mesh named Cube with 12 vertices, the header reads "<Vertices> array for mesh
			// 'Cube': 12 items" and the 12 values follow on their own lines. An empty array gives
			// only the "Empty" header, because joining zero strings adds nothing.
			string str = cnt > 0
				? string.Format("<{0}> array for mesh '{1}': {2} items\n", componentLable, msh.name, cnt)
				: string.Format("Empty <{0}> array for mesh '{1}'", componentLable, msh.name);
			str += string.Join("\n", arr.ConvertType(x => x.ToString()));
			Debug.Log(str);
		}

		public void Verts() {		DebugAbstract(x => x.vertices, "Vertices");	}
		public void Normals() {		DebugAbstract(x => x.normals, "Normals");	}
		public void Tangents() {	DebugAbstract(x => x.tangents, "Tangents");	}
		public void Triangs() {		DebugAbstract(x => x.triangles, "Triangle Indices");	}
		public void Colors() {		DebugAbstract(x => x.colors, "Colors");	}
		public void UVs1() {		DebugAbstract(x => x.uv, "Primary UV-set");	}
		public void UVs2() {		DebugAbstract(x => x.uv2, "Secondary UV-set");	}

	}
}
