/*
 * Base component for line-mesh generators. It holds the inspector settings, and GenerateMesh
 * copies them into an ObjectGenerator built from LinePoints() and this GameObject, then calls
 * Generate. Subclasses supply the geometry by overriding LinePoints and GenerationMode; the
 * defaults return no points and ForceContinious.
 */
using WELVALIO.Extensions;
using MeshGenerate.LineRender;
using UnityEngine;

namespace MeshGenerate.LineRender {
	public class BaseMono : MonoBehaviour {
		public bool					NormalizeOffsetVectors = true;

		public	MeshGenerator.ExtraContent	SecondaryU;
		public	MeshGenerator.ExtraContent	SecondaryV = MeshGenerator.ExtraContent.GraphValue;

		public bool	GenerateStart;
		public bool	GenerateEnd;

		public AnimationCurve	SpecialValueGraph;

		public Gradient CombinedGradient;

		[Space(10)]
		[Header("Vertex Colors")]
		public MeshGenerator.ColorsMode GenerateColorsMode = MeshGenerator.ColorsMode.SingleRamp;
		[Space(10)]
		public AnimationCurve ColorRampR;
		public AnimationCurve ColorRampG;
		public AnimationCurve ColorRampB;
		public AnimationCurve ColorRampA;

		[ButtonAttribute("SaveToAsset", "Save Mesh to Asset")] [Space(10)]
		public bool saveBtn;
		[ButtonAttribute("GenerateMesh", "Generate Mesh")]
		public bool genBtn;

		[Space(10)] public bool AutoSaveMeshToAsset = true;

		/// <summary>
		/// StretchLine makes GenerateMesh pass StretchUVs = true; StretchEnds passes false.
		/// </summary>
		public enum UVsModes { StretchEnds, StretchLine }
		public UVsModes	UVMode = UVsModes.StretchLine;

		// utilities:
		public virtual Vector3[]						LinePoints() {
			return new Vector3[0];
		}
		public virtual MeshGenerator.GenerationModes	GenerationMode() {
			return MeshGenerator.GenerationModes.ForceContinious;
		}

		public Color ConstantColor = Color.white;
		// generator utility:
		public void										GenerateMesh() {
			// LinePoints and GenerationMode are called here, once each, so a subclass's overrides
			// are read at generation time, and UVMode is reduced to the single StretchUVs bool.
			ObjectGenerator gen = new ObjectGenerator(LinePoints(), this.gameObject) {
				NormalizeOffsetVectors = NormalizeOffsetVectors,

				StretchUVs   = UVMode == UVsModes.StretchLine,
				SecondaryU   = SecondaryU,
				SecondaryV   = SecondaryV,
				GenerateStart = GenerateStart,
				GenerateEnd   = GenerateEnd,
				GenerationMode = GenerationMode(),

				SpecialValueGraph = SpecialValueGraph,

				GenerateColorsMode = GenerateColorsMode,
				ConstantColor = this.ConstantColor,
				CombinedGradient = CombinedGradient,

				ColorRampR = ColorRampR,
				ColorRampG = ColorRampG,
				ColorRampB = ColorRampB,
				ColorRampA = ColorRampA,
			};
			gen.Generate();
		}
	}
}
