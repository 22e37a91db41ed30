/*
 * Writes TintDarkTo and TintBrightTo to the global shader colors named by DarkProp and BrightProp,
 * on Awake and on each OnEnable, including in edit mode. Nothing resets them when the component is
 * disabled.
 */
using UnityEngine;

namespace Shaders.GlobalParams {
	[AddComponentMenu("Shader Parameters/LightMap Coloring (from grayscale)"), ExecuteInEditMode]
	public class LightmapColoring : MonoBehaviour {
		/// <summary>
		/// SetColors writes to these names, so code reading these globals must use the same
		/// strings.
		/// </summary>
		public const string DarkProp   = "_LM_ColorBlack";
		public const string BrightProp = "_LM_ColorWhite";

		public Color TintDarkTo   = Color.black;
		public Color TintBrightTo = Color.white;


		public void SetColors() {
			Shader.SetGlobalColor(DarkProp, TintDarkTo);
			Shader.SetGlobalColor(BrightProp, TintBrightTo);
		}


		private void Awake() {
			SetColors();
		}
		private void OnEnable() {
			SetColors();
		}
	}
}
