/*
 * Editor component that samples PointsNum points from the BezierSpline on the same GameObject at
 * evenly spaced t = i/(PointsNum-1), so 5 points give t = 0, 0.25, 0.5, 0.75 and 1. It always
 * requests the multi-segment path.
 */
using UnityEngine;

using MeshGenerate.LineRender;
using WELVALIO.Scripts;

namespace MeshGenerate.LineRender{
[AddComponentMenu("Mesh Generators/LineRender Multi-Segment")]
public class MultiSegmentLineRender : BaseMono {
	[Header("We take points from BezierSpline script")]
	public int PointsNum;

	public override Vector3[] LinePoints(){
		BezierSpline bZ = gameObject.GetComponent<BezierSpline>();

		Vector3[] res = new Vector3[PointsNum];
		for(int i = 0; i < PointsNum; i++){
			res[i] =  bZ.GetPoint((float)i/(PointsNum-1));
		}

		return res;
	}

	public override MeshGenerator.GenerationModes GenerationMode(){return MeshGenerator.GenerationModes.ForceContinious;}

}
}
