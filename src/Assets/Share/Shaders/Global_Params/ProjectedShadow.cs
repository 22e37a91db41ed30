/*
 * Publishes projected-shadow parameters as global shader values and manages the
 * WELVALIO_SHDMODE_SHADOWPROJ_VERT keyword. Each Set method writes one group of globals and
 * enables the keyword only when asked. Awake and OnEnable call SetParameters, while OnDisable and
 * OnDestroy turn only the keyword off and leave the globals in place.
 */
using WELVALIO.Extensions;
using UnityEngine;

namespace Shaders.GlobalParams {
	[ExecuteInEditMode, AddComponentMenu("Shader Parameters/Projected Shadow")]
	public class ProjectedShadow : MonoBehaviour {
		// scene settings goes here:
		[Space(10)]
		public Texture ProjectedTexture;

		[Header("Vertical mask")]
		public float VisibleHeight;

		[Space(10)]
		[Button("SetParameters", "Set All Global Parameters", -1)]
		public bool                             SetAllBtn;

		[Button("DisableKeyword", "Disable Shadow")]
		public bool                      UnsetAllBtn;

		public bool SetBoundaries = true;
		/// <summary>
		/// The default covers a 20 by 20 square centred on the origin.
		/// </summary>
		[Tooltip("Projection Boundaries: min X/Z, max X/Z")]
		public Vector4 ProjectionBoundaries = new Vector4(-10, -10, 10, 10);

		public float NoShadowHeight = -1;

		[Space(10)]
		[Range(0, 1)]
		public float ShadowsIntensity = 1;

		[Header("LightMap Colorisation")]
		[Space(10)]
		public Color BlackColor = Color.black;
		public Color WhiteColor = Color.white;


		// keywords management:
		public static void EnableKeyword() {
			Shader.EnableKeyword("WELVALIO_SHDMODE_SHADOWPROJ_VERT");
		}
		public static void DisableKeyword() {
			Shader.DisableKeyword("WELVALIO_SHDMODE_SHADOWPROJ_VERT");
		}


		// setting values:
		public void SetTexture(bool reEnableKW = false) {
			// With no texture assigned, the global texture keeps its previous value, and the
			// reEnableKW request is also skipped because of the early return.
			if(!ProjectedTexture) return;
			Shader.SetGlobalTexture("_gShadowProjTex", ProjectedTexture);
			if(reEnableKW) EnableKeyword();
		}
		public void SetProjectionBoundaries(bool reEnableKW = false) {
			// When SetBoundaries is false, the previously set _gShadowProjBoundaries value stays
			// in force, and the keyword is not re-enabled.
			if(!SetBoundaries) return;
			Shader.SetGlobalVector("_gShadowProjBoundaries", ProjectionBoundaries);
			if(reEnableKW) EnableKeyword();
		}
		public void SetVerticalMask(bool reEnableKW = false) {
			Shader.SetGlobalFloat("_gShadowProjVisHeight",   VisibleHeight);
			Shader.SetGlobalFloat("_gShadowProjUnvisHeight", NoShadowHeight);
			if(reEnableKW) EnableKeyword();
		}
		public void SetIntensity(bool reEnableKW = false) {
			Shader.SetGlobalFloat("_gShadowProjIntensity", ShadowsIntensity);
			if(reEnableKW) EnableKeyword();
		}
		public void SetColors(bool reEnableKW = false) {
			Shader.SetGlobalColor("_gShadowProj_defaultColorBlack", BlackColor);
			Shader.SetGlobalColor("_gShadowProj_defaultColorWhite", WhiteColor);
			if(reEnableKW) EnableKeyword();
		}
		public void SetParameters() {
			SetTexture         (false);
			SetProjectionBoundaries(false);
			SetVerticalMask    (false);
			SetIntensity       (false);
			// Only this last call passes true, so the keyword is enabled once, after every group
			// has been written.
			SetColors          (true);
		}


		private void Awake() {
			SetParameters();
		}
		private void OnEnable() {
			SetParameters();
		}

		private void OnDisable() {
			DisableKeyword();
		}
		private void OnDestroy() {
			DisableKeyword();
		}
	}
}
