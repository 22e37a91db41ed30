/*
 * Builds a strip mesh from a polyline, in which each line point becomes a pair of vertices at the
 * same position, with optional extra pairs before the first point and after the last. Generate
 * picks the single- or multi-segment path, and GenerateCommon then runs fixed steps. Vertex
 * positions and triangles come first, because every later array is sized from _vertexPositions.
 * Per-vertex directions follow and also fill the cumulative lengths that the UV and ramp steps
 * divide by; then come UVs, the selected secondary arrays and colors. The steps share the cursors
 * _p, _n, _l and _v and the intermediate arrays, which are cleared once the mesh is built.
 */
using System;
using UnityEngine;
using WELVALIO.Extensions;
using MeshGenerate.LineRender;

namespace MeshGenerate.LineRender{
[Serializable]
public class MeshGenerator : MeshGeneratorBaseClass{

	#region Vector2's
	/// <summary>
	/// UV corner constants used by the two UV generators for the start, end and per-point vertex
	/// pairs.
	/// </summary>
	private static readonly Vector2 ZeroZero  = new Vector2(0,0);
	private static readonly Vector2 OneOne    = new Vector2(1,1);
	private static readonly Vector2 MiddleDown= new Vector2(0.5f,0);
	private static readonly Vector2 MiddleUp  = new Vector2(0.5f,1);
	private static readonly Vector2 ZeroOne   = new Vector2(0,1);
	private static readonly Vector2 OneZero   = new Vector2(1,0);
	#endregion

	#region private fields

	#region DataForGeneratedMesh
	/// <summary>
	/// Source polyline; SetLinePoints keeps it at two or more points, and GetLinePoints replaces it
	/// with a default line when it is null.
	/// </summary>
	[HideInInspector][SerializeField] private Vector3[] _linePoints;

	//Those are intermediate arrays, and they are modified, before final write
	//Position along Line
	[HideInInspector][SerializeField] private float   _totalLength;
	/// <summary>
	/// Cumulative distance from the first point to each line point, one entry per point; divided by
	/// _totalLength it gives a 0..1 position. For points (0,0,0),(3,0,0),(3,4,0) it holds 0,3,7 and
	/// _totalLength is 7, so the positions are 0, 3/7 and 1.
	/// </summary>
	[HideInInspector][SerializeField] private float[] _lengthPos;

	//For those arrays, every vertex is written 2 times
	//these are read only after setting generation parametes, and are cleared, when Mesh is generated
	[SerializeField][HideInInspector] private Vector3[] _vertexPositions, _previousDir;
	/// <summary>
	/// Next-point directions, stored as Vector4 so they can go straight into mesh tangents; a
	/// Vector3 written here gets w = 0. Only the multi-segment path allocates it.
	/// </summary>
	[SerializeField][HideInInspector] private Vector4[] _nextDir;
	[SerializeField][HideInInspector] private int[]     _triangleIndices;

	/// <summary>
	/// Per-vertex length: the adjacent segment length for end points, the smaller of the two
	/// neighbouring segments for interior points, and 0 for start and end pairs; served as the
	/// VectorLength secondary content.
	/// </summary>
	[HideInInspector][SerializeField] private float[]   _vectorLength;
	[HideInInspector][SerializeField] private Vector2[] _mainUVs;
	/// <summary>
	/// Secondary per-vertex values; only those selected by SecondaryU or SecondaryV are filled, the
	/// rest stay null.
	/// </summary>
	[HideInInspector][SerializeField] private float[]   _offsetsMask, _endsMask, _specialValue;
	[HideInInspector][SerializeField] private Color[]   _colors;
	[HideInInspector][SerializeField] private float[]   _zeroes, _ones, _minusOnes;

	//Holds current position in specified array
	[SerializeField][HideInInspector] private int _p, _n, _l, _v;
	
	#endregion
	
	#endregion

	#region static data generation methods

	/// <summary>
	/// Each flag adds one extra vertex pair and one quad (six indices) before the first point or
	/// after the last one.
	/// </summary>
	public bool GenerateStart, GenerateEnd;

	/// <summary>
	/// AutoDetect chooses the path from the point count; the Force values override it, but
	/// ForceOneSegment still throws unless there are exactly two points.
	/// </summary>
	public GenerationModes GenerationMode = GenerationModes.AutoDetect;
	/// <summary>
	/// Select which per-vertex float array goes into the U and V of the second UV channel.
	/// </summary>
	public ExtraContent SecondaryU = ExtraContent.OffsetMask, SecondaryV = ExtraContent.GraphValue;
	public bool NormalizeOffsetVectors = true;
	/// <summary>
	/// True maps U along the line by cumulative length; false gives every line point U = 0.5, with
	/// the start pair at U = 1 and the end pair at U = 0.
	/// </summary>
	public bool StretchUVs = true;
	public AnimationCurve SpecialValueGraph;

	/// <summary>
	/// The two ramp modes evaluate along the line's length; None falls back to ColorsArrayWhite.
	/// </summary>
	public ColorsMode GenerateColorsMode = ColorsMode.SingleRamp;
	public Gradient CombinedGradient;
	public AnimationCurve ColorRampR, ColorRampG, ColorRampB, ColorRampA;
	public Color ConstantColor = Color.white;

	/// <summary>
	/// Points go through the validating setter, so fewer than two points throw ArgumentException
	/// here.
	/// </summary>
	public MeshGenerator(Vector3[] lineVertices){
		DefaultMeshName = NewMeshName;
		LinePoints = lineVertices;
	}

	public Vector3[] GetLinePoints(){
		// A missing array becomes a two-point line from the origin to (0,0,1), which the
		// generation steps can index safely.
		return _linePoints ?? (_linePoints = new[]{new Vector3(0,0,0),new Vector3(0,0,1)});
	}

	/// <summary>
	/// Rejects arrays shorter than two points and returns this for chaining; the array reference
	/// itself is stored.
	/// </summary>
	public MeshGenerator SetLinePoints(Vector3[] newValue){
		if (newValue.Length < 2)
			throw new ArgumentException("At least 2 vertices are required","newValue");

		_linePoints = newValue;
		return this;
	}



	/// <summary>
	/// True whenever a later step reads _lengthPos or _totalLength: RampArray (graph value and
	/// color ramps) and UVs_LineStretched. Any new reader of those arrays must be added here, or it
	/// will find them null.
	/// </summary>
	protected bool IsLengthPosRequired{
		get{
			return SecondaryU == ExtraContent.GraphValue
				|| SecondaryV == ExtraContent.GraphValue
				|| StretchUVs
				|| IsColorsRamp;
		}
	}

	protected bool IsColorsRamp{
		get{
			return GenerateColorsMode == ColorsMode.SingleRamp || GenerateColorsMode == ColorsMode.SeparateRamps;
		}
	}
	#endregion

	#region Properties
	public static string NewMeshName{
		get{return "line_mesh";}
	}

	public Vector3[] LinePoints{
		get{return GetLinePoints();}
		set{SetLinePoints(value);}
	}
	public Modes Mode{
		get{
			// More than two points is Continious, exactly two is OneSegment, and fewer is Broken.
			int pointsNum = _linePoints.Length;
			return pointsNum > 2 ? Modes.Continious :
			       pointsNum == 2 ? Modes.OneSegment :
				   Modes.Broken;
		}
	}
	#endregion

	#region Generation
	/// <summary>
	/// Force modes win over detection; ForceContinious also works with two points, because the
	/// interior loop then runs zero times. A Broken line under AutoDetect falls through to the
	/// exception.
	/// </summary>
	public Mesh Generate(){
		Modes mode = Mode;

		bool genModeIsAuto = GenerationMode.IsAuto();

		if (GenerationMode == GenerationModes.ForceContinious
		|| (mode == Modes.Continious && genModeIsAuto)) return GenerateCommon(ConnectedVectors_MultiSeg_Generate, OffsetsMask_MultiSeg_Generate);

		if (GenerationMode == GenerationModes.ForceOneSegment
		|| (mode == Modes.OneSegment && genModeIsAuto )) return GenerateSegment();

		//if code has come this far, something is wrong
		throw new ArgumentException("Mesh generation requires at least 2 vertices specified");
	}

	private Mesh GenerateCommon(Action generateConnectedPosAction, Action generateOffsetMaskAction){
		ClearArraysData();
		//VertexPositions_Generate should have been called before Connected*,
		//as it initializes _vertexPositions
		VertexPositions_Generate();
		// Also fills _lengthPos and _totalLength when IsLengthPosRequired, so it has to run before
		// the UV, graph-value and color-ramp steps.
		generateConnectedPosAction();

		if (StretchUVs) UVs_LineStretched_Generate();
		else UVs_EndsStretched_Generate();

		// VectorLength has no step of its own, because the direction pass has already filled
		// _vectorLength.
		if (SecondaryU == ExtraContent.OffsetMask || SecondaryV == ExtraContent.OffsetMask)
			generateOffsetMaskAction();

		if (SecondaryU == ExtraContent.EndsMask || SecondaryV == ExtraContent.EndsMask) EndsMask_Generate();

		if (SecondaryU == ExtraContent.GraphValue || SecondaryV == ExtraContent.GraphValue) SpecialValue_Generate();

		if (SecondaryU == ExtraContent.FillWithZeroes || SecondaryV == ExtraContent.FillWithZeroes) Zeroes_Generate();

		if (SecondaryU == ExtraContent.FillWithOnes || SecondaryV == ExtraContent.FillWithOnes) Ones_Generate();

		if (SecondaryU == ExtraContent.FillWithMinusOnes || SecondaryV == ExtraContent.FillWithMinusOnes) MinusOnes_Generate();

		if (GenerateColorsMode == ColorsMode.SingleRamp) Colors_SingleRamp_Generate();
		else if (GenerateColorsMode == ColorsMode.SeparateRamps) Colors_SeparateGraphs_Generate();
		else if (GenerateColorsMode == ColorsMode.ConstantColor) Colors_Constant_Generate();
		else Colors_White_Generate();

		return CreateMesh();
	}
	/// <summary>
	/// On this path _nextDir stays null, so the mesh gets normals but no tangents.
	/// </summary>
	public Mesh GenerateSegment(){
		if (Mode != Modes.OneSegment) throw new ArgumentException("GenerateSegment method works only for exactly 2 vertices");

		return GenerateCommon(ConnectedVectors_SingleSeg_Generate, OffsetsMask_SingleSeg_Generate);
	}

	public Mesh GenerateContinious(){
		if (Mode != Modes.Continious) throw new ArgumentException("GenerateContinious method works only for 3 or more vertices");

		return GenerateCommon(ConnectedVectors_MultiSeg_Generate, OffsetsMask_MultiSeg_Generate);
	}
		

	#region Initialization methods

	/// <summary>
	/// Allocates the per-vertex direction and length arrays and resets their cursors; GetLinePoints
	/// ensures _linePoints is set before it is indexed. With ramps, _lengthPos gets one slot per
	/// line point, and slot 0 is 0.
	/// </summary>
	private void ConnectedDir_SingleSeg_Init(bool generateLengthPosArray){
		int mainArrLength = _vertexPositions.Length;

		_previousDir = new Vector3[mainArrLength];
		_vectorLength = new float[mainArrLength];

		_p = _v = 0;

		GetLinePoints();
		if (generateLengthPosArray){
			_lengthPos = new float[_linePoints.Length];
			_l = 0;
			_totalLength = 0;

			_lengthPos[_l++] = 0;
		}
	}

	private void ConnectedDir_MultiSeg_Init(bool generateLengthPosArray){
		ConnectedDir_SingleSeg_Init(generateLengthPosArray);

		_nextDir = new Vector4[_vertexPositions.Length];
		_n = 0;
	}
	#endregion

	#region adding methods
	//Adds end vertices if params are set
	private void ConnectedDir_Start_Add(){
		// vectorLength is taken before normalizing, so it stays the real length of the first
		// segment.
		Vector3 pos = _linePoints[1] - _linePoints[0];
		float vectorLength = pos.magnitude;

		if (NormalizeOffsetVectors){ pos.Normalize(); }

		Vector3 back = -pos;

		//if Start vertices are going to be generated
		if (GenerateStart){
			// With GenerateStart the two directions are swapped, so both the start pair and the
			// first point's pair store the forward segment direction as previous and the backward
			// one as next. OffsetsMask_MultiSeg_Generate flips the first point's signs under the
			// same flag.
			pos = back;
			back = -pos;

			_previousDir[_p++] = back; 
			_previousDir[_p++] = back; 
			_nextDir[_n++] = pos;
			_nextDir[_n++] = pos;

			_vectorLength[_v++] = 0; 
			_vectorLength[_v++] = 0;
		}

		 _previousDir[_p++] = back; 
		 _previousDir[_p++] = back; 
		 _nextDir[_n++] = pos;
		 _nextDir[_n++] = pos;

		 _vectorLength[_v++] = vectorLength;
		 _vectorLength[_v++] = vectorLength;
	}

	private void ConnectedDir_InCycle_Add(int i){
		//storing vertices
		Vector3 before = _linePoints[i-1], after = _linePoints[i+1], center = _linePoints[i];

		//calculating direction of a vertex strip
		Vector3 prev = before - center, next = after - center;
		// Measured before normalizing; neighbouring segments of 3 and 4 give 3.
		float vecLength = Mathf.Min(prev.magnitude,next.magnitude);

		//normalizing
		if (NormalizeOffsetVectors){
			prev.Normalize(); 
			next.Normalize();
		}

		//writting 2 times, for both vertices of a point
		_previousDir[_p++] = prev;
		_previousDir[_p++] = prev;
		_nextDir[_n++] = next;
		_nextDir[_n++] = next;

		_vectorLength[_v++] = vecLength; 
		_vectorLength[_v++] = vecLength;
	}

	private void ConnectedDir_InCycle_WithRamp_Add(int i){
		ConnectedDir_InCycle_Add(i);

		// Adds the segment that ends at point i, so _lengthPos[i] is the distance along the line
		// to point i.
		_totalLength += (_linePoints[i] - _linePoints[i-1]).magnitude;
		_lengthPos[_l++] = _totalLength;
	}
	private void ConnectedDir_End_Add(bool generateLengthPosArray){
		//same as directions for start vertices except indexes range from _linePoints.length -1 - 1 to _linePoints.length - 1
		//and variables names are swapped back-pos
		int vIndex = _linePoints.Length;
		// pos points from the last point back to the one before it, and middlePointDir is the
		// forward continuation past the end.
		Vector3 pos = _linePoints[vIndex-2]-_linePoints[vIndex-1], back = -pos;
		float vectorLength = pos.magnitude;

		if (NormalizeOffsetVectors){ pos.Normalize(); }

		Vector3 middlePointDir = -pos;

		 _previousDir[_p++] = pos; 
		 _previousDir[_p++] = pos;
		 
		 _nextDir[_n++] = middlePointDir;
		 _nextDir[_n++] = middlePointDir;

		 _vectorLength[_v++] = vectorLength;
		 _vectorLength[_v++] = vectorLength;

		// Closes the cumulative length, so the last _lengthPos entry equals _totalLength and its
		// ramp position is 1.
		if (generateLengthPosArray){
			_totalLength += vectorLength;
			_lengthPos[_l++] = _totalLength;
		}
		//the same as for start vertices, except commenting
		if (GenerateEnd){
		 _previousDir[_p++] = pos; 
		 // The final writes skip the increment because these are the last slots of the arrays.
		 _previousDir[_p] = pos;
		 
		 _nextDir[_n++] = middlePointDir;
		 _nextDir[_n] = middlePointDir;

		 _vectorLength[_v++] = 0;
		 _vectorLength[_v] = 0;
		}
	}

	#endregion
	

	#region generation build methods

	/// <summary>
	/// Runs before and after each generation, so no array from an earlier run carries into the next
	/// or stays in the serialized fields.
	/// </summary>
	private void ClearArraysData(){
		_lengthPos = null;
		_vertexPositions = null;
		_triangleIndices = null;
		_previousDir = null;
		_nextDir = null;
		_vectorLength = null;
		_mainUVs = null;
		_offsetsMask = _endsMask = _specialValue = null;
		_colors = null;
		_zeroes = _ones = _minusOnes = null;
	}

	#region Graph generate methods
	//Some Graph function that returns value from 0f to 1f for every position from 0f to 1f
	protected void SpecialValue_Generate(){
		// One value per vertex from SpecialValueGraph, taken along the line's length.
		_specialValue = RampArray<float>(SpecialValueGraph.Evaluate);
	}
	#endregion
		
	#region Colors generate methods

	/// <summary>
	/// Any value not listed, including FillWithMinusOnes, gives _minusOnes.
	/// </summary>
	private float[] GetSecondaryArray(ExtraContent mode){
		switch(mode){
			case ExtraContent.OffsetMask: 		return _offsetsMask;
			case ExtraContent.EndsMask: 		return _endsMask;
			case ExtraContent.GraphValue: 		return _specialValue;
			case ExtraContent.VectorLength: 	return _vectorLength;
			case ExtraContent.FillWithZeroes:	return _zeroes;
			case ExtraContent.FillWithOnes:		return _ones;
			default:							return _minusOnes;
		}
	}

	//properties for a mesh : normals, tangents and uvs
	private void SetMeshProperties(Mesh mesh){
		mesh.normals 	= _previousDir;
		if (_nextDir != null) mesh.tangents 	= _nextDir;
		mesh.uv			= _mainUVs;
		// Each secondary array is null unless GenerateCommon built it for the selected content.
		mesh.uv2		= ValuesToUVs(GetSecondaryArray(SecondaryU),GetSecondaryArray(SecondaryV));
	}

	protected Mesh CreateMesh(){
		Mesh mesh = CreateMesh(_vertexPositions, _triangleIndices, _colors, SetMeshProperties);

		ClearArraysData();
		return mesh;
	}
	#endregion

	#region RampArray methods

	//Generic function, if you know about delegates, you probably know, how this works
	//sets values to specified array from a given formula
	private T[] RampArray<T>( Func<float,T> getValueOnRampAction){
		// Fills values pair by pair in the same layout as the vertex array: the start pair if
		// present, then each line point, then the end pair if present.
		T[] arr = new T[ _vertexPositions.Length ];

		_v = 0;
		// _l starts at 1 because point 0 is given f(0) directly.
		_l = 1;

		//if Start vertices are generating, adding values for them, otherwise value from 0f
		T spVal = getValueOnRampAction(0);
		if (GenerateStart){
			// C# evaluates the left index first, so this writes slots 0 and 1.
			arr[_v++] = arr[_v++] = spVal;
		}

		arr[_v++] = spVal; 
		arr[_v++] = spVal;

		//readibility
		int vLength = LinePoints.Length;

		//actual ramping
		for(int i = 1; i < vLength; i++){
			// With cumulative lengths 0,3,7 the points get f(0), f(3/7) and f(1).
			spVal = getValueOnRampAction(_lengthPos[_l++]/_totalLength);

			arr[_v++] = spVal; 
			arr[_v++] = spVal;
		}

		//same as for Start, except commenting
		if (GenerateEnd){
			// The end pair repeats the last point's value, which is f(1).
			arr[_v++] = spVal;
			arr[_v] = spVal;
		}

		return arr;
	}

	/// <summary>
	/// Every channel's curve is evaluated at the same position.
	/// </summary>
	private Color GetColorFromSeparateGraphs(float pos){return new Color(ColorRampR.Evaluate(pos),ColorRampG.Evaluate(pos),ColorRampB.Evaluate(pos),ColorRampA.Evaluate(pos));}
	#endregion

	#region static arrays generation methods
	//For first (and last, if present) segment that is not a part of a line
	//vertices look like:
	//v0 v1
	//v2 v3
	private void VertexPositions_AddSegment(Vector3 point){
		// Appends a pair at point plus two triangles that join it to the previous pair. After
		// slots 0 and 1, the new pair is 2 and 3, and the triangles are (2,1,0) and (3,2,1).
		_vertexPositions[_v++] = point;
		_vertexPositions[_v++] = point;

		_triangleIndices[_l++] =			_v-2;
		_triangleIndices[_l++] =			_v-3;
		_triangleIndices[_l++] =			_v-4;

		_triangleIndices[_l++] =			_v-1;
		_triangleIndices[_l++] =			_v-2;
		_triangleIndices[_l++] =			_v-3;
	}
	protected void VertexPositions_Generate(){
		Vector3[] pos = LinePoints;

		//number of vertices for a line
		int vertCount= pos.Length,

		//number of vertices on a mesh
		arrLength 	= vertCount * 2;

		//increasing, if Start and End segments are generated
		if (GenerateStart) arrLength += 2;
		// Example: 3 points with both extras give 3*2+2+2 = 10 vertices and (3-1)*6+6+6 = 24
		// indices, i.e. one quad for each pair after the first.
		if (GenerateEnd) arrLength += 2;

		//initializing
		_vertexPositions	= new Vector3[ arrLength ];

		//this number of indices is required for building triangles
		int indArrLength = (vertCount - 1) * 6;
		if (GenerateEnd) 	indArrLength += 6;
		if (GenerateStart)	indArrLength += 6;

		//initializing
		_triangleIndices 	= new int[ indArrLength ];

		_v = _l = 0;

		//if we want to have first segment visible
		_vertexPositions[_v++] = pos[0];
		// Point 0's pair is written before the loop, so each loop pair has a previous pair to join
		// to.
		_vertexPositions[_v++] = pos[0];

		//works for 0 or 1
		int up = GenerateStart?0 : 1;
		
		// With GenerateStart the loop starts at 0 and writes point 0 again, so the start pair and
		// the first point's pair share a position; without it, the loop starts at point 1.
		for (int i = up; i < vertCount; i++ ) VertexPositions_AddSegment(pos[ i ]);
		// The end pair duplicates the last point's position.
		if (GenerateEnd) VertexPositions_AddSegment(pos[vertCount-1]);
	}
	#endregion

	#region Presets for different structures

	protected void ConnectedVectors_MultiSeg_Generate(){
		// Read once, so the init and the loop agree on whether _lengthPos is written.
		bool requireLengthPos = IsLengthPosRequired;

		ConnectedDir_MultiSeg_Init(requireLengthPos); 	
		ConnectedDir_Start_Add();

		// Interior points only; the Start and End adders handle the first and last points.
		int n = _linePoints.Length - 1;
		if (requireLengthPos)
			for(int i = 1; i < n; i++) ConnectedDir_InCycle_WithRamp_Add(i);
		else
			for(int i = 1; i < n; i++) ConnectedDir_InCycle_Add(i);

		ConnectedDir_End_Add(requireLengthPos);
	}
	
	protected void ConnectedVectors_SingleSeg_Generate(){
		bool requireLengthPos = IsLengthPosRequired;

		ConnectedDir_SingleSeg_Init(requireLengthPos);
		
		// The first point's direction points toward the second; after the negation below, the
		// second point's direction points back toward the first.
		Vector3 vector = _linePoints[1] - _linePoints[0];
		float vectorLength = vector.magnitude;

		if (NormalizeOffsetVectors) vector.Normalize();

		if (GenerateStart){
			_previousDir[_p++] = vector;
			_previousDir[_p++] = vector;
			
			_vectorLength[_v++] = 0;
			_vectorLength[_v++] = 0;
		}

		_previousDir[_p++] = vector;
		_previousDir[_p++] = vector;

		vector = -vector;

		_previousDir[_p++] = vector;
		_previousDir[_p++] = vector;

		// Four entries, covering the pairs of both line points.
		for(int i = 0; i < 4; i++) _vectorLength[_v++] = vectorLength;
		
		if (requireLengthPos){
			_totalLength = vectorLength;
			// Slot 0 was already set to 0 by the init.
			_lengthPos[1] = vectorLength;
		}

		if (GenerateEnd){
			_previousDir[_p++] = vector;
			_previousDir[_p] = vector;
			_vectorLength[_v++] = 0;
			_vectorLength[_v] = 0;
		}
	}
	#endregion

	#region UV generate methods
	/// <summary>
	/// V is 0 for the first vertex of each pair and 1 for the second.
	/// </summary>
	protected void UVs_EndsStretched_Generate(){
		_mainUVs 	= new Vector2[_vertexPositions.Length];

		_v = 0;
		if (GenerateStart){
			_mainUVs[_v++] = OneZero;
			_mainUVs[_v++] = OneOne;
		}

		int vLength = LinePoints.Length;

		for(int i = 0; i < vLength; i++){
			_mainUVs[_v++] = MiddleDown;
			_mainUVs[_v++] = MiddleUp;
		}

		if (GenerateEnd){
			_mainUVs[_v++] = ZeroZero;
			_mainUVs[_v] = ZeroOne;
		}
	}

	//loops whole line
	//essentialy same as for Ends Stretched, but with actual values instead of vectors 0f-1
	protected void UVs_LineStretched_Generate(){
		// V is 1 for the first vertex of each pair and 0 for the second, the reverse of
		// UVs_EndsStretched_Generate.
		_mainUVs 	= new Vector2[_vertexPositions.Length];
		_v = _l = 0;
		if (GenerateStart){
			_mainUVs[_v++] = ZeroOne;
			_mainUVs[_v++] = ZeroZero;
		}

		int vLength = LinePoints.Length;

		for(int i = 0; i < vLength; i++){
			// _lengthPos exists here because StretchUVs is part of IsLengthPosRequired.
			float uCoord = _lengthPos[_l++]/_totalLength;
			_mainUVs[_v++] = new Vector2(uCoord, 1);
			_mainUVs[_v++] = new Vector2(uCoord, 0);
		}

		if (GenerateEnd){
			_mainUVs[_v++] = OneOne;
			_mainUVs[_v++] = OneZero;
		}
	}
	#endregion

	#region Segment Mask generation
	/// <summary>
	/// The start and end pairs get 1 and every line point gets 0, so the extra pairs can be told
	/// apart.
	/// </summary>
	protected void EndsMask_Generate(){
		_endsMask = new float[_vertexPositions.Length];

		_v = 0;

		//start
		if(GenerateStart){
			_endsMask[_v++] = 1;
			_endsMask[_v++] = 1;
		}
		//line
		int vLength = LinePoints.Length;
		for(int i = 0; i < vLength; i++){
			_endsMask[_v++] = 0;
			_endsMask[_v++] = 0;
		}

		//end
		if (GenerateEnd){
			_endsMask[_v++] = 1;
			_endsMask[_v] = 1;
		}
	}

	/// <summary>
	/// The two vertices of each pair get opposite signs. With GenerateStart the first four values
	/// are -1,1,-1,1, which reverses the first point's pair to match the swapped directions.
	/// </summary>
	protected void OffsetsMask_MultiSeg_Generate(){
		_offsetsMask = new float[_vertexPositions.Length];

		_v = 0;
		if (GenerateStart){
			_offsetsMask[_v++] = -1;
			_offsetsMask[_v++] = 1;
			_offsetsMask[_v++] = -1;
			_offsetsMask[_v++] = 1;
		} else {
			_offsetsMask[_v++] = 1;
			_offsetsMask[_v++] = -1;
		}

		int vLength = LinePoints.Length;
		for(int i = 1; i < vLength; i++){
			_offsetsMask[_v++] = 1;
			_offsetsMask[_v++] = -1;
		}

		if (GenerateEnd){
			_offsetsMask[_v++] = 1;
			_offsetsMask[_v] = -1;
		}
	}

	/// <summary>
	/// Signs per pair: start -1,1; first point -1,1; second point 1,-1; end 1,-1.
	/// </summary>
	protected void OffsetsMask_SingleSeg_Generate(){
		_offsetsMask = new float[_vertexPositions.Length];

		_v = 0;
		if (GenerateStart){
			_offsetsMask[_v++] = -1;
			_offsetsMask[_v++] = 1;
		}

		//writes -1, 1, 1, -1
		_offsetsMask[_v++] = -1;
		_offsetsMask[_v++] = 1;
		_offsetsMask[_v++] = 1;
		_offsetsMask[_v++] = -1;

		if (GenerateEnd){
			_offsetsMask[_v++] = 1;
			_offsetsMask[_v] = -1;
		}
	}

	
	protected void Colors_SingleRamp_Generate(){
		_colors 	= RampArray<Color>(CombinedGradient.Evaluate);
	}

	protected void Colors_SeparateGraphs_Generate(){
		_colors = RampArray<Color>(GetColorFromSeparateGraphs);
	}

	protected void Colors_White_Generate(){
		_colors = ColorsArrayWhite(_vertexPositions.Length);
	}

	protected void Colors_Constant_Generate(){
		// ConstantColor is repeated for every vertex.
		_colors = ArrayExtension.ArrayOfCopies(ConstantColor, _vertexPositions.Length);
	}

	//general zero array for coordinates, other shaders can be greated to do their own stuff
	//with better UV or colors or tangents values
	protected void Zeroes_Generate(){
		_zeroes = ArrayExtension.ArrayOfCopies(0f, _vertexPositions.Length);
	}

	protected void Ones_Generate(){
		_ones   = ArrayExtension.ArrayOfCopies(1f, _vertexPositions.Length);
	}

	protected void MinusOnes_Generate(){
		_minusOnes = ArrayExtension.ArrayOfCopies(-1f, _vertexPositions.Length);
	}
	#endregion
	#endregion
	#endregion

	#region Enums
	public enum ColorsMode{
		None = 0,
		SingleRamp = 1,
		SeparateRamps = 2,
		ConstantColor = 3
	}

	/// <summary>
	/// GetSecondaryArray maps each choice to its per-vertex array.
	/// </summary>
	public enum ExtraContent{
		OffsetMask = 0,
		EndsMask = 1,
		GraphValue = 2,
		VectorLength = 3,
		FillWithZeroes = 4,
		FillWithOnes = 5,
		FillWithMinusOnes = 6
	}

	public enum GenerationModes{
		AutoDetect = 0,
		ForceOneSegment = 1,
		ForceContinious = 2
	}

	/// <summary>
	/// Set by Mode from the point count.
	/// </summary>
	public enum Modes{
		Broken = 0,
		OneSegment = 1,
		Continious = 2
	}
	#endregion
}

}
