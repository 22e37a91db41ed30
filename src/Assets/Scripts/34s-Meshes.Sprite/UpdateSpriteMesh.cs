/*
 * On Start, optionally randomizes the size, rotation and color of an existing sprite mesh on this
 * object. It checks that the filter holds a mesh whose vertex count fits Mode, puts a renamed copy
 * on the filter, then applies SpriteMesh updates. The values are drawn from the From/To ranges.
 */
using System;
using UnityEngine;

namespace MeshGenerate.Sprite
{
	[AddComponentMenu("Mesh Generators/Update Sprite")]
	public class UpdateSpriteMesh : MonoBehaviour
	{
		public const string DefaultMeshName = "sprite";

		[Space(15)]
		public Boolean UpdateShape;
		[Range(-360, 360)] public Single RotationFrom = 0;
		[Range(-360, 360)] public Single RotationTo = 0;
		[Space(15)]
		public Boolean UpdateColor;
		public SpriteMesh.SpriteMode Mode = SpriteMesh.SpriteMode.Octagon8;
		public Single SizeFrom = 1;
		public Single SizeTo = 1;
		public Color ColorFrom = Color.white;
		public Color ColorTo = Color.white;

		#region private methods

		public void UpdateMesh()
		{
			// Returning before building SpriteMesh also avoids adding a MeshFilter to an object
			// that has none.
			if (!UpdateShape && !UpdateColor)
				return;
			var smg = new SpriteMesh()
						{
							Mode = Mode,
							GameObject = gameObject,
							DefaultMeshName = DefaultMeshName
						};


			// Adds a MeshFilter when missing, which then has no mesh and hits the error below.
			var mf = smg.MeshFilterComponent;
			var oriMesh = mf.sharedMesh;
			if (!oriMesh)
			{
				Debug.LogError("Mesh Filter has no mesh assigned");
				return;
			}
			var vc = oriMesh.vertexCount;
			if ((Mode == SpriteMesh.SpriteMode.Octagon8 && vc != 8) ||
				(Mode == SpriteMesh.SpriteMode.Quad4 && vc != 4))
			{
				Debug.LogError("Wrong number of vertices in the mesh");
				return;
			}
			// The copy is edited so the original mesh asset stays untouched. If the copy is
			// readable it is stored with MeshIsNew false, so its triangles and UVs are kept
			// instead of being rebuilt from the template.
			var mesh = Instantiate(oriMesh);
			mesh.name = DefaultMeshName;

			smg.Mesh = mesh;
			if(UpdateShape)
			{
				// Equal ends skip the random draw; the ends may be given in either order.
				var size = SizeFrom.Equals(SizeTo) ? SizeFrom : UnityEngine.Random.Range(SizeFrom, SizeTo);
				var rotation = RotationFrom.Equals(RotationTo) ? RotationFrom : UnityEngine.Random.Range(RotationFrom, RotationTo);
				smg.UpdateMesh(size, rotation);
			}
			if(UpdateColor)
				smg.UpdateMesh(Color.Lerp(ColorFrom, ColorTo, UnityEngine.Random.value));
		}

		public void Start()
		{
			UpdateMesh();
		}
	}

	#endregion
}
