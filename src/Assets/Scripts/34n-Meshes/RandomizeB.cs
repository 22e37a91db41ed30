/*
 * On Start, puts a copy of its MeshFilter's mesh back on the filter with one random blue value
 * written into every vertex color. Red, green and alpha are kept; vertices beyond the existing
 * color array start from white.
 */
using System;
using UnityEngine;

namespace MeshGenerate
{

	[AddComponentMenu("Mesh Generators/Random VerexColor B")]
	public class RandomizeB : MonoBehaviour
	{
		public void Start()
		{
			var mf = gameObject.GetComponent<MeshFilter>();
			var mesh = GameObject.Instantiate(mf.sharedMesh);


			var radn = UnityEngine.Random.value;
			var ct = mesh.vertexCount;
			var cols = mesh.colors;
			var newcols = new Color[ct];
			for (int i = 0; i < ct; ++i)
			{
				newcols[i] = i < cols.Length ? cols[i] : Color.white;
				newcols[i].b = radn;
			}
			mesh.colors = newcols;
			mf.sharedMesh = mesh;
		}
	}
}
