/*
 * Produces a copy of SourceMesh whose data scripts can read. A readable source is cloned with
 * Object.Instantiate. Otherwise a new Mesh is filled channel by channel, with each channel gated
 * by its bool flag and skipped when the source array is null, empty or has a null first item, then
 * optionally optimized. In both cases the copy keeps the source name, and SourceMesh must be set
 * before Do is called.
 */
using UnityEngine;
using WELVALIO.Extensions;
using UnityEngine.Rendering;

namespace MeshGenerate {
	public class InstantiateMeshReadable {
		public Mesh SourceMesh;
		public bool Vertices = true;
		public bool Triangles = true;
		public bool Bounds = true;
		public bool Colors = true;
		public bool Normals = true;
		public bool Tangents = true;
		public bool UV1 = true;
		public bool UV2 = true;
		public bool UV3 = true;
		public bool UV4 = true;
		public bool Optimize = true;

		public Mesh Do() {
			Mesh result;
			string nm = SourceMesh.name;

			if(!SourceMesh.isReadable) {
				result = new Mesh();

				// Vertices are set before the other channels because Unity checks per-vertex
				// arrays such as normals and colors against the current vertex count.
				if(Vertices) CopyMeshData(SourceMesh, result, m => m.vertices, (m, data) => m.vertices = data);
				if(Colors) CopyMeshData(SourceMesh, result, m => m.colors, (m, data) => m.colors = data);
				if(Normals) CopyMeshData(SourceMesh, result, m => m.normals, (m, data) => m.normals = data);
				if(Tangents) CopyMeshData(SourceMesh, result, m => m.tangents, (m, data) => m.tangents = data);

				if(UV1) CopyMeshData(SourceMesh, result, m => m.uv, (m, data) => m.uv = data);
				if(UV2) CopyMeshData(SourceMesh, result, m => m.uv2, (m, data) => m.uv2 = data);
				if(UV3) CopyMeshData(SourceMesh, result, m => m.uv3, (m, data) => m.uv3 = data);
				if(UV4) CopyMeshData(SourceMesh, result, m => m.uv4, (m, data) => m.uv4 = data);

				// Indices go through the three-argument overload so that the setter can read
				// submesh 0's topology from the source mesh; only submesh 0 is written.
				if(Triangles) CopyMeshData(SourceMesh, result, m => m.triangles, (dstM, data, srcM) => dstM.SetIndices(data, srcM.GetTopology(0), 0));
				if(Bounds) result.bounds = SourceMesh.bounds;

				if(Optimize) result.Optimize();
				Debug.LogFormat("Mesh <{0}> was copied because it was not readable. Now it's readable flag is: {1}", nm, result.isReadable);
			} else {
				result = Object.Instantiate(SourceMesh);
			}

			result.name = nm;
			return result;
		}


		/// <summary>
		/// A channel counts as present only when the array is non-null, has at least one element
		/// and its first element is not null. For struct element types such as Vector3, the last
		/// test is always true.
		/// </summary>
		private static bool CheckArray<T>(T[] arr) {
			if(arr == null || arr.Length < 1) return false;

			var firstItem = arr[0];
			return firstItem != null;
		}

		private static void CopyMeshData<T>(Mesh srcMesh, Mesh dstMesh, System.Func<Mesh, T[]> getFunc, System.Action<Mesh, T[]> setAction) {
			var srcData = getFunc(srcMesh);
			if(!CheckArray(srcData)) return;
			setAction(dstMesh, srcData);
		}
		/// <summary>
		/// Same as the overload above, except that the setter also receives the source mesh.
		/// </summary>
		private static void CopyMeshData<T>(Mesh srcMesh, Mesh dstMesh, System.Func<Mesh, T[]> getFunc, System.Action<Mesh, T[],Mesh> setAction) {
			var srcData = getFunc(srcMesh);
			if(!CheckArray(srcData)) return;
			setAction(dstMesh, srcData, srcMesh);
		}
	}
}
