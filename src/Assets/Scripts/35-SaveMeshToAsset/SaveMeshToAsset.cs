/*
 * Holds inspector settings for saving a mesh filter's mesh to a named asset; it has no methods of
 * its own.
 */
using UnityEngine;

[AddComponentMenu("Mesh Generators/Save Mesh to Asset")]
public class SaveMeshToAsset_Comp : MonoBehaviour
{
	public MeshFilter meshFilter;
	public Mesh resultingAsset;
	[Button("GenerateAsset", "Save mesh to asset")]
	public bool generateAssetBtn;
	public string assetName = "saved_mesh";
}
