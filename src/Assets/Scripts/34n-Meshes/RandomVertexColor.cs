/*
 * Gives all vertices of this object's mesh one random color between ColorFrom and ColorTo, applied
 * through ObjectVertexColors. Start always works on a copy of the mesh, while UpdateMeshColors
 * copies only when InstantiateNewMesh is set.
 */
using System;
using WELVALIO.Extensions;
using UnityEngine;

namespace MeshGenerate
{
	[AddComponentMenu("Mesh Generators/Random VerexColor")]
	public class RandomVertexColor : MonoBehaviour
	{
		public bool SeparateRandoms;
		public Boolean MarkNoLogerReadable;
		public Color ColorFrom = Color.white;
		public Color ColorTo = Color.white;
		public bool InstantiateNewMesh = true;
		public bool OptimizeIfCopied = true;

		#region private methods

		Color GetColor()
		{
			// One random factor for all channels keeps the color on the straight blend between the
			// two ends; with SeparateRandoms each channel draws its own, so black to white can
			// give, for example, (0.9, 0.1, 0.4, 1).
			if (!SeparateRandoms)
				return Color.Lerp(ColorFrom, ColorTo, UnityEngine.Random.value);
			var r = Mathf.Lerp(ColorFrom.r, ColorTo.r, UnityEngine.Random.value);
			var g = Mathf.Lerp(ColorFrom.g, ColorTo.g, UnityEngine.Random.value);
			var b = Mathf.Lerp(ColorFrom.b, ColorTo.b, UnityEngine.Random.value);
			var a = Mathf.Lerp(ColorFrom.a, ColorTo.a, UnityEngine.Random.value);
			return new Color(r, g, b, a);
		}
		void SetColors(Boolean instantiate)
		{
			var col = GetColor();
			new ObjectVertexColors()
			{
				GameObject = gameObject,
				Color = col,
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
			// Passes true regardless of InstantiateNewMesh, so the first coloring never edits a
			// mesh shared with other objects.
			SetColors(true);
		}
	}

	#endregion
}
