/*
 * Drives the "_TotalIntensity" of an NGUI texture's material over unscaled time to play a shine.
 * StartAnimation records the start time, calls GUIUtils.SetActive on this component, enables the
 * texture and applies the chosen curve at once; Update re-applies it each frame while the object
 * and texture are enabled, and StopAnimation or OnDisable turns the texture off. MaxShine stays at
 * full intensity, UpDownConst rises then settles at 0.4, and MType rises and falls twice before
 * stopping itself.
 */
using System;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Animation
{
	/// <summary>
	/// Animate top light mask of texture
	/// </summary>
	internal class ShineAnimation : MonoBehaviour
	{
		public enum ShineType
		{
			MaxShine = 0, // активное состояние на всем протяжении происшествия события
			UpDownConst = 1, // mask move from 0 to 1 and from 1 to 0.4f
			MType = 2, // mask move from 0 to 1 and to 0.5, then back to 1 and to 0
		}
		
		private const float FinalShineIntensity = 0.4f;

		[SerializeField]
		private ShineType type;
		
		[SerializeField]
		private bool _startOnEnable;
		
		[SerializeField]
		private float animationTime;

		[SerializeField]
		private bool _refreshingPanel = true;

		private ShineType _currentAnimationType;
		private float _startTime;

		private UITexture _texture;
		private UITexture Texture
		{
			get
			{
				if (!_texture)
				{
					_texture = GetComponent<UITexture>();
					if (!_texture)
					{
						Debug.LogError("not set ngui Texture for shine animation, Obj: " + name);
					}
				}
				return _texture;
			}
		}
		private UIPanel _parentPanel;
		private UIPanel ParentPanel
		{
			get
			{
				if (!_parentPanel)
				{
					_parentPanel = GetComponentInParent<UIPanel>();
				}
				return _parentPanel;
			}
		}

		private void OnEnable()
		{
			if (_startOnEnable)
				StartAnimation(type);
		}

		private void OnDisable()
		{
			if (Texture)
				Texture.enabled = false;
		}

		private void Update()
		{
			if (IsEnabled())
			{
				Animate(_currentAnimationType);
			}
			// The parent panel is refreshed every frame when this is set, even while no animation
			// runs.
			if (_refreshingPanel)
				ParentPanel.Refresh();
		}

		private float CurrentUpDownAnimationIntensity()
		{
			// up and down then stay, FinalShineIntensity
			float currenTime = Time.unscaledTime - _startTime;
			// res runs at twice normalized time; with animationTime 1, t = 0.25 gives 0.5, t = 0.8
			// gives res 1.6 and intensity 0.7, and from t = 1.1 (res 2.2) it holds 0.4.
			float res = (currenTime * 2) / animationTime;

			if (res < 1)
				return res;
			
			if (res < 2.2f)
				return 1.5f - res / 2;
			
			return FinalShineIntensity;
		}

		private float CurrentMTypeAnimationIntensity()
		{
			// up, down, up, down
			var normalizedTime1 = (Time.unscaledTime - _startTime) / animationTime;

			// With n as normalized time, intensity rises to 1 by n ≈ 0.333, falls to 0.5 at n =
			// 0.5, rises to 1 by n ≈ 0.667 and falls to 0 at n = 1; n = 0.4 gives 0.8.
			if (normalizedTime1 < 0.333f)
				return normalizedTime1 * 3;
			
			if (normalizedTime1 < 0.5f)
				return 2-normalizedTime1 * 3;
			
			if (normalizedTime1 < 0.667f)
				return -1+normalizedTime1 * 3;
			
			if (normalizedTime1 < 1f)
				return 3-normalizedTime1 * 3;

			//time end
			StopAnimation();
			return 0f;
		}

		private float CurrentAnimationIntensity(ShineType shineType)
		{
			switch (shineType)
			{
				case ShineType.MaxShine:
					// Intensity is 0 on the frame the animation starts and 1 afterwards.
					return (_startTime == Time.unscaledTime) ? 0f : 1f;
				case ShineType.UpDownConst:
					return CurrentUpDownAnimationIntensity();
				case ShineType.MType:
					return CurrentMTypeAnimationIntensity();
				default:
					throw new ArgumentException();
			}
		}

		private void Animate(ShineType shineType)
		{
			if (Texture)
			{
				Texture.material.SetFloat("_TotalIntensity", CurrentAnimationIntensity(shineType));
			}
		}
		
		public void StartAnimation(ShineType? shineType = null)
		{
			_startTime = Time.unscaledTime;
			GUIUtils.SetActive(true, this);
			if (Texture)
			{
				Texture.enabled = true;
			}
			// A null argument falls back to the serialized type.
			_currentAnimationType = shineType ?? type;
			Animate(_currentAnimationType);
		}

		public void StopAnimation()
		{
			GUIUtils.SetActive(false, this);
			if (Texture != null)
			{
				Texture.enabled = false;
			}
		}

		public bool IsEnabled()
		{
			return Texture != null && gameObject.activeSelf 
				&& Texture.enabled;
		}
	}
}
