/*
 * Holds inspector data for a dependency search: the source assets, a recursive-search flag and a
 * dependent list that starts empty.
 */
using System.Collections.Generic;
using WELVALIO.Extensions;
using MeshGenerate;
using UnityEngine;

[AddComponentMenu("Assets/List Dependent")]
public class ListDependent : MonoBehaviour {
	public bool recursiveSearch = false;
	public List<Object> sourceAssets;

	[Button("SetList", "Find Dependent", -1)]
	public bool doListBtn;

	private List<string> srcAssetPaths; // list of asset paths
	[ObjectWithSelectButton(false)] [Space(10)]
	public List<Object> dependent = new List<Object>();



}
