/*
 * Editor component whose line runs from StartPosition to EndPosition, with the generator forced
 * onto the single-segment path.
 */
using UnityEngine;

using MeshGenerate.LineRender;

namespace MeshGenerate.LineRender{
[AddComponentMenu("Mesh Generators/LineRender Single-Segment")]
public class SingleSegmentLineRender : BaseMono {

	[Space(10)]
	public Vector3 StartPosition = new Vector3(0,0,0);
	public Vector3 EndPosition   = new Vector3(0,1,0);

	public override Vector3[] LinePoints(){return new Vector3[]{StartPosition, EndPosition};}
	public override MeshGenerator.GenerationModes GenerationMode(){return MeshGenerator.GenerationModes.ForceOneSegment;}
}
}
