/*
 * Holds shader property names and the integer IDs Shader.PropertyToID gives for them. The IDs are
 * resolved once, when the class is first used, so material calls can pass IDs instead of strings.
 */
using UnityEngine;

namespace Unity.Utils.Animations
{
	public static class ShaderConstants
	{
		/// <summary>
		/// Only this keyword constant has no matching ID field.
		/// </summary>
		public const string MaterialKeywordShake = "WELVALIO_KW_5";
		public const string MaterialShakeAmplitude = "_ShakeTotalAmplitude";
		public const string MaterialShakeRandomPhase = "_ShakeRandomPhase";
		public const string MaterialDmg1 = "_BurnBlackPoint";
		public const string MaterialDmg2 = "_BurnWhitePoint";
		public const string MaterialTint = "_Color";
		public const string MaterialIntensity = "_Intensity";

		public const string MaterialGraveFadeEnd = "_FadeEnd";
		public const string MaterialGraveFadeStart = "_FadeStart";


		/// <summary>
		/// Each ID follows its name constant, so renaming a shader property means changing only the
		/// string above.
		/// </summary>
		public static readonly int MaterialShakeAmplitudeId = Shader.PropertyToID(MaterialShakeAmplitude);
		public static readonly int MaterialShakeRandomPhaseId = Shader.PropertyToID(MaterialShakeRandomPhase);
		public static readonly int MaterialDmg1Id = Shader.PropertyToID(MaterialDmg1);
		public static readonly int MaterialDmg2Id = Shader.PropertyToID(MaterialDmg2);
		public static readonly int MaterialTintId = Shader.PropertyToID(MaterialTint);
		public static readonly int MaterialIntensityId = Shader.PropertyToID(MaterialIntensity);
		public static readonly int MaterialGraveFadeEndId = Shader.PropertyToID(MaterialGraveFadeEnd);
		public static readonly int MaterialGraveFadeStartId = Shader.PropertyToID(MaterialGraveFadeStart);
	}
}
