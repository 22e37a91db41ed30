/*
 * Fades a glow in and out by lerping a particle emission rate and a shine material's
 * "_TotalIntensity" together. StartAnimation activates everything and fades in over 0.5 s;
 * StopAnimation turns the particle effect off and fades out over 1 s, after which Update
 * deactivates this GameObject. Update checks the ending fade before the starting one, and
 * OnDisable clears both flags so a fade does not resume on re-enable.
 */
using UnityClient.Effects;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Animation
{
	internal class GlowAnimation : MonoBehaviour
	{
		private const float AnimationEndingDuration = 1f;
		private const float AnimationStartingDuration = 0.5f;

		[SerializeField]
		private GameObject shineObj;
		[SerializeField]
		private ParticlesController particlesController;

		private bool _isEndingAnimation;
		private bool _isStartingAnimation;
		
		private float _startTimeAnimationStarting;
		private float _startTimeAnimationEnding;

		private float _maxEmissionRate;

		private Material _material;

		private void Awake()
		{
			// The emission rate read here is the full rate that SetExtinction lerps down from.
			_maxEmissionRate = particlesController.GetRate();
			_material = shineObj.GetComponent<Renderer>().material;
		}
		
		private void Update()
		{
			if (_isEndingAnimation)
			{
				var progr = (Time.time - _startTimeAnimationEnding)/AnimationEndingDuration;
				SetExtinction(Mathf.Clamp01(progr));
				if (progr >= 1f && gameObject.activeInHierarchy)
				{
					gameObject.SetActive(false);
				}
			}
			else if (_isStartingAnimation)
			{
				var progr = (Time.time - _startTimeAnimationStarting) / AnimationStartingDuration;
				SetExtinction(1f - Mathf.Clamp01(progr));
				if (progr >= 1f)
				{
					_isStartingAnimation = false;
				}
			}
		}
		
		private void OnDisable()
		{
			_isStartingAnimation = false;
			_isEndingAnimation = false;
		}

		/// <summary>
		/// 0 gives full emission and intensity 1, and 1 gives zero emission and intensity 0;
		/// halfway through the 1 s ending fade both are at half.
		/// </summary>
		private void SetExtinction(float progr)
		{
			particlesController.SetRate(Mathf.Lerp(_maxEmissionRate, 0f, progr));
			_material.SetFloat("_TotalIntensity", 1f - progr);
		}

		public void StartAnimation()
		{
			gameObject.SetActive(true);
			
			_isEndingAnimation = false;
			_isStartingAnimation = true;

			_startTimeAnimationStarting = Time.time;

			shineObj.SetActive(true);
			particlesController.SetEffectActive(true);
		}

		public void StopAnimation()
		{
			_isEndingAnimation = true;
			_isStartingAnimation = false;
			
			_startTimeAnimationEnding = Time.time;
			particlesController.SetEffectActive(false);
		}
	}
}
