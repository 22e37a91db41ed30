/*
 * Paints every vertex of a GameObject's MeshFilter mesh in one color. When InstantiateNewMesh is
 * set, it first puts a copy made by InstantiateMeshReadable on the filter, so the original mesh is
 * left as it was. With MarkNoLogerReadable set, UploadMeshData(true) releases the CPU-side data,
 * and the mesh can no longer be read from script.
 */
using System;
using WELVALIO.Extensions;
using UnityEngine;

namespace MeshGenerate
{
	public class ObjectVertexColors
	{
		public GameObject GameObject;
		public Boolean MarkNoLogerReadable;
		public Color Color = Color.white;
		public bool InstantiateNewMesh = true;
		public bool OptimizeIfCopied = true;

		public void Set()
		{
			var mf = GameObject.GetComponent<MeshFilter>();
			var mesh = mf.sharedMesh;
			if(InstantiateNewMesh)
			{
				mf.sharedMesh = mesh = new InstantiateMeshReadable() { SourceMesh = mesh, Colors = false, Optimize = OptimizeIfCopied }.Do();
			}
			mesh.colors = ArrayExtension.ArrayOfCopies(Color, mesh.vertexCount);
			if (MarkNoLogerReadable)
				mesh.UploadMeshData(true);
		}
	}

}
