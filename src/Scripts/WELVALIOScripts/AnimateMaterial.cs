/*
 * Plain data class that blends Mat's tint colour and intensity between start and end values by a
 * fraction, with each part switched on separately. It also reports whether Mesh's shared material
 * is still Mat.
 */
using UnityEngine;

namespace Unity.Utils.Animations
{
	public class AnimateMaterial
	{
		public MeshRenderer Mesh;
		public Material Mat;

		public bool ColorEnabled;
		public Color StartColor;
		public Color EndColor;

		public bool IntensityEnable;
		public float StartIntensity;
		public float EndIntensity;

		public void DoAnimate(float percent)
		{
			if (ColorEnabled)
			{
				Mat.SetColor(ShaderConstants.MaterialTintId, Color.Lerp(StartColor, EndColor, percent));
			}
			if (IntensityEnable)
			{
				Mat.SetFloat(ShaderConstants.MaterialIntensityId, Mathf.Lerp(StartIntensity, EndIntensity, percent));
			}
		}

		public bool MaterialsChanged
		{
			get { return Mesh.sharedMaterial != Mat; }
		}
	}
}
