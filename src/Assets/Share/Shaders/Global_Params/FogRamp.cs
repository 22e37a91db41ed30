/*
 * Pushes the fog-ramp settings to global shader state. Enabling the component turns on the
 * WELVALIO_SHDMODE_FOGRAMP_VERT keyword and sets the horizon color and the two ramp heights.
 * Disabling or destroying it turns the keyword off but leaves the global values as they were.
 * ExecuteInEditMode makes these callbacks run in the editor as well.
 */
using UnityEngine;

namespace Shaders.GlobalParams {
	[ExecuteInEditMode, AddComponentMenu("Shader Parameters/Fog Ramp")]
	public class FogRamp : MonoBehaviour {
		// scene settings goes here:
		public Color HorizonColor = new Color(0.5f, 0.5f, 0.5f, 1); // fog color
		[Tooltip("The highest end of the ramp: the height at which fog has horizon color.")]
		public float HorizonLevel = 1;

		[Tooltip("The lowest end of the ramp: the height at which fog has it's usual color.")]
		public float CommonFogLevel = -1;

		public void SetFogValues() {
			Shader.EnableKeyword("WELVALIO_SHDMODE_FOGRAMP_VERT");

			Shader.SetGlobalColor("_HorizonColor", HorizonColor);
			Shader.SetGlobalFloat("_FogRamp_Horizon", HorizonLevel);
			Shader.SetGlobalFloat("_FogRamp_SrcFog", CommonFogLevel);
		}
		public static void UnsetFogValues() {
			Shader.DisableKeyword("WELVALIO_SHDMODE_FOGRAMP_VERT");
		}

		private void Start() {
			SetFogValues();
		}
		/// <summary>
		/// On first activation both OnEnable and Start run, so the globals are written twice.
		/// </summary>
		private void OnEnable() {
			SetFogValues();
		}
		private void Update() {}
		private void OnDisable() {
			UnsetFogValues();
		}
		private void OnDestroy() {
			UnsetFogValues();
		}
	}
}
