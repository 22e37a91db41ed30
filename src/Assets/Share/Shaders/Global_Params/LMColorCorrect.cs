/*
 * Sends lightmap color-correction parameters to global shader state while the component is
 * enabled, in the editor as well as in play mode. It sets the WELVALIO_SHDMODE_LIGHTMAP_CC
 * keyword, a lift color for black and one exponent per channel. Disabling or destroying it clears
 * only the keyword.
 */
using UnityEngine;

namespace Shaders.GlobalParams {
	[AddComponentMenu("Shader Parameters/LM Color-Correct"), ExecuteInEditMode]
	public class LMColorCorrect : MonoBehaviour {
		// scene settings goes here:
		[Tooltip("Тень станет этого цвета (вместо абсолютно чёрного)")]
		public Color blackColor = new Color(0,0,0,1);

		public float gamma = 1f;
		public float gammaR = 1,  gammaG = 1,  gammaB = 1;


		/// <summary>
		/// Clamps negative gammas to zero and leaves zero and positive values as they are.
		/// </summary>
		public void ValidateValues() {
			if(gamma   < 0) gamma   = 0;

			if(gammaR < 0) gammaR = 0;
			if(gammaG < 0) gammaG = 0;
			if(gammaB < 0) gammaB = 0;
		}

		public void SetValues() {
			ValidateValues();

			Shader.EnableKeyword("WELVALIO_SHDMODE_LIGHTMAP_CC");

			Shader.SetGlobalColor("_LM_CC_ColorLift", blackColor);

			// Each exponent is the reciprocal of overall gamma times the channel gamma: gamma 2
			// with gammaR 1 gives 0.5. A zero product yields float infinity, not an exception.
			Shader.SetGlobalFloat("_LM_CC_ColorPowX", 1 / (gamma * gammaR));
			Shader.SetGlobalFloat("_LM_CC_ColorPowY", 1 / (gamma * gammaG));
			Shader.SetGlobalFloat("_LM_CC_ColorPowZ", 1 / (gamma * gammaB));
		}

		public static void UnsetValues() {
			Shader.DisableKeyword("WELVALIO_SHDMODE_LIGHTMAP_CC");
		}

		private void Start() {
			SetValues();
		}
		private void OnEnable() {
			SetValues();
		}
		private void Update() {}
		private void OnDisable() {
			UnsetValues();
		}
		private void OnDestroy() {
			UnsetValues();
		}
	}
}
