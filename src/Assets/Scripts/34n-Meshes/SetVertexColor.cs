/*
 * Gives all vertices of this object's mesh the fixed Color through ObjectVertexColors. Start
 * always copies the mesh first, while UpdateMeshColors copies only when InstantiateNewMesh is set.
 */
using System;
using UnityEngine;

namespace MeshGenerate
{
	[AddComponentMenu("Mesh Generators/Set VerexColor")]
	public class SetVertexColor : MonoBehaviour
	{
		public Boolean MarkNoLogerReadable;
		public Color Color = Color.white;
		public bool InstantiateNewMesh = true;
		public bool OptimizeIfCopied = true;

		#region private methods

		void SetColors(Boolean instantiate)
		{
			new ObjectVertexColors()
			{
				GameObject = gameObject,
				Color = Color,
				InstantiateNewMesh = instantiate,
				MarkNoLogerReadable = MarkNoLogerReadable,
				OptimizeIfCopied = OptimizeIfCopied
			}.Set();
		}

		public void UpdateMeshColors()
		{
			SetColors(InstantiateNewMesh);
		}

		public void Start()
		{
			// Always copies on the first call, so a mesh shared with other objects is not
			// recolored.
			SetColors(true);
		}
	}

	#endregion
}
