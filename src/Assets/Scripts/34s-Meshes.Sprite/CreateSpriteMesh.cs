/*
 * Builds a sprite mesh on this object in the chosen Mode, then applies Size, Rotation and Color.
 */
using System;
using UnityEngine;

namespace MeshGenerate.Sprite
{
	[AddComponentMenu("Mesh Generators/Create Sprite")]
	public class CreateSpriteMesh : MonoBehaviour
	{
		public const string DefaultMeshName = "sprite";

		[Range(-360, 360)] public Single Rotation = 0;
		public SpriteMesh.SpriteMode Mode = SpriteMesh.SpriteMode.Octagon8;
		public Single Size = 1;
		
		public Color Color = Color.white;
		public void CreateMesh()
		{
			var smg = new SpriteMesh()
			{
				Mode = Mode,
				GameObject = gameObject,
				DefaultMeshName = DefaultMeshName
			};
			// Assigning a fresh mesh puts a new readable mesh on the filter with MeshIsNew false,
			// so any existing mesh asset is replaced rather than overwritten and the updates that
			// follow do not rebuild it again.
			smg.Mesh = smg.NewMesh();
			smg.CreateSpriteMesh();
			smg.UpdateMesh(Size, Rotation).UpdateMesh(Color);
		}

	}
}
